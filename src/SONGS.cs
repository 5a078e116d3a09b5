/// <summary>
/// Sound clip ids; each constant is its clip name in capitals.
/// </summary>
public class SONGS
{
	public const string CASH_REGISTER_OPEN_01 = "cash_register_open_01";
	public const string SPONGEBOB_WUMBOWARE_1_CLOSEBUTTON = "spongebob_wumboware_1_closebutton";
	public const string SPONGEBOB_WUMBOWARE_35_CASHREGISTER_ALT = "spongebob_wumboware_35_cashregister_alt";
}
