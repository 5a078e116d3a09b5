/// <summary>
/// Something drawn at a render depth (GameElement).
/// </summary>
public interface IRenderable
{
	int depth { get; }
	int getRenderDepth();
	int setRenderDepth(int pDepth);
}
