// Stand-in for the Soomla Store plug-in (Soomla.Store.StoreInventory, billing): not Soomla's code; written for this project.
// It answers unpaid: a purchase starts and is then cancelled, and nothing is ever owned.
namespace Soomla.Store
{
	public static class StoreInventory
	{
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if (item == null) throw new System.InvalidOperationException("[soomla] item " + itemId + " can't be bought");
			StoreEvents.OnItemPurchaseStarted(item);
			UnityEngine.Debug.Log("[soomla] purchase of " + itemId + " cancelled: no market here");
			StoreEvents.OnMarketPurchaseCancelled(item);
		}
	}
}
