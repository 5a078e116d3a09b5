/// <summary>
/// Asset bundle loading is done by WMAssetManager.loadBundle; this holds its completion callback type.
/// </summary>
public class WMBundleLoader
{
	public delegate void DownloadComplete(params object[] pParams);
}
