/*
 * Runs a hold-to-blow game. A press switches the balloon state to Dim, which sets _blowing, drains
 * _airToWin and raises _lightRatio, and a release switches to Grow, which lowers the ratio again.
 * Each Play frame, onUpdate turns the ratio into a darkening overlay and a flickering light layer
 * on the fish, and scrubs the balloon clip by the share of air used. Emptying _airToWin wins,
 * while staying at full darkness long enough reaches Out and loses. Once the game is finished,
 * _onTransition stages a floating win scene or a chain of sound and tween callbacks ending in
 * EndGame.
 */
using UnityEngine;
using System;

public class InflateBalloon : Game
{
    /// <summary>
    /// Air still to blow. It starts equal to _maxAir: _difficulty 0 gives 180, and _difficulty 1
    /// gives 90.
    /// </summary>
    private float _airToWin;
    private float _maxAir;
    private bool _blowing;
    /// <summary>
    /// Index of the inflate_N fish clip, from 0 to 3. Idle resets it, onEvent caps it at 2, and
    /// onAnimationEvent steps it up to 3.
    /// </summary>
    private int _inflate;
    /// <summary>
    /// Counts win and Lose clip events in onAnimationEvent.
    /// </summary>
    private int loseLoop;
    /// <summary>
    /// Speed at which _sb's y falls, in units per scaled second, after a win. _onTransition sets it
    /// to 1.
    /// </summary>
    private int _speed;

    /// <summary>
    /// Set on a loss so the Finished update leaves _sb where it is.
    /// </summary>
    private bool _lost;
    /// <summary>
    /// Length of one full light on/off cycle. The on phase lasts _lightTime*(1-_lightRatio) and the
    /// off phase _lightTime*_lightRatio, so together they always take 0.3 s.
    /// </summary>
    private float _lightTime = 0.3f;
    private float _lightTimer = 0.3f;
    private bool _lightOn = true;
    /// <summary>
    /// Darkness level from 0 to 1. It rises while blowing and falls otherwise, and drives _black's
    /// alpha and the flicker.
    /// </summary>
    private float _lightRatio;

    private AnimatedElement _light; //used for lightning effect on the fish
    private AnimatedElement _monsters;

    private Element _black;
    private Element _bg;
    private AnimatedElement _mark;
    private AnimatedElement _sb;

    private SineMod _sineModX;
    /// <summary>
    /// Set when the win transition clip completes, which enables the float in onUpdate's Finished
    /// branch.
    /// </summary>
    private bool _float;

    private WMTweener _tweener;

    public InflateBalloon()
    {
        _airToWin = _maxAir = 180 - _difficulty * 90;

        _sbSound = "SB_063_EN";
    }

    /// <summary>
    /// The null check is needed because the tweener is created only in onInit. The laugh clip is
    /// stopped here because it may still be playing.
    /// </summary>
    public override void dispose()
    {
        if(_tweener != null) {
            _tweener.dispose();
        }

        _light = null;
        _monsters = null;
        _black = null;
        _bg = null;
        _mark = null;
        _sb = null;
        _sineModX = null;

        RalnoTec.instance.sound.stopClip("SB_hahahahahaha_2_EN");
        base.dispose();
    }

    private StateInflateBalloon _stateInflateBalloon;
    private StateFish _stateFish;
    /// <summary>
    /// Voice clip currently tied to _sb. stopFlapping reads it to choose which clip _sb returns to.
    /// </summary>
    private string _sbSound;
    public override void onInit()
    {//init game visual elements
        _tweener = new WMTweener();

        // Wave applied to _sb.pos.x while _sb floats after a win.
        _sineModX = new SineMod();
        _sineModX.doWave(0.02f, (float)Math.PI * 1.2f, (float)Math.PI / 4);

        _bg = addElement(new Element("asset", "MG_030_win", "scaleX", 1f, "scaleY", 0.4f, "z", 1)) as Element;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "InflateBalloon_fish", "scale", 0.4f, "y", 2.5f, "x", 2.3f);
        animation.sortingLayerName = "Midground 4";

