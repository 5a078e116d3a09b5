/// <summary>
/// Colour of a bulb on the machine.
/// </summary>
public enum TypeWumboziLight
{
	None,
	Blue,
	Pink,
	Yellow,
	Wumbo
}
