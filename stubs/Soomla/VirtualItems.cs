// Stand-in for the Soomla Store plug-in (Soomla.Store virtual items and market prices, billing): not Soomla's code; written for this project.
using System.Globalization;

namespace Soomla.Store
{
	public class VirtualItem
	{
		public string Name, ItemId;

		public VirtualItem(string name, string description, string itemId) { Name = name; ItemId = itemId; }
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
		{
			PurchaseType = purchaseType;
			if (purchaseType != null) purchaseType.AssociatedItem = this;
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	// A good bought once and owned for good.
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public VirtualCurrencyPack(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory
	{
	}

	public abstract class PurchaseType
	{
		public PurchasableVirtualItem AssociatedItem;
	}

	// Bought with real money in the platform's market.
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price, this); }
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		private PurchaseWithMarket _owner;

		internal MarketItem(string productId, double price, PurchaseWithMarket owner) { ProductId = productId; Price = price; _owner = owner; }

		// The market is never asked here, so these answer from the catalogue: the item's name and its price in dollars.
		public string MarketTitle { get { return _owner.AssociatedItem != null ? _owner.AssociatedItem.Name : ProductId; } }

		public string MarketPriceAndCurrency { get { return "$" + Price.ToString("0.00", CultureInfo.InvariantCulture); } }
	}
}
