/*
 * Runs the in-game HUD: a tray with a countdown timer bar, plus info text and WIN, LOSE and exit
 * buttons in debug builds or static mode. Opening the screen, or a shared EVENT_GAME_START,
 * restarts the timer and slides the tray in, with the state set to Play. Each open frame in Play
 * may rebuild the info text, and a timer bar marked done moves the state to End, which slides the
 * tray out. EVENT_GAME_END and the WIN and LOSE buttons only stop the timer bar.
 */
using UnityEngine;

public class ScreenGameplay : ScreenBase
{
    /// <summary>
    /// None before the first start, Play while the timer runs, End once the timer bar reports done.
    /// </summary>
    private enum StateGameplay
    {
        None,
        Play,
        End
    }

    private Element _tray;
    private Element _text;

    private TimerBar _timerBar;
    private ButtonBase _buttonPause;
    private StateGameplay _stateGameplay;
    private bool _mechanicRemoved;
    private string[] _gameInfo;

    private string[] _colors = { NumberCards.Colors.BLUE,
                                 NumberCards.Colors.ORANGE,
                                 NumberCards.Colors.RED};

    public ScreenGameplay(string pId, params object[] pParams) : base(pId, pParams)
    {

    }

    /// <summary>
    /// Base disposal runs first; then this class drops its element references and blanks each
    /// string in both arrays before dropping the arrays.
    /// </summary>
    public override void dispose()
    {
        base.dispose();
        _tray = null;
        _text = null;
        _buttonPause = null;
        _timerBar = null;

        if(_gameInfo != null)
        {
            for (int i = 0; i < _gameInfo.Length; ++i)
            {
                _gameInfo[i] = null;
            }
        }

        for (int i = 0; i < _colors.Length; ++i)
        {
            _colors[i] = null;
        }

        _gameInfo = null;
        _colors = null;
    }

    //
    // Screen methods
    //
    protected override void _buildScreen()
    {
        // _text exists only in debug builds or static mode. The test in _updateOpen that uses it
        // implies this one, given the same flag values.
        if (ConstantsDebug.debugEnabled || RalnoTec.instance.getBool("bool_static_mode"))
        {
            _text = addElement(new Element("id", "GameplayInfo"));
        }

        _tray = addElement(new Element("id", "GameplayTimer"));
        _timerBar = _tray.addElement<TimerBar>(new TimerBar(_tween, "id", "timer_bar", "scale", 0.5f));
        _timerBar.sortingLayerName = ConstantsApp.SORTING_LAYER_TIMER_BAR;

        // Debug-only controls: the X button on one side jumps to a game-over screen, and the WIN
        // and LOSE text buttons on the other force an outcome, with hit areas sized to their
        // labels.
        if(ConstantsDebug.debugEnabled)
        {
            TextElement lText = null;
            ButtonBase btn = null;
            btn = addElement<ButtonBase>(new ButtonBase(_tween, "asset", "button_x", "x", -ConstantsApp.VIEW_W * 0.9f, "y", ConstantsApp.VIEW_H * 0.7f, "z", -0.2f));
            btn.setButtonScaleBase(0.75f, 0.75f, 1.0f);
            btn.dispatcher.addEventListener("solterexBtnClick", _onEventX);
            
            btn = null;
            float btnY = ConstantsApp.VIEW_H * 0.7f;
            btn = addElement<ButtonBase>(new ButtonBase(_tween, "x", ConstantsApp.VIEW_W * 0.8f, "y", btnY, "z", -0.2f));
            lText = btn.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "text", "WIN", "scale", 0.8f, "anchor", TextAnchor.MiddleCenter));
            btn.setCustomHitSize(lText.getSize().x, lText.getSize().y, 0, 0);
            btn.dispatcher.addEventListener("solterexBtnClick", _onEventWin);

