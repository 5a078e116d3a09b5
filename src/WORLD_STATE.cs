/// <summary>
/// World states. _STATE_INACTIVE comes first so a new World (whose state is the default value) is
/// not already in _STATE_INITIALIZING, which World._setState would ignore.
/// </summary>
public enum WORLD_STATE
{
	_STATE_INACTIVE,
	_STATE_INITIALIZING,
	_STATE_INTERSTITIAL,
	_STATE_GAMEPLAY
}
