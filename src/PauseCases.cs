/// <summary>
/// Reasons time is stopped; Main keeps one flag per value, so all must be below its 7 slots.
/// </summary>
public enum PauseCases
{
	Focus,
	Interrupt,
	PauseScreen,
	Main,
	Interstitial
}
