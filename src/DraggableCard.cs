/*
 * Card button built from a CardInfo and tied to a slot index, with a 7×10 hit area; updateCard
 * rebuilds its visuals and release empties it.
 */
using UnityEngine;

public class DraggableCard : ButtonBase
{
	private int _slot = -1;
	public int slot{get{return _slot;}}
	private CardInfo _info;
	public CardInfo info{get{return _info;}}
	
	private Element _shadow;

	public DraggableCard(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams){
		setCustomHitSize(7, 10, 0, 0);
	}
	
	public DraggableCard updateCard(CardInfo pInfo, int pSlot)
	{
		// Clearing only when a card was already shown keeps repeat calls from stacking layers.
		if (_info != null)
		{
			removeAllElements();
		}
		_info = pInfo;
		_slot = pSlot;
		//background
		addElement(new Element(new object[] { "asset", "wumbozi_card", "scale", 2f }));
		//icon
		if (pInfo.isGameInfo())
		{
			addElement(new Element(new object[] { "asset", pInfo.icon, "y", -1.745f, "scale", 175f/100f }));
		}
		else
		{
			addElement(new Element(new object[] { "asset", pInfo.icon, "z", -0f }));
		}
		//title
		addElement( LanguageManager.instance.getLocalizedElement(pInfo.title, 0, 3.1f, 0, null, 0 , false));
		//shadow
		_shadow = addElement(new Element(new object[] { "asset", "CardShadow", "z", 1f, "x", 0.25f, "y", 0.2f, "scale", 2f }));
		_shadow.renderable.alpha = 0.5f;
		return this;
	}
	
	public void release()
	{
		// -1 marks the card as holding no slot, the same as before the first updateCard.
		_slot = -1;
		_info = null;
		removeAllElements();
	}
	
	public override void dispose() {
		// Stops tweens on the renderable while _tween is still set.
		_tween.stop(renderable);
		_tween = null;
		_info = null;
		_shadow = null;
		base.dispose();
	}
}
