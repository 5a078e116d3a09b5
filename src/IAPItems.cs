/*
 * Supplies the store catalogue: no currencies, currency packs or categories, and three lifetime
 * card packs, each bought through the platform market at 1.99. getCardpackIAP maps a pack number
 * to the product id those goods use.
 */
using Soomla.Store;
public class IAPItems : IStoreAssets
{

	public const string CARD_PACK_1_ID = "com.example.minigame.cardpack1";
	public const string CARD_PACK_2_ID = "com.example.minigame.cardpack2";
	public const string CARD_PACK_3_ID = "com.example.minigame.cardpack3";

	/// <summary>
	/// Catalogue version number reported to the store.
	/// </summary>
	public int GetVersion() {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[] { };
	}
	
	/// <summary>
	/// The goods are listed in pack order 1, 2, 3. Each good's item id must match the constant that
	/// getCardpackIAP returns for that pack number.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new VirtualGood[] {CARD_PACK_1, CARD_PACK_2, CARD_PACK_3};
	}
	// pack is $1.99
	static VirtualGood CARD_PACK_1 = new LifetimeVG(
		"Card Pack 1",								// name
		"Card pack number 1!", 				// description
		"com.example.minigame.cardpack1",	// item id
		new PurchaseWithMarket("com.example.minigame.cardpack1", 1.99));

	// pack is $1.99
	static VirtualGood CARD_PACK_2 = new LifetimeVG(
		"Card Pack 2",								// name
		"Card pack number 2!", 				// description
		CARD_PACK_2_ID,	// item id
		new PurchaseWithMarket(CARD_PACK_2_ID, 1.99));

	// pack is $1.99
	static VirtualGood CARD_PACK_3 = new LifetimeVG(
		"Card Pack 3",								// name
		"Card pack number 3!", 				// description
		CARD_PACK_3_ID,	// item id
		new PurchaseWithMarket(CARD_PACK_3_ID, 1.99));

	/// <summary>
	/// Maps a pack number to its product id. For example, 2 gives CARD_PACK_2_ID, and any number
	/// outside 1 to 3, such as 0 or 4, gives an empty string.
	/// </summary>
	public static string getCardpackIAP(int pId)
	{
		switch (pId)
		{
			case 1:
				return CARD_PACK_1_ID;
			case 2:
				return CARD_PACK_2_ID;
			case 3:
				return CARD_PACK_3_ID;
			default:
				return string.Empty;
		}
	}
}
