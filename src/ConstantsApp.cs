/*
 * Holds app-wide constants and view state: string keys for events, flags, numbers and shared
 * objects, along with stage size, colours and the score thresholds for awards. setViewCamera must
 * run before setDefaultView, which measures the view at depth 0, stores width, height and ratio,
 * and picks the first AspectRatio that matches within 0.01. awardThreshold reads save data through
 * SaveManager. Once every non-IAP card is unlocked, it follows the high-score table; otherwise it
 * adds the story-dependent collectionScoreMod to a base of 700.
 */
using UnityEngine;
using System;

public class ConstantsApp {


	public const bool OPTION_DEBUG_UNLOCK_ALL_LEVELS = true;		// TEST - Game always unlocks all future levels


	// EVENTS
	public const string EVENT_LOG = "event_log";			// Send a message to the log
	/// <summary>
	/// Listeners compare the string value, so code matching this event must use the value exactly
	/// as written.
	/// </summary>
	public const string EVENT_VIEWPORT_RESIZE = "event_viwport_resize";	// Message is sent when viewport has been resized
	public const string EVENT_SAVE = "event_save";

	public const string EVENT_PAUSE = "event_pause";	// world
	public const string EVENT_UNPAUSE = "event_unpause";	// world

	public const string EVENT_APP_FOCUS_TRUE = "event_app_focus_true";
	
	public const string EVENT_UI_SCREEN_CHANGE = "event_ui_screen_change";

	public const string EVENT_WORLD_CHANGE = "event_world_screen_change";
	public const string EVENT_WORLD_LOADED = "event_world_loaded";
	public const string EVENT_TRANSITION_OPENED = "event_transition_opened";
	public const string EVENT_TRANSITION_CLOSED = "event_transition_closed";

	public const string EVENT_PARENTAL_SUCCESS = "event_parental_success";
	public const string EVENT_PARENTAL_FAIL = "event_parental_fail";

	public const string EVENT_OPEN_SCREEN_ON_PAUSE = "event_open_screen_on_pause";

	public const string EVENT_CLOSE_TRANSITION_MENU = "event_close_transition_menu";
	public const string EVENT_CUSTOM_LOAD_COMPLETE = "event_custom_load_complete";

	public const string EVENT_REBUILD_WORLD = "event_rebuild_world";
	public const string EVENT_FORCE_WIN = "event_force_win";
	public const string EVENT_FORCE_LOSE = "event_force_lose";

	public const string EVENT_WUMBOZI_MACHINE = "event_wumbozi_machine";

	public const string EVENT_GAME_START = "event_game_start";
	public const string EVENT_GAME_END = "event_game_end";

	public const string EVENT_SHOW_DAILY = "event_show_daily";

	public const string EVENT_CREATE_NOTIFICATION = "event_create_notification";

	public const string EVENT_ENABLE_INPUT_MENU = "event_enable_input_menu";
	public const string SORTING_LAYER_TIMER_BAR = "TimerBar";
	
	// BOOLEANS
	public const string BOOL_STATIC_MODE = "bool_static_mode";
	public const string BOOL_HARD_MODE = "bool_hard_mode";
	public const string BOOL_GAME_WIN = "bool_game_win";
	public const string BOOL_LOCK_GAME_INPUT = "bool_lock_game_input";
	public const string BOOL_GAME_LOSE = "bool_game_lose";
	public const string BOOL_SOUND_OFF = "bool_sound_off";
	public const string BOOL_MUSIC_OFF = "bool_music_off";
	public const string BOOL_PLAYING_POOL = "bool_playing_pool";

	// FLOATS
	public const string FLOAT_INITIAL_GAME_SECONDS = "float_initial_game_seconds";
	public const string FLOAT_CURRENT_GAME_SECONDS = "float_current_game_seconds"; // set in GameScreen, read in GameOptionsMenu (to adjust the timer)
	public const string FLOAT_NORMAL_GAME_SECONDS = "float_normal_game_seononds"; //used for set seconds menu, set in GameScreen, read in SetSencondsContinue (to continue the game normally)
	public const string FLOAT_SECONDS_LEFT = "float_seconds_left";

	public const string FLOAT_UNIQUE_INC = "float_unique_inc";	// increase a unique float value by 0.1
	public const string FLOAT_LOAD_PROGRESS = "float_load_progress";	

	// INTEGERS
	public const string INT_UNIQUE_INC = "int_unique_inc";	// increase a unique integer value by 1

	// STRINGS
	public const string STRING_CURRENT_MECHANIC = "string_current_mechanic";
	public const string STRING_CONST_LOG = "string_const_log";	// debug string for the log

