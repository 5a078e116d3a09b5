/// <summary>
/// Which kind of run is being played; each has its own SessionData. Debug is the default.
/// </summary>
public enum GameState
{
	Debug,
	Wumbozi,
	Playlist,
	Allstar
}
