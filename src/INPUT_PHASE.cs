/// <summary>
/// WMInput sends DOWN, MOVE and UP. PHASE_UP is only tested for by ScreenSplash and is never sent.
/// </summary>
public enum INPUT_PHASE
{
	DOWN,
	MOVE,
	UP,
	PHASE_UP
}
