using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

/// <summary>
/// World.
/// </summary>
public class World
{
    protected ElementManager _elementManager;		/* Element manager			*/

    private Game _game;						        /* Game				*/
    private CardDatabase _cardDB;                   /* Card database    */
    private GameInfo[] _gameOrder;                  /* GameInfo-array */
    private Game _gameMod;					        /* Game-mod */

    private int _gamePhase = -1;
    private int _gamePhaseCount = 5;  // STYLE Normal=0,Faster=1,NormalHard=2,FasterHard=3,Fastest=4
    private float _initialGameSeconds;
    private float _secondsLeft;				        /* Current game seconds left		*/

    private static WMTweener __tweener;				/* Reusable tweener	*/
    private static System.Random __random;			/* Reusable random	*/
    private static GameSoundHandler __gameSoundHandler;

    private int _difficultyMonitor;
    private int difficultyMonitor {
        get { return _difficultyMonitor; }
        set { _difficultyMonitor = value; }
    }

    public static WMTweener tween {
        get
        {
            if (World.__tweener == null)
            {
                World.__tweener = new WMTweener();
            }

            return World.__tweener;
        }
    }

    public static System.Random random
    {
        get
        {
            if (World.__random == null)
            {
                World.__random = new System.Random();
            }

            return World.__random;
        }
    }

    public static GameSoundHandler gameSoundHandler
    {
        get
        {
            if (World.__gameSoundHandler == null)
            {
                World.__gameSoundHandler = new GameSoundHandler();
            }

            return World.__gameSoundHandler;
        }
    }

    private int _winStreak;
    
    private int winStreak {
        get {
            return _winStreak;
        }
        set {
            _winStreak = value;
            if (_winStreak > SaveManager.instance.saveData.gameData.session.highestWinStreak) {
                SaveManager.instance.saveData.gameData.session.highestWinStreak = _winStreak;
            }
            SaveManager.instance.saveData.gameData.session.winStreak = _winStreak;            
            SaveManager.instance.saveData.gameData.session.streakMultiplier = _winStreak * 0.1f;
        }
    }

    private bool _staticMode; // Static speed (no ramping)
    private bool _hardMode; // Always play harder games  

	/// <summary>
    /// WORLD_STATE
    /// </summary>
    private WORLD_STATE _state;

