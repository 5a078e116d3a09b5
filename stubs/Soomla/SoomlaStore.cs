// Stand-in for the Soomla Store plug-in (Soomla.Store.SoomlaStore, billing): not Soomla's code; written for this project.
// Billing is reported as supported, but the market answers unpaid (see StoreInventory); a restore restores nothing.
namespace Soomla.Store
{
	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			StoreEvents.OnBillingSupported();
		}

		// The in-app billing service has no state here.
		public static void StartIabServiceInBg() { }

		public static void StopIabServiceInBg() { }

		public static void RestoreTransactions()
		{
			UnityEngine.Debug.Log("[soomla] restore transactions: nothing to restore");
		}

		// The market is never asked, so there is nothing to refresh.
		public static void RefreshInventory() { }
	}
}
