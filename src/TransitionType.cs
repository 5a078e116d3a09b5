/// <summary>
/// Kind of screen transition.
/// </summary>
public enum TransitionType
{
	White
}
