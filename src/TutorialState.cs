/// <summary>
/// First-run tutorial steps in order: TutorialData only moves forward (it compares with >=), so
/// None comes first and Completed last.
/// </summary>
public enum TutorialState
{
	None,
	FTUE01,
	FTUE02,
	FTUE03,
	FTUE04,
	FTUE05,
	FTUE06,
	FTUE07,
	FTUE08,
	FTUE09,
	FTUE10,
	FTUE11,
	FTUE12,
	FTUE13,
	FTUE14,
	FTUE15,
	FTUE16,
	FTUE17,
	FTUE18,
	FTUE19,
	Completed
}
