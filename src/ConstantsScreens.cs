/// <summary>
/// Screen ids as Main registers them.
/// </summary>
public class ConstantsScreens
{
	public const string SCREEN_GAMEOVER = "screen_gameover";
	public const string SCREEN_GAMEOVER_ALLSTAR = "screen_gameover_allstar";
	public const string SCREEN_GAMEOVER_PLAYLIST = "screen_gameover_playlist";
}
