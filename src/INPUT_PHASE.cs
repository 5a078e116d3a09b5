/// <summary>
/// The phase of an input as WMInput sends it.
/// </summary>
public enum INPUT_PHASE
{
	DOWN,
	MOVE,
	UP
}
