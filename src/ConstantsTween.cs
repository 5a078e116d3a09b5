/// <summary>
/// Ease names (PennerManager) and tween thread names (WMTweener).
/// </summary>
public class ConstantsTween
{
	public const string EASE_IN = "easeIn";
	public const string EASE_OUT = "easeOut";

	public const string IDENTIFIER_SCALE = "scale";
}
