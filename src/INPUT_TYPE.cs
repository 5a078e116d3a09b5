/// <summary>
/// Input ids WMInput reports. INPUT_MOUSE is the pointer; INPUT_ESCAPE is registered by Main for the
/// Escape (Android back) key.
/// </summary>
public enum INPUT_TYPE
{
	INPUT_MOUSE,
	INPUT_ESCAPE
}
