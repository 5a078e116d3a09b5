/*
 * Shows the all-star playlists as cards on one sliding row and lets the player zoom one to see its
 * top score and start it. populateTable fills the table and moves the state from REFRESH to IDLE;
 * until then isRefreshing reports true. A card click in _onEventCard zooms the card, disables the
 * other cards and the table, and shows the options panel. Input then goes to _doSelectCard, which
 * on a press outside the card and the play button zooms the card back and, after a 0.1 second
 * timer, re-enables everything. The play button stores the selected playlist and its games in
 * RalnoTec and dispatches the flow event that enters the games.
 */
using UnityEngine;
using System.Linq;

public class SubScreenAllstar : SubScreenElement
{
	private CardDatabase _cardDB;
	private Card _selectedCard;

	private SlideTable _allstarTable;
	private bool _canSlide = true;

	private Element _options;
	private ButtonBase _playButton;

	private TextElement _topScore;

	private Card[] _playlists;
	private WMUtils.ParamsDelegate _uiLog;

	private _SUBSCREENALLSTAR_STATE _subScreenAllstarState;

	private int _numRows;
	private float _radius;
	private float _quarter;
	private float _cardScale;
	private float _distanceMin;
	private int _maxCards;




	public SubScreenAllstar(WMUtils.EmptyDelegate pDisableButtons, WMUtils.EmptyDelegate pEnableButtons,  WMUtils.EmptyDelegate pOverlayOn, WMUtils.EmptyDelegate pOverlayOff, WMUtils.ParamsDelegate pUILog, WMTweener pTweener, params object[] pParams) : base(pOverlayOn, pOverlayOff, pTweener, pParams)
	{
		_uiLog = pUILog;
		_cardDB = SaveManager.instance.saveData.cardDatabase;
		

		//--
		_numRows = 1;

		// _radius and _quarter shape the SlideTable's curve; _quarter is the arc length of a
		// quarter circle of that radius (π/2 · r).
		_radius = ConstantsApp.VIEW_W;
		_quarter = Mathf.PI / 2 * _radius;

		_cardScale = ConstantsApp.VIEW_H * 0.3f / _numRows;

		_distanceMin = ConstantsApp.VIEW_W * .25f;
		// Operators run left to right: ((distanceMin + quarter) · 2 · rows / 3.75) · cardScale,
		// rounded up, minus rows. For example, with VIEW_W 8 and VIEW_H 6: quarter ≈ 12.57,
		// distanceMin 2 and cardScale 1.8 give ceil(13.98) − 1 = 13.
		_maxCards = Mathf.CeilToInt((_distanceMin + _quarter) * 2 * _numRows / 3.75f * _cardScale) - _numRows;

		// The array is sized to the all-star count here but left empty; populateTable hands it to
		// SlideTable.Populate to fill. Each card takes 3.75 · _cardScale of table width, so 5
		// all-stars in one row need 18.75 · _cardScale.
		_playlists = new Card[_cardDB.getAllStars().Count];
		_allstarTable = _content.addElement<SlideTable>(new SlideTable(_playlists.Length, _maxCards, 0, (Mathf.Ceil((float)_playlists.Length / _numRows)) * 3.75f*_cardScale, _distanceMin, _radius, new object[] { "id", "PlaylistTable", "z", -2f, "y", 0f }));


		//---
		_options = _content.addElement<Element>(new Element(new object[]{"id", "PlaylistOptions", "z", -4f}));
		_options.renderable.visible = false;


		//---
		#region Score and Play
		_topScore = _options.addElement<TextElement>(new TextElement(new object[] { "asset", "TikiIslandFont", "text", string.Empty, "x", 4, "y", -1f, "anchor", TextAnchor.MiddleCenter, "scale", 1.2f, "spacing", 0.02f, "lineSpacing", -0.16f }));

		_playButton = _options.addElement<ButtonBase>(new ButtonBase(_tweener, new object[] { "asset", "PlayButton", "x", 0, "y", 3 }));
		TextElement _aspect = _playButton.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist.play", 0.74f, 0.04f, -0.02f));
		_aspect.textColor = ConstantsApp.buttonTextColor;
		// 4:3 and 3:2 screens get a 0.4 base scale; every other aspect ratio gets 0.6.
		_playButton.setButtonScaleBase(ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 || ConstantsApp.aspectRatio == AspectRatio.Aspect3x2 ? 0.4f : 0.6f, ConstantsApp.aspectRatio == AspectRatio.Aspect4x3 || ConstantsApp.aspectRatio == AspectRatio.Aspect3x2 ? 0.4f : 0.6f);
		_playButton.setCustomHitSize(5.5f, 2.5f);
		_playButton.dispatcher.addEventListener("solterexBtnClick", new WMEventDispatcher.EventDelegate(_onEventPlay));
		// Play stays disabled and invisible until a card is zoomed in _onEventCard.
		_playButton.disable();
		_playButton.renderable.visible = false;

		#endregion


		//----------
		_setState(_SUBSCREENALLSTAR_STATE.REFRESH);
	}

