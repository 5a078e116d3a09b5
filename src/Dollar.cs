/// <summary>
/// One dollar bill of ReelItIn, with its hit area and bobbing.
/// </summary>
public struct Dollar
{
	public AnimatedElement bill;
	public WMRect hitRect;
	public SineMod sMod;
	public bool hooked;
	public int catching;
}
