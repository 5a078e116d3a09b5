/// <summary>
/// One plate of StampPlates and its stamp.
/// </summary>
public struct Plate
{
	public Element element;
	public Element stamp;
	public bool stamped;
}