	private void _setState(_SUBSCREENALLSTAR_STATE pState)
	{
		_subScreenAllstarState = pState;
	}

	public override void dispose()
	{
		_cardDB = null;
		_selectedCard = null;

		_allstarTable = null;
		_options = null;

		_playButton = null;

		_topScore = null;

		for (int i = 0; i < _playlists.Length; i++)
		{
			_playlists[i] = null;
		}
		_playlists = null;

		_uiLog = null;

		base.dispose();
	}

	/// <summary>
	/// Timer callback started by _doSelectCard 0.1 seconds after the zoom-out begins; sliding and
	/// card clicks come back only then.
	/// </summary>
	protected void _onZoomComplete(params object[] pParams)
	{
		_canSlide = true;
		_enableAllCards();
	}

	/// <summary>
	/// A zoomed card takes all input; otherwise the table slides only while _canSlide is true.
	/// </summary>
	protected override void _doHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (_selectedCard != null)
		{
			_doSelectCard(pInput, pPhase, pPointer);
			return;
		}

		if (_canSlide)
		{
			if (_allstarTable.handleInput(pPointer))
			{
				return;
			}
		}
	}

	private void _onEventCard(WMEvent pEvent)
	{
		if (isHidden())
		{
			return;
		}

		_uiLog(DeltaDNAManager.UIName.AllstarCard);

		Card cardye = pEvent.data ["button"] as Card;

		Debug.Log("Loading: " + cardye.info.title);

		// Locked cards open only when debug is enabled. A locked card that is not an in-app
		// purchase shows a notification; a locked purchase card matches neither branch and does
		// nothing here.
		if (ConstantsDebug.debugEnabled || cardye.info.unlocked != 0)
		{
				float _x = -2f;
				float _y = 0f;

				if (!cardye.isZoomed())
				{
					// Everything below runs only when zoom returns true, so a refused zoom leaves
					// the table and the other cards as they were.
					if (cardye.sleeve.zoom(_x, _y, -3f))
					{               
						_allstarTable.enabled = false;

						cardye.show();
						_turnOverlayOn();


						int _highscore = ((PlaylistInfo)cardye.info).highscore;
						// Negative stored scores display as 0; for example, -1 shows "0".
						if (_highscore < 0)
						{
							_highscore = 0;
						}
						_topScore.setText(LanguageManager.instance.get("playlist.topScorewVal",null) + "\n" + _highscore);
						
						_playButton.renderable.visible = true;
						_playButton.pos.to(2.5f, 1f, 0f);
						_topScore.pos.to(2.5f, -0.5f, 0f);
												
						cardye.disable();
						_disableOtherCards(cardye);

						_canSlide = false;

						// Once _selectedCard is set, the next input goes to _doSelectCard instead
						// of the table.
						_selectedCard = cardye;

						if (_playButton != null)
						{
							_playButton.enable();
						}

						_options.renderable.visible = true;
					}
				}
				else
				{
					_allstarTable.enabled = true;
				}
		} else if (!ConstantsDebug.debugEnabled && cardye.info.unlocked == 0 && !cardye.info.isIAP) {
			_showNotification("collection.lockedCard",8f);
		}
	}


	private void _onEventPlay(WMEvent pEvent)
	{
		if (isHidden() || _selectedCard == null)
		{
			return;
		}

		_uiLog(DeltaDNAManager.UIName.AllstarPlay);
		// The playlist is written to RalnoTec's shared store and read back, and timesPlayed is
		// incremented on the object read back.
		RalnoTec.instance.setObject("string_active_playlist", _selectedCard.info);

		PlaylistInfo _info = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");
		_info.timesPlayed++;

		// The game order comes from the playlist's gameClassNames and is stored as
		// object_game_order for the games flow.
		GameInfo[] _gameList = SaveManager.instance.saveData.cardDatabase.getGameInfo((_selectedCard.info as PlaylistInfo).gameClassNames);
		RalnoTec.instance.setObject("object_game_order", _gameList);
		Main.dispatchFlowEvent("flow_enter_games", "departureId", "screen_pl_allstar");


	}

	private void _disableOtherCards(Card pCard)
	{
		for (int i = 0; i < _playlists.Length; i++)
		{
			if (_playlists[i] != pCard)
			{
				_playlists[i].disable();
			}
		}

		_allstarTable.enabled = false;
	}

	private void _enableAllCards()
	{
		for (int i = 0; i < _playlists.Length; i++)
		{
			_playlists[i].enable();
		}

		_allstarTable.enabled = true;
	}


	/// <summary>
	/// Returns false while SlideTable.Populate is still loading; the state stays REFRESH until a
	/// call returns true.
	/// </summary>
	public bool populateTable()
	{
		bool _loadFinished = true;

		_loadFinished = _loadFinished && _allstarTable.Populate(_tweener, _playlists, _cardDB.getAllStars().ToArray(), _numRows, _cardScale, new WMEventDispatcher.EventDelegate(_onEventCard), "solterexBtnClick", true, Card.TypeCard.Allstar,3.75f);

		if (_loadFinished)
		{
			_setState(_SUBSCREENALLSTAR_STATE.IDLE);
		}

		return _loadFinished;
	}

	public bool isRefreshing()
	{
		return _subScreenAllstarState.Equals(_SUBSCREENALLSTAR_STATE.REFRESH);
	}



	private void _showNotification(string pNotification, float pWidth)
	{
		NotificationManager.instance.showNotification (pNotification, pWidth);
	}

	/// <summary>
	/// Closes a zoomed card by feeding _doSelectCard a synthetic mouse DOWN with no pointer; it
	/// returns true only when it did so.
	/// </summary>
	public bool menusHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (isHidden())
		{
			return false;
		}

		if (_selectedCard != null)
		{
			if (_selectedCard.isZoomed())
			{
				_doSelectCard(INPUT_TYPE.INPUT_MOUSE, INPUT_PHASE.DOWN, null);

				return true;
			}

		}

		return false;
	}

	/// <summary>
	/// Input goes to the card's sleeve first and is then ignored if it is over the play button;
	/// only a DOWN anywhere else closes the card.
	/// </summary>
	private void _doSelectCard(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (_selectedCard.sleeve.handleInput(pInput, pPhase, pPointer))
		{
			return;
		}
		else if (_playButton.containsInput)
		{
			return;
		}
		else if (pPhase.Equals(INPUT_PHASE.DOWN))
		{
			_selectedCard.hide();
			// A card left face-down gets completedFlip before it zooms back to (0, 0, -3).
			if(!_selectedCard.isFaceUp())
			{
					_selectedCard.completedFlip();
			}
			_selectedCard.sleeve.zoom(0, 0, -3);
			_selectedCard.toggleEffects(false, false);

			_turnOverlayOff ();
			// Re-enabling waits for this timer, so _canSlide stays false until _onZoomComplete.
			_tweener.timer(0.1f, 0f).onComplete(_onZoomComplete);

			if (_playButton != null)
			{
				_playButton.disable();
			}

			_selectedCard = null;
			_topScore.setText(string.Empty);

			_options.renderable.visible = false;


		}
	}

	private enum _SUBSCREENALLSTAR_STATE
	{
		IDLE,
		REFRESH
	}
}
