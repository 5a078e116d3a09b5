/// <summary>
/// GameObject layers for elements. OVERLAY is the UI layer (5) that the other overlay displays use.
/// </summary>
public class ELEMENT_LAYER
{
	public const int OVERLAY = 5;
}
