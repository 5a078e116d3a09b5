/// <summary>
/// Music and voice set a game plays with (GameSoundHandler); read by name from the games data file.
/// </summary>
public enum SoundSet
{
	Frantic,
	DoNothing,
	NoneSB,
	NonePat,
	Krabs,
	NoneSW,
	Squid,
	Rock,
	Disco,
	None
}
