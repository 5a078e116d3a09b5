/// <summary>
/// One floor tile of DoTheSponge.
/// </summary>
public struct DanceTile
{
	public UnityEngine.Vector3 location;
	public string assetTile;
}
