using Soomla.Store;

/// <summary>
/// Starts the store with the card packs of IAPItems, remembers whether billing is supported, and
/// unlocks the card pack of each purchased item in the saved card database.
/// </summary>
public class SoomlaManager
{
	private static SoomlaManager _instance;
	
	private bool _isBillingSupported;
	
	public static SoomlaManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new SoomlaManager();
			
			return _instance;
		}
	}
	
	public bool isBillingSupported
	{
		get { return _isBillingSupported; }
	}
	
	/// <summary>
	/// The listeners go in before the store starts, because it reports billing support while starting.
	/// </summary>
	public void initialize()
	{
		StoreEvents.OnBillingSupported += _onBillingSupported;
		StoreEvents.OnBillingNotSupported += _onBillingNotSupported;
		StoreEvents.OnItemPurchased += _onItemPurchased;
		
		SoomlaStore.Initialize( new IAPItems() );
	}
	
	public void startIabServiceInBg()
	{
		SoomlaStore.StartIabServiceInBg();
	}
	
	public void stopIabServiceInBg()
	{
		SoomlaStore.StopIabServiceInBg();
	}
	
	private void _onBillingSupported()
	{
		_isBillingSupported = true;
	}
	
	private void _onBillingNotSupported()
	{
		_isBillingSupported = false;
	}
	
	/// <summary>
	/// Item ids are the packs' product ids. A pack already unlocked is left alone, so a purchase
	/// reported twice (or restored) does not unlock its games twice.
	/// </summary>
	private void _onItemPurchased( PurchasableVirtualItem pItem, string pPayload )
	{
		CardDatabase cardDatabase = SaveManager.instance.saveData.cardDatabase;
		CardPackInfo pack = cardDatabase.getCardPack( pItem.ItemId );
		if (pack == null || pack.unlocked != 0) return;
		
		cardDatabase.unlockCardPack( pItem.ItemId );
		SaveManager.instance.save();
	}
}
