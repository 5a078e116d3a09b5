// Stand-in for the Soomla Store plug-in (Soomla.Store.SoomlaStore, billing): not Soomla's code; written for this project.
// Billing is reported as supported, but the market answers unpaid (see StoreInventory); a restore restores nothing.
namespace Soomla.Store
{
	public static class SoomlaStore
	{
		public static bool Initialized { get; private set; }
		public static bool IsBillingSupported { get; private set; }
		public static bool IabServiceStarted { get; private set; }

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Initialized = true;
			IsBillingSupported = true;
			StoreEvents.OnBillingSupported();
			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		public static void StartIabServiceInBg() { IabServiceStarted = true; }

		public static void StopIabServiceInBg() { IabServiceStarted = false; }

		public static void RestoreTransactions()
		{
			UnityEngine.Debug.Log("[soomla] restore transactions: nothing to restore");
			StoreEvents.OnRestoreTransactionsFinished(true);
		}

		public static void RefreshInventory()
		{
			StoreEvents.OnMarketItemsRefreshFinished(StoreInfo.marketItems());
		}
	}
}
