/*
 * Shows the end-of-session results for playlist mode and saves the playlist's best score.
 * _buildScreen lays out a stats box with play time, best win streak, session score and top score,
 * a lightning tray, and a tray holding two buttons. It then starts the entrance tweens and the
 * score tally. update counts the shown score up from 0 toward the session score, and a tap or the
 * playlist button can skip to the end. _finishTally is where every tally ends: it stores the
 * score, may pop a new high score, saves, and stops the tally sound.
 */
using UnityEngine;

public class ScreenGameoverPlaylist : ScreenBase
{
    /// <summary>
    /// Tally phase of the score count-up: None until _startTally runs, Looping while the shown
    /// score rises with its sound, Finished once the final score is shown and saved.
    /// </summary>
    private enum StateTally
    {
        None,
        Looping,
        Paused,
        Finished
    }

    private Element _bg;

    private ButtonBase _buttonPlaylist;
    private ButtonBase _buttonPlayAgain;
    private Element _tray;
    private Element _scoreTray;
    private Element _lightningTray;
    private Element _lightning1, _lightning2, _lightning3;

    private TextElement _textScore;
    private TextElement _textHighScore;
    private StateTally _stateTally;
    /// <summary>
    /// Shown tally value, rising from 0 toward _goalScore; update stops adding once the two are
    /// equal.
    /// </summary>
    private float _tallyScore;
    private float _goalScore;
    /// <summary>
    /// Points added per second of frame time; a session score of 1234 takes about 1234 / 500 ≈ 2.5
    /// seconds to count up.
    /// </summary>
    private float _tallySpeed = 500.0f;

    /// <summary>
    /// Both base scales are only starting values; _buildScreen overwrites them from the localized
    /// labels before any number text is created.
    /// </summary>
    private float _baseTextScaleHighscore = 1f;
    private float _baseTextScaleScore = 1.2f;

    public ScreenGameoverPlaylist(string pId, params object[] pParams) : base(pId, pParams)
    {
    }

    /// <summary>
    /// Drops references to the child elements before base disposal; the tally numbers and the tally
    /// state keep their values.
    /// </summary>
    public override void dispose()
    {
        _bg = null;

        _buttonPlaylist = null;
        _buttonPlayAgain = null;
        _tray = null;
        _scoreTray = null;
        _lightningTray = null;
        _lightning1 = null;
        _lightning2 = null;
        _lightning3 = null;
        _textScore = null;
        _textHighScore = null;

        base.dispose();
    }

