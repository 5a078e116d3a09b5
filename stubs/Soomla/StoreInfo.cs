// Stand-in for the Soomla Store plug-in (Soomla.Store.StoreInfo, billing): not Soomla's code; written for this project.
using System.Collections.Generic;

namespace Soomla.Store
{
	// The catalogue: the items of the registered IStoreAssets, by item id and by market product id.
	public static class StoreInfo
	{
		private static Dictionary<string, VirtualItem> _byItemId = new Dictionary<string, VirtualItem>();
		private static Dictionary<string, PurchasableVirtualItem> _byProductId = new Dictionary<string, PurchasableVirtualItem>();

		public static void SetStoreAssets(IStoreAssets assets)
		{
			_byItemId.Clear();
			_byProductId.Clear();
			var items = new List<VirtualItem>();
			items.AddRange(assets.GetCurrencies());
			items.AddRange(assets.GetGoods());
			items.AddRange(assets.GetCurrencyPacks());
			foreach (VirtualItem item in items)
			{
				_byItemId[item.ItemId] = item;
				PurchasableVirtualItem pvi = item as PurchasableVirtualItem;
				if (pvi != null && pvi.PurchaseType is PurchaseWithMarket)
					_byProductId[((PurchaseWithMarket)pvi.PurchaseType).MarketItem.ProductId] = pvi;
			}
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (itemId == null || !_byItemId.TryGetValue(itemId, out item)) throw new KeyNotFoundException("[soomla] no virtual item with item id " + itemId);
			return item;
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			PurchasableVirtualItem item;
			if (productId == null || !_byProductId.TryGetValue(productId, out item)) throw new KeyNotFoundException("[soomla] no item with product id " + productId);
			return item;
		}
	}
}
