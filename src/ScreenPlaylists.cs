/*
 * Runs the playlists screen, which switches between three sub-screens: the playlist list, the
 * all-star list and the playlist editor. They sit inside a tray tweened from y = −2 × VIEW_H to 0,
 * with two tabs on a separate tray. Opening goes through a small state machine. When the tray
 * tween finishes, the state becomes INIT, and update() polls each sub-screen's populateTable until
 * all report done. OPENING then shows the sub-screen chosen by the destinationId init key, and
 * once that show completes, IDLE enables the tabs.
 */
using UnityEngine;

public class ScreenPlaylists : ScreenBase {

	#region private members

		private Element _overlay1;
		private Element _overlay2;
		private Element _black;
		private Element _tray;
		private Element _bg;
		private Element _trayTabs;
		/// <summary>
		/// Holds two entries built in _buildScreen: index 0 is the Playlist tab and index 1 the
		/// AllStar tab, which _showButton relies on.
		/// </summary>
		private Tab[] _tabs;
		private ButtonBase _buttonExit;

		private SubScreenAllstar _screenAllstar;
		private SubScreenPlaylists _screenPlaylists;
		private SubScreenCreate _screenCreate;

		/// <summary>
		/// Comes from the "destinationId" init key. In OPENING, "screen_pl_allstar" opens the
		/// all-star sub-screen, and any other value opens the playlist sub-screen.
		/// </summary>
		private string _destinationId = string.Empty;

		private _PLAYLIST_STATE _playlistState;
	#endregion

	#region MY CODE

	/// <summary>
	/// Holds the id of the voice clip last chosen, so the tab and create handlers can stop that
	/// clip when the view changes.
	/// </summary>
	private string _voLine;
	public string voLine{
		get { return _voLine; }
		set { _voLine = value; }
	}

	private enum ScreenPlaylistState{
		None,
		Playlist,
		Allstar,
		Create
	}

	private enum TabState{
		None,
		Hidden,
		Showing
	}

	private enum _PLAYLIST_STATE{
		PREINIT,
		INIT,
		OPENING,
		IDLE,
		CLOSING
	}

	/// <summary>
	/// Starts at None, the enum default, so the first _setScreenPlaylistState call always passes
	/// its same-state check.
	/// </summary>
	private ScreenPlaylistState _statePlaylist;
	/// <summary>
	/// Also starts at None, so the first _showTabs or _hideTabs call always runs.
	/// </summary>
	private TabState _stateTabs;

	#endregion

	public ScreenPlaylists(string pId, params object[] pParams) : base(pId, pParams) {
		SaveManager.instance.saveData.gameData.visitAllstars();
		SaveManager.instance.saveData.gameData.visitPlaylists();
		_voLine = "WB_048_EN";
	}
	protected override void _init(WMDictionary<string, object> pDict) {
		base._init(pDict);

		if (pDict.ContainsKey("destinationId")) {
			_destinationId = pDict["destinationId"].ToString();
		}
		Debug.Log(_destinationId);
	}

	public override void dispose() {
		_overlay1 = null;
		_overlay2 = null;
		_black = null;
		_tray = null;
		_bg = null;

		_screenAllstar = null;
		_screenPlaylists = null;
		_screenCreate = null;
		
		_trayTabs = null;
		_destinationId = null;

		_buttonExit = null;

		for (int i = 0; i < _tabs.Length; i++) {
			_tabs[i] = null;
		}
		_tabs = null;

		base.dispose();
	}

	#region state functions