	// OBJECTS - DICTIONARY
	public const string OBJECT_ACTIVE_PLAYLIST = "string_active_playlist";
	public const string OBJECT_HIGHSCORES = "object_highscores";
	public const string OBJECT_GAME_ORDER = "object_game_order";
	public const string OBJECT_GAME_INFO = "object_game_info";
	public const string OBJECT_BG_LOADER = "object_bg_loader";
	public const string OBJECT_BUNDLE_CACHE = "object_bundle_cache";
	public const string OBJECT_BUNDLE_GAME = "object_bundle_game";

	// OBJECTS - GameState, GameInfo 
	public const string OBJECT_GAME_STATE = "object_game_state";
	public const string OBJECT_CURRENT_GAME = "object_current_game";
	public const string OBJECT_PREVIOUS_GAME = "object_previous_game";

	public const string OBJECT_INTERSTITIAL_STATE = "object_interstitial_state";
	public const string OBJECT_INTERSTITIAL_INCREASE = "object_interstitial_increase";
	

	//OBJECTS - Countdown (could be removed)
	public const string BOOL_INTERSTITIAL_COUNTDOWN = "bool_interstitial_countdown";

	//Score constants
	public const int INT_BASE_SCORE = 100; //used to multiply bonusTime, to double the scoring.


	/// <summary>
	/// Half of STAGE_WIDTH and STAGE_HEIGHT, computed on each read: 480 and 280 with the defaults,
	/// and they track any change to the stage size.
	/// </summary>
	public static float STAGE_CENTER_X {
		get { return STAGE_WIDTH * 0.5f; }
	}

	public static float STAGE_CENTER_Y {
		get{ return STAGE_HEIGHT * 0.5f; }
	}

	public static float STAGE_WIDTH = 960f;
	public static float STAGE_HEIGHT = 560f;

	public static float SCALE_MAX = 1.0f;
	public static float SCALE_MIN = 1f;

	public static AspectRatio aspectRatio = AspectRatio.Default;
	/// <summary>
	/// Set by setDefaultView to view width over height; with no camera both are 0, and the float
	/// division gives NaN.
	/// </summary>
	public static float ratio = 0f;

	public static float VIEW_W {
		get { return _viewW; }
	}

	public static float VIEW_H {
		get { return _viewH; }
	}

	/// <summary>
	/// Null until setViewCamera runs; until then viewAtDepth returns a zero vector and
	/// rayAtScreenPoint throws NullReferenceException.
	/// </summary>
	private static Camera _viewCamera = null;
	private static float _viewW = 0f;
	private static float _viewH = 0f;

	public static void setViewCamera(Camera pCamera) {
		_viewCamera = pCamera;
	}

	public static void setDefaultView() {
		// Viewport (0,0) is the bottom-left corner, so negating its world position gives the
		// extent left of and below the camera's axis; with the camera at x=y=0, these are half the
		// visible width and height, and their ratio equals the full aspect ratio.
		Vector3 wVector = viewAtDepth(0f);
		_viewW = wVector.x * -1f;
		_viewH = wVector.y * -1f;

		ratio = _viewW / _viewH;

		// Enum.GetValues returns members sorted by value and the loop stops at the first match;
		// reaching Default also stops it, leaving aspectRatio unchanged.
		AspectRatio[] ratios = (AspectRatio[])Enum.GetValues (typeof (AspectRatio));

		for (int i = 0; i < ratios.Length; i++) {
			if(_checkAspectRatio(_viewW, _viewH, ratios[i]))
				break;
		}
	}

	public static Vector3 viewAtDepth(float pDepth) {
		if (_viewCamera == null) {
			return new Vector3 ();
		}

		// ViewportToWorldPoint takes z as a distance from the camera, so the camera's z is
		// subtracted: a camera at z=-10 and a pDepth of 0 give 10.
		return _viewCamera.ViewportToWorldPoint(new Vector3(0, 0, pDepth - _viewCamera.transform.position.z));
	}

	// returns a ray going from the main camera forward
	// extends along z by "pZ"
	public static Ray rayAtScreenPoint(float pX, float pY, float pZ) {
		Ray result = _viewCamera.ScreenPointToRay(new Vector3(pX, pY, pZ));
		return result;
	}