        _sb = addElement(new AnimatedElement("asset", "InflateBalloon_bob", "scale", 0.4f, "x", -2.5f, "y", 2.5f)) as AnimatedElement;
        _sb.sortingLayerName = "Midground 4";
        // Plays the talking idle at double speed during the opening line. stopFlapping later
        // resets the speed to 1.
        _sb.animate("idle_VO_updated");
        _sb.speed = 2;
        _sb.addCompleteDelegate(OnAnimationSB);

        _mark = addElement(new AnimatedElement("asset", "InflateBalloon_balloon", "scale", 0.225f, "x", 1.4f, "y", 0.2f)) as AnimatedElement;
        _mark.sortingLayerName = "Midground 3";
        _mark.animate("inflate");
        // Speed 0 freezes the inflate clip, and onUpdate sets its frame by normalized time on
        // every Play frame.
        _mark.speed = 0;

        // Light layer: a second copy of the fish asset, animated with _LIGHT clips in step with
        // the main fish.
        _light = addElement(new AnimatedElement("asset", "InflateBalloon_fish", "scale", 0.4f, "y", 2.5f, "x", 2.3f)) as AnimatedElement;
        _light.sortingLayerName = "Midground 1";

        // Moves from the default None to Grow, which leaves _blowing false. _light must already
        // exist because SetStateFish(Idle) animates it.
        SetStateInflateBalloon(StateInflateBalloon.Grow);
        SetStateFish(StateFish.Idle);

        // Full-screen black overlay, kept transparent until _lightRatio rises.
        _black = addElement(new Element("asset", "black", "scaleX", 1366f, "scaleY", 786f)) as Element;
        _black.sortingLayerName = "Midground 2";
        _black.renderable.alpha =  0;

        // When the opening line ends, stopFlapping returns _sb to its plain idle.
        RalnoTec.instance.sound.playClip(_sbSound, 1, true, false, false, 1).onComplete(stopFlapping);
        
