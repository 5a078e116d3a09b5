/*
 * Boots the game and then routes its screen changes and pause state. Unity calls Awake, then
 * Start, which waits for the expansion-file check before continueStart runs. continueStart sets up
 * the services, cameras, viewport, save data, listeners and screens in that order and opens the
 * splash screen. After that, almost all control arrives as dispatcher events. "flow_event"
 * messages are switched by id in _onFlowEvent to open and close screens and to create or dispose
 * the World. Pause events set or clear flags in the shared static _pauseCases array, and
 * Time.timeScale is restored only when no flag remains set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Main : MonoBehaviour {
	/// <summary>
	/// Read by OnApplicationQuit: saving and the abandon log happen only while this is true.
	/// </summary>
	public static bool doneInitializing = false;
	/// <summary>
	/// Set from OnApplicationFocus; while false, Update returns before ticking any system.
	/// </summary>
	public static bool doesApplicationHaveFocus = true;

	// Pausing
	private const int _PAUSE_CASES_SIZE = 7;
	private static bool _isPaused;
	public static bool isPaused { get { return _isPaused; } }
	/// <summary>
	/// Time scale restored by _unpause and _unpauseAll once every pause flag is clear; pausing
	/// itself writes 0 to Time.timeScale and leaves this value alone.
	/// </summary>
	private static float _timeScale = 1f;
	public static int GAME_SPEED = 1;	// pitch of ScreenSplash's sounds (an int: its _playVOClip takes an int pitch)
	public static float timeScale { get { return _timeScale; } }
	/// <summary>
	/// Indexed by (int)PauseCases; a true entry means that reason still holds the game paused. It
	/// stays null until Awake, and the pause methods return early while it is null.
	/// </summary>
	private static bool[] _pauseCases;

	public Camera uiCamera;
	public Camera worldCamera;
	public TimeKeeper timeKeeper;

	/// <summary>
	/// Null until continueStart runs, so every callback that can fire earlier checks it before use.
	/// </summary>
	private WMScreenManager _ui;
	/// <summary>
	/// Non-null only between createWorld and cleanWorld; Update ticks it only while it exists.
	/// </summary>
	private World _world;

	private string _debugLog;

	/// <summary>
	/// Runs before Start, so the pause flags already exist when lifecycle callbacks or early events
	/// call _pause or _unpause.
	/// </summary>
	private void Awake() {
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = false;

		_debugLog = string.Empty;

		// All seven flags start false, so the game begins unpaused until something calls _pause.
		_pauseCases = new bool[_PAUSE_CASES_SIZE];
		for (int i = 0; i < _pauseCases.Length; i++) {
			_pauseCases[i] = false;
		}
	}

	private void Start() {
		// The rest of startup is deferred: continueStart is passed as the callback and runs only
		// once the check completes.
		WMOBBDownloader.instance.checkForOBB(continueStart);
	}

	/// <summary>
	/// Order matters here. The native bridge and managers come first, the cameras and viewport
	/// before ViewManager wraps them, and the save data before the mute settings are read.
	/// Listeners are added before any screen can dispatch an event, and the splash screen opens
	/// last.
	/// </summary>
	public void continueStart() {
		// Needs to be called before screen manager is created
		WMNativeBridge.initialize();
		DeltaDNAManager.instance.initialize();
		SoomlaManager.instance.initialize();
		LanguageManager.instance.initialize();

		// Save managers and set as not destroy on load
		GameObject rootContent = GameObject.FindGameObjectWithTag("RootContent");
		GameObject uiContent = GameObject.FindGameObjectWithTag("UIContent");
		// Both tagged roots survive scene loads, so the UI and managers persist across levels.
		DontDestroyOnLoad(rootContent);
		DontDestroyOnLoad(uiContent);

		_ui = new WMScreenManager();

		uiCamera.transform.localPosition = new Vector3(0, 0, -10);
		// The world camera copies the UI camera position, so both views line up.
		worldCamera.transform.localPosition = uiCamera.transform.localPosition;

		ConstantsApp.setViewCamera(uiCamera);
		// Must be captured before _checkViewportSize, because _calcViewportSize overwrites
		// STAGE_WIDTH and STAGE_HEIGHT with the screen size.
		bool viewportMatched = Screen.width == ConstantsApp.STAGE_WIDTH && Screen.height == ConstantsApp.STAGE_HEIGHT;
		_checkViewportSize();

		ViewManager.instance.uiCamera = new WMCamera(uiCamera);
		ViewManager.instance.worldCamera = new WMCamera(worldCamera);

		SaveManager.instance.load();

		// Create & set services
		RalnoTec.instance.setObject("object_bg_loader", new BackgroundLoader());

		// Sound
		RalnoTec.instance.sound.setGameObject(this.gameObject);

		// Adding listeners
		if (viewportMatched) {
			// When the screen already matched the stage, _checkViewportSize did nothing, so the
			// scale values are computed here instead. Either way _calcViewportSize runs once
			// during startup.
			_calcViewportSize();
		}
		_addEventListeners();
		_setStateVars();
		_registerInputs();
		// Baked after _registerInputs, so the Escape binding is included.
		RalnoTec.instance.input.bakeInputs();

		// setup input actions
		_buildScreens();

		// init
		RalnoTec.instance.sound.setMuteMusic(SaveManager.instance.saveData.gameData.isMusicMuted);
		RalnoTec.instance.sound.setMuteSfx(SaveManager.instance.saveData.gameData.isSfxMuted);

		// open splash screen
		_openSplashScreen();

		// Clears any pause flags raised by focus or pause callbacks that ran during startup.
		_unpauseAll();
	}

	/// <summary>
	/// Losing focus pauses with the Focus reason and silences sound. Regaining focus clears only
	/// Focus, so a pause held by another reason (such as the pause menu) stays in force.
	/// </summary>
	private void OnApplicationFocus(bool pFlagFocus) {
		Debug.Log("OnApplicationFocus: " + pFlagFocus);

		doesApplicationHaveFocus = pFlagFocus;

		if (!pFlagFocus) {
			_pause(PauseCases.Focus);
			RalnoTec.instance.sound.deactivate(SoundActiveCases.Focus);
			if (_ui != null) {
				// Only during gameplay, when the pause button is showing but the pause menu is
				// not, is the menu opened instantly so the player returns to a paused game.
				if (_ui.isScreenOpen("screen_pause_button") && !_ui.isScreenOpen("screen_pause_gameplay")) {
					dispatchFlowEvent("flow_open_gameplay_menu", "instant", true);
				}
			}
		}
		else {
			_checkAutoRotation();
			_unpause(new PauseCases[] { PauseCases.Focus });
			RalnoTec.instance.sound.activate(SoundActiveCases.Focus);

			RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_app_focus_true"));

			// Open daily
			RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_show_daily"));

			// Log resume for upsight
			WMUpsightLogger.logAppResume();
		}
	}

	/// <summary>
	/// Mirrors OnApplicationFocus using the Interrupt reason.
	/// </summary>
	private void OnApplicationPause(bool pFlagPause) {
		Debug.Log("OnApplicationPause: " + pFlagPause);

		if (pFlagPause) {
			_pause(PauseCases.Interrupt);
			RalnoTec.instance.sound.deactivate(SoundActiveCases.Interrupt);
			if (_ui != null) {
				if (_ui.isScreenOpen("screen_pause_button") && !_ui.isScreenOpen("screen_pause_gameplay")) {
					dispatchFlowEvent("flow_open_gameplay_menu", "instant", true);
				}
			}

		}
		else {
			// Resuming clears both Interrupt and Focus, so a focus loss that came with the pause
			// does not leave the game stuck.
			_unpause(new PauseCases[] { PauseCases.Interrupt, PauseCases.Focus });
			RalnoTec.instance.sound.activate(SoundActiveCases.Interrupt, SoundActiveCases.Focus);

			Upsight.requestAppOpen();
		}
	}

	private void OnApplicationQuit() {
		Debug.Log("OnApplicationQuit");

		if (doneInitializing) {
			SaveManager.instance.save();
			DeltaDNAManager.instance.logMissionAbandonedEventGame("crash");
		}
	}

	// Reset gameplay vars, such as current & previous game
	private void _resetGameplay() {
		SaveManager.instance.saveData.gameData.reset();
		SaveManager.instance.saveData.storyData.forceWumboziAward = false;
		SaveManager.instance.saveData.storyData.gameStreak = 0;

		RalnoTec.instance.setObject("object_current_game", null);
		RalnoTec.instance.setObject("object_previous_game", null);
		RalnoTec.instance.setBool("bool_game_win", false);
		RalnoTec.instance.setBool("bool_hard_mode", false);
	}

	/// <summary>
	/// Once a transition screen has fully covered the view, every other open screen is closed. With
	/// no transitionId the id stays empty, so every screen whose id is not empty is closed.
	/// </summary>
	private void _onTransitionOpened(WMEvent pEvent) {
		string id = string.Empty;
		if (pEvent.data.ContainsKey("transitionId")) {
			id = Convert.ToString(pEvent.data["transitionId"]);
		}

		List<ScreenBase> openScreens = _ui.getOpenScreens();
		for (int i = 0; i < openScreens.Count; i++) {
			if (openScreens[i].id != id) {
				_ui.closeScreen(openScreens[i].id, false);
			}
		}

		WMUtils.cleanResources();
		// All pause flags are cleared here, and the screen-related sound cases are reactivated on
		// the next line, so a transition always resumes play.
		_unpauseAll();

		RalnoTec.instance.sound.activate(SoundActiveCases.AboutScreen, SoundActiveCases.OptionScreen, SoundActiveCases.PauseScreen, SoundActiveCases.TutorialScreen);
	}

	private void _onWorldWasLoaded(WMEvent pEvent) {
	}

	/// <summary>
	/// Closes only the transition that reported it finished; the true flag is passed through to
	/// closeScreen.
	/// </summary>
	private void _onTransitionClosed(WMEvent pEvent) {
		string id = string.Empty;
		if (pEvent.data.ContainsKey("transitionId")) {
			id = Convert.ToString(pEvent.data["transitionId"]);
		}

		_ui.closeScreen(id, true);
	}

	private void _log(string pString) {
		// Prepends each entry, so the newest message is first.
		_debugLog = pString + "\n" + _debugLog;
	}

	/// <summary>
	/// Returns the larger or smaller of the width and height ratios between the screen and the
	/// stage. For example, with a stage of 1024 by 768 and a screen of 3072 by 1536, ratioW is 3
	/// and ratioH is 2, so pMax gives 3 and otherwise 2.
	/// </summary>
	private float _getScaleRatio(bool pMax) {
		float ratioW = Screen.width / ConstantsApp.STAGE_WIDTH;
		float ratioH = Screen.height / ConstantsApp.STAGE_HEIGHT;
		if (pMax) {
			return (ratioH > ratioW ? ratioH : ratioW);
		}
		else {
			return (ratioH < ratioW ? ratioH : ratioW); 
		}
	}

	/// <summary>
	/// Maps each screen id to its class; the flow handlers open and close screens by these ids.
	/// </summary>
	private void _buildScreens() {
		_ui.addScreen("screen_pl_main", typeof(ScreenPlaylists));
		_ui.addScreen("screen_collection", typeof(ScreenCollection));
		_ui.addScreen("screen_daily", typeof(ScreenDaily));
		_ui.addScreen("screen_gameover", typeof(ScreenGameover));
		_ui.addScreen("screen_gameover_allstar", typeof(ScreenGameoverAllstar));
		_ui.addScreen("screen_gameover_playlist", typeof(ScreenGameoverPlaylist));
		_ui.addScreen("screen_batch_select", typeof(ScreenBatchSelect));
		_ui.addScreen("screen_splash", typeof(ScreenSplash));
		_ui.addScreen("screen_leaderboard", typeof(ScreenLeaderboard));
		_ui.addScreen("screen_iap", typeof(ScreenIAP));
		_ui.addScreen("screen_interstitial", typeof(ScreenInterstitial));
		_ui.addScreen("screen_gameplay", typeof(ScreenGameplay));
		_ui.addScreen("screen_pause_gameplay", typeof(ScreenPauseGameplay));
		_ui.addScreen("screen_transition", typeof(ScreenTransition));
		_ui.addScreen("screen_transition_swirl_in", typeof(ScreenTransitionSwirlIn));
		_ui.addScreen("screen_transition_swirl_out", typeof(ScreenTransitionSwirlOut));
		_ui.addScreen("screen_transition_bubble", typeof(ScreenTransitionBubble));
		_ui.addScreen("screen_options", typeof(ScreenOptions));
		_ui.addScreen("screen_confirm", typeof(ScreenMenuConfirm));
		_ui.addScreen("screen_cutscene", typeof(ScreenCutscene));
		_ui.addScreen("screen_credits", typeof(ScreenCredits));
		_ui.addScreen("screen_debug", typeof(ScreenDebug));
		_ui.addScreen("screen_transition_menu", typeof(ScreenTransitionMenu));
		_ui.addScreen("screen_splash_quit", typeof(ScreenSplashQuit));
		_ui.addScreen("screen_policies", typeof(ScreenPolicies));
		_ui.addScreen("screen_pause_button", typeof(ScreenPauseButton));
	}

	private void _registerInputs() {
		RalnoTec.instance.input.registerInput(INPUT_TYPE.INPUT_ESCAPE, KeyCode.Escape);
	}

	private void _setStateVars() {
		RalnoTec.instance.setString("string_const_log", string.Empty);
		// setFloat returns the value it stores, so the current game time starts equal to the
		// initial 10 seconds.
		float iFloat = RalnoTec.instance.setFloat("float_initial_game_seconds", 10f);

		RalnoTec.instance.setFloat("float_current_game_seconds", iFloat);
		RalnoTec.instance.setObject("object_current_game", null);
		RalnoTec.instance.setObject("object_previous_game", null);
		RalnoTec.instance.setBool("bool_game_win", false);
		RalnoTec.instance.setBool("bool_hard_mode", false);

		// During an active phone call, both music and effects are muted.
		if (WMNativeBridge.checkDevicePhoneCall()) {
			RalnoTec.instance.sound.setMuteMusic(true);
			RalnoTec.instance.sound.setMuteSfx(true);
		}
	}

	/// <summary>
	/// All game systems tick here in a fixed order with the TimeKeeper delta: view, keyboard,
	/// services, then UI and world.
	/// </summary>
	private void Update() {
		if (!doesApplicationHaveFocus) {
			return;
		}

		float dt = timeKeeper.deltaTime;

		ViewManager.instance.update(dt);
		WMMobileKeyboardInput.instance.update(dt);
		RalnoTec.instance.update(dt);
		if (_ui != null) {
			_ui.update(dt);
		}
		if (_world != null) {
			_world.update(dt);
		}
	}

	private void _checkViewportSize() {
		if (Screen.width != ConstantsApp.STAGE_WIDTH || Screen.height != ConstantsApp.STAGE_HEIGHT) {
			// Any mismatch with the stage size fixes both cameras to the same orthographic size
			// before the scale values are recomputed and the resize event is sent.
			uiCamera.orthographicSize = 3.8f;
			worldCamera.orthographicSize = uiCamera.orthographicSize;
			_calcViewportSize();
			RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_viwport_resize"));
		}
	}

	private void _calcViewportSize() {
		// The ratios must be computed before STAGE_WIDTH and STAGE_HEIGHT are overwritten on the
		// next lines; afterwards both ratios would be 1.
		ConstantsApp.SCALE_MAX = _getScaleRatio(true);
		ConstantsApp.SCALE_MIN = _getScaleRatio(false);
		ConstantsApp.STAGE_WIDTH = Screen.width;
		ConstantsApp.STAGE_HEIGHT = Screen.height;

		// Set game view / background size
		ConstantsApp.setDefaultView();
	}

	/// <summary>
	/// These handlers are the only route by which the static pause, unpause and dispatchFlowEvent
	/// helpers reach this instance.
	/// </summary>
	private void _addEventListeners() {
		RalnoTec.instance.dispatcher.addEventListener("event_log", _onEventLog);
		RalnoTec.instance.dispatcher.addEventListener("flow_event", _onFlowEvent);
		RalnoTec.instance.dispatcher.addEventListener("event_world_loaded", _onWorldWasLoaded);
		RalnoTec.instance.dispatcher.addEventListener("event_transition_opened", _onTransitionOpened);
		RalnoTec.instance.dispatcher.addEventListener("event_transition_closed", _onTransitionClosed);
		RalnoTec.instance.dispatcher.addEventListener("event_pause", _onPauseEvent);
		RalnoTec.instance.dispatcher.addEventListener("event_unpause", _onUnpauseEvent);
		RalnoTec.instance.dispatcher.addEventListener("event_open_screen_on_pause", _onOpenScreenOnPauseEvent);
	}

	/// <summary>
	/// Reads the flow id from the event data (dispatchFlowEvent always puts it under "id") and
	/// switches on it. Each case opens, closes or swaps screens and adjusts pause flags, sound or
	/// the World. Unknown ids are only logged.
	/// </summary>
	private void _onFlowEvent(WMEvent pEvent) {
		CardDatabase cardDatabase = SaveManager.instance.saveData.cardDatabase;

		GameInfo[] gameOrder = null;
		StoryState storyState = StoryState.None;
		string departureScreenId = string.Empty;
		string destinationScreenId = string.Empty;
		string id = Convert.ToString(pEvent.data["id"]);

		switch (id) {
			case "flow_open_create_playlist":
				_ui.changeScreenTo("screen_pl_create");
				break;
			case "flow_open_gameplay_menu":
				// Only the presence of the "instant" key matters; any value, including false,
				// makes the open instant and skips the whoosh.
				bool instant = false;
				if (pEvent.data.ContainsKey("instant")) {
					instant = true;
				}
				_ui.openScreen("screen_pause_gameplay", true, "instant", instant);
				_pause(PauseCases.PauseScreen);
				if (!instant) {
					RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, true, 1f);
				}
				break;
			case "flow_close_gameplay_menu":
				_ui.closeScreen("screen_pause_gameplay");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, true, 1f);
				break;
			case "flow_resume_gameplay":
				// Clears the pause menu and interrupt reasons; time resumes only if no other
				// reason is still set.
				_unpause(new PauseCases[] { PauseCases.PauseScreen, PauseCases.Interrupt });
				RalnoTec.instance.sound.activate(SoundActiveCases.PauseScreen, SoundActiveCases.Interrupt, SoundActiveCases.GuidedAccess, SoundActiveCases.Headphones);
				break;
			case "flow_open_daily":
				NotificationManager.instance.hideNotifications();
				_ui.openScreen("screen_daily");
				break;
			case "flow_close_daily":
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_show_daily"));
				_ui.closeScreen("screen_daily");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_leaderboard":
				NotificationManager.instance.hideNotifications();
				_ui.openScreen("screen_leaderboard");
				break;
			case "flow_close_leaderboard":
				_ui.closeScreen("screen_leaderboard");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_options":
				SoomlaManager.instance.startIabServiceInBg();
				NotificationManager.instance.hideNotifications();
				_ui.openScreen("screen_options");
				break;
			case "flow_close_options":
				_unpause(new PauseCases[] { PauseCases.Interrupt });
				RalnoTec.instance.sound.activate(SoundActiveCases.Interrupt, SoundActiveCases.GuidedAccess, SoundActiveCases.Headphones);
				SoomlaManager.instance.stopIabServiceInBg();
				_ui.closeScreen("screen_options");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_debug":
				_ui.openScreen("screen_debug");
				break;
			case "flow_close_debug":
				_ui.closeScreen("screen_debug");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_gameplay":
				_ui.changeScreenTo("screen_gameplay");
				_ui.openScreen("screen_pause_button");
				// Goes through the static helper, so the Main flag is cleared via the
				// event_unpause handler rather than directly.
				unpause(new PauseCases[] { PauseCases.Main });
				break;
			case "flow_open_interstitial":
				// The music variant depends on lives: exactly one remaining life plays the version
				// ending in "a".
				if (SaveManager.instance.saveData.gameData.session.lives == 1) {
					RalnoTec.instance.sound.playMusic("sbmg_gametransscreen_5sec_musicv1a", 1f, true);
				}
				else {
					RalnoTec.instance.sound.playMusic("sbmg_gametransscreen_5sec_musicv1", 1f, true);
				}
				_ui.closeScreen("screen_gameplay");
				_ui.openScreen("screen_interstitial");
				_ui.openScreen("screen_pause_button");
				break;
			case "flow_close_cutscene":
				ViewManager.instance.worldCamera.reset();
				World.gameSoundHandler.PlayMusicEndSting(GameSoundHandler.GameMusic.Cutscene);
				_openCutsceneOrBatchSelect(true);
				break;
			case "flow_open_batch_select":
				ViewManager.instance.worldCamera.reset();
				RalnoTec.instance.setObject("string_active_playlist", null);
				_ui.openScreen("screen_batch_select");
				break;
			case "flow_open_cut_or_batch":
				ViewManager.instance.worldCamera.reset();
				cleanWorld();
				_openCutsceneOrBatchSelect();
				break;
			// departureId selects the game mode from the screen the player came from. Each mode
			// sets the game state and, except story mode, closes the menus left open. A missing or
			// unknown departureId changes no mode, but a World is still created.
			case "flow_enter_games":
				ViewManager.instance.worldCamera.reset();
				NotificationManager.instance.hideNotifications();
				if (pEvent.data.ContainsKey("departureId")) {
					switch (pEvent.data["departureId"].ToString()) {
						case "screen_batch_select":
							// Story mode; a.k.a. "Batch"
							// Get category / level info.
							SaveManager.instance.saveData.gameData.doGameStateWumbozi();
							storyState = SaveManager.instance.saveData.storyData.storyState;
							gameOrder = null;
							// Only Story4 gets a fixed five-game order; every other story state
							// stores a null order.
							if (storyState.Equals(StoryState.Story4)) {
								gameOrder = new GameInfo[] {
									cardDatabase.getGameInfo("ScareChild"),
									cardDatabase.getGameInfo("GetTickler"),
									cardDatabase.getGameInfo("RockBand"),
									cardDatabase.getGameInfo("DefeatJShrimp"),
									cardDatabase.getGameInfo("CompleteAmulet")
								};
							}
							
							SaveManager.instance.saveData.gameData.logPlay();
							RalnoTec.instance.setObject("object_game_order", gameOrder);
							break;
						case "screen_collection":
							// Game Activation
							SaveManager.instance.saveData.gameData.doGameStateDebug();

							// Close other "Status Quo" menus
							_ui.closeScreen("screen_batch_select", false);
							_ui.closeScreen("screen_collection", false);
							break;
						case "screen_pl_allstar":
							// Playlist mode; a.k.a. "Allstar"
							SaveManager.instance.saveData.gameData.doGameStateAllstar();

							// Close other "Status Quo" menus
							_ui.closeScreen("screen_batch_select", false);
							_ui.closeScreen("screen_pl_main", false);
							break;
						case "screen_pl_playlist":
							SaveManager.instance.saveData.gameData.doGameStatePlaylist();

							// Close other "Status Quo" menus
							_ui.closeScreen("screen_batch_select", false);
							_ui.closeScreen("screen_pl_main", false);
							break;
					}
				}

				// createWorld stops the music and resets the gameplay state before the new World
				// is built.
				createWorld();				
				break;
			case "flow_quit_game":
				break;
			case "flow_open_confirm":
				_ui.openScreen("screen_confirm");
				break;
			case "flow_close_confirm":
				_ui.closeScreen("screen_confirm");
				break;
			case "flow_open_popup":
				_ui.openScreen("screen_popup", pEvent.data);
				break;
			case "flow_close_popup":
				_ui.closeScreen("screen_popup");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_gameover":
				// Clears the same pause reasons as flow_resume_gameplay, so the game-over screen
				// runs unpaused. The World is disposed only after the screen change.
				_unpause(new PauseCases[] { PauseCases.PauseScreen, PauseCases.Interrupt });
				RalnoTec.instance.sound.activate(SoundActiveCases.PauseScreen, SoundActiveCases.Interrupt, SoundActiveCases.GuidedAccess, SoundActiveCases.Headphones);

				World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.GameOver);

				if (pEvent.data.ContainsKey("destinationId")) {
					_ui.changeScreenTo(pEvent.data["destinationId"].ToString(), false, null);
				}else {
					_ui.changeScreenTo("screen_gameover", false, null);
				}
				cleanWorld();
				break;
			case "flow_close_gameover":
				_ui.closeScreen("screen_gameover");
				_openCutsceneOrBatchSelect();
				break;
			case "flow_close_gameover_replay":
				// In story mode the game order is rebuilt and the swirl transition replays toward
				// batch select. Otherwise each game-over screen is closed and the current mode
				// decides the destination: allstar, playlist and debug re-enter play through a new
				// flow_enter_games event, and anything else swirls back to batch select.
				bool replay = SaveManager.instance.saveData.gameData.isGameStateWumbozi();

				if (replay) {
					storyState = SaveManager.instance.saveData.storyData.storyState;
					gameOrder = null;
					if (storyState.Equals(StoryState.Story4)) {
						// Unlike flow_enter_games, the Story4 replay order comes from the game
						// class names of the "allstar.wumbozi" allstar entry rather than the fixed
						// list of five.
						string[] gameNames = cardDatabase.getAllstarByTitle("allstar.wumbozi").gameClassNames;
						gameOrder = gameNames.Select(gameName => cardDatabase.getGameInfo(gameName)).ToArray();
					}
					RalnoTec.instance.setObject("object_game_order", gameOrder);

					// Replay the Generic Style Graphic open
					_ui.closeScreen("screen_gameover");
					destinationScreenId = "screen_batch_select";
					_ui.openScreen("screen_transition_swirl_in", true, "departureId", destinationScreenId);
				}
				else {
					_ui.closeScreen("screen_gameover");
					_ui.closeScreen("screen_gameover_playlist");
					_ui.closeScreen("screen_gameover_allstar");
					destinationScreenId = "screen_batch_select";

					if (SaveManager.instance.saveData.gameData.isGameStateAllstar()) {
						destinationScreenId = "screen_pl_allstar";
						dispatchFlowEvent("flow_enter_games", "departureId", destinationScreenId);
					}
					else if (SaveManager.instance.saveData.gameData.isGameStatePlaylist()) {
						destinationScreenId = "screen_pl_playlist";
						dispatchFlowEvent("flow_enter_games", "departureId", destinationScreenId);
					}
					else if (SaveManager.instance.saveData.gameData.isGameStateDebug()) {
						destinationScreenId = "screen_collection";
						dispatchFlowEvent("flow_enter_games", "departureId", destinationScreenId);
					}
					else {
						destinationScreenId = "screen_batch_select";
						_ui.openScreen("screen_transition_swirl_in", true, "departureId", destinationScreenId);
					}
				}
				break;
			case "flow_open_collection":
				ViewManager.instance.worldCamera.reset();
				_ui.openScreen("screen_collection");
				break;
			case "flow_close_collection":
				_ui.closeScreen("screen_collection");
				_ui.openScreen("screen_batch_select");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv1", 1f, true, false, false, 1f);
				break;
			case "flow_open_playlist":
				ViewManager.instance.worldCamera.reset();
				departureScreenId = string.Empty;
				if (pEvent.data.ContainsKey("departureId")) {
					departureScreenId = pEvent.data["departureId"].ToString();
				}
				// Coming from the transition menu, the playlist screen is opened on top. From
				// anywhere else it replaces the current screen through changeScreenTo. Title music
				// plays only when a destinationId is given.
				switch (departureScreenId) {
					case "screen_transition_menu":
						if (pEvent.data.ContainsKey("destinationId")) {
							_ui.openScreen("screen_pl_main", true, "destinationId", pEvent.data["destinationId"].ToString());
							World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Title);
						}
						else {
							_ui.openScreen("screen_pl_main");
						}
						break;
					default:
						if (pEvent.data.ContainsKey("destinationId")) {
							_ui.changeScreenTo("screen_pl_main", true, null, "destinationId", pEvent.data["destinationId"].ToString());
							World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Title);
						}
						else {
							_ui.changeScreenTo("screen_pl_main");
						}
						break;
				}
				break;
			case "flow_close_playlist":
				_ui.changeScreenTo("screen_batch_select");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv1", 1f, true, false, false, 1f);
				break;
			case "flow_open_iap":
				SoomlaManager.instance.startIabServiceInBg();
				ViewManager.instance.worldCamera.reset();
				if (pEvent.data.ContainsKey("departureId")) {
					_ui.openScreen("screen_iap", true, "departureId", pEvent.data["departureId"].ToString());
				}else {
					_ui.openScreen("screen_iap");
				}
				break;
			case "flow_close_iap":
				SoomlaManager.instance.stopIabServiceInBg();
				_ui.closeScreen("screen_iap");
				// Returns to the requested screen, or to batch select when none is given.
				if (pEvent.data.ContainsKey("destinationId")) {
					_ui.openScreen(pEvent.data["destinationId"].ToString());
				}
				else {
					_ui.openScreen("screen_batch_select");
				}
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv1", 1f, true, false, false, 1f);
				break;
			case "flow_open_transition_in":
				departureScreenId = "screen_batch_select";
				if (pEvent.data.ContainsKey("departureId")) {
					departureScreenId = pEvent.data["departureId"].ToString();
				}
				_ui.openScreen("screen_transition_swirl_in", true, "departureId", departureScreenId);
				break;
			case "flow_open_transition_out":
				// Defaults to the game-over screen. The World is only set inactive here; it is
				// disposed later by flow_open_gameover.
				destinationScreenId = "screen_gameover";
				if (pEvent.data.ContainsKey("destinationId")) {
					destinationScreenId = pEvent.data["destinationId"].ToString();
				}
				_ui.closeScreen("screen_gameplay");
				_ui.openScreen("screen_transition_swirl_out", true, "destinationId", destinationScreenId);
				if (_world != null) {
					_world.setInactive();
				}
				break;
			case "flow_open_cutscene":
				_ui.openScreen("screen_cutscene");
				break;
			case "flow_open_credits":
				_ui.openScreen("screen_credits");
				break;
			case "flow_close_credits":
				_ui.closeScreen("screen_credits");
				RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
				break;
			case "flow_open_transition_menu":
				destinationScreenId = string.Empty;
				if (pEvent.data.ContainsKey("destinationId")) {
					destinationScreenId = pEvent.data["destinationId"].ToString();
				}

				departureScreenId = "screen_batch_select";
				if (pEvent.data.ContainsKey("departureId")) {
					departureScreenId = pEvent.data["departureId"].ToString();
				}

				NotificationManager.instance.hideNotifications();
				_ui.openScreen("screen_transition_menu", true, "destinationId", destinationScreenId, "departureId", departureScreenId);
				break;
			case "flow_transition_menu_close_all":
				cleanWorld();
				List<ScreenBase> openScreens = _ui.getOpenScreens();
				// The count is captured once in i, so the loop runs over the size the list had at
				// the start. The transition menu and batch select are the only screens kept open.
				for (int i = openScreens.Count, j = 0; j < i; j++) {
					if (openScreens[j].id != "screen_transition_menu" && openScreens[j].id != "screen_batch_select") {
						_ui.closeScreen(openScreens[j].id, false);
					}
				}
				break;
			case "flow_open_splash":
				_ui.closeScreen("screen_batch_select");
				_openSplashScreen();
				break;
			case "flow_open_splash_quit":
                _ui.openScreen("screen_splash_quit");
				break;
			case "flow_close_splash_quit":
				_ui.closeScreen("screen_splash_quit");
				break;
			case "flow_open_policies":
                // The "url" key is read without a ContainsKey check, so this event must carry it.
                string url = pEvent.data["url"].ToString();
				_ui.openScreen("screen_policies", true, "url", url);
				break;
			case "flow_close_policies":
				_ui.closeScreen("screen_policies");
				break;
			default:
				Debug.Log("Unhandled flow event " + id);
				break;
		}
	}

	private void _openSplashScreen() {
		World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Title);
		_ui.openScreen("screen_splash");
	}

	private void createWorld() {
		// Non-Batch Games Stop Any Music
		RalnoTec.instance.sound.stopMusic();

		// Reset Game-play vars
		_resetGameplay();

		// Create World
		_world = new World();
	}

	/// <summary>
	/// Sets the field to null after dispose, so Update stops ticking the World and repeated calls
	/// do nothing.
	/// </summary>
	private void cleanWorld() {
		if (_world != null) {
			_world.dispose();
			_world = null;
		}
	}

	/// <summary>
	/// forceBatch skips the story check and always ends at batch select with title music. Otherwise
	/// a cutscene bubble opens only when doStory returns true and the debug cutscene option is on;
	/// because of short-circuiting, CheckIfOptionCutscene runs only after doStory returns true.
	/// Every other case matches the forced path.
	/// </summary>
	private void _openCutsceneOrBatchSelect(bool forceBatch = false) {
		if (forceBatch) {
			SaveManager.instance.saveData.storyData.checkStoryGoal();
			_ui.openScreen("screen_transition_bubble", true, "destinationId", "screen_batch_select");
			World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Title);
		}
		else if (SaveManager.instance.saveData.storyData.doStory() && ConstantsDebug.CheckIfOptionCutscene()) {
			_ui.openScreen("screen_transition_bubble");
			World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Cutscene);
		}
		else {
			SaveManager.instance.saveData.storyData.checkStoryGoal();
			_ui.openScreen("screen_transition_bubble", true, "destinationId", "screen_batch_select");
			World.gameSoundHandler.PlayMusic(GameSoundHandler.GameMusic.Title);
		}
	}

	#region Pausing
	/// <summary>
	/// -1 stands for "no pauseCase given", so an event without the key pauses nothing.
	/// </summary>
	private void _onPauseEvent(WMEvent pEvent) {
		int pauseCase = -1;
		if (pEvent.data.ContainsKey("pauseCase")) {
			pauseCase = (int)pEvent.data["pauseCase"];
		}

		if (pauseCase > -1) {
			_pause((PauseCases)pauseCase);
		}
	}

	private void _onUnpauseEvent(WMEvent pEvent) {
		PauseCases[] pauseCases = null;
		if (pEvent.data.ContainsKey("pauseCases")) {
			pauseCases = (PauseCases[])pEvent.data["pauseCases"];
		}

		if (pauseCases != null) {
			_unpause(pauseCases);
		}
	}

	/// <summary>
	/// Escape-style pause request: in gameplay it opens the pause menu, elsewhere the options
	/// screen, and in neither case does it reopen a screen that is already showing.
	/// </summary>
	private void _onOpenScreenOnPauseEvent(WMEvent pEvent) {
		if (_ui.isScreenOpen("screen_gameplay")) {
			if (!_ui.isScreenOpen("screen_pause_gameplay")) {
				dispatchFlowEvent("flow_open_gameplay_menu");
			}
		}
		else {
			if (!_ui.isScreenOpen("screen_options")) {
				dispatchFlowEvent("flow_open_options");
			}
		}
	}

	/// <summary>
	/// Every reason pauses immediately by setting Time.timeScale to 0; the flag records which
	/// reason must later be cleared.
	/// </summary>
	private void _pause(PauseCases pPauseCase) {
		if (_pauseCases == null) { return; }

		Time.timeScale = 0;
		_isPaused = true;

		_pauseCases[(int)pPauseCase] = true;
	}

	/// <summary>
	/// Goes through the dispatcher instead of calling _pause, so static callers can pause without a
	/// Main reference.
	/// </summary>
	public static void pause(PauseCases pPauseCase) {
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_pause", "pauseCase", pPauseCase));
	}

	/// <summary>
	/// Clears the given reasons, then returns false while any flag is still set, leaving time
	/// stopped. For example, with Focus and PauseScreen both set, unpausing Focus alone returns
	/// false, and the game resumes only after PauseScreen is cleared too.
	/// </summary>
	private bool _unpause(PauseCases[] pPauseCases) {
		if (_pauseCases == null) {
			return false;
		}

		for (int i = 0, j = 0; i < pPauseCases.Length; i++) {
			j = (int)pPauseCases[i];
			_pauseCases[j] = false;
		}

		for (int i = 0; i < _pauseCases.Length; i++) {
			if (_pauseCases[i]) {
				return false;
			}
		}

		Time.timeScale = timeScale;
		_isPaused = false;

		return true;
	}

	/// <summary>
	/// Unlike _unpause, this clears every reason and resumes time unconditionally.
	/// </summary>
	private void _unpauseAll() {
		if (_pauseCases == null) {
			return;
		}

		for (int i = 0; i < _pauseCases.Length; i++) {
			_pauseCases[i] = false;
		}

		Time.timeScale = timeScale;
		_isPaused = false;
	}

	public static void unpause(params PauseCases[] pPauseCases) {
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_unpause", "pauseCases", pPauseCases));
	}
	#endregion

	#region Utils
	/// <summary>
	/// Builds the key/value array with "id" and the flow id first, followed by the caller's pairs.
	/// For example, ("flow_enter_games", "departureId", "screen_collection") becomes ["id",
	/// "flow_enter_games", "departureId", "screen_collection"].
	/// </summary>
	public static void dispatchFlowEvent(string pId, params object[] pParams) {
		object[] ids = new object[pParams.Length + 2];
		pParams.CopyTo(ids, 2);
		ids[0] = "id";
		ids[1] = pId;
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", ids));
	}
	#endregion

	private void _onEventLog(WMEvent pEvent) {
		_log((string)pEvent.data["log"]);
	}

	#region Auto Rotatation Helper Functions
	/// <summary>
	/// A setting of 0 turns off all four auto-rotation orientations. A setting of 1, or any other
	/// value, leaves the current Screen settings unchanged.
	/// </summary>
	private void _checkAutoRotation() {
		int _setting = AndroidUtils.GetAutoRotateSetting();
		switch (_setting) {
		case 0:
			Screen.autorotateToPortrait = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeRight = false;
			break;
		case 1:
			break;
		}
	}
	#endregion
}
