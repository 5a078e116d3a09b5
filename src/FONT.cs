/// <summary>
/// Font ids of WMManifest's font map. The code names none.
/// </summary>
public enum FONT
{
}
