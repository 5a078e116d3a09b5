/// <summary>
/// One ketchup dot in AddLove.
/// </summary>
public struct KetchupBit
{
	public Element element;
	public bool active;
}
