/// <summary>
/// Marks a card that can be turned over.
/// </summary>
public interface IFlipable
{
}
