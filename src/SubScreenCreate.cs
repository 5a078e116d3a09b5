/*
 * Lets the player edit a playlist by dragging game cards from a sliding row of unlocked games in
 * the lower area into a slotted playlist table in the upper area, then saving it. One shared
 * DraggableCard follows the pointer. Card-down events load its info and slot, a vertical pull of
 * more than 0.5 world units starts the drag, and release either adds the card to the slot under
 * the pointer or shrinks it back and hides it. Each add or removal re-checks whether the playlist
 * is at save capacity, which controls the save button. Showing with a rebuild reloads the playlist
 * stored under string_active_playlist; saving updates it by title, and hiding clears it.
 */
using UnityEngine;
using System.Linq;

public class SubScreenCreate : SubScreenElement
{
	private SlideTable _cardTable;

	private PlaylistTable _playlistTable;

	private CardDatabase _cardDB;
	private PlaylistInfo _playlist;
	private DraggableCard _selectedCard;

	private MenuBox _mb;

	private PlaylistSaveButton _buttonSave;

	public string logString = "playlistAdd";

	private Card[] _cards;

	private WMUtils.EmptyDelegate _onEventPlaylists;

	private AnimatedElement _allMagic;

	private WMUtils.ParamsDelegate _uiLog;

	private _SUBSCREENCREATE_STATE _subScreenCreateState;

	private int _timesVisited;


	private Vector3 _pointerCurrent;
	private Vector3 _pointerOrigin;

	private float _distanceMin = 0.1f;
	private float _cardScale = 0.722f;
	private int _maxCards = 6;


	public SubScreenCreate(WMUtils.EmptyDelegate pDelegate, WMUtils.EmptyDelegate pDisableButtons, WMUtils.EmptyDelegate pEnableButtons,  WMUtils.EmptyDelegate pOverlayOn, WMUtils.EmptyDelegate pOverlayOff, WMUtils.ParamsDelegate pUILog, WMTweener pTweener, params object[] pParams) : base(pOverlayOn, pOverlayOff, pTweener, pParams)
	{
		_onEventPlaylists = pDelegate;
		_uiLog = pUILog;
		_cardDB = SaveManager.instance.saveData.cardDatabase;
		// Sized to the unlocked game count and filled by populateTable. The table width is one
		// 3.75 · 0.722 ≈ 2.71 unit cell per card, so 10 games give about 27.1.
		_cards = new Card[_cardDB.getUnlockedGames().Count];

		_cardTable = _content.addElement<SlideTable>(new SlideTable(_cards.Length, _maxCards, 0, (_cards.Length) * 3.75f*_cardScale, _distanceMin, ConstantsApp.VIEW_W*1.5f, new object[] { "id", "CardTable", "z", -2f, "y", -1.25f }));

		_playlistTable = _content.addElement<PlaylistTable>(new PlaylistTable(_tweener, new object[] { "id", "PlaylistTable", "y", 2.2, "z", -2f }));
		_playlistTable.Layer = 5; //set display layer

		// A single draggable card is reused for every drag; it starts hidden and disabled, and
		// only its info, slot, position and scale change.
		_selectedCard = (DraggableCard)this.addElement<DraggableCard>(new DraggableCard(_tweener, new object[]{ "id", "Draggable" }));
		_selectedCard.setButtonScaleBase(0.3f, 0.3f);
		_selectedCard.renderable.visible = false;
		_selectedCard.disable();

		//----------
		_mb = (MenuBox)this.addElement<MenuBox>(new MenuBox("quit", MenuBox.MENU_TYPE.Slanted, 1, new object[] { "scale", 0.5f, "z", -6f }));
		_mb.addText("playlist.quit", 0, -1.5f);
		_mb.addText("playlist.wontSave", 0, 1.5f);
		// OK leaves through the playlists callback and cancel only closes the box; both re-enable
		// the cards and tables that displayExitMenu disabled.
		_mb.addOkButton(() => _onEventLeave(), 0, 5.1f, "ui.ok", true);
		_mb.addCancelButton(0, 5.1f, "ui.cancel", true);
		_mb.onCancelEvent(() => _onEventClose());

		_mb.renderable.visible = false;

		_buttonSave = (PlaylistSaveButton)_header.addElement<PlaylistSaveButton>(new PlaylistSaveButton(_tweener, new object[] { "asset", "Builder_PlaylistButton", "x", ConstantsApp.VIEW_W * 0.8f, "y", -ConstantsApp.VIEW_H * 0.8f, "z", -0.2f }));
		_buttonSave.dispatcher.addEventListener("solterexBtnClick", new WMEventDispatcher.EventDelegate(_onEventSave));

		_allMagic = (AnimatedElement)addElement<AnimatedElement>(new AnimatedElement(new object[]{ "asset", "moving magic" }));
		_allMagic.sortingLayerName = "Foreground";
		_allMagic.setActive(false);

		_setState(_SUBSCREENCREATE_STATE.REFRESH);
	}

