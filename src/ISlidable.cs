/// <summary>
/// An element a SlideTable slides, through the sleeve that holds it.
/// </summary>
public interface ISlidable
{
	Sleeve sleeve { get; }
}
