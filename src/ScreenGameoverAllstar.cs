/*
 * Shows the all-star results screen: it counts the session score up from zero, unlocks up to three
 * stars as the count passes fractions of ConstantsApp.starThreshold, and then records the score
 * against the active playlist. _buildScreen creates every element, starts the tray and lightning
 * entrance tweens, and starts the tally; update() then advances the count each frame until
 * _finishTally runs. _finishTally can also be reached early by a mouse release or by either
 * button, and it saves the score and sets the tally state to Finished. Both buttons need two
 * presses while the tally runs: the first finishes the tally and the second leaves the screen.
 */
using UnityEngine;

public class ScreenGameoverAllstar : ScreenBase
{
    private Element _bg;

    private ButtonBase _buttonAllstar;
    private ButtonBase _buttonPlayAgain;

    private Element _tray;
    private Element _lightningTray;

    private Element star1;
	private Element star2;
	private Element star3;

    private Element _lightning1;
    private Element _lightning2;
    private Element _lightning3;

    private AnimatedElement _allMagic;

    /// <summary>
    /// One flag per star, so each star's unlock graphic and burst are added only once, however
    /// often _updateStar runs.
    /// </summary>
    private bool[] _starAchieve;

    /// <summary>
    /// Only Looping and Finished are ever set in this class; Looping starts the tally sound and
    /// Finished stops it.
    /// </summary>
    enum StateTally { None, Looping, Paused, Finished, }

    private StateTally _stateTally;

    /// <summary>
    /// _tallyScore is the value shown while counting; it climbs toward _goalScore, the session
    /// score read in _startTally.
    /// </summary>
    private float _tallyScore;
    private float _goalScore;
    /// <summary>
    /// Points added per second of frame time, so a goal of 1500 takes about 3 s to count up.
    /// </summary>
    private float _tallySpeed = 500;

    private TextElement _textScore;
    private TextElement _textHighScore;

    /// <summary>
    /// These base scales are copied from the localized labels in _buildScreen, so the number texts
    /// and their pop-in tweens match the label size.
    /// </summary>
    private float _baseHighScoreScale;
    private float _baseScoreScale;

    public ScreenGameoverAllstar(string pId, params object[] pParams) : base(pId, pParams) {}

    /// <summary>
    /// Drops references to child elements before the base class disposes the screen.
    /// </summary>
    public override void dispose()
    {
        _allMagic = null;

        _bg = null;
        _buttonAllstar = null;
        _buttonPlayAgain = null;

        _tray = null;
        _lightningTray = null;

        _starAchieve = null;

        star1 = null;
        star2 = null;
        star3 = null;
        _starAchieve = null;

        _textScore = null;
        _textHighScore = null;

        base.dispose();
    }