            btn = addElement<ButtonBase>(new ButtonBase(_tween, "x", ConstantsApp.VIEW_W * 0.8f, "y", btnY - 1.0f, "z", -0.2f));
            lText = btn.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "text", "LOSE", "scale", 0.8f, "anchor", TextAnchor.MiddleCenter));
            btn.setCustomHitSize(lText.getSize().x, lText.getSize().y, 0, 0);
            btn.dispatcher.addEventListener("solterexBtnClick", _onEventLose);


        }
    }

    //
    // Event listeners
    //
    protected override void _addEventListeners()
    {
        // Registered on the shared dispatcher so game start and end events from elsewhere reach
        // this screen. _removeEventListeners passes the same method groups, which compare equal as
        // delegates, so removal matches.
        RalnoTec.instance.dispatcher.addEventListener(ConstantsStrings.EVENT_GAME_START, _onEventGameStart);
        RalnoTec.instance.dispatcher.addEventListener(ConstantsStrings.EVENT_GAME_END, _onEventGameEnd);

        base._addEventListeners();
    }

    protected override void _removeEventListeners()
    {
        RalnoTec.instance.dispatcher.removeEventListener(ConstantsStrings.EVENT_GAME_START, _onEventGameStart);
        RalnoTec.instance.dispatcher.removeEventListener(ConstantsStrings.EVENT_GAME_END, _onEventGameEnd);

        base._removeEventListeners();
    }

    //
    // Open / Close methods
    //
    protected override void _openScreen()
    {
        // Opening starts the first round at once: timer set, tray slid in, state Play.
        _doGameStart();
        _onOpenComplete();
    }

    protected override void _updateOpen(float dt)
    {
        // While paused or covered this returns before base._updateOpen, so the base update is
        // skipped as well.
        if (Main.isPaused || !_isOnTop)
        {
            return;
        }

        switch (_stateGameplay)
        {
            case (StateGameplay.None): {
                break;
            }
            case (StateGameplay.Play): {
                float lSeconds = RalnoTec.instance.getFloat("float_seconds_left");

                // Always showing in static mode so devs and QA can test mechanics
                if ((ConstantsDebug.debugEnabled && ConstantsDebug.CheckIfOptionShowDebugText()) || RalnoTec.instance.getBool("bool_static_mode"))
                {
                    // The info text is rebuilt every frame: old children are removed, then one
                    // line is added per game-info string, stacked 0.5 apart. Three strings land at
                    // -VIEW_H + 0.2, + 0.7 and + 1.2, and the three fixed lines on the other side
                    // use the same offsets.
                    _text.removeAllElements();

                    _gameInfo = (string[])RalnoTec.instance.getObject(ConstantsStrings.OBJECT_GAME_INFO);
                    if (_gameInfo != null)
                    {
                        for (int i = 0; i < _gameInfo.Length; ++i)
                        {
                            _text.addElement(new TextElement("asset", "TikiIslandFont", "text", _gameInfo[i], "anchor", TextAnchor.UpperRight, "x", ConstantsApp.VIEW_W - 0.2f, "y", -ConstantsApp.VIEW_H + 0.2f + (i * 0.5f), "scale", 0.5f));
                        }
                    }

                    _text.addElement(new TextElement("asset", "TikiIslandFont", "text", "** STATIC FPO GAME **", "anchor", TextAnchor.UpperLeft, "x", -ConstantsApp.VIEW_W + 0.2f, "y", -ConstantsApp.VIEW_H + 0.2f, "scale", 0.5f));
                    _text.addElement(new TextElement("asset", "TikiIslandFont", "text", "time:" + lSeconds, "anchor", TextAnchor.UpperLeft, "x", -ConstantsApp.VIEW_W + 0.2f, "y", -ConstantsApp.VIEW_H + 0.2f + 0.5f, "scale", 0.5f));
                    _text.addElement(new TextElement("asset", "TikiIslandFont", "text", "won:" + RalnoTec.instance.getBool("bool_game_win"), "anchor", TextAnchor.UpperLeft, "x", -ConstantsApp.VIEW_W + 0.2f, "y", -ConstantsApp.VIEW_H + 0.2f + (1 * 1.0f), "scale", 0.5f));
                }

                // Hide mechanic.
                float lGameEnd = RalnoTec.instance.getFloat(ConstantsStrings.FLOAT_CURRENT_GAME_SECONDS) - 3.0f;
                if (lSeconds < lGameEnd && !_mechanicRemoved)
                {
                    _mechanicRemoved = true;
                }

                // Times Up
                if (_timerBar.done)
                {
                    // End does no further checks, so this transition happens once per round.
                    SetStateGameplay(StateGameplay.End);
                }
                break;
            }
            case (StateGameplay.End): {
                break;
            }
        }

        base._updateOpen(dt);
    }

    /// <summary>
    /// Tween completion callback; its first argument must be an Element, whose renderable is
    /// hidden.
    /// </summary>
    private void _tweenOutComplete(params object[] pArgs)
    {
        ((Element)pArgs[0]).renderable.visible = false;
    }

    /// <summary>
    /// Play and End both clear _timerBar.done, so a done flag left from an earlier round cannot end
    /// the next one.
    /// </summary>
    private void SetStateGameplay(StateGameplay pState)
    {
        _stateGameplay = pState;
        switch (_stateGameplay)
        {
            case (StateGameplay.None):
            {
                break;
            }
            case (StateGameplay.Play):
            {
                _timerBar.done = false;
                break;
            }
            case (StateGameplay.End):
            {
                // End of Game
                _timerBar.done = false;
                WMTweenUtils.easeSlideOutToDir(_tray, _tween, TWEEN_DIR.BOTTOM);
                break;
            }
        }
    }

    private void _onEventX(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN || !_isOnTop)
        {
            return;
        }
        // Sounds are reset before the game state picks the game-over screen id; a state that is
        // not listed leaves the id as an empty string.
        RalnoTec.instance.sound.resetSounds();
        string screen = string.Empty;
        switch (SaveManager.instance.saveData.gameData.gameState)
        {
            case GameState.Wumbozi:
            case GameState.Debug:
            {
                screen = ConstantsScreens.SCREEN_GAMEOVER;
                break;
            }
            case GameState.Allstar:
            {
                screen = ConstantsScreens.SCREEN_GAMEOVER_ALLSTAR;
                break;
            }
            case GameState.Playlist:
            {
                screen = ConstantsScreens.SCREEN_GAMEOVER_PLAYLIST;
                break;
            }
        }

        Main.dispatchFlowEvent("flow_open_gameover", new object[] { "destinationId", screen });
    }

    private void _onEventWin(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN || !_isOnTop)
        {
            return;
        }

        // The forced outcome goes out on the shared dispatcher before the timer bar is stopped
        // locally.
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(ConstantsStrings.EVENT_FORCE_WIN));

        _doGameEnd();
    }

    private void _onEventLose(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN || !_isOnTop)
        {
            return;
        }

        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(ConstantsStrings.EVENT_FORCE_LOSE));

        _doGameEnd();
    }

    //
    // Game Events
    //
    private void _onEventGameStart(WMEvent pEvent)
    {
        _doGameStart();
    }

    /// <summary>
    /// Runs on open and on each EVENT_GAME_START, so every round restarts the timer from
    /// FLOAT_CURRENT_GAME_SECONDS and slides the tray back in from the bottom.
    /// </summary>
    private void _doGameStart()
    {
        //
        // Timer
        //
        _timerBar.setTimer(RalnoTec.instance.getFloat(ConstantsStrings.FLOAT_CURRENT_GAME_SECONDS));
        _timerBar.active = true;
        WMTweenUtils.easeSlideInFromDir(_tray, _tween, TWEEN_DIR.BOTTOM, 0.1f);
        SetStateGameplay(StateGameplay.Play);
    }

    private void _onEventGameEnd(WMEvent pEvent)
    {
        // didWin stays false when the key is missing; Convert.ToBoolean accepts a boxed bool or a
        // string such as "true".
        bool lDidWin = false;
        if (pEvent.data.ContainsKey("didWin"))
        {
            lDidWin = System.Convert.ToBoolean(pEvent.data["didWin"]);
        }
        _doGameEnd(lDidWin);
    }

    /// <summary>
    /// Only stops the timer bar; the tray slides out only when a done timer moves the state to End.
    /// </summary>
    private void _doGameEnd(bool pDidWin = false)
    {
        if (_timerBar.active)
        {
            _timerBar.active = false;
        }
    }
}
