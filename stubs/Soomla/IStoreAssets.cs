// Stand-in for the Soomla Store plug-in (Soomla.Store.IStoreAssets, billing): not Soomla's code; written for this project.
namespace Soomla.Store
{
	// The catalogue a game registers with the store (IAPItems in src).
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}
}