    /// <summary>
    /// Order matters here: the base scales are read from the label elements before the value texts
    /// that use them are made, and _startTally runs last so _scoreTray and _textHighScore already
    /// exist when a tally that finishes at once updates them.
    /// </summary>
    protected override void _buildScreen()
    {
        // Log starred results!
        DeltaDNAManager.instance.logAchievementEvent("playlist results", ConstantsApp.starThreshold);

        _bg = addElement(new Element("asset", "new_playlist_win", "scaleX", 0.667480468f, "scaleY", 0.375f, "z", 0));
        _bg.sortingLayerName = "Background";

        _scoreTray = addElement(new Element("asset", "StatsBox", "scale", 1.2f, "y", -1.5f, "z", 0));
        // Labels are right-anchored on rows at y -0.45 (time), 0.045 (streak), 0.55 (score) and 2
        // (top score); the value texts are left-anchored at x 0.9 or 1 on the same rows, so each
        // label and its value meet in the middle.
        TextElement lText = _scoreTray.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.time", 0.5f, 0.06f, -0.02f));
        lText.pos.y = -0.45f;
        lText.setAnchor(TextAnchor.MiddleRight);
        lText = null;

        lText = _scoreTray.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.winStreak", 0.5f, 0.06f, -0.02f));
        lText.pos.y = 0.045f;
        lText.setAnchor(TextAnchor.MiddleRight);
        lText = null;

        lText = _scoreTray.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.score", 0.5f, 0.06f, -0.02f));
        lText.pos.y = 0.55f;
        lText.setAnchor(TextAnchor.MiddleRight);
        // Read from the built label so the score, time and streak numbers use the scale the
        // localized label came out with.
        _baseTextScaleScore = lText.renderable.scaleX;
        lText = null;

        lText = _scoreTray.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.topScore", 0.75f, 0.06f, -0.02f));
        lText.pos.y = 2;
        lText.setAnchor(TextAnchor.MiddleRight);
        _baseTextScaleHighscore = lText.renderable.scaleX;
        lText = null;

        _textHighScore = _scoreTray.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "text", "0", "x", 1f, "y", 2f, "scale", _baseTextScaleHighscore, "anchor", TextAnchor.MiddleLeft));
        _textHighScore.sortingLayerName = "Midground 4";

        {
            PlaylistInfo lPlaylist = (PlaylistInfo)RalnoTec.instance.getObject(ConstantsStrings.STRING_ACTIVE_PLAYLIST);
            // The high score starts at zero scale and pops to its base scale over 0.2 seconds;
            // with no active playlist it shows "0" instead of a stored best.
            _textHighScore.renderable.scaleX = _textHighScore.renderable.scaleY = 0;
            _tween.tween(_textHighScore.renderable, 0.2f, WMTweener.tweenDict("scaleX", _baseTextScaleHighscore, "scaleY", _baseTextScaleHighscore));
            if (lPlaylist != null) {
                _textHighScore.setText(Mathf.Round(lPlaylist.highscore).ToString());
            } else {
                _textHighScore.setText("0");
            }
        }

        _lightningTray = addElement(new Element("id", "LightningTray", "scale", 0.5f, "z", 0f));

        // Each bolt's alpha is looped later by _animLightning; the whole tray is set to zero scale
        // further down and grown by _showButtons.
        _lightning1 = _lightningTray.addElement(new Element("asset", "Temp_Lightning1", "scale", 1f, "x", ConstantsApp.VIEW_W * 2f, "y", -3f, "z", 0));
        _lightning2 = _lightningTray.addElement(new Element("asset", "Temp_Lightning2", "scale", 1f, "x", -ConstantsApp.VIEW_W * 2f, "y", -6f, "z", 0));
        _lightning2.renderable.rotationZ = 40;
        _lightning3 = _lightningTray.addElement(new Element("asset", "Temp_Lightning3", "scale", 1f, "x", -ConstantsApp.VIEW_W * 2f, "y", 2f, "z", 0));
        _lightning3.renderable.rotationZ = 240;
        _lightningTray.sortingLayerName = "Foreground";

        _tray = addElement(new Element("id", "Tray", "z", -0.1f));

        // Both buttons listen for the same click event name, and each handler ignores the click
        // unless the screen is open and on top.
        _buttonPlaylist = _tray.addElement(new ButtonBase(_tween, "id", "PlaylistButton", "asset", "Tab_Playlist", "x", 2.5f, "y", 2.5f));
        _buttonPlaylist.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.exit", 0.73f, 0.06f, -0.02f)).textColor = ConstantsApp.buttonTextColor;
        _buttonPlaylist.sortingLayerName = "Midground 3";
        _buttonPlaylist.setButtonScaleBase(0.7f, 0.7f, 1.0f);
        _buttonPlaylist.dispatcher.addEventListener("solterexBtnClick", _doButtonPlaylistClick);
        _buttonPlaylist.setCustomHitSize(4f, 2f, 0, 0);

        _buttonPlayAgain = _tray.addElement(new ButtonBase(_tween, "id", "PlayAgainButton", "asset", "PlayAgainButton", "x", -2.5f, "y", 2.55f));
        _buttonPlayAgain.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist_gameover.playagain", 0.3f, -0.04f, -0.02f)).textColor = ConstantsApp.buttonTextColor;
        _buttonPlayAgain.sortingLayerName = "Midground 3";
        _buttonPlayAgain.setButtonScaleBase(0.7f, 0.7f, 1.0f);
        _buttonPlayAgain.dispatcher.addEventListener("solterexBtnClick", _doButtonPlayAgainClick);
        _buttonPlayAgain.setCustomHitSize(4f, 2f, 0, 0);

        // Starts the button tray below the view; _showButtons brings it up to y 0.
        _tray.pos.y = -10;

        // Zero scale hides the lightning until _showButtons grows it to 0.6 and settles it at 0.5.
        _lightningTray.renderable.scaleX = _lightningTray.renderable.scaleY = 0;

        TextElement lTextScore = _scoreTray.addElement<TextElement>(new TextElement("asset", "TitleGothicFont", "text", "0", "x", 0.9f, "y", -0.45f, "scale", _baseTextScaleScore, "anchor", TextAnchor.MiddleLeft));
        lTextScore.sortingLayerName = "Midground 4";
        // Example: 125.4 session seconds round to 125, giving minutes 2 and seconds 5, shown as
        // "02:05". Single digits get a leading zero, and minutes are not capped, so 6000 seconds
        // shows "100:00".
        float playTimeSeconds = Mathf.Round(SaveManager.instance.saveData.gameData.session.totalGameSeconds);
        int minutes = Mathf.FloorToInt(playTimeSeconds / 60F);
        // The time is rounded to whole seconds first, so 59.6 seconds gives "01:00".
        int seconds = Mathf.RoundToInt((playTimeSeconds % 60F));
        string minutesString = minutes.ToString();
        string secondsString = seconds.ToString();
        if (minutes < 10) {minutesString = "0" + minutesString;}
        if (seconds < 10) {secondsString = "0" + secondsString;}
        lTextScore.setText(minutesString + ":" + secondsString);
        lTextScore = null;

        int streak = SaveManager.instance.saveData.gameData.session.highestWinStreak;
        TextElement lTextStreak = _scoreTray.addElement<TextElement>(new TextElement("asset", "TitleGothicFont", "text", "0", "x", 0.9f, "y", 0.045f, "scale", _baseTextScaleScore, "anchor", TextAnchor.MiddleLeft));
        lTextStreak.sortingLayerName = "Midground 4";
        // streak is an int, so Mathf.Round only converts it to float and gives back the same whole
        // number.
        lTextStreak.setText(Mathf.Round(streak).ToString());
        lTextStreak = null;

        // _showButtons starts the entrance tweens; _startTally either begins the count-up or, for
        // a score of 0, finishes at once.
        _showButtons();
        _startTally();
    }

    //
    // Event listeners
    //
    protected override void _addEventListeners()
    {
        base._addEventListeners();
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
    }

    //
    // Open / Close methods
    //
    protected override void _openScreen()
    {
        _onOpenComplete();
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    /// <summary>
    /// Taps only skip the tally. The screen must be open and on top, and the input must be
    /// INPUT_MOUSE in a phase other than MOVE. Only the UP phase while Looping calls _finishTally;
    /// other input types and tally states do nothing.
    /// </summary>
    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!_isOnTop)
        {
            return;
        }

        switch (_state)
        {
            case (SCREEN_STATE.OPEN):
                {
                    if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && !pPhase.Equals(INPUT_PHASE.MOVE))
                    {
                        // Fast-Forward Tally
                        switch (_stateTally)
                        {
                            case StateTally.Looping: {
                                if (pPhase.Equals(INPUT_PHASE.UP)) {
                                    _finishTally();
                                }
                                break;
                            }
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Advances the count-up by dt × _tallySpeed, about 8.3 per frame at 60 fps. The frame that
    /// reaches or passes the goal calls _finishTally, which sets the text to the exact goal, so an
    /// overshoot is never shown. After that, or after a fast-forward, the values are equal and this
    /// block does nothing.
    /// </summary>
    public override void update(float dt)
    {
        if (_tallyScore < _goalScore)
        {
            float inc = dt * _tallySpeed;
            _tallyScore += inc;

            if (_tallyScore >= _goalScore)
            {
                _finishTally();
            }
            else
            {
                _textScore.setText(Mathf.Round(_tallyScore).ToString());
            }
        }
        base.update(dt);
    }


    //
    // Callbacks from button events
    //
    private void _doButtonPlayAgainClick(WMEvent pEvent)
    {
        if (!_isOnTop || !_state.Equals(SCREEN_STATE.OPEN))
        {
            return;
        }

        // Raises the active playlist's play count, sends the replay flow event, and stops the
        // new-best voice clip and the tally loop, which is still playing if the tally was not
        // finished.
        PlaylistInfo lPlaylist = (PlaylistInfo)RalnoTec.instance.getObject(ConstantsStrings.STRING_ACTIVE_PLAYLIST);
        lPlaylist.timesPlayed += 1;
        Main.dispatchFlowEvent("flow_close_gameover_replay");
        RalnoTec.instance.sound.stopClip(ConstantsSound.SOUND_WB_085_EN);
        RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
    }

    private void _doButtonPlaylistClick(WMEvent pEvent)
    {
        if (!_isOnTop || !_state.Equals(SCREEN_STATE.OPEN))
        {
            return;
        }

        // The flick sound plays on every accepted press. While the tally is unfinished a press
        // only fast-forwards it; a press after Finished leaves for the playlist menu.
        RalnoTec.instance.sound.playClip(ConstantsSound.SOUND_SINGLE_CARD_FLICK);
        if (_stateTally != StateTally.Finished)
        {
            _finishTally();
        }
        else
        {
            // Stops music and clips and plays the game-over sting. It then clears the session data
            // and the active playlist before asking for the menu transition, with this screen's id
            // as the departure.
            RalnoTec.instance.sound.stopMusic();
            RalnoTec.instance.sound.stopClip(ConstantsSound.SOUND_WB_085_EN);
            RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
            World.gameSoundHandler.PlayMusicEndSting(GameSoundHandler.GameMusic.GameOver);

            SaveManager.instance.saveData.gameData.session.reset();
            RalnoTec.instance.setObject(ConstantsStrings.STRING_ACTIVE_PLAYLIST, null);
            Main.dispatchFlowEvent("flow_open_transition_menu", "destinationId", "screen_pl_playlist", "departureId", _id);
        }
    }

    //
    // Tween
    //
    private void _setStateTally(StateTally pState)
    {
        // Every tally state change goes through here, so the looping tally sound starts on Looping
        // and stops on Finished; None and Paused only set the field.
        _stateTally = pState;
        switch (_stateTally)
        {
            case StateTally.Looping:
            {
                RalnoTec.instance.sound.playClip("sbmg_scoretallyv1", 0.6f, true, true);
                break;
            }
            case StateTally.Finished:
            {
                RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
                break;
            }
        }
    }

    private void _startTally()
    {
        // The goal is the session score. The score text is created on the first call, reused on
        // later ones, and reset to "0" each time.
        _goalScore = SaveManager.instance.saveData.gameData.session.scoreSession;
        if (_textScore == null)
        {
            _textScore = _scoreTray.addElement<TextElement>(new TextElement("asset", "TitleGothicFont", "text", "0", "x", 0.9f, "y", 0.55f, "scale", _baseTextScaleScore, "anchor", TextAnchor.MiddleLeft));
        }
        _textScore.setActive(true);
        _textScore.render();
        _textScore.sortingLayerName = "Midground 4";
        _textScore.setText("0");

        // A goal of 0 or below skips Looping and goes straight to _finishTally, which still stores
        // the score, saves and sets Finished.
        if (_goalScore > 0)
        {
            _setStateTally(StateTally.Looping);
        }
        else
        {
            _finishTally();
        }
    }

    private void _finishTally()
    {
        // Setting the tally to the goal stops update's count-up. This runs from update, a tap, the
        // playlist button or _startTally, and a second call stores the same score again.
        _tallyScore = _goalScore;
        _textScore.setText(Mathf.Round(_tallyScore).ToString());

        PlaylistInfo lPlaylist = (PlaylistInfo)RalnoTec.instance.getObject(ConstantsStrings.STRING_ACTIVE_PLAYLIST);
        if (lPlaylist != null)
        {
            // Save highest score
            CardDatabase lDb = SaveManager.instance.saveData.cardDatabase;
            // The score is rounded before storing, so 1234.6 becomes 1235. On a true result the
            // new-best voice plays, and the high score pops again showing lPlaylist.highscore as
            // it stands after the call.
            if (lDb.setPlaylistScore(lPlaylist, (int)Mathf.Round(_goalScore)))
            {
                RalnoTec.instance.sound.playClip(ConstantsSound.SOUND_WB_085_EN);

                _textHighScore.renderable.scaleX = _textHighScore.renderable.scaleY = 0;
                _tween.tween(_textHighScore.renderable, 0.2f, WMTweener.tweenDict("scaleX", _baseTextScaleHighscore, "scaleY", _baseTextScaleHighscore));
                _textHighScore.setText(Mathf.Round(lPlaylist.highscore).ToString());
            }

            // Saved whenever a playlist is active, whether or not the score is a new best.
            SaveManager.instance.save();
        }

        _setStateTally(StateTally.Finished);
    }

    private void _showButtons()
    {
        // Brings the tray from y -10 to 0 over 0.3 seconds, then two 0.15 second tweens dip it to
        // -2 and back to 0 for a bounce.
        _tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("x", 0f, "y", 0f), true, ConstantsTween.EASE_IN);
        _tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict("x", 0f, "y", -2.0f), false, ConstantsTween.EASE_OUT);
        _tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict("x", 0f, "y", 0f), false, ConstantsTween.EASE_IN);

        // The lightning tray overshoots to scale 0.6 and settles at 0.5; only the settling tween's
        // completion starts _animLightning.
        _tween.tween(_lightningTray.renderable, 0.35f, WMTweener.tweenDict("scaleX", 0.6f, "scaleY", 0.6f), true, ConstantsTween.EASE_IN, 0, ConstantsTween.IDENTIFIER_SCALE);
        _tween.tween(_lightningTray.renderable, 0.15f, WMTweener.tweenDict("scaleX", 0.5f, "scaleY", 0.5f), false, ConstantsTween.EASE_OUT, 0, ConstantsTween.IDENTIFIER_SCALE).onComplete(_animLightning);
    }

    //lightning animation, doing them individually
    private void _animLightning(params object[] pParams)
    {
        // Each bolt first fades to alpha 0 over 3 seconds, with 0.5 and 1.2 passed as the extra
        // tween argument for the second and third bolts. Each then goes to _fadeInLightning with
        // its own period of 3, 2 or 1.5 seconds. From there the fade-in and fade-out methods call
        // each other on completion, so each bolt pulses at its period with no end condition here.
        _tween.tween(_lightning1.renderable, 3f, WMTweener.tweenDict("alpha", 0f), true, ConstantsTween.EASE_IN).onComplete(_fadeInLightning, _lightning1, 3f);
        _tween.tween(_lightning2.renderable, 3f, WMTweener.tweenDict("alpha", 0f), true, ConstantsTween.EASE_IN,0.5f).onComplete(_fadeInLightning, _lightning2, 2f);
        _tween.tween(_lightning3.renderable, 3f, WMTweener.tweenDict("alpha", 0f), true, ConstantsTween.EASE_IN, 1.2f).onComplete(_fadeInLightning, _lightning3, 1.5f);
    }

    private void _fadeOutLightning(params object[] pParams)
    {
        // pParams holds the element and its period. The period must be a boxed float, because the
        // (float) unboxing cast throws for any other boxed type, such as a double.
        Element lightningElement = (Element)pParams[0];
        _tween.tween(lightningElement.renderable, (float)pParams[1], WMTweener.tweenDict("alpha", 0f), true, ConstantsTween.EASE_IN).onComplete(_fadeInLightning,lightningElement,(float)pParams[1]);
    }

    private void _fadeInLightning(params object[] pParams)
    {
        // Mirror of _fadeOutLightning: raises alpha to 1 over the same period and hands the same
        // element and period back.
        Element lightningElement = (Element)pParams[0];
        _tween.tween(lightningElement.renderable, (float)pParams[1], WMTweener.tweenDict("alpha", 1f), true, ConstantsTween.EASE_OUT).onComplete(_fadeOutLightning, lightningElement, (float)pParams[1]);
    }

}
