/*
 * Runs the hub menu screen, from which the player starts a play with the machine or moves to the
 * playlists, collection, in-app purchase, settings, leaderboard and daily screens. Building
 * happens in stages: the constructor refreshes unlocks and blocks input, `_buildScreen` adds
 * notifications and fade layers, `_addCharacters` places buttons and props by story state, and
 * `_onOpenComplete` re-enables input after a short timer and advances the tutorial. Every click
 * handler shares one guard on screen state, top position, scrolling and `_inputEnabled`, and most
 * clear `_inputEnabled` so a second tap cannot start a second transition. Horizontal drags move
 * the world camera, which `update` clamps and damps each frame.
 */
using UnityEngine;

public class ScreenBatchSelect : ScreenScene
{
	private CollectionButton _collectionButton;
	private CollectionBookButton _collectionBookButton;
	private PlaylistsButton _playlistsButton;
	protected DailyButton _dailyButton;
	protected IAPButton _iap;
	protected Element _black;
	protected Element _overlay1;
	protected Element _overlay2;	
	private Element _transition;

	protected WumboziMachine _wumboziMachine;

	/// <summary>
	/// Cleared on a first-time play so the intro overlays cannot be scrolled away; all other runs
	/// allow horizontal camera drags.
	/// </summary>
	private bool _scrollingEnabled = true;

	public ScreenBatchSelect(string pId, params object[] pParams) : base(pId,  pParams)
	{

        // Unlocks are checked before any button exists, so the lock flags read later in
        // `_addCharacters` are already current.
        SaveManager.instance.saveData.gameData.checkForUnlocks();

        // Input stays blocked until the half-second timer from `_onOpenComplete` or the
        // "event_enable_input_menu" event sets it back to true.
        _inputEnabled = false;
		
	}
	
	public override void dispose()
	{
		// The camera is reset before references are dropped, so the next screen does not inherit
		// this screen's scroll position or zoom.
		ViewManager.instance.worldCamera.reset();

		{
			_collectionButton = null;
			_collectionBookButton = null;
			_playlistsButton = null;
			_dailyButton = null;
			_iap = null;
			
			_black = null;
			_overlay1 = null;
			_overlay2 = null;	
			_transition = null;
			_wumboziMachine = null;
		}
		
		base.dispose();
	}
	
