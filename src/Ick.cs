/// <summary>
/// One spot of dirt in CleanIck.
/// </summary>
public struct Ick
{
	public Element element;
	public bool active;
}