	/// <summary>
	/// Returns true and stores pRatio when pW/pH lies within 0.01 of that ratio; Default returns
	/// true at once and stores nothing.
	/// </summary>
	private static bool _checkAspectRatio(float pW, float pH, AspectRatio pRatio) {

		float ratioToCheck = 0f;

		switch (pRatio) {
		case AspectRatio.Aspect16x9:
			ratioToCheck = 16 / 9f;
			break;
		case AspectRatio.Aspect3x2:
			ratioToCheck = 3f / 2f;
			break;
		case AspectRatio.Aspect4x3:
			ratioToCheck = 4f / 3f;
			break;
		case AspectRatio.Default:
			return true;
		}

		float wh = pW / pH;
		

		// Example: 1136x640 gives 1.775, within 0.01 of 16/9 (about 1.778), so Aspect16x9 is
		// chosen; 1024x768 gives 1.333, which matches 4x3.
		if ((wh > ratioToCheck - .01f) && (wh < ratioToCheck + .01f)) {
			aspectRatio = pRatio;
			Debug.Log ("Aspect: " + aspectRatio);
			return true;
		}

		return false;
	}

	/// <summary>
	/// When all non-IAP cards are unlocked, it returns highScores[0] if the session total exceeds
	/// it, else highScores[1] if exceeded, else highScores[2]. For example, scores 5000, 3000, 1000
	/// with a session total of 4000 return 3000. The table needs at least three entries.
	/// </summary>
	public static int awardThreshold{
		get{
			if(SaveManager.instance.saveData.cardDatabase.isEverythingNonIAPUnlocked){

				if(SaveManager.instance.saveData.gameData.session.scoreTotal > SaveManager.instance.saveData.gameData.highScores[0].score){
					return SaveManager.instance.saveData.gameData.highScores[0].score;
				}else if(SaveManager.instance.saveData.gameData.session.scoreTotal > SaveManager.instance.saveData.gameData.highScores[1].score){
					return SaveManager.instance.saveData.gameData.highScores[1].score;
				}

				return SaveManager.instance.saveData.gameData.highScores[2].score;
			}

			// Otherwise it returns base 700 plus the story modifier, truncated toward zero; e.g.
			// Story1 gives 700 - 400 = 300.
			return _awardThreshold + (int)collectionScoreMod;
		}
	}

	public static int starThreshold = 3000;

	/// <summary>
	/// Chooses a threshold bonus from the story state. Story5 depends on all-stars and golden
	/// games, and Story3A to 3C on the share of unlocked non-IAP games. Story1 and Story2 give
	/// fixed penalties, and every other case gives 0.
	/// </summary>
	private static float collectionScoreMod {
		get {
			int numberOfGames = 0;
			float score = 0f;
			if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5)) {
				if (SaveManager.instance.saveData.cardDatabase.numberOfUnlockedAllstars < 5) {
			// Story 5 all-stars level but fewer than 5 stars
					score = 1520 + (80 * SaveManager.instance.saveData.cardDatabase.numberOfUnlockedAllstars);
					return score;
				} else if (SaveManager.instance.saveData.cardDatabase.numberOfUnlockedAllstars == 5 && SaveManager.instance.saveData.cardDatabase.numberOfNonGoldenGames > 0) {
			// Story 5 level with 5 stars and at least 1 non-golden game unlocked

					score = 1920 + (80 * SaveManager.instance.saveData.cardDatabase.numberOfGoldenGames);

					return score;
				}
			} else if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3A) ||
			           SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3B) ||
			           SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story3C)) {
            // Fame level
				numberOfGames = SaveManager.instance.saveData.cardDatabase.numberOfGames - 20;
				if (numberOfGames <= 0) {
					return 0;
				}
				// Unlocks beyond 10 are divided by that count, clamped to 0..1 and scaled by 2400;
				// e.g. 50 games and 25 non-IAP unlocks give 15 / 30 = 0.5, so 1200.
				score = Mathf.Max(0, ((float)(SaveManager.instance.saveData.cardDatabase.numberOfUnlockedNonIAPGames - 10) / (float)numberOfGames));
				return Mathf.Min(score, 1f) * 2400;	// * 2400 because it goes from 200 - 2600
			}
			else if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story1) || 
			         SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story2)) {
			//    Early story levels
				if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story1)) {
					return (-4 * 100);
				}else{
					return (-2 * 100);
				}
			}
			return 0;
	}
	}

	/// <summary>
	/// The base applies whenever not everything non-IAP is unlocked; it is public and mutable, so
	/// changing it shifts every story threshold.
	/// </summary>
	public static int _awardThreshold = 700;
	
//  GUI Colors

	public static Color buttonTextColor = Color.black;	// green for later
	public static Color buttonDisabledTextColor = Color.black;

	/// <summary>
	/// Components are 0..1 floats written as channel/255.
	/// </summary>
	public static Color magicColorYellow = new Color(255f/255f, 255f/255f, 100f/255f);
	public static Color magicColorBlue = new Color(117f/255f, 224f/255f, 255f/255f);
	public static Color magicColorPink = new Color(249f/255f, 11f/255f, 243f/255f);
}
