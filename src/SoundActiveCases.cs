/// <summary>
/// Reasons sound is off; WMSound keeps one flag per value, so all must be below its 9 slots.
/// </summary>
public enum SoundActiveCases
{
	Focus,
	Interrupt,
	AboutScreen,
	OptionScreen,
	PauseScreen,
	TutorialScreen,
	GuidedAccess,
	Headphones,
	Interstitial
}
