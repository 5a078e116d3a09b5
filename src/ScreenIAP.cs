/*
 * Runs an in-app purchase screen that lays out card packs on a slide table, starts Soomla store
 * purchases when a pack is tapped, and reacts to the store's purchase events. _buildScreen creates
 * the backdrop, description text, back button and a hidden multiplication age-gate popup. It then
 * subscribes five StoreEvents handlers, which dispose removes again, and builds one PackElement
 * per card pack. Buttons are disabled while a purchase runs. A finished purchase plays a burst on
 * the selected pack, and its animation callbacks swap the pack to its purchased badge.
 * ScreenInterstitial is a separate screen holding one Interstitial element.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Soomla.Store;


public class ScreenIAP : ScreenBase
{

	private Element _bg;
	private Element _bgFade;
	private Element _content;
	private Element _iapContainer;

	private CardDatabase _cardDatabase;

	private ButtonBase _buttonX;

	private PackElement[] _packs;
	/// <summary>
	/// -1 means no pack is selected. Pack ids are read as 1-based, because _packs is indexed with
	/// _selectedPackId - 1.
	/// </summary>
	private int _selectedPackId = -1;

	private MenuBox _ageGate;

	/// <summary>
	/// Latest age-gate keyboard text. update fills it and trims it to two characters, and
	/// _onEventAnswer parses it.
	/// </summary>
	private string _answerText = string.Empty;

	private TextElement _mathEquation;

	private TextElement _packDesc;

	private SlideTable _packTable;

	/// <summary>
	/// _shakes counts chained shake steps in _shakeCamera. The two age-gate factors come from
	/// WMUtils.getRandom(2, 9) and are redrawn by _resetMathEquation.
	/// </summary>
	private int _shakes = 0;
	private int _ageGateNum1 = 0;
	private int _ageGateNum2 = 0;

	/// <summary>
	/// Whether mouse input reaches the pack table. Tapping a pack sets it to false, and answering
	/// or cancelling the age gate restores it from the debug option.
	/// </summary>
	private	bool _canSlide 	= ConstantsDebug.CheckIfOptionIAPSlide();

	private float _packOriginalPos = 0;

	private string _departureId 	= null;


	public ScreenIAP(string pId, params object[] pParams) : base(pId, pParams)
	{
	}

	/// <summary>
	/// An optional departureId is kept as a string so that closing the screen can send it back as
	/// the flow event's destinationId.
	/// </summary>
	protected override void _init(WMDictionary<string, object> pDict)
	{
		if (pDict.ContainsKey("departureId"))
		{
			_departureId = pDict["departureId"].ToString();
		}

		base._init(pDict);
	}

	/// <summary>
	/// Removes the same five store handlers that _buildScreen added, so store events no longer
	/// reach this screen once it is gone.
	/// </summary>
	public override void dispose()
	{
		StoreEvents.OnMarketPurchaseCancelled 	-= onMarketPurchaseCancelled;
		StoreEvents.OnMarketPurchase 			-= onMarketPurchase;
		StoreEvents.OnItemPurchased 			-= onItemPurchased;
		StoreEvents.OnItemPurchaseStarted		-= onItemPurchaseStarted;
		StoreEvents.OnGoodBalanceChanged 		-= onGoodBalanceChanged;

		for (int i = 0; i < _packs.Length; i++)
		{
			_packs[i] = null;
		}

		_iapContainer = null;
		_cardDatabase = null;

		_packs = null;

		_buttonX = null;

		_bg 		= null;
		_bgFade 	= null;
		_content 	= null;

		_departureId = null;

		_mathEquation = null;

		_packDesc = null;

		_packTable = null;

		_ageGate = null;

		base.dispose();
	}

	protected override void _buildScreen()
	{
		_cardDatabase					= SaveManager.instance.saveData.cardDatabase;

		// The background starts at -VIEW_H*2. _openScreen tweens it to y 0 and _closeScreen tweens
		// it back to this offset.
		_bg = addElement<Element>(new Element("id", "bg", "y", -ConstantsApp.VIEW_H*2f));
		_bg.addElement<Element>(new Element("asset", "new_iap", "scaleX", 0.66748047f, "scaleY", 0.47265625f, "y", 1f));
		_bg.sortingLayerName = "Background";

		_bgFade = _bg.addElement<Element>(new Element("id", "Fade"));
		_bgFade.addElement<Element>(new Element("asset", "new_iap_fade", "scaleX", 0.66748047f, "scaleY", 0.47265625f, "y", 1f, "z", -5.5f));

		_bg.addElement<Element>(new Element("asset", "Title_" + LanguageManager.instance.getLanguage(), "y", -2.4f));

		// Content starts at VIEW_H*2.5. _openScreen slides it to 0 while growing it from a 0.75
		// scale.
		_content = addElement<Element>(new Element("id", "content", "y", ConstantsApp.VIEW_H*2.5f));
		_iapContainer = _content.addElement<Element>(new Element("id", "iapContainer", "y", 1.3f));

		_packDesc = _content.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("iap.desc", 0f, 2.65f, -0.02f));
		_packDesc.color = new Color(60f/255f, 15f/255f, 95f/255f);

		_buttonX = _bg.addElement<ButtonBase>(new ButtonBase(_tween,  "asset", "BackButtonV1", "x", -ConstantsApp.VIEW_W*0.8f, "y", -ConstantsApp.VIEW_H*0.8f, "z", -6f));
		_buttonX.setButtonScaleBase(0.5f, 0.5f, 1f);
		// The back button's click goes to _onEventX, the same handler that Escape falls back to.
		_buttonX.dispatcher.addEventListener("solterexBtnClick", _onEventX);

		_ageGateNum1 = WMUtils.getRandom(2, 9);
		_ageGateNum2 = WMUtils.getRandom(2, 9);

		_ageGate = _bg.addElement<MenuBox>(new MenuBox("PopUpAgeGateCheck", MenuBox.MENU_TYPE.AgeGateCheck, 1.2f, "id", "BoxAgeGate", "scale", 0.5f, "z", -5.75f));

		// Escape must not act as the OK button, so it cannot submit an answer.
		_ageGate.doOkEventOnEscape = false;

		_ageGate.addOkButton(_onEventAnswer, 2.5f, 0.7f, "ui.submit", true);
		_ageGate.addCancelButton(2.5f, 2.2f, "ui.cancel", false);
		_ageGate.onCancelEvent(_onEventAgeGateCancel);

		_ageGate.addInputButton(-3.2f, 1.4f, "ui.inputField");
		_ageGate.onInputEvent(_onEventInputField);
		// Age-gate input stays off until _onOpenComplete turns it on after the opening tween.
		_ageGate.inputEnabled = false;

		_mathEquation = _ageGate.addMathEquation(_ageGateNum1 + " x " + _ageGateNum2 + " = ?", "TitleGothicFontNoStroke", 0f, -1.1f, -0.03f, 1000, 6f);
		_mathEquation.textColor = Color.black;

		_ageGate.addText("soomla.parentsOnly", 0, -3.5f, -0.1f);
		TextElement label = _ageGate.addText("soomla.ageGate", 0, -2.5f, -0.1f);
		label.textColor = Color.black;

		_ageGate.SetAgeGateVisibility(false, 0f);
		_ageGate.setActive(false);

		StoreEvents.OnMarketPurchaseCancelled 	+= onMarketPurchaseCancelled;
		StoreEvents.OnMarketPurchase 			+= onMarketPurchase;
		StoreEvents.OnItemPurchased 			+= onItemPurchased;
		StoreEvents.OnItemPurchaseStarted		+= onItemPurchaseStarted;
		StoreEvents.OnGoodBalanceChanged 		+= onGoodBalanceChanged;

		// Packs are loaded last because _loadPacks needs _iapContainer and _cardDatabase set
		// above.
		_loadPacks();
	}

	/// <summary>
	/// Checks the typed age-gate answer. With factors 4 and 7, the text "28" parses to 28 and buys
	/// the selected pack's item. Any other text, including empty text that fails to parse and
	/// leaves input at 0, redraws the factors, shows the wrong-answer text and shakes the camera.
	/// Both branches close an open keyboard and slide background and content back to y 0.
	/// </summary>
	private void _onEventAnswer()
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		int input = 0;
		bool parse = int.TryParse(_answerText, out input);

		Debug.Log("ANSWER: " + input);

		// The else-if below is the exact negation of this test, so one branch runs on every call.
		if (input == (_ageGateNum1 * _ageGateNum2) && parse)
		{
			_showAgeGatePrompt(_selectedPackId, false);
			StoreInventory.BuyItem(pack.iap);

			_packDesc.setText(LanguageManager.instance.get("soomla.rightAnswer"));
			_ageGate.ageGateText.setText(string.Empty);

			if (WMMobileKeyboardInput.instance.isOpen())
			{
				WMMobileKeyboardInput.instance.close();
				WMMobileKeyboardInput.instance.setText("__");

				_tween.tween(_bg.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
				_tween.tween(_content.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
			}
		}
		else if (input != (_ageGateNum1 * _ageGateNum2) || !parse)
		{
			_resetMathEquation();

			_packDesc.setText(LanguageManager.instance.get("soomla.wrongAnswer"));
			_shakeCamera();
			_ageGate.ageGateText.setText(string.Empty);

			if (WMMobileKeyboardInput.instance.isOpen())
			{
				WMMobileKeyboardInput.instance.close();
				WMMobileKeyboardInput.instance.setText("__");

				_tween.tween(_bg.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
				_tween.tween(_content.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
			}
		}
		// Sliding is allowed again after any answer, right or wrong.
		_canSlide = ConstantsDebug.CheckIfOptionIAPSlide();
	}

	/// <summary>
	/// Cancels the age gate. It closes the keyboard and restores positions, stops the tapped pack's
	/// glow and clears pack, then hides the popup and re-enables the buttons.
	/// </summary>
	private void _onEventAgeGateCancel()
	{
		if (WMMobileKeyboardInput.instance.isOpen())
		{
			WMMobileKeyboardInput.instance.close();
			WMMobileKeyboardInput.instance.setText("__");

			_tween.tween(_bg.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
			_tween.tween(_content.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
		}

		pack.magic.setActive(false);
		pack = null;
		_canSlide = ConstantsDebug.CheckIfOptionIAPSlide();
		_ageGate.ageGateText.setText(string.Empty);
		_showAgeGatePrompt(_selectedPackId, false);
		_enableAllButtons();
	}

	/// <summary>
	/// Opens the keyboard only when it is not already active and moves background and content to y
	/// -2. The answer, cancel and update paths tween them back to 0.
	/// </summary>
	private void _onEventInputField()
	{
		if (!WMMobileKeyboardInput.instance.isActive())
		{
			WMMobileKeyboardInput.instance.open("", TouchScreenKeyboardType.Default, false, false, false, false, "Enter input.");

			_tween.tween(_bg.pos, 0.22f, WMTweener.tweenDict("y", -2f), true);
			_tween.tween(_content.pos, 0.22f, WMTweener.tweenDict("y", -2f), true);
		}
	}

	/// <summary>
	/// Chains itself through each tween's onComplete. Each step tweens the UI camera to a random
	/// offset within ±0.1 over 0.05s. The test uses the value before the increment, so steps run
	/// while _shakes is 0 to 5, and the seventh call resets the world camera and the counter.
	/// </summary>
	private void _shakeCamera(params object[] pParams)
	{
		if (ViewManager.instance.uiCamera == null)
		{
			ViewManager.instance.uiCamera.size *= 0.95f;
		}

		if (_shakes++ > 5)
		{
			ViewManager.instance.worldCamera.reset();
			_shakes = 0;
			return;
		}

		WMTweenDef tweenX = _tween.tween(ViewManager.instance.uiCamera.renderable, 0.05f, WMTweener.tweenDict("x", WMUtils.getRandom(-0.1f, 0.1f), "y", WMUtils.getRandom(-0.1f, 0.1f)), false, "bump");
		tweenX.onComplete(_shakeCamera);
	}

	// STORE DELEGATES
	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		Debug.Log("[ScreenIAP](onMarketPurchase) | " + pvi.ItemId + " = " + pvi.Name);
		DeltaDNAManager.instance.logTransactionEvent(pvi, extra);
	}

	public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
	{
		Debug.Log("[ScreenIAP](onItemPurchaseStarted) | " + pvi.ItemId + " = " + pvi.Name);
		_disableAllButtons();
		_packDesc.setText(LanguageManager.instance.get("iap.desc"));
	}

	public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
	{
		Debug.Log("[ScreenIAP](onItemPurchased) | " + pvi.ItemId + " = " + pvi.Name);
		// Picks one of two cash-register clips, roughly even since the random value lies in -2..2
		// and is compared with 0.
		RalnoTec.instance.sound.playClip((WMUtils.getRandom(-2f, 2f) >= 0f) ? SONGS.CASH_REGISTER_OPEN_01 : SONGS.SPONGEBOB_WUMBOWARE_35_CASHREGISTER_ALT, 1f, true, false);
		_enableAllButtons();
		// The burst's animation callbacks later unlock this pack, so its badge changes without
		// reloading the table.
		_packs[_selectedPackId-1].doMagicBurst();
		_packDesc.setText(LanguageManager.instance.get("iap.desc"));

		// The unlock notification count equals the number of game class names in the bought pack.
		SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = _cardDatabase.getCardPack(_packs[_selectedPackId - 1].iap).gameClassNames.Length;
		SaveManager.instance.saveData.gameData.doCardUnlockNotification();
	}

	public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		Debug.Log("[ScreenIAP](onMarketPurchaseCancelled) | " + pvi.ItemId + " = " + pvi.Name);
		_enableAllButtons();
		_packDesc.setText(LanguageManager.instance.get("iap.desc"));
	}

	public void onGoodBalanceChanged(VirtualGood vg, int balance, int added)
	{
		Debug.Log("[ScreenIAP](onGoodBalanceChanged) | " + vg.ItemId + " = " + vg.Name);
	}

	/// <summary>
	/// Mouse input goes to the pack table only while sliding is allowed. Escape on press first goes
	/// to the age gate, and if the gate does not consume it, it acts like the back button.
	/// </summary>
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!_isOnTop || !_state.Equals(SCREEN_STATE.OPEN)) return;

		switch (pInput)
		{
			case INPUT_TYPE.INPUT_MOUSE:
			{
				if (_canSlide && _packTable.handleInput(pPointer)) return;
			}
			break;

			case INPUT_TYPE.INPUT_ESCAPE:
			{
				if (pPhase.Equals(INPUT_PHASE.DOWN))
				{
					if (_ageGate != null && _ageGate.handleInput(pInput, pPhase, pPointer)) return;
					_onEventX(null);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Rebuilds the pack table. quarter is the arc length of a quarter circle of radius VIEW_W, and
	/// each pack takes 3.75 units times cardScale. If VIEW_W were 8, quarter ≈ 12.57 and
	/// distanceMin = 2, so ceil(14.57 * 2 / 3.75) - 1 = 8 - 1 = 7 visible cards.
	/// </summary>
	private void _loadPacks()
	{
		// Halts this screen's running tweens before the container's elements are removed.
		_tween.stopAllTweens();

		_iapContainer.removeAllElements();

		IList<CardPackInfo> cardPacks = _cardDatabase.getCardPacks();

		// One slot per card pack. Populate fills this array, which the other methods index by pack
		// id minus one.
		_packs = new PackElement[cardPacks.Count];

		int numRows 		= 1;

		float radius 		= ConstantsApp.VIEW_W;
		float quarter 		= (Mathf.PI / 2) * radius;
		float cardScale 	= 1f;
		float distanceMin 	= ConstantsApp.VIEW_W*0.25f;

		int maxCards		= Mathf.CeilToInt((distanceMin + quarter) * 2 * numRows / 3.75f * cardScale) - numRows;

		_packTable = _iapContainer.addElement<SlideTable>(new SlideTable(_packs.Length, maxCards, 0f, Mathf.Ceil((float)_packs.Length/(float)numRows)*3.75f*cardScale, distanceMin, radius, "id", "PlaylistTable", "z", -2f, "y", 0f));

		_packTable.Populate(_tween, _packs, cardPacks, numRows, cardScale, _onEventPack, "solterexBtnClick", 2.5f, 1f);

		_iapContainer.render();

		_enableAllButtons();
	}

	/// <summary>
	/// Unlocks the pack at a zero-based index, then re-enables the buttons, which skips unlocked
	/// packs.
	/// </summary>
	private void _reloadPack(int pSelectedIndex)
	{
		_tween.stopAllTweens();

		_packs[pSelectedIndex].unlock();

		_enableAllButtons();
	}

	/// <summary>
	/// Content shrinks to 0.75, then rises and grows back to 1 after short delays. Only the
	/// background tween's completion calls _onOpenComplete.
	/// </summary>
	protected override void _openScreen()
	{
		_content.renderable.scaleX = _content.renderable.scaleY = 0.75f;

		_tween.tween(_content.pos, 0.3f, WMTweener.tweenDict("y", 0), true, "quad", 0.15f);
		_tween.tween(_content.renderable, 0.3f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f), true, "quad", 0.2f);

		_tween.tween(_bg.pos, 0.3f, WMTweener.tweenDict("y", 0f), true, "quadOut").onComplete(_onOpenComplete);
	}

	/// <summary>
	/// Turns on age-gate input, asks the transition menu to close and logs the shop visit before
	/// the base completion runs.
	/// </summary>
	protected override void _onOpenComplete(params object[] pParams)
	{
		_ageGate.inputEnabled = true;

		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(Constants.EVENT_CLOSE_TRANSITION_MENU));
		WMUpsightLogger.logFortuneShop();

		base._onOpenComplete(pParams);
	}

	/// <summary>
	/// Mirrors _openScreen. The background's tween completion ends the close.
	/// </summary>
	protected override void _closeScreen()
	{
		_tween.tween(_content.renderable, 0.3f, WMTweener.tweenDict("scaleX", 0.75f, "scaleY", 0.75f), true, "quad");
		_tween.tween(_content.pos, 0.3f, WMTweener.tweenDict("y", ConstantsApp.VIEW_H*2.5f), true, "quad");
		
		_tween.tween(_bg.pos, 0.3f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H*2f), true, "quadIn").onComplete(_onCloseComplete);
	}

	/// <summary>
	/// True only while _showAgeGatePrompt has shown the popup. It gates keyboard polling in update.
	/// </summary>
	private bool _isAgeGateShowing = false;

	/// <summary>
	/// Polls the keyboard each frame while the age gate shows. Text up to two characters is shown
	/// padded with '_', so "7" shows as "7_". Longer text such as "123" is cut back to "12" in the
	/// keyboard. Once the keyboard is done, accepted or inactive, the final text gets the same
	/// treatment and the layout slides back to y 0.
	/// </summary>
	public override void update (float dt)
	{
		if (_isAgeGateShowing)
		{
			WMMobileKeyboardInput.instance.update(dt);
			
			if (WMMobileKeyboardInput.instance.isOpen())
			{
				_answerText = WMMobileKeyboardInput.instance.getRealTimeInput();
				
				if (_answerText.Length <= 2)
				{
					_ageGate.ageGateText.setText(_answerText.PadRight(2, '_'));
				}
				else
				{
					WMMobileKeyboardInput.instance.setText(_answerText.Substring(0, 2));
				}
			}
			else if (WMMobileKeyboardInput.instance.isDone() || WMMobileKeyboardInput.instance.isAccepted() || !WMMobileKeyboardInput.instance.isActive())
			{
				_answerText = WMMobileKeyboardInput.instance.getFinalInput();

				if (_answerText.Length <= 2)
				{
					_ageGate.ageGateText.setText(_answerText.PadRight(2, '_'));
				}
				else
				{
					WMMobileKeyboardInput.instance.setText(_answerText.Substring(0, 2));
				}

				_tween.tween(_bg.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
				_tween.tween(_content.pos, 0.22f, WMTweener.tweenDict("y", 0f), true);
			}
		}
		
		
		base.update(dt);
	}

	private void _onEventClick(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) return;
	}

	/// <summary>
	/// With the age gate showing, Back only hides it. Otherwise it clears the selection and the
	/// new-card count, then sends the close flow event with departureId as destinationId when one
	/// was given.
	/// </summary>
	private void _onEventX(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		RalnoTec.instance.sound.playClip(SONGS.SPONGEBOB_WUMBOWARE_1_CLOSEBUTTON, 1f, true, false);

		if (_isAgeGateShowing)
		{
			_showAgeGatePrompt(_selectedPackId, false);
		}
		else
		{
			_selectedPackId = -1;
			_ageGate.renderable.visible = false;

			SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = 0;

			if (_departureId != null)
			{
				Main.dispatchFlowEvent(SolterexFlowEvent.FLOW_CLOSE_IAP, "destinationId", _departureId);
			}
			else
			{
				Main.dispatchFlowEvent(SolterexFlowEvent.FLOW_CLOSE_IAP);
			}
		}
	}

	/// <summary>
	/// The last tapped pack. The age-gate methods read it, and cancelling clears it.
	/// </summary>
	private PackElement pack;
	/// <summary>
	/// Glows and disables the tapped pack and stops sliding. With billing supported, only the
	/// selected pack keeps its glow and the purchase starts directly. Otherwise only a billing
	/// notification is shown.
	/// </summary>
	private void _onEventPack(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		pack = pEvent.data["button"] as PackElement;
		_selectedPackId = pack.id;
		pack.magic.setActive(true);
		pack.magic.animate("IAP Pack Glow");
		_canSlide = false;
		pack.disable();

		if (SoomlaManager.instance.isBillingSupported)
		{
			for (int i = 0; i < _packs.Length; i++)
			{
				if (_selectedPackId != _packs[i].id)
				{
					_packs[i].magic.setActive(false);
				}
				else
				{
					_packs[i].magic.setActive(true);
				}
			}
			StoreInventory.BuyItem(pack.iap);
		}
		else
		{
			Debug.Log("[ScreenIAP](_onEventPack) Billing not supported.");
			NotificationManager.instance.showNotification("soomla.billing", 7);
		}
	}

	/// <summary>
	/// Other packs lose their glow and scale to 0 over 0.3s on show, or back to 1 over 0.4s on
	/// hide. The selected pack, at packIndex - 1, slides to x = -3 - pack.globalPosition.x when
	/// moving left (3 - x otherwise), or back to 0. The popup is placed at offset 2 or -2
	/// accordingly.
	/// </summary>
	private void _showAgeGatePrompt(int packIndex, bool show = true, bool moveLeft = true)
	{
		for (int i = 0; i < _packs.Length; i++)
		{
			if (packIndex != _packs[i].id)
			{
				_packs[i].magic.setActive(false);
				_tween.tween(_packs[i].renderable, show ? 0.3f : 0.4f, WMTweener.tweenDict("scaleX", show ? 0f : 1f, "scaleY", show ? 0f : 1f), true, "quad");
			}
		}

		if (show)
		{
			_resetMathEquation();
		}

		_isAgeGateShowing = show;

		_tween.tween(_packs[packIndex - 1].pos, show ? 0.5f : 0.3f, WMTweener.tweenDict("x", show ? (moveLeft ? -3f - pack.globalPosition.x : 3f - pack.globalPosition.x) : 0f), true, "quad");

		_ageGate.SetAgeGateVisibility(show, moveLeft ? 2f : -2f);
	}

	private void _resetMathEquation()
	{
		_ageGateNum1 = WMUtils.getRandom(2, 9);
		_ageGateNum2 = WMUtils.getRandom(2, 9);
		_ageGate.ageGateEquation.setText(_ageGateNum1 + " x " + _ageGateNum2 + " = ?");
	}

	/// <summary>
	/// Turns off screen input and disables every pack and the back button while a store purchase is
	/// in progress.
	/// </summary>
	private void _disableAllButtons()
	{
		_inputEnabled = false;

		for (int i = 0; i < _packs.Length; i++)
		{
			_packs[i].disable();
		}

		_buttonX.disable();
	}

	/// <summary>
	/// Only packs not yet unlocked are re-enabled, so bought packs stay disabled.
	/// </summary>
	private void _enableAllButtons()
	{
		_inputEnabled = true;

		for (int i = 0; i < _packs.Length; i++)
		{
			if (!_packs[i].unlocked)
			{
				_packs[i].enable();
			}
		}

		_buttonX.enable();
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		// Each EVENT_APP_FOCUS_TRUE re-enables the buttons through _onAppFocusTrue.
		RalnoTec.instance.dispatcher.addEventListener(Constants.EVENT_APP_FOCUS_TRUE, _onAppFocusTrue);
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		RalnoTec.instance.dispatcher.removeEventListener(Constants.EVENT_APP_FOCUS_TRUE, _onAppFocusTrue);
	}

	private void _onAppFocusTrue(WMEvent pEvent)
	{
		_enableAllButtons();
	}
}


/// <summary>
/// One card-pack button. Its id comes from the pack info and its product id from getPackIAP. It
/// gets a glow animation, icon and title, then either a price badge (when info.unlocked &lt;= 0) or
/// a purchased badge, chosen in the constructor and by unlock.
/// </summary>
public class PackElement : ButtonBase, ISleeveElement, ISlidable
{
	public int id = -1;
	public string iap = string.Empty;
	public AnimatedElement magic;
	public Element circle;
	public TextElement text;

	private bool _unlocked;
	private SleevePack _sleeve;

	private int _eventCounter = -1;


	public PackElement(WMTweener pTweener, SleevePack sPack, CardPackInfo pCardPackInfo, params object[] pParams) : base(pTweener, pParams)
	{
		// The sleeve is set first because both badge builders add nothing while _sleeve is null.
		// The setter also copies the sleeve's layer, and it ignores values that are not
		// SleevePack.
		sleeve 	= sPack;
		id 		= pCardPackInfo.id;
		iap 	= SaveManager.instance.saveData.cardDatabase.getPackIAP(id);

		magic = addElement<AnimatedElement>(new AnimatedElement("asset", "ButtonEffects", "scale", 1f, "z", 1));
		magic.color = ConstantsApp.magicColorYellow;
		magic.addCompleteDelegate(_onAnimationEventMagic);
		addElement<Element>(new Element("asset", pCardPackInfo.icon, "z", -0.01f, "y", -0.16f));

		text = addElement<TextElement>(LanguageManager.instance.getLocalizedElement(pCardPackInfo.title, 0.1f, -2.5f, -0.1f));
		text.color = Color.yellow;
		text.setLineSpacing(-0.15f);

		addElement<Element>(new Element("asset", "CardPackTitle", "x", -0.03f, "y", -2.49f, "z", -0.1f, "scaleX", 1.75f, "scaleY", 2f)).sortingLayerName = "Background";

		magic.setActive(false);

		if (pCardPackInfo.unlocked <= 0)
		{
			_addLockedElements();
		}
		else
		{
			_unlocked = true;
			_addUnlockedElements();
		}

		setButtonScaleBase(0.5f, 0.5f, 1f);
		setCustomHitSize(4f, 6f, 0f, 0f);
	}

	public bool unlocked
	{
		get { return _unlocked;}
	}

	public Sleeve sleeve
	{
		get {return _sleeve;}
		set
		{
			if (value is SleevePack)
			{
				_sleeve 			= value as SleevePack;
				root.layer			= _sleeve.root.layer;
			}
		}
	}

	/// <summary>
	/// Hit-tests the pointer in world coordinates and reports true only while the pointer is down
	/// inside the button.
	/// </summary>
	public bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		_containTest(ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos), pInput);

		if (pPointer.down && containsInput)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rotates the sleeve about Y by twice the angle in degrees, so a theta of π/4 gives 90°.
	/// </summary>
	public void interpretTheta(float pTheta)
	{
		if (_sleeve != null)
		{	
			_sleeve.renderable.rotationY = pTheta*2f*Mathf.Rad2Deg;
		}
	}

	/// <summary>
	/// Marks the price badge and its text for deletion, then adds the purchased badge, which
	/// replaces circle and text.
	/// </summary>
	public void unlock()
	{
		circle.doDelete = true;
		text.doDelete = true;
		_unlocked = true;

		_addUnlockedElements();
	}

	/// <summary>
	/// The badge text is the store's localized price, or "-" when the market price string is empty.
	/// The button is then enabled.
	/// </summary>
	private void _addLockedElements()
	{
		if (_sleeve != null)
		{
			circle = addElement<Element>(new Element("asset", "Oval", "x", 0.5f, "y", 2f, "z", -0.1f, "scale", 1.2f));

			text = circle.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "y", 0.1f, "z", -0.1f, "text", string.Empty, "anchor", TextAnchor.MiddleCenter, "scale", 1.3f));

			PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(iap);
			MarketItem mi = (pvi.PurchaseType as PurchaseWithMarket).MarketItem;
			Debug.Log("mi.MarketTItle " + mi.MarketTitle + " > " + mi.MarketPriceAndCurrency);

			string shopText = "-";
			if (!string.IsNullOrEmpty(mi.MarketPriceAndCurrency))
				shopText = mi.MarketPriceAndCurrency;

			text.setText(shopText);

			enable();
		}
	}
	
	/// <summary>
	/// The purchased label is scaled 0.9 for "EN" and 0.8 for every other language. The button is
	/// then disabled so it cannot be bought again.
	/// </summary>
	private void _addUnlockedElements()
	{
		if (_sleeve != null)
		{
			circle = addElement<Element>(new Element("asset", "Oval_purchased", "x", 0.5f, "y", 2f, "z", -0.1f));

			text = circle.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "y", 0.1f, "z", -0.1f, "text", string.Empty, "anchor", TextAnchor.MiddleCenter));

			text.setText(LanguageManager.instance.get("iap.purchased"));

			switch (LanguageManager.instance.getLanguage())
			{
				case "EN":
					text.renderable.scaleX = text.renderable.scaleY = 0.9f;
					break;
				default:
					text.renderable.scaleX = text.renderable.scaleY = 0.8f;
					break;
			}

			disable();
		}
	}

	public override void dispose()
	{
		magic 		= null;

		circle		= null;
		text		= null;
		_sleeve 	= null;

		base.dispose();
	}

	/// <summary>
	/// The counter restarts at -1 so that the first completion callback sees 0.
	/// </summary>
	public void doMagicBurst()
	{
		_eventCounter = -1;

		magic.setActive(true);
		magic.animate("IAPCardPack_Buy", 0, 0f);
		magic.sortingLayerName = "Foreground";
	}

	/// <summary>
	/// Every completion callback advances the counter. For "IAPCardPack_Buy", 0 unlocks the pack,
	/// and 1 hides the glow and resets the counter. Other clips change only the counter.
	/// </summary>
	private void _onAnimationEventMagic()
	{
		if (magic != null)
		{
			_eventCounter++;

			switch (magic.currentClip)
			{
				case "IAPCardPack_Buy": 
				{
					switch (_eventCounter)
					{
						case 0: 
							unlock(); 
							break;

						case 1: 
							magic.setActive(false); 
							_eventCounter = -1; 
							break;
					}
				}
				break;	
			}
		}
	}
}

/// <summary>
/// A screen placed at z -1 that holds a single Interstitial element. Its dispose and _updateOpen
/// only defer to the base class.
/// </summary>
public class ScreenInterstitial : ScreenBase
{
	public ScreenInterstitial(string pId, params object[] pParams) : base(pId, pParams, "z", -1)
	{

	}

	protected override void _buildScreen()
	{
		addElement<Interstitial>(new Interstitial("id", "Interstitial"));
	}

	public override void dispose()
	{
		base.dispose();
	}

	protected override void _updateOpen(float dt)
	{
		base._updateOpen(dt);
	}
}
