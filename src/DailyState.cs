/// <summary>
/// Daily reward level, raised None to Bronze to Silver to Gold.
/// </summary>
public enum DailyState
{
	None,
	Bronze,
	Silver,
	Gold
}
