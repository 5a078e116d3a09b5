/// <summary>
/// Holds the easing function type tweens use: (start value, change, elapsed time, duration) to value.
/// </summary>
public class WMTween
{
	public delegate float EaseDelegate(float pStart, float pChange, float pTime, float pDuration);
}
