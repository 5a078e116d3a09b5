/// <summary>
/// Screen edges and corners, clockwise from the top, that WMTweenUtils slides elements to and from.
/// </summary>
public enum TWEEN_DIR
{
	TOP,
	TOP_RIGHT,
	RIGHT,
	BOTTOM_RIGHT,
	BOTTOM,
	BOTTOM_LEFT,
	LEFT,
	TOP_LEFT
}
