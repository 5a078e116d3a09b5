// Stand-in for the Soomla Store plug-in (Soomla.Store.StoreEvents, billing): not Soomla's code; written for this project.
// Public static fields, so a test may raise any event itself; the stand-in never raises a successful purchase.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static Action OnBillingSupported = delegate { };
		public static Action OnBillingNotSupported = delegate { };
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
	}
}
