/// <summary>
/// Story chapters in play order. None must be 0: a new StoryData starts there.
/// </summary>
public enum StoryState
{
	None,
	Menu1,
	Story1,
	Story2,
	Story3A,
	Story3B,
	Story3C,
	Story4,
	Story5,
	UnlockEverything
}