    protected override void _buildScreen()
    {
        // Logs the results view with the star threshold each time the screen is built.
        DeltaDNAManager.instance.logAchievementEvent("allstar results", ConstantsApp.starThreshold, StoryState.None, null);

        _starAchieve = new bool[3] { false, false, false };

        _bg = addElement<Element>(new Element(new { asset = "new_playlist_win", scaleX = 0.66748047f, scaleY = 0.375f, z = 0 }));
        _bg.sortingLayerName = "Background";

        addElement<Element>(new Element(new { asset = "ScoreBox", scale = 1.2f, y = -2.5f, z = 0 }));

        TextElement textLbl = null;
        textLbl = addElement<TextElement>(LanguageManager.instance.getLocalizedElement("allstar_gameover.score", 0, -2.45f, -0.02f));
        textLbl.setAnchor(TextAnchor.MiddleRight);
        // _baseScoreScale must be set here, before _startTally creates _textScore with it at the
        // end of this method.
        _baseScoreScale = textLbl.renderable.scaleX;

        textLbl = addElement<TextElement>(LanguageManager.instance.getLocalizedElement("allstar_gameover.topScore", 0.75f, 1.2f, -0.02f));
        textLbl.setAnchor(TextAnchor.MiddleRight);
        _baseHighScoreScale = textLbl.renderable.scaleX;

        textLbl = null;

        _textHighScore = addElement<TextElement>(new TextElement (new
            {
                asset = "TikiIslandFont",
                text = "0",
                x = 1f,
                y = 1.2f,
                scale = _baseHighScoreScale,
                anchor = TextAnchor.MiddleLeft,
            })
        );
        _textHighScore.sortingLayerName = "Midground 4";

        // info of the active playlist, if one is set
        PlaylistInfo info = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");


        // Collapses the high score to zero scale and tweens it back over 0.2 s, so it pops in;
        // _finishTally repeats this pop for a new high score.
        _textHighScore.renderable.scaleX = _textHighScore.renderable.scaleY = 0;
        _tween.tween(_textHighScore.renderable, 0.2f, WMTweener.tweenDict(new { scaleX = _baseHighScoreScale, scaleY = _baseHighScoreScale }));
     
        // With no active playlist the high score shows "0", and _finishTally later skips saving.
        if (info != null)
        {
            _textHighScore.setText(Mathf.Round((float)info.highscore).ToString());
        }
        else
        {
            _textHighScore.setText("0");
        }

        // All three stars start locked; _updateStar places an unlocked-star child on top of each
        // one rather than swapping its asset.
        star1 = addElement<Element>(new Element(new { asset = "AllStar_LockedStar", x = -2f, y = -0.5f, z = -0.01f, rotZ = 0, scale = 0.5f }));
		star2 = addElement<Element>(new Element(new { asset = "AllStar_LockedStar", x = 0, y = -0.5, z = -0.02f, scale = 0.5f }));
		star3 = addElement<Element>(new Element(new { asset = "AllStar_LockedStar", x = 2f, y = -0.5f, z = -0.01f, rotZ = 0, scale = 0.5f }));


        // The bolts are children of this tray, so scaling the tray in _showButtons scales all
        // three at once.
        _lightningTray = addElement<Element>(new Element(new { id = "LightningTray", scale = 0.5f, z = 0f}));


        _lightning1 = _lightningTray.addElement<Element>(new Element(new { asset = "Temp_Lightning1", scale = 1f, x = ConstantsApp.VIEW_W * 2f, y = -3f, z = 0}));
        _lightning2 = _lightningTray.addElement<Element>(new Element(new { asset = "Temp_Lightning2", scale = 1f, x = -ConstantsApp.VIEW_W * 2f, y = -6f, z = 0}));
        // Bolts 2 and 3 are rotated to 40 and 240 degrees so the three point in different
        // directions.
        _lightning2.renderable.rotationZ = 40;
        _lightning3 = _lightningTray.addElement<Element>(new Element(new { asset = "Temp_Lightning3", scale = 1f, x = -ConstantsApp.VIEW_W * 2f, y = 2f, z = 0}));
        _lightning3.renderable.rotationZ = 240;


        _lightningTray.sortingLayerName = "Foreground";

        // Both buttons sit in this tray, so one position tween in _showButtons slides them in
        // together.
        _tray = addElement<Element>(new Element(new { id = "Tray", z = -0.1f }));


        _buttonAllstar = _tray.addElement<ButtonBase>(new ButtonBase(_tween, new { id = "AllStarButton", asset = "Tab_AllStar", x = 2.5f, y = 2.5f })) as ButtonBase;
        ((TextElement)_buttonAllstar.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("allstar_gameover.exit", 0.35f, 0.06f, -0.02f))).textColor = ConstantsApp.buttonTextColor;
        _buttonAllstar.sortingLayerName = "Midground 3";
        _buttonAllstar.setButtonScaleBase(0.9f, 0.9f, 1);
        // Both buttons listen for the same click event; each handler checks on its own that the
        // screen is on top and open.
        _buttonAllstar.dispatcher.addEventListener("solterexBtnClick", _doButtonAllstarClick);
        _buttonAllstar.setCustomHitSize(4, 2);