	protected override void _buildScreen()
	{
        _isFirstTime = SaveManager.instance.saveData.gameData.firstTimePlay;

        if (_isFirstTime)
        {
            _scrollingEnabled = false;
        }

        // The store notice is queued when the Story5 play count is a multiple of 10, so counts 0,
        // 10 and 20 qualify but 7 does not. It is queued before `_showNotifications` runs, so it
        // appears in this same build.
        if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5) && (SaveManager.instance.saveData.gameData.timesPlayedInStory5 % 10 == 0))
        {
            SaveManager.instance.saveData.gameData.addNotification(LanguageManager.instance.get("notification.store"), 7);
        }

        // The base build runs before the overlay and black elements are added, so they are created
        // on top of whatever the base screen sets up.
        base._buildScreen();

        _showNotifications();

		RalnoTec.instance.setBool("bool_static_mode", false);
		
		_overlay1 = addElement<Element>(new Element(
		"asset",	"OverlayBG",
		"scaleX",	10,
		"scaleY",	0.9810F,
		"y",		-ConstantsApp.VIEW_H,
		"z",		-3.5F));
		
		_overlay2 = addElement<Element>(new Element(
		"asset",	"OverlayBG",
		"scaleX",	10,
		"scaleY",	-1,
		"y",		 ConstantsApp.VIEW_H,
		"z",		-3.5F));

		
		// Each size is divided by the screen's own scale so the black rectangle keeps a fixed 1366
		// by 768 size in world units. For example, a renderable scaleX of 2 gives a child scaleX
		// of 683.
		_black = addElement<Element>(new Element(
		"asset",	"black",
		"scaleX",	1366f / renderable.scaleX,
		"scaleY",	768f / renderable.scaleY,
		"z",		-3.4F));
	
		
		// All three layers start invisible; `_fadeBlackIn` raises them to full and 0.8 alpha and
		// `_fadeBlackOut` returns them to 0.
		_black.renderable.alpha = 0;
		_overlay1.renderable.alpha = 0;
		_overlay2.renderable.alpha = 0; 
		
		_overlay1.sortingLayerName = "TimerBar";
		_overlay2.sortingLayerName = "TimerBar";

        // Two copies of the intro overlay are placed at x -5.12 and 5.12, the second mirrored by
        // scaleX -1, so together they frame both sides on a first play.
        if (_isFirstTime)
        {
            Element _overlayA = _fg.addElement<Element>(new Element(
                "asset", "intro_overlay",
                "scaleX", 1, "scaleY", 0.75f, "x", -5.12f, "z", -3f));
            _overlayA.sortingLayerName = "Foreground";
            _overlayA.lockSortingLayer();
            _overlayA.sortingOrder = 10;
            _overlayA = _fg.addElement<Element>(new Element(
                "asset", "intro_overlay",
                "scaleX", -1, "scaleY", 0.75f, "x", 5.12f, "z", -3f));
            _overlayA.sortingLayerName = "Foreground";
            _overlayA.lockSortingLayer();
            _overlayA.sortingOrder = 10;
        }
    }

    protected override void _onOpenComplete(params object[] pParams)
	{
		// After half a second, input is allowed again. Until then, taps during the opening
		// animation are ignored.
		_tween.timer(.5f, 0).onComplete(_onEnableInputTimer);

        WMUpsightLogger.logHubScreen();

        TutorialState _ts = SaveManager.instance.saveData.tutorialData.tutorialState;

        // Only these four tutorial steps advance by one when the hub opens; any other tutorial
        // state is left unchanged.
        switch (_ts)
        {
            case TutorialState.FTUE02:
                SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE03);
                break;
            case TutorialState.FTUE08:
                SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE09);                
                break;
            case TutorialState.FTUE14:
                SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE15);
                break;
            case TutorialState.FTUE18:
                SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE19);
                break;
        }

		if( SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3A) || 
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3B) || 
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3C) ||
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5))
        {
            // The voice clip plays only in stories 3A, 3B, 3C and 5, while fewer than two allstars
            // are unlocked and at least one newly unlocked card is waiting. `_onEventStart` resets
            // that card count, so the clip does not repeat on the next return.
            if (SaveManager.instance.saveData.cardDatabase.numberOfLockedNonIAPGames >= 0) {
                if (SaveManager.instance.saveData.cardDatabase.numberOfUnlockedAllstars < 2) {
                    if (SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards > 0) {
                        RalnoTec.instance.sound.playClip("WB_146_EN", 1, true, false, false, 1f);
                    }
                }
            }
		}

        base._onOpenComplete(pParams);
	}

	protected override void _addCharacters()
	{
		base._addCharacters();
		
		// The machine is created disabled and its sub-buttons are added first. Its main delegate
		// is set and it is enabled only after the daily button and the listeners exist.
		_wumboziMachine = _default.addElement<WumboziMachine>(new WumboziMachine(_tween,
		"id",	"WumboziMachine",
		"x",	0.2f,
		"y",	-0.5f,
		"z",	-0.2f,
		"scale",0.4f));
		
		_wumboziMachine.addSubButtons();
		_wumboziMachine.shakeActive = false;
		_wumboziMachine.disable();

        // The daily state is refreshed before the daily button is built, so the button is created
        // from the current state.
        SaveManager.instance.saveData.gameData.checkDaily();

        // Story4 moves the daily button to the upper right at (4.79, 2.62); every other story puts
        // it lower at (4.42, -1.34).
        switch(_storyState)
        {
            case StoryState.Story4:
                _dailyButton = _fg.addElement<DailyButton>(new DailyButton(_tween,
                    "id", "DailyRetentionButton",
                    "x", 4.79f,
                    "y", 2.62f,
                    "z", -4f,
                    "animation", "MenuItems_Daily",
                    "offsetY", -0.56f));
                break;
            default:
                _dailyButton = _fg.addElement<DailyButton>(new DailyButton(_tween,
                    "id", "DailyRetentionButton",
                    "x", 4.42f,
                    "y", -1.34f,
                    "z", -4f,
                    "animation", "MenuItems_Daily",
                    "offsetY", -0.56f));
                break;
        }
        
        _settings.dispatcher.addEventListener("solterexBtnClick", _onEventOptions);
        _leaderboard.dispatcher.addEventListener("solterexBtnClick", _onEventLeaderboard);
        _dailyButton.dispatcher.addEventListener("solterexBtnClick", _onEventDaily);

        _wumboziMachine.shakeActive = true;
		_wumboziMachine.setMainDelegate(_onEventStart);
		_wumboziMachine.enable();
		
		_playlistsButton = _mg1.addElement<PlaylistsButton>(new PlaylistsButton(_tween, _showPlaylistTitle,
		"id",		"PatrickButton",
		"x",		-2.15f,
	    "y",		1.73f,
		"z",		-0.3f,
		"animation","MenuItems_Patrick"));
		
		// A negative X base scale mirrors the button horizontally while keeping it at 0.75 size.
		_playlistsButton.setButtonScaleBase(-0.75f, 0.75f, 1);
		_playlistsButton.dispatcher.addEventListener("solterexBtnClick", _onEventPlaylist);
		_checkIfShouldDisable(_playlistsButton);

        _collectionButton = _mg1.addElement<CollectionButton>(new CollectionButton(_tween, _showCollectionTitle,
		"id",		"SpongeBobButton",
		"x",		3f,
		"y",		1.89f,
		"z",		-0.4f,
		"animation","MenuItems_SpongeBob"));

        _collectionButton.setButtonScaleBase(-0.75f, 0.75f, 1);
        _collectionButton.dispatcher.addEventListener("solterexBtnClick", _onEventCollection);
		_checkIfShouldDisable(_collectionButton);

        _iap = _fg.addElement<IAPButton>(new IAPButton(_tween, _showIAPTitle,
		"id",		"IAPButton",
		"x",		-3.98f,
	    "y",		2.98f,
		"z",		-0.5f,
		"animation","MenuItems_IAP"));
		
		_iap.setButtonScaleBase(0.8f, 0.8f, 1);
		_iap.dispatcher.addEventListener("solterexBtnClick", _onEventIAP);
		_checkIfShouldDisable(_iap);

		// One variable is reused for both props: Story2 and Story5 get only the first prop,
		// Story3A to 3C get both, and other stories get neither.
		AnimatedButton prop = null;
		
		switch(_storyState)
		{
			case StoryState.Story3A:
			case StoryState.Story3B:
			case StoryState.Story3C:
                prop = _mg2.addElement<Krabs>(new Krabs(_tween,
                "id", "Krabs",
                "animation", "MrKrabs",
                "x", 6.66f,
                "y", 2f));
                // In the Story3 states the first prop is mirrored and moved in to x 6.66. The
                // Story2 and Story5 version keeps its default facing at x 7.5.
                prop.setButtonScaleBase(-1, 1, 1);
				prop.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(prop);
                break;
			case StoryState.Story2:
            case StoryState.Story5:
                prop = _mg2.addElement<Krabs>(new Krabs(_tween,
                "id", "Krabs",
                "animation", "MrKrabs",
                "x", 7.5f,
                "y", 2f));
                prop.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(prop);
                break;
        }
		
		Element currencyLabel;
			switch(_storyState)
			{
				case StoryState.Story3A:
				case StoryState.Story3B:
				case StoryState.Story3C:
                    prop = _mg2.addElement<Plankton>(new Plankton(_tween,
                    "id", "Plankton",
                    "animation", "PlanktonMoney",
                    "x", -9.06f,
                    "y", 3.4f));
                    prop.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                    _checkIfShouldDisable(prop);

                    // The currency label is a child of the second prop. It uses the "EN" asset
                    // only for English; every other language falls back to the "DE" asset.
                    currencyLabel = prop.addElement<Element>(new Element(
                        "asset", LanguageManager.instance.getLanguage().Equals("EN") ? "currency_EN" : "currency_DE",
                        "y", -1.05f));
                    currencyLabel.sortingLayerName = "Midground 1";
                    currencyLabel.lockSortingLayer();
                    break;
			}

		// These lock checks run after `_checkIfShouldDisable` and so override it. While the
		// collection is locked, the IAP button is also disabled and hidden.
		if (!SaveManager.instance.saveData.gameData.isCollectionUnlocked)
		{
			_collectionButton.disable();
			_iap.disable();
			_iap.setActive(false);
		}
		
		if (!SaveManager.instance.saveData.gameData.arePlaylistsUnlocked)
		{
			_playlistsButton.disable();
		}
		
		if (!SaveManager.instance.saveData.gameData.isDailyUnlocked)
		{
			_dailyButton.disable();
		}
		
	}

	public override void update(float dt)
	{
		// The camera is moved only while this screen is on top or is being deleted; when it is
		// covered by another screen it stays frozen.
		if (!_isOnTop && !_doDelete) return;
		
		_worldCamera.updatePositionFromVelocity(dt);
		// Limits
		if (_worldCamera.renderable.x > _limit / 2 - ConstantsApp.VIEW_W)
		{
			_worldCamera.renderable.x = _limit / 2 - ConstantsApp.VIEW_W;
		}
		else if (_worldCamera.renderable.x < -_limit / 2 + ConstantsApp.VIEW_W)
		{
			_worldCamera.renderable.x = -_limit / 2 + ConstantsApp.VIEW_W;
		}		
		// Adding −0.1 × velocity scales the velocity by 0.9 on each call, so a flick slows down
		// over frames. The damping is per frame and does not depend on dt.
		_worldCamera.velocity.addPoint(_worldCamera.velocity.multiplyCopy(-0.1f));

		base.update(dt);
	}
	
	protected override void _addProps()
	{
		base._addProps();
	}

	protected override void _addEventListeners()
	{
		
		base._addEventListeners();

		// These two global listeners are added here and removed in `_removeEventListeners` with
		// the same handler pairs, so a disposed screen stops receiving machine and input events.
		RalnoTec.instance.dispatcher.addEventListener("event_wumbozi_machine", _onEventWumboziMachine);
		RalnoTec.instance.dispatcher.addEventListener("event_enable_input_menu", _onEnableInput);
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		RalnoTec.instance.dispatcher.removeEventListener("event_wumbozi_machine", _onEventWumboziMachine);
		RalnoTec.instance.dispatcher.removeEventListener("event_enable_input_menu", _onEnableInput);
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
        if (!_isOnTop) return;

        switch(_state)
		{
			case SCREEN_STATE.OPEN:
				
				switch(pInput)
				{
					case INPUT_TYPE.INPUT_MOUSE:
					// A held pointer swiping left or right pushes the camera opposite to the
					// finger at 0.05 × delta. `_isScrolling` stays true until release, and every
					// click handler rejects clicks while it is set, so a drag ending over a button
					// does not count as a tap.
					if (_scrollingEnabled) 
					{
						if (pPointer.down)
						{
							switch (pPointer.swipe)
							{
								case POINTER_SWIPE.LEFT:
								case POINTER_SWIPE.RIGHT:
									_isScrolling = true;
									_worldCamera.velocity.x -= pPointer.deltaPos.x*0.05f;
									break;
							}
						}
						else{
							_isScrolling = false;
						}
					}
					break;
					case INPUT_TYPE.INPUT_ESCAPE:
					// Escape acts only on its down phase, so one key press sends one transition
					// back to the splash screen.
					if(pPhase.Equals(INPUT_PHASE.DOWN))
					{
						Main.dispatchFlowEvent("flow_open_transition_menu",
						"departureId",		"screen_batch_select",
						"destinationId",	"screen_splash");
					}
					break;
				}
				
				break;
		}
	}
	
	private void _onEventOptions(WMEvent pEvent)
	{
		// This guard is shared by every click handler: the screen must be open, on top, not
		// scrolling and accepting input.
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;
		_settings.handleClick(pEvent);
		_inputEnabled = false;
        DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Settings, _timeSpentOnScreen, "Menu");
    }

	private void _onEventLeaderboard(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;

		_leaderboard.handleClick(pEvent);
        _inputEnabled = false;
        RalnoTec.instance.sound.playClip("sbmg_leaderboardv1", 1, true, false, false, 1f);
        DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Leaderboard, _timeSpentOnScreen, "Menu");
    }

    private void _onEventDaily(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;

        _dailyButton.handleClick(pEvent);
        _inputEnabled = false;
        DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.DailyBonus, _timeSpentOnScreen, "Menu");
    }

    private void _onEventPlaylist(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;
		// The zoom, sound and input lock happen only when playlists are unlocked. `handleClick` is
		// still called in either case, so the button itself reacts to a locked tap.
		if (SaveManager.instance.saveData.gameData.arePlaylistsUnlocked)
		{
			_setCameraView(_playlistsButton.pos.x, 0.5f, 1.2f, 0.6f);
			_inputEnabled = false;
			
			RalnoTec.instance.sound.playClip("sbmg_playbuttonv1", 0.7f, true, false, false, 1f);
		}
		_playlistsButton.handleClick(pEvent);
		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Playlists, _timeSpentOnScreen, "Menu");
    }

    private void _onEventIAP(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;
		_setCameraView(_iap.pos.x, 0.5f, 1.2f, 0.6f);
	
		_iap.handleClick(pEvent);
		
		_inputEnabled = false;
		
		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Iap, _timeSpentOnScreen, "Menu");
		RalnoTec.instance.sound.playClip("sbmg_playbuttonv1", 0.7f, true, false, false, 1f);
    }
    
	private void _onEventCollection(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;
		
		Debug.Log("STORY: " + SaveManager.instance.saveData.storyData.storyState);
		
		// The zoom, log and sound happen only in story states 3A to 5. In earlier states the click
		// still reaches the button but input stays enabled.
		if( SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3A) || 
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3B) || 
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3C) || 
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4) ||
            SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5))
        {
			_setCameraView(_collectionButton.pos.x, 0.5f, 1.2f, 0.6f);
			
			_inputEnabled	= false;
			DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Collection, _timeSpentOnScreen, "Menu");
			
			RalnoTec.instance.sound.playClip("sbmg_playbuttonv1", 0.7f, true, false, false, 1f);
		}
		
		_collectionButton.handleClick(pEvent);
    }

    private void _onEventCollectionBook(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;

        _setCameraView(_collectionButton.pos.x, 0.5f, 1.2f, 0.6f);

        _collectionBookButton.handleClick(pEvent);

        _inputEnabled = false;
        DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Collection, _timeSpentOnScreen, "Menu");

        RalnoTec.instance.sound.playClip("sbmg_playbuttonv1", 0.7f, true, false, false, 1f);
    }
	
	private void _onEventStart(WMEvent pEvent)
	{
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || _isScrolling || !_inputEnabled) return;
		
		// The camera eases back to the origin at scale 1 before the lever is pulled, so the
		// machine is centred while it plays.
		_setCameraView(0, 0, 1, 0.3f, "easeIn");
		
		_wumboziMachine.pullLever();

        _inputEnabled = false;

        DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.WumboziMachine, _timeSpentOnScreen, SaveManager.instance.saveData.tutorialData.tutorialState.ToString());

        NotificationManager.instance.hideNotifications();
        // Setting this count to zero stops the voice clip in `_onOpenComplete` from playing again
        // when the hub reopens.
        SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = 0;
	}

    private void _onEventWumboziMachine(WMEvent pEvent)
    {
        // Events without a "type" key, or with any type other than START, are ignored. START
        // counts a session play and begins the transition into gameplay.
        if (pEvent.data.ContainsKey("type"))
        {
            EventWumboziMachine _type = (EventWumboziMachine)pEvent.data["type"];
            switch (_type)
            {
                case EventWumboziMachine.START:
                    SaveManager.instance.saveData.gameData.trackSessionPlay();
                    Main.dispatchFlowEvent("flow_open_transition_in");
                    break;
            }
        }	
    }

	private void _onEnableInput(WMEvent pEvent)
	{
		_inputEnabled = true;
	}

	/// <summary>
	/// This is the timer callback for `_onOpenComplete`. It does the same as `_onEnableInput` but
	/// has the timer signature.
	/// </summary>
	private void _onEnableInputTimer(params object[] pParams) 
	{
		_inputEnabled = true;
	}
	
	protected override void _closeScreen()
	{
		// The main layer, black layer and overlays are moved to the "Hidden" layer at once. The
		// one-second timer then gives the transition fade of 0.3 s time to finish before
		// `_onCloseComplete` runs.
		_main.sortingLayerName 	 = "Hidden";

		_black.sortingLayerName	 = "Hidden";
		_overlay2.sortingLayerName = "Hidden";
		_overlay1.sortingLayerName = "Hidden";
		
		NotificationManager.instance.hideNotifications();
		
		if (_transition != null) _tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha", 0), true, "", 0, "def");
		_tween.timer(1).onComplete(_onCloseComplete);
	}

    private void _showNotifications()
    {
        // On a first-time play, pending notifications are cleared instead of shown, so they do not
        // pile up for later.
        if(!_isFirstTime)
        {
            NotificationData[] _notifications = SaveManager.instance.saveData.gameData.getNotifications();
            NotificationManager.instance.showNotifications(_notifications);
        }
        else
        {
            SaveManager.instance.saveData.gameData.clearNotifications();
        }        
    }

	/// <summary>
	/// This is passed to the playlists button as its callback. It zooms the camera out, mutes all
	/// children and asks for the menu transition to the playlist screen. `_showCollectionTitle` and
	/// `_showIAPTitle` follow the same pattern for their own destinations.
	/// </summary>
	private void _showPlaylistTitle()
	{
		_setCameraView(0, 0, 1, 0.3f, "quadOut");
		_onLeave();

		Main.dispatchFlowEvent("flow_open_transition_menu",
		"departureId",		"screen_batch_select",
		"destinationId",	"screen_pl_main");
	}

	private void _onPlaylistTitleShow(params object[] pParams)
	{
		Main.dispatchFlowEvent("flow_open_playlist", "destinationId", "screen_pl_main", "departureId", _id);
	}

	private void _startTransitionPlaylist(params object[] pParams)
	{
		_addTransitionImage();
		
		// The transition image fades to full alpha over 0.3 s, and only then is the playlist flow
		// event sent, so the screen change is hidden behind the image.
		_tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha", 1), true, "", 0, "def").onComplete(_onPlaylistTitleShow);
	}	
	
	private void _showCollectionTitle()
	{
		_setCameraView(0, 0, 1, 0.3f, "quadOut");
		_onLeave();

		Main.dispatchFlowEvent("flow_open_transition_menu",
		"departureId",		"screen_batch_select",
		"destinationId",	"screen_collection");
	}

	private void _onCollectionTitleShow(params object[] pParams)
	{
		Main.dispatchFlowEvent("flow_open_collection");
	}

	private void _startTransitionCollection(params object[] pParams)
	{
		_addTransitionImage();
		
		_tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha", 1), true, "", 0, "def").onComplete(_onCollectionTitleShow);
	}

	private void _showIAPTitle()
	{
		_setCameraView(0, 0, 1, 0.3f, "quadOut");
		_onLeave();

		Main.dispatchFlowEvent("flow_open_transition_menu",
		"departureId",		"screen_batch_select",
		"destinationId",	"screen_iap");
	}

	private void _onIAPTitleShow(params object[] pParams)
	{
		Main.dispatchFlowEvent("flow_open_iap");
	}

	private void _startTransitionIAP(params object[] pParams)
	{
		_addTransitionImage();
		
		_tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha", 1), true, "", 0, "def").onComplete(_onIAPTitleShow);
	}	
	
	/// <summary>
	/// The transition element is created once and reused. Each call puts it back on the
	/// "Transition" layer and resets it to alpha 0, ready for a fresh fade-in.
	/// </summary>
	private void _addTransitionImage()
	{
		if(_transition == null)
		{
			_transition = addElement<Element>(new Element(
				"asset",	"transition",
				"scaleX",	0.75f * ConstantsApp.ratio / 1.7777778f,
				"scaleY",	0.49291992f * ConstantsApp.ratio / 1.7777778f));
		}
		
		_transition.sortingLayerName = "Transition";
		
		_transition.alpha = 0;
	}

	private void _fadeBlackIn()
	{
		// The overlays fade to full alpha but the black only to 0.8, so the scene stays faintly
		// visible. Notifications are hidden so they do not sit above the dimming.
		_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 1), true, "quad", 0, "def");
		_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 1), true, "quad", 0, "def");
		_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0.8f), true, "quad", 0, "def");
		
		NotificationManager.instance.hideNotifications();
	}
	
	/// <summary>
	/// All three layers fade to zero together, after the same optional delay in seconds.
	/// </summary>
	private void _fadeBlackOut(float delay = 0)
	{
		_tween.tween(_overlay1.renderable, 0.5f, WMTweener.tweenDict("alpha", 0), false, "quad", delay, "def");
		_tween.tween(_overlay2.renderable, 0.5f, WMTweener.tweenDict("alpha", 0), false, "quad", delay, "def");
		_tween.tween(_black.renderable, 0.5f, WMTweener.tweenDict("alpha", 0), false, "quad", delay, "def");
	}
	
	/// <summary>
	/// This refreshes the daily state before showing the button, so the shown button reflects the
	/// latest check.
	/// </summary>
	private void _onEventDailyCheck(WMEvent pEvent)
	{
		SaveManager.instance.saveData.gameData.checkDaily();
		_dailyButton.show();
		
	}

	public override void onRefresh()
	{
		// Children are unmuted first, which undoes `_onLeave` from the transition that took the
		// player away.
		_onReturn();

		// Each button is null-checked because `onRefresh` may run before `_addCharacters` has
		// created them. Each one has its disable state re-checked and is put back to idle.
		if(_collectionButton != null)
		{	
			_checkIfShouldDisable(_collectionButton);
			_collectionButton.doIdle();
		}
		
		if(_playlistsButton != null)
		{	
			_checkIfShouldDisable(_playlistsButton);
			_playlistsButton.doIdle();
		}
		
		if(_iap != null)
		{
            _checkIfShouldDisable(_iap);
			_iap.doIdle();
		}
		
        // Input is re-enabled here because the click that left this screen had cleared
        // `_inputEnabled`.
        _inputEnabled = true;

        if (_dailyButton != null)
        {
            _dailyButton.show();
        }
    }

    private void _onLeave()
    {
        // Every direct child is muted while another screen is shown; `_onReturn` reverses this for
        // the same collection.
        foreach (Element element in _children)
        {
            element.isMuted = true;
        }
    }

    private void _onReturn()
    {
        foreach (Element element in _children)
        {
            element.isMuted = false;
        }
    }

}
