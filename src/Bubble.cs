/// <summary>
/// One bubble of PopBubbleWrap.
/// </summary>
public struct Bubble
{
	public AnimatedElement element;
	public bool active;
}