        _buttonPlayAgain = _tray.addElement<ButtonBase>(new ButtonBase(_tween, new { id = "PlayAgainButton", asset = "PlayAgainButton", x = -2.5f, y = 2.55f })) as ButtonBase;
        ((TextElement)_buttonPlayAgain.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("allstar_gameover.playagain", 0.3f, -0.04f, -0.02f))).textColor = ConstantsApp.buttonTextColor;
        _buttonPlayAgain.sortingLayerName = "Midground 3";
        _buttonPlayAgain.setButtonScaleBase(0.7f, 0.7f, 1);
        _buttonPlayAgain.dispatcher.addEventListener("solterexBtnClick", _doButtonPlayAgainClick);
        _buttonPlayAgain.setCustomHitSize(4, 2);

        // The tray starts 10 units below its resting place; _showButtons brings it up to y = 0.
        _tray.pos.y = -10f;

        // Lightning starts at zero scale so that its entrance tween grows it from nothing.
        _lightningTray.renderable.scaleX = _lightningTray.renderable.scaleY = 0;

        _allMagic = addElement<AnimatedElement>(new AnimatedElement(new { asset = "moving magic" }));
        _allMagic.sortingLayerName = "Foreground";
        // The burst animation stays hidden until _doStarBurst runs for the first star.
        _allMagic.setActive(false);

        // The entrance tweens start before the tally, so the count runs while the buttons slide
        // in.
        _showButtons();
        _startTally();
    }

    protected override void _addEventListeners()
    {
        base._addEventListeners();
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
    }

    /// <summary>
    /// Opening and closing finish at once, with no transition of their own.
    /// </summary>
    protected override void _openScreen()
    {
        _onOpenComplete();
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    /// <summary>
    /// Only mouse presses and releases count, and only while this screen is the open top screen. A
    /// release during Looping skips the count: it first unlocks every star the final score earns,
    /// then finishes the tally.
    /// </summary>
    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!_isOnTop) return;
        if (_state != SCREEN_STATE.OPEN) return;

        if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && !pPhase.Equals(INPUT_PHASE.MOVE))
        {
            switch (_stateTally)
            {
                case StateTally.Finished:
                    break;

                case StateTally.Looping:
                    if (pPhase.Equals(INPUT_PHASE.UP))
                    {
                        _updateStar(_goalScore);
                        _finishTally();
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Stores the state and starts or stops the looping tally sound to match it.
    /// </summary>
    private void _setStateTally(StateTally pState)
    {
        _stateTally = pState;

        switch (_stateTally)
        {
            case StateTally.Looping:
                RalnoTec.instance.sound.playClip("sbmg_scoretallyv1", 0.6f, true, true);
                break;

            case StateTally.Paused:

                break;

            case StateTally.Finished:
                RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");

                break;
        }
    }

    /// <summary>
    /// Reads the session score as the goal and shows "0". The score text is created only on the
    /// first call and reused after that.
    /// </summary>
    private void _startTally()
    {
        _goalScore = SaveManager.instance.saveData.gameData.session.scoreSession;

        if (_textScore == null)
        {
            _textScore = addElement<TextElement>(new TextElement(new { asset = "TitleGothicFont", text = "0", x = 0.5f, y = -2.45f, scale = _baseScoreScale, anchor = TextAnchor.MiddleLeft, }));
        }
        
        _textScore.setActive(true);
        _textScore.render();
        _textScore.sortingLayerName = "Midground 4";
        _textScore.setText("0");

        // A zero or negative goal skips counting, so no tally sound starts and the result is
        // recorded at once.
        if (_goalScore > 0)
        {
            _setStateTally(StateTally.Looping);
        }
        else
        {
            _finishTally();
        }
    }

    /// <summary>
    /// Snapping _tallyScore to _goalScore makes the check in update() false, so counting stops for
    /// good.
    /// </summary>
    private void _finishTally()
    {
        _tallyScore = _goalScore;

        _textScore.setText(Mathf.Round(_tallyScore).ToString());

        PlaylistInfo info = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");

        if (info != null)
        {
            CardDatabase cardDatabase = SaveManager.instance.saveData.cardDatabase;

            // set the score and check to see if its the highest score
            if (cardDatabase.setPlaylistScore(info, (int)Mathf.Round(_goalScore)))
            {
                RalnoTec.instance.sound.playClip("WB_085_EN");

                _textHighScore.renderable.scaleX = _textHighScore.renderable.scaleY = 0;
                _tween.tween(_textHighScore.renderable, 0.2f, WMTweener.tweenDict(new { scaleX = _baseHighScoreScale, scaleY = _baseHighScoreScale }));
                _textHighScore.setText(Mathf.Round((float)info.highscore).ToString());
            }

            SaveManager.instance.save();
        }

        // Setting Finished stops the tally loop sound and lets the buttons' next press leave the
        // screen.
        _setStateTally(StateTally.Finished);
    }

    /// <summary>
    /// Adds dt * _tallySpeed each frame; at dt = 0.02 that is 10 points. Stars are checked against
    /// the unrounded value, and the frame that reaches the goal hands off to _finishTally instead
    /// of setting the text.
    /// </summary>
    public override void update(float dt)
    {
        if (_tallyScore < _goalScore)
        {
            float delta = dt * _tallySpeed;
            _tallyScore += delta;


            _updateStar(_tallyScore);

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

	/// <summary>
	/// The thresholds are one sixth, one half and all of starThreshold; if starThreshold were 3000
	/// they would be 500, 1500 and 3000. A large jump, such as a skip to the goal, can unlock
	/// several stars in one call.
	/// </summary>
	private void _updateStar(float tallyScore)
	{
        if (tallyScore >= (ConstantsApp.starThreshold * 500f) / 3000f && !_starAchieve[0])
        {
            star1.addElement<Element>(new Element(new { asset = "AllStar_UnlockedStar", y = 0.01f, z = -0.02f, scale = 1f }));
            _starAchieve[0] = true;
            // Two tweens on the star's "scale" channel, to 0.633 over 0.15 s and then to 0.567
            // over 0.05 s. They pass true then false, the same pattern _showButtons uses for its
            // steps.
            _tween.tween(star1.renderable, 0.15f, WMTweener.tweenDict(new { scaleX = 0.633333333f, scaleY = 0.633333333f }), true, string.Empty, 0f, "scale");
            _tween.tween(star1.renderable, 0.05f, WMTweener.tweenDict(new { scaleX = 0.566666666f, scaleY = 0.566666666f }), false, string.Empty, 0f, "scale");
            _doStarBurst(star1.pos);
        }

        if (tallyScore >= (ConstantsApp.starThreshold * 1500f) / 3000f && !_starAchieve[1])
		{
            star2.addElement<Element>(new Element(new { asset = "AllStar_UnlockedStar", y = 0.01f, z = -0.02f, scale = 1f }));
            _starAchieve[1] = true;
            _tween.tween(star2.renderable, 0.15f, WMTweener.tweenDict(new { scaleX = 0.633333333f, scaleY = 0.633333333f }), true, string.Empty, 0f, "scale");
            _tween.tween(star2.renderable, 0.05f, WMTweener.tweenDict(new { scaleX = 0.566666666f, scaleY = 0.566666666f }), false, string.Empty, 0f, "scale");
            _doStarBurst(star2.pos);
        }

		if (tallyScore >= ConstantsApp.starThreshold && !_starAchieve[2] )
        {
            star3.addElement<Element>(new Element(new { asset = "AllStar_UnlockedStar", y = 0.01f, z = -0.02f, scale = 1f }));
            _starAchieve[2] = true;
            _tween.tween(star3.renderable, 0.15f, WMTweener.tweenDict(new { scaleX = 0.633333333f, scaleY = 0.633333333f }), true, string.Empty, 0f, "scale");
            _tween.tween(star3.renderable, 0.05f, WMTweener.tweenDict(new { scaleX = 0.566666666f, scaleY = 0.566666666f }), false, string.Empty, 0f, "scale");
            _doStarBurst(star3.pos);
        }
	}

    /// <summary>
    /// A single _allMagic element serves all three stars: each call moves it to the star's position
    /// and restarts the "Allstar" animation. When several stars unlock in one _updateStar call, the
    /// burst ends at the last of them.
    /// </summary>
    private void _doStarBurst(params object[] pParams)
    {
        WMPoint _toPos = pParams[0] as WMPoint;
        _allMagic.setActive(true);
        _allMagic.animate("Allstar", 0);
        _allMagic.speed = 2.5f;
        _allMagic.color = ConstantsApp.magicColorBlue;
        _allMagic.pos.toPoint(_toPos);
        _allMagic.renderable.scaleX = _allMagic.renderable.scaleY = 0.5f;
    }

    /// <summary>
    /// The play count goes up on every accepted press, including a press that only finishes the
    /// tally. The replay flow is dispatched only once the tally is Finished.
    /// </summary>
    private void _doButtonPlayAgainClick(WMEvent pEvent)
    {
        if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN))
        {
            PlaylistInfo info = (PlaylistInfo)RalnoTec.instance.getObject("string_active_playlist");
            info.timesPlayed++;
            RalnoTec.instance.sound.stopClip("WB_085_EN");
            RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
            RalnoTec.instance.sound.playClip("SingleCardFlick");

            if (_stateTally != StateTally.Finished)
            {
                _finishTally();
            }
            else
            {
                Main.dispatchFlowEvent("flow_close_gameover_replay");
            }
        }
    }

    /// <summary>
    /// Once the tally is Finished, a press stops the music, plays the game-over sting and resets
    /// the session. It then clears the active playlist, so later reads of it return null, and
    /// transitions to the all-star menu with this screen as the departure.
    /// </summary>
    private void _doButtonAllstarClick(WMEvent pEvent)
    {
        if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN))
        {
            RalnoTec.instance.sound.stopClip("WB_085_EN");
            RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
            RalnoTec.instance.sound.playClip("SingleCardFlick");

            if (_stateTally != StateTally.Finished)
            {
                _finishTally();
            }
            else
            {
                RalnoTec.instance.sound.stopMusic();

                World.gameSoundHandler.PlayMusicEndSting(GameSoundHandler.GameMusic.GameOver);

                SaveManager.instance.saveData.gameData.session.reset();

                RalnoTec.instance.setObject("string_active_playlist", null);
                Main.dispatchFlowEvent("flow_open_transition_menu", "destinationId", "screen_pl_allstar", "departureId", _id);
            }
        }
    }

    /// <summary>
    /// The tray rises over 0.3 s, dips to -2, then settles at 0, about 0.6 s in all. The lightning
    /// grows to 0.6 and settles at 0.5, and only when that last tween completes does the lightning
    /// loop start.
    /// </summary>
    private void _showButtons()
    {
        _tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict(new { x = 0f, y = 0f }), true, "easeIn");
        _tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict(new { x = 0f, y = -2f }), false, "easeOut");
        _tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict(new { x = 0f, y = 0f }), false, "easeIn");


        _tween.tween(_lightningTray.renderable, 0.35f, WMTweener.tweenDict(new { scaleX = 0.6f, scaleY = 0.6f }), true, "easeIn", 0f, "scale");

        _tween.tween(_lightningTray.renderable, 0.15f, WMTweener.tweenDict(new { scaleX = 0.5f, scaleY = 0.5f }), false, "easeOut", 0, "scale")
        .onComplete(_animLightning);
    }

    /// <summary>
    /// Each bolt fades out over 3 s, with start delays of 0, 0.5 and 1.2 s. Each bolt's tweenData
    /// carries its own cycle duration (3, 2 and 1.5 s), which the fade handlers reuse.
    /// </summary>
    private void _animLightning(params object[] pParams)
    {
        object[] tweenData = new object[] { _lightning1, 3f };
        _tween.tween(_lightning1.renderable, 3f, WMTweener.tweenDict(new { alpha = 0f }), true, "easeIn", 0, "def").onComplete(_fadeInLightning, tweenData);
        tweenData = null;

        tweenData = new object[] { _lightning2, 2f };
        _tween.tween(_lightning2.renderable, 3f, WMTweener.tweenDict(new { alpha = 0f }), true, "easeIn", 0.5f, "def").onComplete(_fadeInLightning, tweenData);
        tweenData = null;

        tweenData = new object[] { _lightning3, 1.5f };
        _tween.tween(_lightning3.renderable, 3f, WMTweener.tweenDict(new { alpha = 0f }), true, "easeIn", 1.2f, "def").onComplete(_fadeInLightning, tweenData);
        tweenData = null;
    }

    /// <summary>
    /// This method and _fadeInLightning call each other on completion, so each bolt blinks forever
    /// at its own period. For bolt 3, for example, each half of the cycle takes 1.5 s, so it fades
    /// in over 1.5 s and out over 1.5 s.
    /// </summary>
    private void _fadeOutLightning(params object[] pParams)
    {
        object[] tweenData = new object[] { (Element)pParams[0], (float)pParams[1] };
        _tween.tween(((Element)pParams[0]).renderable, (float)pParams[1], WMTweener.tweenDict(new { alpha = 0f }), true, "easeIn", 0, "def").onComplete(_fadeInLightning, tweenData);
        tweenData = null;
    }

    /// <summary>
    /// Fades the bolt back to full alpha with an ease-out and passes the same bolt and duration on
    /// to _fadeOutLightning.
    /// </summary>
    private void _fadeInLightning(params object[] pParams)
    {
        object[] tweenData = new object[] { (Element)pParams[0], (float)pParams[1] };
        _tween.tween(((Element)pParams[0]).renderable, (float)pParams[1], WMTweener.tweenDict(new { alpha = 1f }), true, "easeOut", 0, "def").onComplete(_fadeOutLightning, tweenData);
        tweenData = null;
    }
}