	private void _setState(_PLAYLIST_STATE pState) {
		_playlistState = pState;

		switch (_playlistState) {
			case _PLAYLIST_STATE.PREINIT: break;

			case _PLAYLIST_STATE.INIT: break;

			case _PLAYLIST_STATE.OPENING: {
				// The opening voice line is scheduled through a 1.2 timer, independently of the
				// sub-screen show below.
				_tween.timer(1.2f, 0).onComplete(_openingVoLine);

				switch (_destinationId) {
					case "screen_pl_allstar": {
						// Only the shown sub-screen gets _onShowComplete, which moves the state on
						// to IDLE. A pTriggerRebuild of false is passed to the playlist
						// sub-screen, whose tables INIT has already populated.
						_setScreenPlaylistState(ScreenPlaylistState.Allstar, _onShowComplete, null, false);
					} break;
					default: {
						_setScreenPlaylistState(ScreenPlaylistState.Playlist, _onShowComplete, null, false);
					} break;
				}

				RalnoTec.instance.dispatcher.dispatchEvent(
					WMEvent.EventWithKeysAndObjects("event_close_transition_menu"));

			} break;

			case _PLAYLIST_STATE.IDLE: {
				_enableTabs();
			} break;

			case _PLAYLIST_STATE.CLOSING: {
			} break;
		} // switch state
	} // _setState

	private void _onShowComplete(params object[] pParams) {
		_setState(_PLAYLIST_STATE.IDLE);
	}

	// OPENING VO LINE
	private void _openingVoLine(params object[] pParams) {
		
		// Compares against exactly 1, so the first-visit line and notification play only when the
		// saved visit count is 1. Otherwise, a roll from getRandom(0, 40) at or below 12 plays a
		// different line.
		if(SaveManager.instance.saveData.gameData.timesPlaylistsVisited == 1){
			_voLine = "WB_048_EN";
			RalnoTec.instance.sound.playClip(_voLine, 1f, true, false, false, 1f);


			NotificationManager.instance.showNotification("notification.firstTimePlaylist", 8f, 0f, null, true);

		}else if(WMUtils.getRandom(0, 40) <= 12){
			_voLine = "SB_004_EN";
			RalnoTec.instance.sound.playClip(_voLine, 1f, true, false, false, 1f);
		}
	}

	protected override void _openScreen() {
		_tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("y", 0), 
						true, "quadOut", 0, "def")
			.onComplete(_onOpenComplete);

