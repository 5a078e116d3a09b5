/// <summary>
/// Sound clip ids.
/// </summary>
public class ConstantsSound
{
	public const string SOUND_WB_085_EN = "WB_085_EN";
	public const string SOUND_SINGLE_CARD_FLICK = "SingleCardFlick";
}
