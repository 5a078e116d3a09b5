/*
 * Shows every game card and every all-star card in two scrollable tables on a tray that slides up
 * into view, with two tabs to switch between them. A small state machine runs the screen:
 * _buildScreen sets PREINIT, the tray's open tween sets INIT, update polls both tables' Populate
 * each frame until both report done, OPENING slides the fortunes table in and enables input, and
 * the table's show tween ends in IDLE, the only state in which _onEventInput reacts. Tapping an
 * unlocked card zooms it, dims the screen and disables everything else; _selectedCard then routes
 * mouse input to _doSelectCard, which unzooms on the next press. A locked purchasable card opens a
 * menu box that can send the player to the purchase screen, and _voLine tracks the voice clip so
 * every exit path can stop it.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Screen for viewing all cards in the game, as well as the allstar cards
/// </summary>
public class ScreenCollection : ScreenBase
{
	public delegate string GetAsset(int i);
	public delegate string GetFact(int i);
	public delegate int GetId(int i);
	public delegate int GetIndex(string n);
	public delegate string GetName(int i);
	public delegate bool IsNew(int i);
	/// <summary>
	/// Screen-specific phases kept apart from the base SCREEN_STATE: PREINIT at build, INIT after
	/// the tray arrives, OPENING once both tables are populated, IDLE after the active table
	/// finishes tweening in, CLOSING from _closeScreen.
	/// </summary>
	private enum _COLLECTION_STATE {
		PREINIT, INIT, OPENING, IDLE, CLOSING
	}

	private CardDatabase _cardDB;
	/// <summary>
	/// The zoomed card, if any; while it is non-null, mouse input goes to _doSelectCard instead of
	/// scrolling, and the debug play button launches its game.
	/// </summary>
	private Card _selectedCard;
	private TextElement _collected;
	private ButtonBase _buttonPlay;
	private ButtonBase _buttonExit;
	private SlideTable _cardTable;
	private SlideTable _playlistTable;
	/// <summary>
	/// Table currently in view and receiving drag input; starts as _cardTable and is changed only
	/// by _showTable.
	/// </summary>
	private SlideTable _activeTable;
	private Element _overlay1;
	private Element _overlay2;
	private Element _black;
	private Element _tray;
	private Element _bg;
	private MenuBox _iapBox;
	private AnimatedElement _allMagic;

	/// <summary>
	/// _cards has one slot per game and _playlists one per all-star entry; both arrays are handed
	/// to SlideTable.Populate during INIT.
	/// </summary>
	private Card[] _cards;
	private Card[] _playlists;
	private Tab[] _tabs;
	/// <summary>
	/// Lists copied from the card database when the tables are built and passed to Populate
	/// alongside the card arrays.
	/// </summary>
	private GameInfo[] _getAllCards;
	private PlaylistInfo[] _getAllStars;

	private _COLLECTION_STATE _collectionState;
	/// <summary>
	/// _numRows is 1 or 2 depending on physical screen height; the all-star table always uses one
	/// row.
	/// </summary>
	private int _numRows;
	private int _numRowsPlaylist;
	private float _cardScale;
	private float _cardScalePlaylist;
	/// <summary>
	/// Cleared when a card zooms and set again by _onZoomComplete, so the table does not scroll
	/// under a zoomed card.
	/// </summary>
	private bool _canSlide = true;
	/// <summary>
	/// Id of the voice clip last chosen; dispose, _onEventX and _onEventPlay stop it, and
	/// _onEventCard checks whether it is still playing before starting another.
	/// </summary>
	private string _voLine;

	/// <summary>
	/// Records the visit before anything is built; _triggerEnteringVO treats a visit count of 1 as
	/// the first visit.
	/// </summary>
	public ScreenCollection(string pId, params object[] pParams) : base(pId, pParams){
		SaveManager.instance.saveData.gameData.visitCollection();
		_voLine = "WB_047_EN";
	}

	/// <summary>
	/// Stops the current voice clip and notifications, then clears references and array slots
	/// before the base dispose runs.
	/// </summary>
	public override void dispose(){
		RalnoTec.instance.sound.stopClip(_voLine);
		NotificationManager.instance.hideNotifications();
		_allMagic = null;
		_cardDB = null;
		_selectedCard = null;
		_collected = null;
		_buttonPlay = null;
		_cardTable = null;
		_playlistTable = null;
		_activeTable = null;
		_overlay1 = null;
		_black = null;
		_overlay2 = null;
		_tray = null;
		_bg = null;
		_iapBox = null;
		_getAllCards = null;
		_getAllStars = null;
		_buttonExit = null;
		for(var i = 0; i < _cards.Length; i++){ _cards[i] = null; }
		for(var i = 0; i < _playlists.Length; i++){ _playlists[i] = null; }
		for(var i = 0; i < _tabs.Length; i++) { _tabs[i] = null; }
		_cards = null;
		_playlists = null;
		_tabs = null;
		base.dispose();
	}

	/// <summary>
	/// Stores the state and runs its entry actions; INIT has none because update does the polling,
	/// and CLOSING has none here.
	/// </summary>
	private void _setState(_COLLECTION_STATE pState){
		_collectionState = pState;
		switch(_collectionState){
			case _COLLECTION_STATE.INIT:
				break;
			case _COLLECTION_STATE.OPENING:
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_close_transition_menu"));
				_enableButtons();
				_showTable(_cardTable);
				_showButton(0);
				_tween.timer(1.2f, 0f).onComplete(_triggerEnteringVO);
				break;
			case _COLLECTION_STATE.IDLE:
				_enableTabs();
				break;
		}
	}

	protected override void _openScreen(){
		// Slides the tray from two screen heights down to y 0 over 0.3 s; population only starts
		// when this completes.
		_tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("y", 0), true, "quadOut").onComplete(_onOpenComplete);
	}

	/// <summary>
	/// Entering INIT here makes update start populating only after the tray is in place.
	/// </summary>
	protected override void _onOpenComplete(params object[] pParams) {
		_setState(_COLLECTION_STATE.INIT);
		base._onOpenComplete();
	}

	protected override void _closeScreen(){
		// CLOSING stops update's polling and makes _onEventInput ignore input; _showTable(null)
		// pushes both tables away without choosing a new active one.
		_setState(_COLLECTION_STATE.CLOSING);
		_showTable(null);
		_tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H * 2.0f), true, "quadIn")
			  .onComplete(_onCloseComplete);
	}
	/// <summary>
	/// Adds a tab near the bottom of the tray, wires its click to pDelegate and leaves it disabled
	/// until the screen enables tabs.
	/// </summary>
	private void _createTab(int pIndex, string pAsset, float pX, float pGlowX, float pGlowY, WMEventDispatcher.EventDelegate pDelegate, string pText, float pTextX = 0.0f, float pTextY = 0.0f, float pTextZ = -0.02f){
		_tabs[pIndex] = _tray.addElement<Tab>(new Tab("collection", pAsset, pGlowX, pGlowY, pTextX, pTextY, _tween, "asset", "Tab_" + pAsset, "x", pX, "y", -ConstantsApp.VIEW_H * 0.85f, "z", -0.2f));
		_tabs[pIndex].setButtonScaleBase(0.49f, 0.49f, 1.0f);
		_tabs[pIndex].dispatcher.addEventListener("solterexBtnClick", pDelegate);
		_tabs[pIndex].disable();
	}
	protected override void _buildScreen(){
		// Everything is built off screen: the tray two screen heights down and, in _createTables,
		// both tables 3.5 screen heights up, so nothing shows until the open tweens run.
		_collectionState = _COLLECTION_STATE.PREINIT;
		_tray = addElement<Element>(new Element("id", "tray", "y", -ConstantsApp.VIEW_H * 2.0f));
		_bg = _tray.addElement<Element>(new Element("asset", "new_collection", "scaleX", 0.66748047f, "scaleY", 0.375f, "z", 0));
		_bg.sortingLayerName = "Background";

		_tray.addElement<Element>(new Element("asset", "new_collection_fade", "scaleX", 0.66748047f, "scaleY", 0.375f, "z", -3.0f));
		_overlay1 = _tray.addElement<Element>(new Element("asset", "OverlayBG", "scaleX", 10, "scaleY", 0.981f, "y", -ConstantsApp.VIEW_H, "z", -3.5f));
		_overlay2 = _tray.addElement<Element>(new Element("asset", "OverlayBG", "scaleX", 10, "scaleY", -1.0f, "y", ConstantsApp.VIEW_H, "z", -3.5f));
		// Sized to 1366 by 768 once this screen's own scale is divided out; starts transparent and
		// fades to 0.8 behind a zoomed card.
		_black = addElement<Element>(new Element("asset", "black", "scaleX", 1366.0f/renderable.scaleX, "scaleY", 768.0f/renderable.scaleY, "z", -3.4f));
		_black.renderable.alpha = 0f;
		// The overlays fade to 1 in _onEventCard and back to 0 in _doSelectCard.
		_overlay1.renderable.alpha = _overlay2.renderable.alpha = 0f;

		_buttonExit = _tray.addElement<ButtonBase>(new ButtonBase(_tween, "asset", "BackButtonV1", "x", -ConstantsApp.VIEW_W * 0.8f, "y", -ConstantsApp.VIEW_H * 0.85f, "z", -3.3f));
		_buttonExit.setButtonScaleBase(0.51f, 0.51f, 1.0f);
		_buttonExit.dispatcher.addEventListener("solterexBtnClick", _onEventX);

		// Index 0 shows the fortunes table and index 1 the all-star table; _showButton uses the
		// same indices.
		_tabs = new Tab[2];

		_createTab(0, "Fortunes", -ConstantsApp.VIEW_W * 0.25f, -0.03f, 0.0f, _onEventFortunes, "collection.fortunes", 0.35f, 0.11f);
		_createTab(1, "AllStar", ConstantsApp.VIEW_W * 0.25f, -0.05f, 0.0f, _onEventAllStar, "collection.allstars", 0.4f, 0.08f);

		_cardDB = SaveManager.instance.saveData.cardDatabase;
		_cards = new Card[_cardDB.numberOfGames];

		// Starts as unlocked games over total games; the tab handlers rewrite it with the counts
		// for whichever table is shown.
		_collected = _tray.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("collection.amount", 0.0f, ConstantsApp.VIEW_H * 0.95f, -0.2f, new object[]{ _cardDB.getUnlockedGames().Count, _cardDB.numberOfGames }, 0f));
		_collected.sortingLayerName = "Default";

		_createTables();

		//Debug for arcade play button
		if (ConstantsDebug.debugEnabled) {
			// Built only when debugging is enabled, which is why every other use checks
			// _buttonPlay for null; it stays disabled and grey until a card is zoomed.
			_buttonPlay = addElement<ButtonBase>(new ButtonBase(_tween, "id", "PlayButton", "x", -ConstantsApp.VIEW_W * 0.8f, "y", ConstantsApp.VIEW_H * 0.85f, "z", -4.0f));
			_buttonPlay.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "text", "PLAY", "anchor", TextAnchor.MiddleCenter, "scale", 0.7f));
			_buttonPlay.setCustomHitSize(1.0f, 0.5f, 0.0f, 0.0f);
			_buttonPlay.dispatcher.addEventListener("solterexBtnClick", _onEventPlay);
			_buttonPlay.disable();
			_buttonPlay.textColor = Color.grey;
		}

		// One shared burst animation, hidden until _doMagicBurstOnCard places it on a new card.
		_allMagic = addElement<AnimatedElement>(new AnimatedElement ("asset", "moving magic"));
		_allMagic.sortingLayerName = "Foreground";
		_allMagic.setActive(false);

		// Starts with tabs, cards, tables, exit and play buttons disabled; entering OPENING
		// re-enables them.
		_disableButtons();
	}

	/// <summary>
	/// Screen height in inches picks the row count: a 1080 px tall screen at 400 dpi gives 2.7, so
	/// one row; above 3 inches two rows are used.
	/// </summary>
	private void _createTables(){
		float sr = Screen.height / Screen.dpi;
		float imgW = 3.75f;
		float percentage = 0.25f;

		_numRows = (sr > 3f ? 2 : 1);

		var width = ConstantsApp.VIEW_W ;
		var fullWidth = 1.5707964f * width;  // Pi / 2 * VIEW_W
		var cardGap = ConstantsApp.VIEW_W * percentage;

		// 0.3 of VIEW_H is shared among the rows, so with two rows each card is half as large and
		// both rows fit the height of one.
		_cardScale = (ConstantsApp.VIEW_H * 0.3f) / _numRows;

		var cardOffset = (int)(Mathf.CeilToInt((cardGap + fullWidth) * 2.0f * _numRows/imgW*_cardScale) - _numRows);
		_getAllCards = _cardDB.getAllGames().ToArray();
		// Content length is columns times card width: 30 games in 2 rows give ceil(30 / 2) = 15
		// columns, times 3.75, times _cardScale.
		_cardTable = addElement<SlideTable>(new SlideTable(_cards.Length, cardOffset, 0f, (Mathf.Ceil(_cards.Length/(float)_numRows) * imgW * _cardScale), cardGap, width, "id", "CardTable", "z", -2.0f, "y", 0));

		_activeTable = _cardTable;

		_numRowsPlaylist = 1;
		_cardScalePlaylist = (ConstantsApp.VIEW_H * 0.3f) / _numRowsPlaylist;
		cardOffset = (int)(Mathf.CeilToInt((cardGap + fullWidth) * 2.0f * _numRowsPlaylist/imgW*_cardScalePlaylist) - _numRowsPlaylist);
		_playlists = new Card[_cardDB.getAllStars().Count];
		_getAllStars = _cardDB.getAllStars().ToArray();
		// With a single row the length is simply entries × 3.75 × _cardScalePlaylist; 8 entries at
		// a scale of 1.8 give 54.
		_playlistTable = addElement<SlideTable>(new SlideTable(_playlists.Length, cardOffset, 0.0f, (Mathf.Ceil(_playlists.Length/(float)_numRowsPlaylist) * imgW * _cardScalePlaylist), cardGap, width, "id", "PlaylistTable", "z", -2.0f, "y", 0.0f));

		// Both tables wait 3.5 screen heights up, out of view, until _showTable pulls one down.
		_cardTable.pos.y = ConstantsApp.VIEW_H * 3.5f;
		_playlistTable.pos.y = ConstantsApp.VIEW_H * 3.5f;
	}
	/// <summary>
	/// Helpers that ignore their argument and return an empty string, false and -1.
	/// </summary>
	public string EmptyString(int i){ return string.Empty; }
	public bool False(int i){ return false; }
	public int Negative1(int x){ return -1; }

	/// <summary>
	/// In INIT both tables are populated frame by frame; because of the &amp;&amp;, the all-star
	/// table is only populated on frames where the card table reports done, and OPENING starts only
	/// when both return true.
	/// </summary>
	public override void update(float dt){
		base.update(dt);
		switch(_collectionState){
			case _COLLECTION_STATE.INIT:
				if(_cardTable.Populate(_tween, _cards, _getAllCards, _numRows, _cardScale, _onEventCard, "solterexBtnClick", true, Card.TypeCard.Collection, 3.75f) &&
					_playlistTable.Populate(_tween, _playlists, _getAllStars, 1, _cardScalePlaylist, _onEventCard, "solterexBtnClick", true, Card.TypeCard.Allstar, 3.75f)){
					_setState(_COLLECTION_STATE.OPENING);
				};

				break;
			case _COLLECTION_STATE.IDLE:
				break;
		}
	}
	/// <summary>
	/// Runs 0.1 s after a card unzooms, restoring scrolling and re-enabling cards, tabs, tables and
	/// the exit button.
	/// </summary>
	protected void _onZoomComplete(params object[] pParams){
		_canSlide = true;
		_enableAllCards();
	}
	/// <summary>
	/// Input is ignored unless this screen is on top and in IDLE, so taps during population,
	/// opening or closing are dropped.
	/// </summary>
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!_isOnTop || _collectionState != _COLLECTION_STATE.IDLE){ return; }
		switch(_state){
			case SCREEN_STATE.OPEN:
				switch(pInput){
					case INPUT_TYPE.INPUT_MOUSE:
						//if mouse clicked a card that is zoomed...
						if(_selectedCard != null){
							// Every mouse phase goes to _doSelectCard while a card is zoomed; it
							// only acts on DOWN.
							_doSelectCard(pInput, pPhase, pPointer);
							break;
						}

						// if mouse is clicked and no cards where zoomed and mouse down...
						if(_canSlide && _activeTable.handleInput(pPointer)){ return; }
						
						break;
					case INPUT_TYPE.INPUT_ESCAPE:
						if(pPhase.Equals(INPUT_PHASE.DOWN)){
							if(_iapBox != null && _iapBox.handleInput(pInput, pPhase, pPointer)){ break; }//pass the event to the iap box

							// Escape first unzooms a zoomed card by sending a mouse-down with no
							// pointer; only when nothing is zoomed or boxed does it close the
							// screen like the back button.
							if( _selectedCard != null && _selectedCard.isZoomed()){
								_doSelectCard(INPUT_TYPE.INPUT_MOUSE, INPUT_PHASE.DOWN, null);
								break;
							}
							_onEventX(null);
						}
						break;
				}
				break;
		}
	}

	/// <summary>
	/// The sleeve gets the input first, and a press on the debug play button is left for that
	/// button; otherwise a DOWN flips the card face up if needed, calls zoom on its sleeve, turns
	/// its effects off, fades the dimming layers out and clears _selectedCard.
	/// </summary>
	private void _doSelectCard(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer){
		if(_selectedCard.sleeve.handleInput(pInput, pPhase, pPointer)){ return; }
		if(_buttonPlay != null && _buttonPlay.containsInput){ return; }
		
		if(pPhase.Equals(INPUT_PHASE.DOWN)){
			if(!_selectedCard.isFaceUp()){ _selectedCard.completedFlip(); }
			_selectedCard.sleeve.zoom(0, 0, -3f);
			_selectedCard.toggleEffects(false);

			_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false);
			_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false);
			_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false);
			// Cards and scrolling are restored by _onZoomComplete after this timer rather than
			// immediately.
			_tween.timer(0.1f, 0f).onComplete(_onZoomComplete);

			if(_selectedCard.info.isNew) { _doMagicBurstOnCard(_selectedCard); }

			if(_buttonPlay != null) {
				_buttonPlay.disable();
				_buttonPlay.textColor = Color.grey;
			}

			// Clearing this returns mouse input to table scrolling.
			_selectedCard = null;
		}
	}

	/// <summary>
	/// On the first visit it plays the constructor's default clip and shows the first-time note.
	/// Otherwise: newly unlocked cards outside Story5 pick one clip; else a getRandom(0, 30) result
	/// of 6 or more picks one of two clips by a coin flip; else outside Story5 the default is
	/// restored; in Story5 the previous _voLine is kept.
	/// </summary>
	private void _triggerEnteringVO(params object[] pParams){
		if(SaveManager.instance.saveData.gameData.timesCollectionVisited == 1 && !doDelete){ //first time into collection screen
			RalnoTec.instance.sound.playClip(_voLine, 1f, true);
			_showNotification ("collection.firstTime", 8.0f);

		} else {
			if( SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards > 0 && !SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5)){
				_voLine = "WB_145_EN";
			}else if(WMUtils.getRandom(0, 30) >= 6 && !doDelete) {
				_voLine = WMUtils.getRandom(-2f, 2f) <= 0 ? "PA_001_EN" : "PA_002_EN";
			}
			else if(!SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5)) { _voLine = "WB_047_EN"; }

			RalnoTec.instance.sound.playClip(_voLine, 1f, true);

		}
		
	}

	/// <summary>
	/// Hides the box, re-enabling the controls, then asks the flow to transition from this screen
	/// to screen_iap.
	/// </summary>
	private void _onEventIapAccept() {
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}
		_closeMenuBox();
		Main.dispatchFlowEvent("flow_open_transition_menu", "departureId", id, "destinationId", "screen_iap");
	}
	/// <summary>
	/// Re-enables every card and control, then hides the box.
	/// </summary>
	private void _onEventIapCancel() { 
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}
		_enableAllCards();
		_closeMenuBox();
	}
	/// <summary>
	/// Shared by the back button and escape; zeroing the newly unlocked count means the next
	/// visit's voice choice no longer sees those cards as new.
	/// </summary>
	private void _onEventX(WMEvent pEvent){
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton", 1f, true);
		SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = 0;
		RalnoTec.instance.sound.stopClip(_voLine);
		NotificationManager.instance.hideNotifications();
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", "id", "flow_close_collection"));
	}

	/// <summary>
	/// Runs when the show tween ends: enters IDLE and hides both tables' sorting layer before
	/// restoring the active one, so only the table in view renders.
	/// </summary>
	private void _onTableShown(params object[] pParams){
		_setState(_COLLECTION_STATE.IDLE);
		_cardTable.sortingLayerName = _playlistTable.sortingLayerName = "Hidden";
		_activeTable.sortingLayerName = "Default";
		_toggleEffects();
	}

	/// <summary>
	/// Makes both tables visible, shrinks them to 0.75 and sends them 2.5 screen heights up; a
	/// non-null t is snapped to 0.75 and tweened to y 0 and full scale after short delays, and its
	/// scale tween ends in _onTableShown. _activeTable switches at once, before the tween finishes.
	/// </summary>
	private void _showTable(SlideTable t){
		_cardTable.sortingLayerName = _playlistTable.sortingLayerName = "Default";
		_toggleEffects();
		var delay = 0.3f;
		_tween.tween(_cardTable.renderable, delay, WMTweener.tweenDict("scaleX", 0.75f, "scaleY", 0.75f));
		_tween.tween(_cardTable.pos, delay, WMTweener.tweenDict("y", ConstantsApp.VIEW_H * 2.5f));
		_tween.tween(_playlistTable.renderable, delay, WMTweener.tweenDict("scaleX", 0.75f, "scaleY", 0.75f));
		_tween.tween(_playlistTable.pos, delay, WMTweener.tweenDict("y", ConstantsApp.VIEW_H * 2.5f));
		if(t != null){
			t.renderable.scaleX = t.renderable.scaleY = 0.75f;
			_tween.tween(t.pos, delay, WMTweener.tweenDict("y", 0), true, "quad", 0.15f);
			_tween.tween(t.renderable, delay, WMTweener.tweenDict("scaleX", 1.0f, "scaleY", 1.0f), true, "quad", 0.2f).onComplete(_onTableShown);
			_activeTable = t;
		}
	}
	/// <summary>
	/// Only the tab at pIndex keeps its glow; the others move to the Hidden sorting layer.
	/// </summary>
	private void _showButton(int pIndex){
		for(var i = 0; i < _tabs.Length; i++){
			if(i == pIndex){
				_tabs[i].glow.sortingLayerName = "Default";
				continue;
			}
			_tabs[i].glow.sortingLayerName = "Hidden";
		}
	}
	/// <summary>
	/// Each tab handler logs the interaction with time on screen and screen id, swaps table and
	/// glow, and rewrites the counter with that table's unlocked and total counts.
	/// </summary>
	private void _onEventFortunes(WMEvent pEvent){
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}
		Debug.Log("Fortunes");
		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.CollectionTabFortunes, _timeSpentOnScreen, _id);
		_showTable(_cardTable);
		_showButton(0);
		_collected.setText(LanguageManager.instance.get("collection.amount", _cardDB.getUnlockedGames().Count, _cardDB.numberOfGames));
	}
	private void _onEventAllStar(WMEvent pEvent){
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}
		Debug.Log("All Star");
		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.CollectionTabAllstars, _timeSpentOnScreen, _id);
		_showTable(_playlistTable);
		_showButton(1);
		_collected.setText(LanguageManager.instance.get("collection.amount", _cardDB.getUnlockedAllStars().Count, _cardDB.numberOfAllstars));
	}
	/// <summary>
	/// Click handler for cards in both tables; the clicked card comes from the event's button
	/// entry. Unlocked cards, or any card when debugging, try to zoom; locked cards show a
	/// notification or, if purchasable, the purchase box.
	/// </summary>
	private void _onEventCard(WMEvent pEvent){
		if(_state != SCREEN_STATE.OPEN || !_isOnTop){return;}

		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.CollectionCard, _timeSpentOnScreen, _id);
		var card = pEvent.data["button"] as Card;

		Debug.Log("CARD: " + card.info.title + " " + card.info.unlocked + " " + card.info.isIAP);
		// Stops any scrolling momentum on the card table.
		_cardTable.velocity.x = 0.0f;

		if(ConstantsDebug.debugEnabled || card.info.unlocked != 0) {
			// When zoom returns true the card's table is frozen, the screen dims, everything else
			// is disabled and the card becomes _selectedCard; when it returns false that table is
			// re-enabled.
			if(card.sleeve.zoom(0, 0, -3f)){
				if(card.isTypeAllstar())
					_playlistTable.enabled = false;
				else if(card.isTypeCollection())
					_cardTable.enabled = false;
				_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 1.0f));
				_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 1.0f));
				_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0.8f));
				_disableOtherCards(card);
				card.disable();
				_canSlide = false;
				_selectedCard = card;
				if(_buttonPlay != null) {
					_buttonPlay.enable();
					_buttonPlay.textColor = Color.white;
				}

				if(card.info.isNew) { 
					_doMagicBurstOnCard(card);
				}

				// Only for game cards, only when _voLine is not playing, and only when
				// getRandom(0, 20) returns 5 or less, a random index picks a clip; an index of 3
				// also sets scratchedAndSniff.
				if(WMUtils.getRandom(0, 20) <= 5 && !RalnoTec.instance.sound.isPlaying(_voLine) && !card.isTypeAllstar()){
					var ind = WMUtils.getRandom(0, 3);
					if(ind == 3){
						card.scratchedAndSniff = true;
					}
					else card.scratchedAndSniff = false;
					if(!RalnoTec.instance.sound.isPlaying(_voLine)){
						// The clip id is built by appending ind to the prefix.
						_voLine = "WB_04" + ind + "_EN";
						RalnoTec.instance.sound.playClip(_voLine, 1f, true);
					}
				}

			}
			else if(card.isTypeAllstar())
				_playlistTable.enabled = true;
			else if(card.isTypeCollection())
				_cardTable.enabled = true;
			
		} else if(!ConstantsDebug.debugEnabled && card.info.unlocked == 0 && !card.info.isIAP) {
			_showNotification ("collection.lockedCard", 8.0f);
		} else if(!ConstantsDebug.debugEnabled && card.info.unlocked == 0 && card.info.isIAP) {
			card.disable();
			_disableOtherCards(card);
			_showMenuBox ("collection.lockedIAP", this, card, "collection.acceptIAP", "collecyion.cancelIAP", _onEventIapAccept, _onEventIapCancel);
		}
	}

	/// <summary>
	/// Debug launch: needs a zoomed card while the fortunes table is active, then starts that
	/// single game with the hard-mode flag set and silences voice and notifications.
	/// </summary>
	private void _onEventPlay(WMEvent pEvent){
		if(_state != SCREEN_STATE.OPEN || !_isOnTop || _selectedCard == null || !_activeTable.Equals(_cardTable)){return;}
		var arr = new GameInfo[1]{_selectedCard.info as GameInfo};
		RalnoTec.instance.setBool("bool_hard_mode", true);
		RalnoTec.instance.setObject("object_game_order", arr);
		Main.dispatchFlowEvent("flow_enter_games", "departureId", id);
		RalnoTec.instance.sound.stopClip(_voLine);
		NotificationManager.instance.hideNotifications();
	}
	/// <summary>
	/// The box is built on the first call, with its ok and cancel handlers attached then; later
	/// calls only show it again. It ends by disabling the controls and cards behind it.
	/// </summary>
	private void _showMenuBox(string pNotification, Element pScreen, Card pCard, string okayText, string declineText, System.Action okayDelegate, System.Action cancelDelegate){
		if (_iapBox == null) {
			_iapBox = pScreen.addElement<MenuBox>(new MenuBox("IAP Notification", MenuBox.MENU_TYPE.Slanted, 1f, "id", "IAP Notification", "scale", 0.5f, "z", -9f));
			 _iapBox.addOkButton (okayDelegate, 0f, 5.1f, "collection.acceptIAP", true);

			_iapBox.addCancelButton(0f, 5.1f, "collection.cancelIAP", true);
			  _iapBox.addElement<Element>(new Element("asset", "CardPacks", "y", 1.1f, "z", -0.04f, "scale", 2f));
			 _iapBox.sortingLayerName = "Foreground";
			// Escape reaches the box through _onEventInput, and this keeps escape from accepting
			// the purchase.
			_iapBox.doOkEventOnEscape = false;

			var text = _iapBox.addText("collection.lockedIAP", 0, -3f);
			text.sortingLayerName = "Mechanic";
			text.lockSortingLayer();
			_iapBox.onCancelEvent (cancelDelegate);

			_iapBox.setVisiblity(true, true);
		} else {
			_iapBox.setVisiblity(true, true);
		}

		_disableButtons();
	}
	/// <summary>
	/// Hides the box and re-enables the play button, tabs, cards, tables and exit button.
	/// </summary>
	private void _closeMenuBox(){
		_iapBox.setVisiblity(false, true);
		_enableButtons();
	}
	/// <summary>
	/// Only game cards are toggled, and null slots are skipped; the default argument turns effects
	/// off.
	/// </summary>
	private void _toggleEffects(bool show = false){
		foreach(var card in _cards){
			if(card != null){ card.toggleEffects(show); }
		}
	}
	/// <summary>
	/// Disables tabs, every card in both arrays other than pCard, both tables and the exit button;
	/// pCard itself is left as it is.
	/// </summary>
	private void _disableOtherCards(Card pCard){
		_disableTabs();
		foreach(var card in _cards){ 
			if(card != pCard) { card.disable(); }
		}
		foreach(var card in _playlists) { if(card != pCard) { card.disable(); } }

		_cardTable.enabled = _playlistTable.enabled = false;
		_buttonExit.disable();
	}
	/// <summary>
	/// Counterpart of _disableOtherCards, with no card excepted.
	/// </summary>
	private void _enableAllCards(){
		_enableTabs();
		foreach(var card in _cards) { card.enable(); }
		foreach(var card in _playlists) { card.enable(); }
		_cardTable.enabled = _playlistTable.enabled = true;
		_buttonExit.enable();
	}
	private void _showNotification(string pNotification, float pWidth){
		NotificationManager.instance.showNotification(pNotification, pWidth, 0f);
	}

	/// <summary>
	/// Restarts the burst at the card's global position in its magic color, at a random rotation
	/// and scale 0.8; does nothing if the animation or card is null.
	/// </summary>
	private void _doMagicBurstOnCard(Card pSelectedCard) {
		if(_allMagic == null) { return; }
		if(pSelectedCard == null) { return; }

		_allMagic.setActive(true);
		_allMagic.animate("burst 1", 0, 0);
		_allMagic.color = pSelectedCard.magicColor;
		_allMagic.pos.toPoint(pSelectedCard.globalPosition);
		_allMagic.renderable.rotationZ = WMUtils.getRandom(0, 360);
		_allMagic.renderable.scaleX = _allMagic.renderable.scaleY = 0.8f;
	}
	/// <summary>
	/// _disableButtons and _enableButtons add the optional debug play button to the card and tab
	/// helpers.
	/// </summary>
	private void _disableButtons(){
		if(_buttonPlay != null){
			_buttonPlay.disable();
		}
		_disableOtherCards(null);
	}
	private void _enableButtons(){
		if (_buttonPlay != null) {
			_buttonPlay.enable();
		}
		_enableAllCards();
	}
	private void _disableTabs() { for(var i = 0; i < _tabs.Length; i++) { _tabs[i].disable(); } }
	private void _enableTabs() { for(var i = 0; i < _tabs.Length; i++) { _tabs[i].enable(); } }
}