    private int playGame;
	/// <summary>
	/// Constructor
	/// </summary>
	public World()
	{
		_elementManager = new ElementManager("World");
		_addEventListeners();

        _cardDB = SaveManager.instance.saveData.cardDatabase;
        _gameOrder = (GameInfo[])RalnoTec.instance.getObject("object_game_order");
        _staticMode = RalnoTec.instance.getBool("bool_static_mode");
        _hardMode = RalnoTec.instance.getBool("bool_hard_mode");

        if (SaveManager.instance.saveData.gameData.isGameStateWumbozi())
        {
            if (_gameOrder != null && SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4))
            {
                if (!_staticMode)
                {
                    for (int i = _gameOrder.Count(); i > 0; i--)
                    {
                        int swapWithIndex = World.random.Next(i);
                        GameInfo swapValue = _gameOrder[swapWithIndex];
                        _gameOrder[swapWithIndex] = _gameOrder[i - 1];
                        _gameOrder[i - 1] = swapValue;
                    }
                }
            }
            else
            {
                IList<GameInfo> ngWins = _cardDB.newlyRewardedGames;
                IList<GameInfo> pNew = _cardDB.getPooledGamesNew();
                IList<GameInfo> pOld = _cardDB.getPooledGamesOld().Where(g => !ngWins.Any(w => w.id == g.id)).ToList();

                int i = 0;
                for (int j = 0; j < ngWins.Count; j++)
                {
                    i = pNew.Count;
                    while (i-- > 0)
                    {
                        if (ngWins[j].id == pNew[i].id)
                        {
                            pNew.RemoveAt(i);
                        }
                    }
                }

                _gameOrder = new GameInfo[ngWins.Count + pNew.Count + pOld.Count];

                if (!_staticMode)
                {
                    for (i = pNew.Count; i > 0; i--)
                    {
                        int swapWithIndex = World.random.Next(i);
                        GameInfo swapValue = pNew[swapWithIndex];
                        pNew[swapWithIndex] = pNew[i - 1];
                        pNew[i - 1] = swapValue;
                    }

                    for (i = pOld.Count; i > 0; i--)
                    {
                        int swapWithIndex = World.random.Next(i);
                        GameInfo swapValue = pOld[swapWithIndex];
                        pOld[swapWithIndex] = pOld[i - 1];
                        pOld[i - 1] = swapValue;
                    }
                }

                if (pNew.Count == 0 && pOld.Count == 0)
                {
                    UnityEngine.Debug.LogError("no games unlocked!");
                }

                for (i = 0; i < ngWins.Count; i++)
                {
                    _gameOrder[i] = ngWins[i];
                }
                for (i = 0; i < pNew.Count; i++)
                {
                    _gameOrder[i + ngWins.Count] = pNew[i];
                }
                for (i = 0; i < pOld.Count; i++)
                {
                    _gameOrder[i + ngWins.Count + pNew.Count] = pOld[i];
                }
                ngWins.Clear();
            }
        }
		_setState(WORLD_STATE._STATE_INITIALIZING);

	}

    /// <summary>
	/// Dispose this instance.
	/// </summary>
	public virtual void dispose()
	{
        tween.stopAllTweens();
		_elementManager.dispose();
		_removeEventListeners();

		_elementManager = null;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void start()
	{
        _setState(WORLD_STATE._STATE_INTERSTITIAL);
	}

	/// <summary>
	/// Set the state.
	/// </summary>
	private void _setState(WORLD_STATE pState)
	{
		if (_state == pState)
		{
			return;
		}

		_state = pState;

		switch (pState)
		{
			case WORLD_STATE._STATE_INITIALIZING:
                RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_world_loaded"));
                _initialGameSeconds = RalnoTec.instance.getFloat("float_initial_game_seconds");
                RalnoTec.instance.setObject("object_interstitial_state", InterstitialSpeed.Win);
                if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4) && SaveManager.instance.saveData.gameData.isGameStateWumbozi()) {
                    SetGamePhase(2);
                }else {
                    SetGamePhase(0);
                }
				start ();
				break;


            case WORLD_STATE._STATE_INTERSTITIAL:
                _setSecondsLeft(SaveManager.instance.saveData.gameData.session.scoreStreakBonus > 0 ? 6.85f : 5.3f);

                int ramps = 3;
                if (ConstantsDebug.debugEnabled)
                {
                    ramps = 1;
                }

                if (RalnoTec.instance.getObject("object_current_game") != null)
                {
                    bool win = RalnoTec.instance.getBool("bool_game_win");
                    InterstitialSpeed interspeed = InterstitialSpeed.Win;
                    if (win)
                    {
                        if ((!_staticMode && winStreak % ramps == 0) || _hardMode)
                        {
                            interspeed = SetGamePhase(_gamePhase + 1);
                            RalnoTec.instance.setBool("object_interstitial_increase", true);
                        }
                        else
                        {
                            interspeed = SetGamePhase(_gamePhase);
                        }
                    }

                    RalnoTec.instance.setObject("object_interstitial_state", interspeed);
                }

                if (_game != null)
                {
                    _elementManager.removeElement(_game);
                    _game.dispose();
                    _game = null;
                }

                GameInfo currentGame = _gameOrder[playGame];
                RalnoTec.instance.setObject("object_previous_game", RalnoTec.instance.getObject("object_current_game"));
                RalnoTec.instance.setObject("object_current_game", currentGame);
#if UNITY_EDITOR
                RalnoTec.instance.setObject("object_safe_current_game", currentGame);
#endif

                RalnoTec.instance.setString("string_current_mechanic", currentGame.mechanicString);

                Debug.Log("Loading game... [click for more info]\n"
                    + "Name: " + currentGame.name + "\n"
                    + "ID: " + currentGame.id.ToString("D3") + "\n"
                    + "Mechanic: " + currentGame.mechanicString);

                RalnoTec.instance.assets.loadBundle(currentGame.id.ToString("D3"), new WMBundleLoader.DownloadComplete(onDownloaded), -1);
                DeltaDNAManager.instance.logMissionEventGame("missionStarted", -1);


                bool hasCountdown = new string[]{
                    MECHANIC.Tilt_Directions.ToString(),
                    MECHANIC.Tilt_Slow.ToString(),
                    MECHANIC.Tilt_Vigorous.ToString(),
                    MECHANIC.Shake_Vigorous.ToString()
                }.Contains(currentGame.mechanicString);

                bool hasCountdownLook = hasCountdown && ConstantsDebug.CheckIfOptionCountdown();

                RalnoTec.instance.setBool("bool_interstitial_countdown", hasCountdown);

                if(hasCountdownLook)
                {
                    _setSecondsLeft(_secondsLeft + (3.0f * Time.timeScale));
                }

                Main.dispatchFlowEvent("flow_open_interstitial");
                break;

            case WORLD_STATE._STATE_GAMEPLAY:
                _alterTimeForStopMechanic();
                _setSecondsLeft(RalnoTec.instance.getFloat("float_current_game_seconds") + 0.5f);

                // Start at the beginning components
                SaveManager.instance.saveData.gameData.session.resetGameScore();
                RalnoTec.instance.setBool("bool_game_win", false);

                // Whilst we have randomness between games (tweens, etc),
                //  we need to first activate the game, then initialise.
                _game.setActive(true);
                _game.onInit();

                World.gameSoundHandler.PlayPhase(GameSoundHandler.GameSoundPhase.Intro, RalnoTec.instance.getObject("object_current_game") as GameInfo);
                World.gameSoundHandler.PlayPhase(GameSoundHandler.GameSoundPhase.Loop, RalnoTec.instance.getObject("object_current_game") as GameInfo);

                Main.dispatchFlowEvent("flow_open_gameplay");
                break;

            case WORLD_STATE._STATE_INACTIVE:
                break;
        }
    }

    void _alterTimeForStopMechanic()
    {
        GameInfo currentGame = (RalnoTec.instance.getObject("object_current_game") as GameInfo);
        if (currentGame.mechanicString.Equals(MECHANIC.Stop.ToString()))
        {
#if UNITY_EDITOR
            RalnoTec.instance.setObject("object_safe_stop_game_seconds", "original: " + RalnoTec.instance.getFloat("float_current_game_seconds"));
#endif
            RalnoTec.instance.setFloat("float_current_game_seconds", 13.0f - RalnoTec.instance.getFloat("float_current_game_seconds"));
        }
        else if (currentGame.name == "FightSandy" || currentGame.name == "DriveBoat" || currentGame.name == "StayOnRoad" || currentGame.name == "JumpHole" || currentGame.name == "StampPlates"
            || currentGame.name == "RunFromWorm" || currentGame.name == "HideMystery" || currentGame.name == "RockBand")
        {
#if UNITY_EDITOR
            RalnoTec.instance.setObject("object_safe_stop_game_seconds", "original: " + RalnoTec.instance.getFloat("float_current_game_seconds"));
#endif
            float dummySeconds = 8;
            if (SaveManager.instance.saveData.gameData.session.difficulty == 0) {
                dummySeconds = 8;
            }else if (SaveManager.instance.saveData.gameData.session.difficulty == 0.5f) {
                dummySeconds = 10;
            }else if (SaveManager.instance.saveData.gameData.session.difficulty == 1) {
                dummySeconds = 12;
            }
            RalnoTec.instance.setFloat("float_current_game_seconds", dummySeconds);            
        }
    }

    public void onDownloaded(params object[] args)
	{
        _game = _elementManager.addElement<Game>(_cardDB.getGame(_gameOrder[playGame]));
        playGame++;

        if (playGame >= _gameOrder.Length)
        {
            playGame = 0;
        }

        _game.setActive(false);
	}


	/// <summary>
	/// On setting the state.
	/// </summary>
	private void _onCompleteSetState(params object[] pParams)
	{
		_setState((WORLD_STATE)(int)pParams[0]);
	}
    InterstitialSpeed SetGamePhase(int pPhase)
    {
        InterstitialSpeed interspeed = InterstitialSpeed.Win;

        if (_gamePhase > pPhase)
        {
            interspeed = InterstitialSpeed.Lose;
        }

        _gamePhase = pPhase;

        if (_gamePhase < 0)
        {
            _gamePhase = 0;
        }
        else if (_gamePhase > _gamePhaseCount - 1)
        {
            _gamePhase = _gamePhaseCount - 1;
        }

        SaveManager.instance.saveData.gameData.session.difficultyPhase = _gamePhase;

        switch (_gamePhase)
        {
            case 0:
                RalnoTec.instance.setFloat("float_current_game_seconds", 10);
                RalnoTec.instance.setFloat("float_normal_game_seononds", 10);
                SaveManager.instance.saveData.gameData.session.difficulty = 0;
                interspeed = InterstitialSpeed.Win;
                break;

            case 1:
                RalnoTec.instance.setFloat("float_current_game_seconds", 8);
                RalnoTec.instance.setFloat("float_normal_game_seononds", 8);
                SaveManager.instance.saveData.gameData.session.difficulty = 0;
                interspeed = InterstitialSpeed.Faster;
                break;

            case 2:
                RalnoTec.instance.setFloat("float_current_game_seconds", 6);
                RalnoTec.instance.setFloat("float_normal_game_seononds", 6);
                SaveManager.instance.saveData.gameData.session.difficulty = 0.5f;
                interspeed = InterstitialSpeed.Faster;
                break;

            case 3:
                RalnoTec.instance.setFloat("float_current_game_seconds", 5);
                RalnoTec.instance.setFloat("float_normal_game_seononds", 5);
                SaveManager.instance.saveData.gameData.session.difficulty = 0.5f;
                interspeed = InterstitialSpeed.Fastest;
                break;

            case 4:
                RalnoTec.instance.setFloat("float_current_game_seconds", 5);
                RalnoTec.instance.setFloat("float_normal_game_seononds", 5);
                SaveManager.instance.saveData.gameData.session.difficulty = 1;
                interspeed = InterstitialSpeed.Fastest;
                break;
        }

        return interspeed;
    }

    /// <summary>
    /// Update the world.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public virtual void update(float dt)
    {
        if (Main.isPaused) 
        {
            return;
        }

        tween.update(dt);

        switch (_state)
        {
            case WORLD_STATE._STATE_INITIALIZING:
                _elementManager.update(dt);
                break;

            case WORLD_STATE._STATE_INTERSTITIAL:
                _setSecondsLeft(_secondsLeft - dt);
                _elementManager.update(dt);

				if (ViewManager.instance.worldCamera.renderable.rotationZ != 0) {
					ViewManager.instance.worldCamera.renderable.rotationZ = 0;
				}

                if (_secondsLeft <= 0.5F && _game != null)
                {
                    _setState(WORLD_STATE._STATE_GAMEPLAY);
                }
                break;

            case WORLD_STATE._STATE_GAMEPLAY:
                //	Handles the time left timer
                _setSecondsLeft(_secondsLeft - (dt * Time.timeScale));
                _elementManager.update(dt);

                _handleGameFinish();
                break;

            case WORLD_STATE._STATE_INACTIVE:
                break;
        }
    }

    private void _handleGameFinish()
    {
        if (_game.isFinished() && _game.endAnimComplete)
        {
            RalnoTec.instance.setFloat("float_seconds_left", 0);

            bool win = RalnoTec.instance.getBool("bool_game_win");
            if (!win)
            {
                winStreak = 0;
                difficultyMonitor--;
                if (difficultyMonitor < 0)
                {
                    difficultyMonitor = 0;
                }

                int lives = SaveManager.instance.saveData.gameData.session.lives;

                if (!ConstantsDebug.debugEnabled)
                {
                    lives--;
                    SaveManager.instance.saveData.gameData.session.lostLife = true;
                }

                if (lives <= 0)
                {
                    SaveManager.instance.saveData.storyData.failed = true;
                    _leaveWorld("screen_gameover");
                    return;
                }

                SaveManager.instance.saveData.gameData.session.lives = lives;
            }
            else
            {
                winStreak++;
                difficultyMonitor++;
            }

            SaveManager.instance.saveData.gameData.session.setScore(_game.score);

            SaveManager.instance.saveData.gameData.session.totalGameSeconds += RalnoTec.instance.getFloat("float_current_game_seconds") - _secondsLeft;


            if (SaveManager.instance.saveData.gameData.isGameStateWumbozi() && SaveManager.instance.saveData.storyData.checkForForcedStoryPhase()) {
                SaveManager.instance.saveData.storyData.forceWumboziAward = true;
                _leaveWorld("screen_gameover");
                return;
            }

            _setState(WORLD_STATE._STATE_INTERSTITIAL);
        }
    }

    private void _leaveWorld(string destinationId)
    {
        Main.dispatchFlowEvent("flow_open_transition_out", "destinationId", destinationId);
    }

    public void setInactive()
    {
        _setState(WORLD_STATE._STATE_INACTIVE);
    }

    /// <summary>
    /// Make sure we adjust the world's seconds whenever we update the seconds left!
    /// </summary>
    /// <param name="secondsLeft">Seconds left.</param>
    private void _setSecondsLeft(float secondsLeft)
    {
        _secondsLeft = secondsLeft;
        RalnoTec.instance.setFloat("float_seconds_left", _secondsLeft - 0.5f);

        if (_game != null)
        {
            _game.secondsLeft = _secondsLeft;
        }
    }

    /// <summary>
    /// Add event listeners.
    /// </summary>
    protected virtual void _addEventListeners()
    {
        RalnoTec.instance.input.inputEvent += new WMInput.EventInputListener(this._onEventInput);
        RalnoTec.instance.dispatcher.addEventListener("event_force_win", new WMEventDispatcher.EventDelegate(this._onEventForceWin));
        RalnoTec.instance.dispatcher.addEventListener("event_force_lose", new WMEventDispatcher.EventDelegate(this._onEventForceLose));
    }

    /// <summary>
    /// Remove event listeners.
    /// </summary>
    protected virtual void _removeEventListeners()
    {
        RalnoTec.instance.input.inputEvent -= new WMInput.EventInputListener(this._onEventInput);
        RalnoTec.instance.dispatcher.removeEventListener("event_force_win", new WMEventDispatcher.EventDelegate(this._onEventForceWin));
        RalnoTec.instance.dispatcher.removeEventListener("event_force_lose", new WMEventDispatcher.EventDelegate(this._onEventForceLose));
    }

    /// <summary>
    /// On event input.
    /// </summary>
    protected void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!_state.Equals(WORLD_STATE._STATE_GAMEPLAY) || _game.isFinished())
        {
            return;
        }

        _game.onEvent(pInput, pPhase, pPointer);

        if (_gameMod != null)
        {
            _gameMod.onEvent(pInput, pPhase, pPointer);
        }
    }

    /// <summary>
    /// On event win.
    /// </summary>
    private void _onEventForceWin(WMEvent pEvent)
    {
        if (_game != null)
        {
            RalnoTec.instance.setBool("bool_game_win", true);
            _game.Finish();
        }
    }

    /// <summary>
    /// On event lose.
    /// </summary>
    private void _onEventForceLose(WMEvent pEvent)
    {
        if (_game != null)
        {
            RalnoTec.instance.setBool("bool_game_win", false);
            _game.Finish();
        }
    }
}