		_showTabs();
	}

	protected override void _onOpenComplete(params object[] pParams) {
		// INIT is entered only after the tray has finished moving in; update() then starts polling
		// populateTable.
		_setState(_PLAYLIST_STATE.INIT);

		base._onOpenComplete();
	}

	protected override void _closeScreen() {
		_tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H * 2), 
						true, "quadIn", 0, "def")
						.onComplete(_onCloseComplete);

		// Hides every sub-screen so whichever is active slides away along with the tray; the editor
		// only when shown, since its hide clears the active playlist that Play has just set.
		if (_screenCreate.isShowing()) _screenCreate.hide();
		_screenAllstar.hide();
		_screenPlaylists.hide();

		_hideTabs();
	}

	private void _setScreenPlaylistState(ScreenPlaylistState pState,
		WMTweenDef.TweenCompleteDelegate pDelegateShow = null, 
		WMTweenDef.TweenCompleteDelegate pDelegateHide = null, bool pTriggerRebuild = true) 
	{
		// Requesting the current view returns at once, so neither delegate is called and no tween
		// starts; clicking the tab that is already active does nothing.
		if (_statePlaylist.Equals(pState)) { return; }

		_statePlaylist = pState;

		switch (_statePlaylist) {
			case ScreenPlaylistState.Allstar: {
				// Each case shows one sub-screen and hides the other two. The show delegate is
				// attached only to the shown one, and the hide delegate to each hidden one.
				_screenAllstar.show(pDelegateShow);
				_screenCreate.hide(pDelegateHide);
				_screenPlaylists.hide(pDelegateHide);

				_showTabs();
				_showButton(1);

				_enableButtons();
			} break;

			case ScreenPlaylistState.Create: {
				_screenAllstar.hide(pDelegateHide);
				_screenCreate.show(pDelegateShow);
				_screenPlaylists.hide(pDelegateHide);

				_hideTabs();

				_enableButtons();
			} break;

			case ScreenPlaylistState.Playlist: {
				_screenAllstar.hide(pDelegateHide);
				_screenCreate.hide(pDelegateHide);
				_screenPlaylists.show(pDelegateShow, pTriggerRebuild);

				_showTabs();
				_showButton(0);

				_enableButtons();

			} break;
		} // switch
	} // _setScreenPlaylistState

	#endregion state functions

	protected override void _buildScreen() {
		_playlistState = _PLAYLIST_STATE.PREINIT;

		_tray = addElement<Element>(new Element(new object[]{"id", "tray", "y", -ConstantsApp.VIEW_H * 2}));
		_trayTabs = addElement<Element>(new Element(new object[]{"id", "trayTabs", "y", -ConstantsApp.VIEW_H * 2.5f}));

		_bg = _tray.addElement<Element>(new Element(new object[]{"asset", "new_playlist", "scaleX", 0.66748047f, "scaleY", 576f/1536f, "z", 0}));
		_bg.sortingLayerName = "Background";

		_overlay1 = _tray.addElement<Element>(new Element(new object[]{"asset", "OverlayBG", 
			"scaleX", 10, "scaleY", 0.981f, "y", -ConstantsApp.VIEW_H, "z", -3.5f}));
		_overlay2 = _tray.addElement<Element>(new Element(new object[]{"asset", "OverlayBG",
			"scaleX", 10,"scaleY", -1f, "y", ConstantsApp.VIEW_H, "z", -3.5f}));

		// The scale divides by the screen renderable's own scale: with a screen scaleX of 2, the
		// black element gets 1366 / 2 = 683.
		_black = addElement<Element>(new Element(new object[]{"asset", "black", 
			"scaleX", 1366f/renderable.scaleX, "scaleY", 768f/renderable.scaleY, "z", -3.4f}));

		// The black layer and both overlays start transparent until _onOverlayOn fades them in.
		_black.renderable.alpha = 0;
		_overlay1.renderable.alpha = 0;
		_overlay2.renderable.alpha = 0;

		_buttonExit = _tray.addElement<ButtonBase>(new ButtonBase(_tween,
			new object[]{"asset", "BackButtonV1", "x", -ConstantsApp.VIEW_W*0.8f, "y", -ConstantsApp.VIEW_H*0.8f, "z", -0.2f}));
		_buttonExit.setButtonScaleBase(0.51f, 0.51f);
		_buttonExit.dispatcher.addEventListener("solterexBtnClick", _onEventX);

		// Each sub-screen receives this screen's methods as callbacks. The editor gets
		// _onEventPlaylists to return to the list, and the playlist list gets
		// _onEventCreatePlaylists to open the editor. All three can lock or unlock buttons, toggle
		// overlays and log interactions.
		_screenCreate = addElement<SubScreenCreate>(new SubScreenCreate(_onEventPlaylists, _disableButtons, _enableButtons, _onOverlayOn, _onOverlayOff, _logUIInteraction,
			_tween, new object[]{"id", "subScreenCreate"}));

		_screenPlaylists = addElement<SubScreenPlaylists>(new SubScreenPlaylists(_onEventCreatePlaylists, _disableButtons, _enableButtons, _onOverlayOn, _onOverlayOff, _logUIInteraction,
			_tween, new object[]{"id", "subScreenPlaylists"}));

		_screenAllstar = addElement<SubScreenAllstar>(new SubScreenAllstar(_disableButtons, _enableButtons, _onOverlayOn, _onOverlayOff, _logUIInteraction,
			_tween, new object[]{"id", "subScreenAllstar"}));

		_tabs = new Tab[2];
		// The Playlist tab passes a pScale of 0.9, giving a base scale of 0.5 × 0.9 = 0.45; the
		// AllStar tab keeps the default 1, for 0.5.
		_createTab (0, "Playlist", -ConstantsApp.VIEW_W*0.3f, -0.08f, 0f, 0.73f, 0.06f, _onEventPlaylistTab, 0.9f);
		_createTab (1, "AllStar", ConstantsApp.VIEW_W*0.3f, -0.03f, 0, 0.38f, 0.09f, _onEventAllstarTab);
	} // _buildScreen

	private void _createTab(int pIndex, string pAsset, float pX, float pGlowX, float pGlowY, 
							float pTextX, float pTextY, WMEventDispatcher.EventDelegate pDelegate, float pScale = 1) {
		
		_tabs[pIndex] = _trayTabs.addElement<Tab>(new Tab("playlist", pAsset, pGlowX, pGlowY, pTextX, pTextY, _tween, new object[]{
			"asset", "Tab_" + pAsset, "x", pX, "y", -ConstantsApp.VIEW_H*0.8f, "z", -0.2f}));
		
		_tabs[pIndex].setButtonScaleBase(0.5f*pScale, 0.5f*pScale);
		_tabs[pIndex].dispatcher.addEventListener("solterexBtnClick", pDelegate);

		// Tabs start disabled until _enableTabs runs, which happens on every view switch through
		// _enableButtons and on entering IDLE.
		_tabs[pIndex].disable();
	}

	private void _disableTabs() {
		for (int i = 0; i < _tabs.Length; i++) {
			_tabs[i].disable();
		}
	}

	private void _enableTabs() {
		for (int i = 0; i < _tabs.Length; i++) {
			_tabs[i].enable();
		}
	}

	/* Disables Allstar buttons, Card Pool buttons, and playlist buttons */
	private void _disableButtons() {
		_disableTabs();

		_buttonExit.disable();
	}

	/* Enables Allstar buttons, Card Pool buttons, and playlist buttons */
	private void _enableButtons() {
		_enableTabs();

		_buttonExit.enable();
	}

	public override void update(float dt) {
		base.update(dt);

		switch (_playlistState) {
			case _PLAYLIST_STATE.INIT: {
				// Polled every frame. The && stops at the first populateTable that returns false,
				// so OPENING starts only on a frame where all three return true in one pass.
				if (_screenCreate.populateTable() &&
					_screenAllstar.populateTable() &&
					_screenPlaylists.populateTable()) {
					_setState(_PLAYLIST_STATE.OPENING);
				}
			} break;

			case _PLAYLIST_STATE.IDLE: {
				//checks if playlist is refreshing, then populates table
				if (_screenPlaylists.isRefreshing()) {
					_screenPlaylists.populateTable();
				}
			} break;
		}
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_isOnTop) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		switch (pInput) {
			case INPUT_TYPE.INPUT_MOUSE: {
				// Pointer input goes only to the sub-screen for the current view; the others never
				// see it.
				switch (_statePlaylist) {
					case ScreenPlaylistState.Allstar: {
						_screenAllstar.handleInput(pInput, pPhase, pPointer);
					} break;

					case ScreenPlaylistState.Create: {
						_screenCreate.handleInput(pInput, pPhase, pPointer);
					} break;

					case ScreenPlaylistState.Playlist: {
						_screenPlaylists.handleInput(pInput, pPhase, pPointer);
					} break;
				}
			} break;

			case INPUT_TYPE.INPUT_ESCAPE: {
				if (pPhase.Equals(INPUT_PHASE.DOWN)) {
					// Escape is offered to each sub-screen's open menus in this order, and the
					// first that consumes it ends handling. Only when none does, Escape acts as
					// the exit button.
					if (_screenCreate.menusHandleInput(pInput, pPhase, pPointer)) { return; }
					if (_screenPlaylists.menusHandleInput(pInput, pPhase, pPointer)) { return; }
					if (_screenAllstar.menusHandleInput(pInput, pPhase, pPointer)) { return; }

					_onEventX(null);
				}
			} break;
		}
	} // _onEventInput

	private void _onEventX(WMEvent pEvent) {

		if (_state != SCREEN_STATE.OPEN || !_isOnTop) { return; }
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton", 1f, true, false, false, 1f);

		// The newly unlocked counter is cleared on every exit attempt, even in the editor, where
		// exit only opens a menu.
		SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = 0; 


		switch (_statePlaylist) {
			case ScreenPlaylistState.Create: {
				// In the editor, exit asks the editor to show its exit menu rather than closing
				// the screen.
				_screenCreate.displayExitMenu();
			} break;

			default: {
				Main.dispatchFlowEvent("flow_close_playlist");
			} break;
		}
	} // _onEventX

	private void _showButton(int pIndex) {
		
		for (int i = 0; i < _tabs.Length; i++) {
			// Only the selected tab's glow stays on the Default sorting layer; the others are
			// moved to Hidden.
			if(i == pIndex)
				_tabs[i].glow.sortingLayerName = "Default";
			else
				_tabs[i].glow.sortingLayerName = "Hidden";
		}
	}

	private void _onEventPlaylistTab(WMEvent pEvent) {
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) { return; }

		_logUIInteraction(DeltaDNAManager.UIName.PlaylistTabFortunes);
		_setScreenPlaylistState(ScreenPlaylistState.Playlist, null, null, true);

		RalnoTec.instance.sound.stopClip(_voLine);
	}

	private void _onEventAllstarTab(WMEvent pEvent) {
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) { return; }

		_logUIInteraction(DeltaDNAManager.UIName.PlaylistTabAllstars);
		_setScreenPlaylistState(ScreenPlaylistState.Allstar, null, null, true);

		RalnoTec.instance.sound.stopClip(_voLine);
	}

	private void _onEventCreatePlaylists(params object[] pParams) {
		_setScreenPlaylistState(ScreenPlaylistState.Create);
		// Needs at least one parameter; its string form is stored as the editor's logString.
		_screenCreate.logString = pParams[0].ToString();
		Debug.Log(_screenCreate.logString);

		RalnoTec.instance.sound.stopClip(_voLine);
	}
	
	private void _onEventPlaylists() {
		_setScreenPlaylistState(ScreenPlaylistState.Playlist);
	}
	
	private void _onOverlayOn() {
		// Fades both overlays to alpha 1 and the black layer to 0.8 over 0.5; _onOverlayOff takes
		// all three back to 0.
		_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 1f), true, "quad", 0, "def");
		_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 1f), true, "quad", 0, "def");

		_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0.8f), true, "quad", 0, "def");
	}
	
	private void _onOverlayOff() {
		_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false, "quad", 0, "def");
		_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false, "quad", 0, "def");

		_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0f), false, "quad", 0, "def");
	}

	private void _showTabs() {
		if (!_areTabsShowing()) {
			// Before moving in, the tab tray is snapped to y = −3 × VIEW_H at scale 0.75, further
			// out than its hidden spot at −2.5 × VIEW_H. It is then tweened to y 0 and scale 1.
			_trayTabs.pos.y = -ConstantsApp.VIEW_H*3;
			_trayTabs.renderable.scaleX = _trayTabs.renderable.scaleY = 0.75f;
			_tween.tween(_trayTabs.pos, 0.3f, WMTweener.tweenDict("y", 0), 
				true, "quad", 0.15f, "def");
			_tween.tween(_trayTabs.renderable, 0.3f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f), 
				true, "quad", 0.2f, "def");
			
			_stateTabs = TabState.Showing;
		}
	}
	
	private void _hideTabs() {
		if (!_areTabsHidden()) {
			_tween.tween(_trayTabs.renderable, 0.3f, WMTweener.tweenDict("scaleX", 0.75f, "scaleY", 0.75f), 
				true, "quad", 0, "def");
			// Hiding returns the tab tray to y = −2.5 × VIEW_H, the position _buildScreen first
			// gave it.
			_tween.tween(_trayTabs.pos, 0.3f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H*2.5f), 
				true, "quad", 0, "def");

			_stateTabs = TabState.Hidden;
		}
	}

	protected bool _areTabsShowing() {
		return _stateTabs.Equals(TabState.Showing);
	}

	protected bool _areTabsHidden() {
		return _stateTabs.Equals(TabState.Hidden);
	}

	// LOG UI INTERACTION WITH DELTA DNA API
	private void _logUIInteraction(params object[] pParams) {
		// The first parameter must be a boxed DeltaDNAManager.UIName, or the cast fails. The time
		// spent on this screen and its id are logged with it.
		DeltaDNAManager.UIName uiName = (DeltaDNAManager.UIName)pParams[0];
		DeltaDNAManager.instance.logUIInteraction(uiName, _timeSpentOnScreen, _id);
	}
} // ScreenPlaylists