	/// <summary>
	/// Paired with _removeEventListeners; any listener added here on the shared RalnoTec dispatcher
	/// must be removed there too.
	/// </summary>
	protected override void _addEventListeners()
	{
		RalnoTec.instance.dispatcher.addEventListener("event_create_notification", _onEventNotification);
		base._addEventListeners();
	}
	protected override void _removeEventListeners()
	{
		RalnoTec.instance.dispatcher.removeEventListener("event_create_notification", _onEventNotification);
		base._removeEventListeners();
	}

	private void _setState(_SUBSCREENCREATE_STATE pState)
	{
		_subScreenCreateState = pState;
	}

	public override void dispose()
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			_cards[i] = null;
		}
		_allMagic = null;
		_cards = null;
		_cardTable = null;
		_playlistTable = null;

		_cardDB = null;
		_playlist = null;
		_selectedCard = null;

		_mb = null;

		_buttonSave = null;

		_onEventPlaylists = null;

		_uiLog = null;

		base.dispose();
	}

	/// <summary>
	/// Loads the playlist from string_active_playlist and places each of its games in the slot
	/// matching its index. A null entry leaves the table untouched and _playlist null, in which
	/// case _onEventSave logs an error instead of updating.
	/// </summary>
	public void rebuildPlaylist()
	{
		_playlist = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");

		if (_playlist != null)
		{
			GameInfo[] _games = new GameInfo[_playlist.gameClassNames.Length];

			for (int i = 0; i < _games.Length; i++)
			{
				_games[i] = SaveManager.instance.saveData.cardDatabase.getGameInfo(_playlist.gameClassNames[i]);
				_playlistTable.add(_games[i], i, new WMEventDispatcher.EventDelegate(_onEventDragCardDown));
			}
			_checkSaveButton();
		}
	}

	/// <summary>
	/// On a failed drop, the drag card shrinks back to scale 1 over 0.1 seconds, then _hideCard
	/// releases and hides it.
	/// </summary>
	protected void _dropCard()
	{
		_tweener.tween(_selectedCard.renderable, 0.1f, WMTweener.tweenDict("scaleX", 1, "scaleY", 1)).onComplete(_hideCard);
	}

	protected void _hideCard(params object[] pParams)
	{
		_selectedCard.release();
		_selectedCard.renderable.visible = false;
	}

	/// <summary>
	/// Pointer positions are converted to world space at this screen's depth so they can be
	/// compared with card positions and VIEW_H.
	/// </summary>
	protected override void _doHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		_pointerCurrent = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		_pointerOrigin = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);

		// While the drag card is visible, a release tries to place it in the slot under the
		// pointer; any other phase moves it with the pointer.
		if (_selectedCard != null && _selectedCard.renderable.visible)
		{
			if (pPhase.Equals(INPUT_PHASE.UP))
			{
				int slot = _playlistTable.getSlotId(_pointerCurrent);
				if (_playlistTable.add(_selectedCard.info as GameInfo, slot, new WMEventDispatcher.EventDelegate(_onEventDragCardDown)))
				{
					_hideCard();
					_checkSaveButton();

					// A successful drop plays a burst at the drag card's global position and a
					// sound.
					_doMagicBurstOnCard(_selectedCard);
					RalnoTec.instance.sound.playClip("magical_sweep_14", 0.7f);
				}
				else
				{
					_dropCard();
				}
				return;
			}
			else
			{
				_selectedCard.pos.x = _pointerCurrent.x;
				_selectedCard.pos.y = _pointerCurrent.y;
			}
		}



		// With no drag in progress, an origin above 0.2 · VIEW_H means the press began on the
		// playlist table: pulling down more than 0.5 units starts a drag and a horizontal swipe
		// scrolls it. Below that line, the card table works the same way with an upward pull.
		if (pPointer.down && !_selectedCard.renderable.visible)
		{
			if (_pointerOrigin.y > ConstantsApp.VIEW_H * 0.2f)
			{
				if (_pointerCurrent.y < _pointerOrigin.y - 0.5f)
				{
					_initiateCardDrag();
				}
				else if (pPointer.swipe.Equals(POINTER_SWIPE.RIGHT) || pPointer.swipe.Equals(POINTER_SWIPE.LEFT))
				{
					_hideCard();
					if (_playlistTable.handleInput(pPointer))
					{
						return;
					}
				}
			}
			else
			{
				if (_pointerCurrent.y > _pointerOrigin.y + 0.5f)
				{
					_initiateCardDrag();
				}
				else if (pPointer.swipe.Equals(POINTER_SWIPE.RIGHT) || pPointer.swipe.Equals(POINTER_SWIPE.LEFT))
				{
					_hideCard();
					if (_cardTable.handleInput(pPointer))
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Alternative routing with the same release handling. Upper presses always go to the playlist
	/// table. Lower presses split into bands at ±VIEW_W/2, where only the outward swipe (right on
	/// the right band, left on the left) scrolls and any other swipe starts a drag.
	/// </summary>
	protected void _doHandleInputOLD(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		_pointerCurrent = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		_pointerOrigin = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);

		if (_selectedCard != null && _selectedCard.renderable.visible)
		{
			if (pPhase.Equals(INPUT_PHASE.UP))
			{
				int slot = _playlistTable.getSlotId(_pointerCurrent);
				if (_playlistTable.add(_selectedCard.info as GameInfo, slot, new WMEventDispatcher.EventDelegate(_onEventDragCardDown)))
				{
					_hideCard();
					_checkSaveButton();
				}
				else
				{
					_dropCard();
				}
				return;
			}
			else
			{
				_selectedCard.pos.x = _pointerCurrent.x;
				_selectedCard.pos.y = _pointerCurrent.y;
			}
		}

		if (pPointer.down)
		{
			if (_pointerOrigin.y > ConstantsApp.VIEW_H * 0.2f)
			{
				if (_playlistTable.handleInput(pPointer))
				{
					return;
				}
			}
			else
			{
				if (!_selectedCard.renderable.visible) //if selected card is visible the player is coming off the card table, if not theyre on the card table.
				{
					if (_pointerOrigin.x > ConstantsApp.VIEW_W * 0.5f)
					{
						if (pPointer.swipe.Equals(POINTER_SWIPE.RIGHT))
						{
							if (_cardTable.handleInput(pPointer))
							{
								return;
							}
						}
						else if (pPointer.swipe != POINTER_SWIPE.NONE)
						{
							_initiateCardDrag();
						}
					}
					else if (_pointerOrigin.x < -ConstantsApp.VIEW_W * 0.5f)
					{
						if (pPointer.swipe.Equals(POINTER_SWIPE.LEFT))
						{
							if (_cardTable.handleInput(pPointer))
							{
								return;
							}
						}
						else if (pPointer.swipe != POINTER_SWIPE.NONE)
						{
							_initiateCardDrag();
						}
					}
					else
					{
						if (pPointer.swipe.Equals(POINTER_SWIPE.LEFT) || pPointer.swipe.Equals(POINTER_SWIPE.RIGHT))
						{
							if (_cardTable.handleInput(pPointer))
							{
								return;
							}
						}
						else if (pPointer.swipe != POINTER_SWIPE.NONE)
						{
							_initiateCardDrag();
						}
					}
				}
			}
		}
	}

	private void _onEventLeave()
	{
		_onEventPlaylists();
		_mb.setVisiblity(false, true, false);
		_enableAllCards();
	}

	private void _onEventClose()
	{
		_mb.setVisiblity(false, true, false);
		_enableAllCards();
	}

	/// <summary>
	/// When saving is disabled, a press only shows a hint. Otherwise the playlist is updated by
	/// title with the table's getCleanGames, logged, the save data written and the playlists
	/// callback called. A null _playlist still saves and leaves, only logging an error.
	/// </summary>
	private void _onEventSave(WMEvent pEvent)
	{
		if (isHidden())
		{
			return;
		}
		if (_buttonSave.isEnabled)
		{
			_uiLog(DeltaDNAManager.UIName.PlaylistSave);

			if (_playlist != null)
			{
				Debug.Log("Updating Playlist");
				_cardDB.updatePlaylist(_playlist.title, _playlistTable.getCleanGames());

				DeltaDNAManager.instance.logPlaylistEvent(logString, _playlist);
				// getRandom(-2, 2) <= 0 picks between two voice clips at about even odds.
				RalnoTec.instance.sound.playClip(WMUtils.getRandom(-2f, 2f) <= 0f ? "WB_087_EN" : "WB_089_EN", 1f);

			}
			else
			{
				Debug.LogError("[SubScreenCreate](_onEventSave) : Shouldn't create a new playlist, update one instead.");
			}

			SaveManager.instance.save();
			_onEventPlaylists();
		} else {
			_showNotification ("notification.createSave", 7f);
		}
	}

	/// <summary>
	/// A card taken from the playlist (slot not -1) is first removed from its slot, which can
	/// disable saving. The card then appears at the pointer in front at z -9 and tweens from scale
	/// 1 to 2/3 over 0.1 seconds.
	/// </summary>
	protected void _initiateCardDrag()
	{
		if (_selectedCard.slot != -1)
		{
			_playlistTable.remove(_selectedCard.slot);
			_checkSaveButton();
		}
		if (_selectedCard.info != null)
		{
			_selectedCard.pos.toVector3(_pointerCurrent);
			_selectedCard.pos.z = -9f;
			_selectedCard.renderable.scaleX = _selectedCard.renderable.scaleY = 1f;
			_selectedCard.renderable.visible = true;

			_tweener.tween(_selectedCard.renderable, 0.1f, WMTweener.tweenDict("scaleX", 2f / 3f, "scaleY", 2f / 3f));
		}
	}

	private void _onEventCardDown(WMEvent pEvent)
	{
		if (isHidden())
		{
			return;
		}
		// Cards from the sliding table carry slot -1, so dragging them never removes a playlist
		// entry.
		_selectedCard.updateCard((pEvent.data["button"] as Card).info, -1);
	}

	private void _onEventDragCardDown(WMEvent pEvent)
	{
		if (isHidden())
		{
			return;
		}
		DraggableCard _card = pEvent.data["button"] as DraggableCard;
		_selectedCard.updateCard(_card.info, _card.slot);
	}

	private void _disableOtherCards(Card pCard)
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			if (_cards[i] != pCard)
				_cards[i].disable();
		}
		_cardTable.enabled = false;
	}

	/// <summary>
	/// Used by the exit menu: disables every card, the playlist table and the input of both tables
	/// until _enableAllCards runs.
	/// </summary>
	private void _disableCards()
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			_cards[i].disable();
		}
		_playlistTable.disable();
		_playlistTable.enabled = false;
		_cardTable.enabled = false;
	}

	private void _enableAllCards()
	{
		for (int i = 0; i < _cards.Length; i++)
		{
			_cards[i].enable();
		}

		_playlistTable.enable();
		_playlistTable.enabled = true;
		_cardTable.enabled = true;
	}

	/// <summary>
	/// Saving is enabled only at save capacity. The notification fires only on the change from
	/// disabled to enabled, so a check while already enabled shows nothing.
	/// </summary>
	private void _checkSaveButton()
	{
		if (_playlistTable.isAtSaveCapacity())
		{
			if (!_buttonSave.isEnabled) {
				_showNotification("notification.createSaveNow",5f);
			}
			_buttonSave.enable();
		}
		else
		{
			_buttonSave.disable();
		}
	}

	protected override void _doShow(WMTweenDef.TweenCompleteDelegate pDelegate, bool pTriggerRebuild = false)
	{
		// Counts visits for _showCreateNotification; the create notification appears 2 seconds
		// after every show.
		_timesVisited++;

		if (pTriggerRebuild)
		{
			rebuildPlaylist();
		}

		base._doShow(pDelegate, pTriggerRebuild);

		//add a delay here to show notification
		_tweener.timer(2f, 0f).onComplete(_showCreateNotification);
	}

	protected override void _doHide(WMTweenDef.TweenCompleteDelegate pDelegate)
	{
		// Hiding clears the table and the active playlist, then re-evaluates the save button
		// against the reset table.
		base._doHide(pDelegate);
		_playlistTable.reset();
		RalnoTec.instance.setObject("string_active_playlist", null);
		_checkSaveButton();
	}

	public void displayExitMenu()
	{
		_disableCards();
		_mb.renderable.visible = true;
		_mb.setVisiblity(true, true, false);
	}
	
	private void _onEventNotification(WMEvent pEvent)
	{
		if(pEvent.data.ContainsKey("notification") && pEvent.data.ContainsKey("width")) {
			
			string notification = pEvent.data["notification"].ToString();
			// Convert.ToSingle accepts the width as any convertible value, for example the int 7
			// or the string "7".
			float width = System.Convert.ToSingle(pEvent.data["width"]);
			
			_showNotification(notification,width);
			
		} else {
			Debug.LogError("[SubScreenCreate](_onEventNotification)");
		}
		
	}
	
	private void _showNotification(string pNotification, float pWidth)
	{
		NotificationManager.instance.showNotification (pNotification, pWidth);
	}

	public bool populateTable()
	{
		bool _loadFinished = true;

		// Builds one row of unlocked games. Presses fire ButtonBase.DOWN into _onEventCardDown,
		// which loads the drag card before any drag starts. Returns false until loading finishes,
		// which keeps the state at REFRESH.
		_loadFinished = _loadFinished && _cardTable.Populate(_tweener, _cards, _cardDB.getUnlockedGames().ToArray(), 1, _cardScale, new WMEventDispatcher.EventDelegate(_onEventCardDown), ButtonBase.DOWN, false, Card.TypeCard.PlaylistCard,3.75f);

		if (_loadFinished)
		{
			_setState(_SUBSCREENCREATE_STATE.IDLE);
		}

		return _loadFinished;
	}

	public bool isRefreshing()
	{
		return _subScreenCreateState.Equals(_SUBSCREENCREATE_STATE.REFRESH);
	}

	private void _doMagicBurstOnCard(DraggableCard pSelectedCard)
	{
		if (_allMagic == null)
		{
			return;
		}
		else if (pSelectedCard == null)
		{
			return;
		}

		_allMagic.setActive(true);

		_allMagic.animate("burst 1", 0, 0f);

		_allMagic.color = ConstantsApp.magicColorBlue;

		_allMagic.pos.toPoint(pSelectedCard.globalPosition);

		// Each burst gets a random rotation between 0 and 360 degrees and half scale.
		_allMagic.renderable.rotationZ = WMUtils.getRandom(0, 360);
		_allMagic.renderable.scaleX = _allMagic.renderable.scaleY = 0.5f;
	}

	private void _showCreateNotification(params object[] pParams)
	{
		NotificationManager.instance.showNotification("notification.create", 5f);

		// One clip plays only when the saved visit count is 1 and this is the instance's first
		// show; every other case plays the other clip.
		if (SaveManager.instance.saveData.gameData.timesPlaylistsVisited == 1 && _timesVisited == 1)
		{
			RalnoTec.instance.sound.playClip("WB_152_EN", 1f);
		}
		else
		{
			RalnoTec.instance.sound.playClip("WB_151_EN", 1f);
		}
	}

	/// <summary>
	/// While shown, all menu input goes to the exit menu box whenever it exists, and its result is
	/// returned.
	/// </summary>
	public bool menusHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (isHidden())
		{
			return false;
		}

		if (_mb != null)
		{
			return _mb.handleInput(pInput, pPhase, pPointer);
		}

		return false;
	}

	private enum _SUBSCREENCREATE_STATE
	{
		IDLE,
		REFRESH
	}
}
