/// <summary>
/// How a game is played; read by name from the games data file, and the name is also the gesture
/// clip the interstitial shows.
/// </summary>
public enum MECHANIC
{
	Drag_Down,
	Stop,
	Tilt_Directions,
	Tilt_Slow,
	Tilt_Vigorous,
	Shake_Vigorous,
	Tap,
	Tap_Vigorous,
	Swipe,
	Swipe_Left,
	Swipe_UP,
	Swipe_DOWN,
	Rub,
	Hold,
	Drag,
	Circle
}
