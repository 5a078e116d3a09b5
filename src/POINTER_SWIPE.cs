/// <summary>
/// Direction of a finished swipe (WMPointer.swipe); NONE for a tap, SWIPED for a move too short to
/// have a direction.
/// </summary>
public enum POINTER_SWIPE
{
	NONE,
	LEFT,
	RIGHT,
	UP,
	DOWN,
	SWIPED
}
