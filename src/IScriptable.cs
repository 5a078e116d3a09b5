/// <summary>
/// An element a script can place, skin and delete (GameElement).
/// </summary>
public interface IScriptable
{
	WMPoint pos { get; set; }
	Renderable renderable { get; }
	bool doDelete { get; set; }
	void setOrigin(float pX, float pY);
	void setTextureAsset(string pTexture);
}
