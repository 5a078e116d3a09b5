/// <summary>
/// Screen shapes ConstantsApp.setDefaultView checks in this order. Default always matches, so it
/// must come last.
/// </summary>
public enum AspectRatio
{
	Aspect16x9,
	Aspect16x10,
	Aspect3x2,
	Aspect4x3,
	Default
}
