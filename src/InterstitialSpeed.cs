/// <summary>
/// What the interstitial between games shows: a win, a loss, or a speed-up.
/// </summary>
public enum InterstitialSpeed
{
	Win,
	Lose,
	Faster,
	Fastest
}
