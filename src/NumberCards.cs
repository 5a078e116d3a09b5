/// <summary>
/// Colour names of the gameplay timer phases.
/// </summary>
public class NumberCards
{
	public class Colors
	{
		public const string BLUE = "Blue";
		public const string ORANGE = "Orange";
		public const string RED = "Red";
	}
}