        base.onInit();
    }

    /// <summary>
    /// When the win transition clip completes, starts the flapping float and the laugh line.
    /// </summary>
    public void OnAnimationSB()
    {
        switch (_sb.currentClip)
        {
            case "Transistion to win":
                _float = true;
                _sb.animate("NEW_win_flap");
                _sb.speed = 2;
                _sbSound = "SB_hahahahahaha_2_EN";
                RalnoTec.instance.sound.playClip(_sbSound, 1, true, false, false, 1).onComplete(stopFlapping);
                break;
        }
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]{
                "game #030",
                "air needed: "+_airToWin,
                "blowing: "+_blowing
            });

        switch (_stateGame)
        {
            case StateGame.Play:


                if (_blowing)
                {
                    // Example: at _difficulty 0, air drops by 40 per scaled second, so 180 air
                    // needs 4.5 s of blowing. At _difficulty 1 it drops by 25 per second, so 90
                    // air needs 3.6 s.
                    _airToWin -= dt * Time.timeScale*(40 - _difficulty*15);
                }
                // Overlay alpha trails the ratio by 0.1.
                _black.renderable.alpha = _lightRatio - .1f;
                if (_black.renderable.alpha >= 1)
                {
                    SetStateInflateBalloon(StateInflateBalloon.Out);
                }
                // The share of air used sets the balloon frame and moves it left from x 1.4 to
                // 0.85. With half the air used, x is 1.125.
                _mark.animate("inflate", 0, (_maxAir-_airToWin)/_maxAir);
                _mark.pos.x = -.55f * ((_maxAir - _airToWin) / _maxAir) + 1.4f;

                switch (_stateInflateBalloon)
                {
                    case StateInflateBalloon.Dim:
                        // Holding raises the ratio by 0.35 per scaled second, so from 0 it reaches
                        // the clamp at 1 after about 2.86 s. Releasing lowers it by 2 per second,
                        // from 1 to 0 in 0.5 s.
                        _lightRatio += .35f * dt * Time.timeScale;
                        if (_lightRatio > 1)
                            _lightRatio = 1;
                        break;
                    case StateInflateBalloon.Grow:
                        _lightRatio -= 2f * dt * Time.timeScale;
                        if (_lightRatio < 0)
                            _lightRatio = 0;
                        break;
                }
                
                if (_lightRatio <= 0)
                {
                    // At ratio 0 the light stays on.
                    if (!_lightOn)
                        ToggleLight(true);
                }
                else if (_lightRatio >= 1)
                {
                    // At full ratio the light goes off, and switching it off at ratio 1 sets
                    // _lightTimer to 0.3.
                    if (_lightOn)
                        ToggleLight(false);

                    // The timer drains at half speed here, so Out and a loss follow 0.6 s after
                    // the light goes out unless the player releases first.
                    _lightTimer -= 0.5f * dt * Time.timeScale;
                    if (_lightTimer <= 0)
                    {
                        SetStateInflateBalloon(StateInflateBalloon.Out);
                    }
                }
                else
                {
                    // Between the extremes the light flickers, and each toggle sets _lightTimer to
                    // the length of the next phase.
                    _lightTimer -= dt * Time.timeScale;
                    if (_lightOn)
                    {
                        if (_lightTimer <= 0)
                            ToggleLight(false);
                    }
                    else if (_lightTimer <= 0)
                        ToggleLight(true);
                }


                // Win condition: the air ran out before the darkness did.
                if (_airToWin < 0)
                {
                    RalnoTec.instance.setBool("bool_game_win", true);
                    Finish();
                }
                break;
            case StateGame.Finished:
                // The tweener advances only after the game finishes, which covers the overlay
                // fade, the background fade and the end timer.
                _tweener.update(dt);

                if (_lost)
                {
                    //keep fish still during monster animation
                }
                else if (_float)
                {
                    // After a win, _sb falls at _speed while its x follows the sine wave.
                    _sb.pos.y -= Time.timeScale*dt*_speed;
                    _sb.pos.x = _sineModX.applyWave(_sb.pos.x , dt);
                }
                break;
        }
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {//game is over
        // Only a win sets _doTransition here.
        if (won)
            _doTransition = true;

        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {//handle game end logics
        bool won = Convert.ToBoolean(pParams[0]);

        // _light is dropped here. The SetStateFish calls below use only the Win and None branches,
        // which do not touch it.
        _light.doDelete = true;
        _light = null;

        if (won)
        {
            _bg.doDelete = true;
            _bg = addElement(new Element("asset", "MG_030_win", "scaleX", 0.667f, "scaleY", 0.375f, "z", 1)) as Element;
            _bg.sortingLayerName = "Background";

            // Fades the dark overlay out over 0.5 s.
            _tweener.tween(_black.renderable, .5f, WMTweener.tweenDict("alpha", 0f), true, "ease", 0, "def");

            _mark.doDelete = true;
            _mark = null;

            _speed = 1;
            // When this clip completes, OnAnimationSB starts the float.
            _sb.animate("Transistion to win");
            _sb.pos.x = -2;
            _sb.pos.y = 2.5f;
            _sb.renderable.scaleX = _sb.renderable.scaleY = 0.2f;

            SetStateFish(StateFish.Win);
           
            RalnoTec.instance.sound.playClip("hs_up", .5f, true, false, false, .5f);
        }
        else
        {
            _mark.sortingLayerName = "Foreground";
            _mark.animate("pop");
            // The pop clip plays at normal speed instead of being scrubbed.
            _mark.speed = 1;
            RalnoTec.instance.sound.playClip("balloon_pop_4");
            // The None state plays inflate_idle without changing _stateFish.
            SetStateFish(StateFish.None);
            _lost = true;

            _black.sortingLayerName = "Midground 3";
            // Full black covers the scene, and the background stays hidden until MonsterNoises
            // fades it back in.
            _black.renderable.alpha = 1;

            _sb.animate("uh oh");
            _sb.sortingLayerName = "Midground 1";
            _bg.renderable.alpha = 0;

            // Starts the loss chain: the end of SB_065_EN calls MonsterNoises, the background fade
            // calls SBUhOh, the end of SB_064_EN calls _prepEnd, and an 0.8 s timer then calls
            // EndGame.
            RalnoTec.instance.sound.playClip("SB_065_EN").onComplete(MonsterNoises);
        }
        _onGameCompleted(won);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {//handle tap event
        // Reacts to presses and releases but not to drags.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPhase.Equals(INPUT_PHASE.MOVE))
            return;

        if (isFinished())
            return;

        switch (_stateGame)
        {
            case StateGame.Play:
                // A press during Grow starts blowing (Dim), and a release during Dim stops it
                // (Grow). A repeated press or release changes nothing.
                switch (_stateInflateBalloon)
                {
                    case StateInflateBalloon.Dim:
                        if (pPhase.Equals(INPUT_PHASE.UP))
                        {
                            SetStateInflateBalloon(StateInflateBalloon.Grow);
                        }
                        break;
                    case StateInflateBalloon.Grow:
                        if (pPhase.Equals(INPUT_PHASE.DOWN))
                        {
                            SetStateInflateBalloon(StateInflateBalloon.Dim);
                        }
                        break;
                }

                // Caps the index at 2 before the Inflate clip is chosen.
                _inflate = _inflate > 2 ? 2 : _inflate;
                if (_blowing)
                {
                    SetStateFish(StateFish.Inflate);
                }
                else
                {
                    SetStateFish(StateFish.Idle);
                }
                break;
        }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            // Each inflate_N event steps up to the next larger clip until inflate_3, which then
            // repeats. The Dim call does nothing when the state is already Dim.
            case "inflate_0":
            case "inflate_1":
            case "inflate_2":
            case "inflate_3":
                SetStateInflateBalloon(StateInflateBalloon.Dim);
                if ((_inflate += 1) > 3)
                    _inflate = 3;
                _play("inflate_" + _inflate);
                break;
            case "win":
            case "Lose":
                // Ends on the fourth event, since the post-increment compares 0, 1, 2 and then 3
                // against 2.
                if ((loseLoop++) > 2)
                {
                    endAnimComplete = true;
                }

                break;
        }
    }

    private void stopFlapping(params object[] pParams)
    {
        // Once finished, the end sequence controls the animation, so only the win laugh restores
        // its clip; a laugh stopped by dispose completes after the character is gone.
        if (_sb == null || (_stateGame == StateGame.Finished && !_sbSound.Contains("SB_hahahahahaha")))
            return;

        // The end of the opening line returns _sb to idle_000, and the end of the laugh returns it
        // to NEW_win. Speed drops back to 1 from the 2 used while talking.
        if (_sbSound.Contains("SB_063_"))
            _sb.animate("idle_000");
        else if (_sbSound.Contains("SB_hahahahahaha"))
            _sb.animate("NEW_win");

        _sb.speed = 1;
    }

    /// <summary>
    /// Loss-chain step: adds the monsters in the foreground with roars, then fades the background
    /// back in over 0.5 s before SBUhOh.
    /// </summary>
    private void MonsterNoises(params object[] pParams)
    {
        _monsters = addElement(new AnimatedElement("asset", "InflateBalloon_bob", "x", 3f, "y", 1.5f)) as AnimatedElement;
        _monsters.sortingLayerName = "Foreground";
        _monsters.animate("Monsters_Lose");
        RalnoTec.instance.sound.playClip("bruteroar");
        RalnoTec.instance.sound.playClip("large_creature_02_snarl_01");

        _tweener.tween(_bg.renderable, .5f, WMTweener.tweenDict("alpha", 1f), true, "", 0, "def").onComplete(SBUhOh);
    }

    private void SBUhOh(params object[] pParams)
    {
        _sb.animate("darkness");
        RalnoTec.instance.sound.playClip("SB_064_EN").onComplete(_prepEnd);
    }

    private void _prepEnd(params object[] pParams)
    {
        // Waits 0.8 s on the tweener before EndGame marks the end animation as complete.
        _tweener.timer(.8f, 0).onComplete(EndGame);
    }

    private void EndGame(params object[] pParams)
    {//discreetly end game
        endAnimComplete = true;
    }

    /// <summary>
    /// The same-state guard makes each state's side effects run once: one blow sound per press and
    /// a single Finish call from Out.
    /// </summary>
    private void SetStateInflateBalloon(StateInflateBalloon pState)
    {
        if (_stateInflateBalloon == pState)
            return;

        _stateInflateBalloon = pState;
        switch (_stateInflateBalloon)
        {
            case StateInflateBalloon.Dim:
                _blowing = true;
                RalnoTec.instance.sound.playClip("blow-balloon");
                break;
            case StateInflateBalloon.Grow:
                _blowing = false;
                break;
            case StateInflateBalloon.Out:
                RalnoTec.instance.setBool("bool_game_win", false);
                Finish();
                break;
        }
    }

    private void SetStateFish(StateFish pState)
    {
        // None only replays the idle clip. Idle and Inflate do nothing after the game finishes,
        // and otherwise restart the light clip at time 0 in step with the fish. Win moves and
        // shrinks the main fish for the end scene.
        switch (pState)
        {
            case StateFish.None:
                _play("inflate_idle");
                break;
            case StateFish.Idle:
                if (isFinished())
                    break;
                _stateFish = pState;
                _inflate = 0;
                _play("inflate_idle");
                _light.animate("inflate_idle_LIGHT", 0, 0);
                break;
            case StateFish.Inflate:
                if (isFinished())
                    break;
                _stateFish = pState;
                _play("inflate_" + _inflate);
                _light.animate("inflate_" + _inflate + "_LIGHT", 0, 0);
                break;
            case StateFish.Win:
                _stateFish = pState;
                _play("win");
                animation.pos.x = .7f;
                animation.pos.y = 2.5f;
                animation.renderable.scaleX = animation.renderable.scaleY = 0.2f;
                break;
        }
    }

    /// <summary>
    /// Example: at ratio 0.25 the on phase lasts 0.225 s and the off phase 0.075 s. Turning the
    /// light on restarts its clip at the main fish animation's normalized time so the two stay
    /// aligned.
    /// </summary>
    private void ToggleLight(bool pSwitch)
    {
        if (isFinished())
            return;

        _lightOn = pSwitch;
        if (!_lightOn)
        {
            _lightTimer = _lightTime * _lightRatio;
            _light.renderable.visible = false;
        }
        else
        {
            _lightTimer = _lightTime * (1 - _lightRatio);
            _light.setActive(true);
            switch (_stateFish)
            {
                case StateFish.Idle:
                    _light.setActive(true);
                    _light.animate("inflate_idle_LIGHT", 0, animation.currentAnimatorStateInfo.normalizedTime);
                    break;
                case StateFish.Inflate:
                    _light.setActive(true);
                    _light.animate("inflate_" + _inflate + "_LIGHT", 0, animation.currentAnimatorStateInfo.normalizedTime);
                    break;
            }
        }
    }

    /// <summary>
    /// None is used on a loss, where the fish only replays its idle clip.
    /// </summary>
    private enum StateFish
    {
        None,
        Idle,
        Win,
        Inflate
    }

    /// <summary>
    /// None is the default until onInit sets Grow. Out is the losing state.
    /// </summary>
    private enum StateInflateBalloon
    {
        None,
        Grow,
        Dim,
        Out
    }
}
