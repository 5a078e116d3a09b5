/// <summary>
/// Event names and RalnoTec keys; each equals the literal the rest of the code sends or stores
/// (see ConstantsApp).
/// </summary>
public class ConstantsStrings
{
	public const string EVENT_GAME_START = "event_game_start";
	public const string EVENT_GAME_END = "event_game_end";
	public const string EVENT_FORCE_WIN = "event_force_win";
	public const string EVENT_FORCE_LOSE = "event_force_lose";

	public const string FLOAT_CURRENT_GAME_SECONDS = "float_current_game_seconds";
	public const string OBJECT_GAME_INFO = "object_game_info";
	public const string STRING_ACTIVE_PLAYLIST = "string_active_playlist";
}
