/*
 * Runs a blocking minigame in which a kick slides in from the right edge each round, and the
 * player must swipe so that the arm is raised and the block window is still open when the kick
 * crosses a fixed x threshold. onInit builds the scene and enters Idle, which launches a kick
 * through _setKickVelocity. onUpdate moves the kick and, at the threshold, picks Blocking or Hit
 * from _checkHitTimer; a swipe in onEvent opens that window through the arm tween's _checkHit
 * callback. Blocking sends the kick back off screen, and _restoreKick re-enters Idle for the next
 * round. Enough blocks set _finishGame, one Hit loses, and _onTransition swaps in a win or lose
 * scene whose end waits on _endTimer.
 */
using System;
using UnityEngine;

public class FightSandy : Game {

    private Element _bg;

    //Elements
    private AnimatedElement _sbKick, _sandySpinning, _sandyBlock;

    //Variables
    private bool _tapped, _finishGame;
    /// <summary>
    /// Seconds the Finished state waits before setting endAnimComplete: 3 after a win, 6 after a
    /// loss, counted down with dt.
    /// </summary>
    private float _endTimer;
    /// <summary>
    /// _eventCounter starts at -1 so the first "Sandy Lose Hit" event maps to 0; _kicksBlocked is
    /// compared against the win threshold in _setKickVelocity.
    /// </summary>
    private int _eventCounter = -1, _kicksBlocked;
    /// <summary>
    /// The open block window. _checkHit sets it once the arm reaches its raised angle and onUpdate
    /// counts it down. A kick is blocked only if it reaches the threshold while this is above zero.
    /// </summary>
    private float _checkHitTimer;
    private float endKickTimer;
    /// <summary>
    /// Cleared once a kick could not arrive before the round clock runs out; from then on the kick
    /// stays still and no round is decided.
    /// </summary>
    private bool _stillTimeForKick = true;
    /// <summary>
    /// Name of the voice clip last started, kept so it can be stopped before a new one is chosen
    /// and in dispose.
    /// </summary>
    private string sbSound;

    private WMTweener _tweener;

    private SandyState _sState = SandyState.Idle;

    enum SandyState
    {
        Idle,
        Blocking,
        Hit
    }

    public FightSandy()
    {
        // Set here so the stopClip calls in onInit and dispose have a name to stop.
        sbSound = "SB_040_EN";
        _tweener = new WMTweener();
    }
    public override void dispose()
    {
        // Tweens on the main animation are stopped only when one exists.
        if (animation != null){
            _tweener.stop(animation.renderable, "def");
        }
        _tweener.dispose();
        RalnoTec.instance.sound.stopClip(sbSound);

        // References are cleared only after the stop calls above have used them.
        _tweener = null;
        sbSound = null;
        _bg = null;
        _sbKick = null;
        _sandySpinning = null;
        _sandyBlock = null;

        base.dispose();
    }

    public override void onInit()
    {
        // The game starts as a win; within this class only the Hit state sets the flag to false.
        RalnoTec.instance.setBool("bool_game_win", true);

        _bg = addElement(new Element (new object[] {
            "asset", "014_MG_014_play",
            "scaleX", 0.667f,
            "scaleY", 0.375f,
            "x", 0f,
            "y", 0f
        }));
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement (new object[] {
            "asset", "014_BlockSpongeBobsKarateAttack",
            "x", ConstantsApp.VIEW_W - 11,
            "y", ConstantsApp.VIEW_H,
        });
        animation.sortingLayerName = "Midground 3";
        _play("Sandy Play Idle");

        // The arm sits one unit right of and one unit below the body and is drawn above it.
        // rotationZ 100 is its resting angle and 50 its raised angle, set in onEvent.
        _sandyBlock = addElement<AnimatedElement> ( new AnimatedElement(new object[] {
            "asset", "014_BlockSpongeBobsKarateAttack",
            "x", animation.pos.x + 1,
            "y", animation.pos.y - 1
        }));
        _sandyBlock.sortingLayerName = "Midground 2";
        _sandyBlock.renderable.rotationZ = 100;
        _sandyBlock.animate("Sandy Play Karate Arm");

        // The kick starts ten units past VIEW_W, and the round is decided at VIEW_W + 2.09, so
        // each kick travels 7.91 units. The block return tween puts it back at the same start.
        _sbKick = addElement<AnimatedElement> ( new AnimatedElement(new object[] {
            "asset", "014_BlockSpongeBobsKarateAttack",
            "x", ConstantsApp.VIEW_W + 10,
            "scale", 0.7f
        }));
        _sbKick.sortingLayerName = "Midground 1";
        _sbKick.animate("Sb Kick");

        // Entering Idle restores the tap and launches the first kick.
        _setSandyState(SandyState.Idle);

        // The first clip is stopped before sbSound is pointed at the looping one that starts next.
        RalnoTec.instance.sound.stopClip(sbSound);
        sbSound = "SB_043_EN";
        RalnoTec.instance.sound.playClip(sbSound, 1, true,false,false,1f);

        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #014"
        });

        switch(_stateGame)
        {
        case StateGame.Play:    
            // The shared tweener is stepped by hand, so arm, shake and return tweens advance only
            // during Play and Finished.
            _tweener.update(dt);
            _sbKick.updatePosFromVelocity(dt);

            // A round is decided on the frame the kick crosses the threshold while Idle. Blocking
            // or Hit leaves Idle, so the check cannot fire again until _restoreKick returns to
            // Idle.
            if (_sState.Equals(SandyState.Idle) && _stillTimeForKick && 
              _sbKick.pos.x < ConstantsApp.VIEW_W + 2.09f)
            {
                // A block needs the window to still be open at contact. Zeroing it keeps the
                // countdown below from lowering the arm during the block.
                if (_checkHitTimer > 0)
                {
                    _checkHitTimer = 0;
                    _setSandyState(SandyState.Blocking);
                    _kicksBlocked++;
                }
                else {
                    _setSandyState(SandyState.Hit);
                }
            }

            if (_checkHitTimer > 0)
            {
                _checkHitTimer -= Time.timeScale * dt;
                // The window ran out before any kick arrived, so the arm swings back to rest and
                // _restoreTap accepts a new swipe.
                if (_checkHitTimer <= 0) {
                    _checkHitTimer = 0;
                    _tweener.tween(_sandyBlock.renderable, 0.02f / Time.timeScale, 
                      WMTweener.tweenDict(
                        "rotationZ", 100f
                        ), true, string.Empty, 0, "def");
                      _restoreTap();
                }
            }

            // Raised by _setKickVelocity when the block target is reached; the win flag is still
            // true from onInit.
            if (_finishGame)
            {
                Finish();
            }
            break;

        case StateGame.Finished:
            _tweener.update(dt);
            // Only a positive timer counts down. endAnimComplete is set on the frame it crosses
            // zero.
            if (_endTimer > 0)
            {
                _endTimer -= dt;

                if (_endTimer <= 0f)
                {
                    endAnimComplete = true;
                }
            }
            break;
        }

        base.onUpdate(dt);
    }
    public override bool onFinish(bool won){

        // Only a loss sets _doTransition before handing over to the base class.
        if (!won)
        {
            _doTransition = true;
        }

        return (base.onFinish(won));
    }
    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the won flag.
        bool won = Convert.ToBoolean(pParams[0]);

        RalnoTec.instance.sound.stopClip(sbSound);
        // The arm and kick tweens are stopped before both elements are marked for deletion.
        _tweener.stop(_sandyBlock.renderable, "def");
        _tweener.stop(_sandyBlock.pos, "def");
        _tweener.stop(_sbKick.pos, "def");
        _sbKick.doDelete = true;
        _sandyBlock.doDelete = true;
        if (won)
        {
            // On a win, the game elements are dropped, a new win animation replaces the main one
            // and starts the zoom pulse, and Finished waits 3 seconds.
            _endTimer = 3f;
            _bg.doDelete = true;
            _bg = null;

            _sbKick = null;
            _sandyBlock = null;

            RalnoTec.instance.sound.playClip("spinninggame_stretch_1", 1,true,false,false,1f);
            animation = new AnimatedElement (new object[] {
                "asset", "014_FightSandy_Win",
                "x", ConstantsApp.VIEW_W - 6.75f,
                "y", -ConstantsApp.VIEW_H + 5.06f
            });
            RalnoTec.instance.sound.playClip("spongebob_wumboware_wolfwhistle", 1,true,false,false,1f);
            _play("014_FightSandy_Win");
            ZoomWinIn();
        }
        else {
            // On a loss, the background becomes the lose art and the body moves and plays the hit
            // clip. The spinning element is created hidden, and onAnimationEvent reveals it on the
            // first hit event.
            _endTimer = 6f;
            _bg.doDelete = true;

            _bg = addElement(new Element (new object[] {
                "asset", "014_MG_014_lose",
                "scaleX", 0.667f,
                "scaleY", 0.375f,
                "x", 0f,
                "y", 0f
            }));
            _bg.sortingLayerName = "Background";

            animation.pos.x = ConstantsApp.VIEW_W - 3.5f;
            animation.pos.y = 2.75f;
            animation.sortingLayerName = "Midground 2";

            _eventCounter = -1;
            _play("Sandy Lose Hit");

            _sandySpinning = addElement<AnimatedElement> ( new AnimatedElement(new object[] {
                "asset", "014_BlockSpongeBobsKarateAttack",
                "x", animation.pos.x - 5f,
                "y", animation.pos.y - 2.35f
            }));
            _sandySpinning.sortingLayerName = "Midground 1";
            _sandySpinning.renderable.visible = false;

            RalnoTec.instance.sound.playClip("SlowmoSandy", 1,true,false,false,1f);
            RalnoTec.instance.sound.playClip("SlowmoSpongebob", 1,true,false,false,1f);
        }
        base._onTransition(pParams);
    }
    private void ZoomWinOut(params object[] pParams)
    {
        // ZoomWinOut and ZoomWinIn each start the other on completion, so the win animation pulses
        // between scale 1.0 and 1.5 every 0.3 seconds until its "def" tweens are stopped.
        _tweener.tween(animation.renderable, 0.3f, WMTweener.tweenDict(
            "scaleX", 1.0f, 
            "scaleY", 1.0f
            ), true, "linear", 0, "def").onComplete(ZoomWinIn);    
    }
    private void ZoomWinIn(params object[] pParams)
    {
        _tweener.tween(animation.renderable, 0.3f, WMTweener.tweenDict(
            "scaleX", 1.5f, 
            "scaleY", 1.5f
            ), true, "linear", 0, "def").onComplete(ZoomWinOut);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer){
        // Only a released mouse pointer recognised as a swipe, in any direction, is handled; plain
        // taps and presses return here.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) 
          || !pPhase.Equals(INPUT_PHASE.UP))
        {
            return;
        }
        switch(_stateGame)
        {
        case StateGame.Play:
            // _tapped blocks further swipes until the window expires or Idle restores it. The
            // raise time is divided by Time.timeScale, so 0.03 at timeScale 1 becomes 0.015 at 2.
            if (!_tapped)
            {
                _tapped = true;
                RalnoTec.instance.sound.playClip("swish10", 1f, true, false, false, 1f);
                _sandyBlock.animate("Sandy Play Karate Arm");
                _tweener.tween(_sandyBlock.renderable, 0.03f / Time.timeScale, 
                  WMTweener.tweenDict(
                    "rotationZ", 50f
                    ), true, string.Empty, 0, "def").onComplete(_checkHit);
            }
            break;
        }
    }

    private void _checkHit(params object[] pParams)
    {
        if (isFinished())
        {
            return;
        }
        // The window shrinks with difficulty: 1 second at 0, 0.7 at 0.5 and 0.4 at 1.
        _checkHitTimer = 1f - 0.6f * _difficulty;
    }

    private void _restoreTap(params object[] pParams)
    {
        _tapped = false;
    }

    /// <summary>
    /// Runs when the kick has been tweened back off screen. It resets the kick and arm, then
    /// re-enters Idle, which launches the next kick.
    /// </summary>
    private void _restoreKick(params object[] pParams)
    {
        if (isFinished())
        {
            return;
        }
        _sbKick.animate("Sb Kick");
        _tweener.tween(_sandyBlock.renderable, 0.02f / Time.timeScale, 
          WMTweener.tweenDict(
            "rotationZ", 100f
            ), true, string.Empty, 0, "def");
        _sandyBlock.animate("Sandy Play Karate Arm");

        _setSandyState(SandyState.Idle);
    }

    private void _setKickVelocity(params object[] pParams){
        if (isFinished())
        {
            return;
        }
        // The win check runs before each launch. At difficulty 0.5 the limit is 2 + 3 = 5, so
        // after the fifth block no further kick is launched and the game is finished.
        if (_kicksBlocked >= 2 + (int)(_difficulty * 6f))
        {
            _finishGame = true;
            return;
        }

        // At difficulty 0.5 with a random -5 this gives -5.5. Contact then comes 7.91 / 5.5 ≈ 1.44
        // later, so with 1.94 or fewer seconds left the kick is cancelled and left standing.
        // Difficulty 0 always gives -3.
        _sbKick.velocity.x = -3 + _difficulty * WMUtils.getRandom(-4f,-6f);
        if (7.91f / Mathf.Abs(_sbKick.velocity.x) >= RalnoTec.instance.getFloat("float_seconds_left") - 0.5f)
        {
            _stillTimeForKick = false;
            _sbKick.velocity.x = 0f;
        }

        int soundNumber = WMUtils.getRandom(2,4);
        // A new voice line starts only when the previous one has ended and the kick is live.
        if (!RalnoTec.instance.sound.isPlaying(sbSound) && _stillTimeForKick)
        {
            sbSound = "SB_04" + soundNumber + "_EN";
            RalnoTec.instance.sound.playClip(sbSound, 1, true,false,false,1f);
        }
    }

    private void _setSandyState(SandyState sS){
        _sState = sS;

        // Idle rearms the tap and launches a kick, after a random 0 to 0.8 second timer from
        // difficulty 0.5 up. Blocking plays the block and returns the kick. Hit loses the game.
        switch(_sState)
        {
            case SandyState.Idle:
                _restoreTap();
                if (_difficulty >= 0.5f)
                {
                    _tweener.timer(WMUtils.getRandom(0f,0.8f)).onComplete(_setKickVelocity);
                }
                else {
                    _setKickVelocity();
                }
                break;
            case SandyState.Blocking:
                _sandyBlock.animate("Sandy Play Successful Block");
                _play("Sandy Play Tap");
                _sbKick.animate("Sb Kick_Successful Block");

                _sbKick.velocity.x = 0;
                RalnoTec.instance.sound.playClip("miss", 1f, true, false, false, 1f);
                // This duration is multiplied by Time.timeScale rather than divided. At difficulty
                // 1 and timeScale 1 it is 0.2 seconds.
                _tweener.tween(_sbKick.pos, (0.5f - 0.3f * _difficulty) * Time.timeScale, 
                  WMTweener.tweenDict(
                    "x", ConstantsApp.VIEW_W + 10
                    ), true, string.Empty, 0, "def").onComplete(_restoreKick);

                // The start position is captured before the shake so the fifth tween restores it
                // exactly. The four before it offset the arm by up to 0.3 units on each axis.
                float currX = _sandyBlock.pos.x;
                float currY = _sandyBlock.pos.y;

                _tweener.tween(_sandyBlock.pos, 0.1f, 
                  WMTweener.tweenDict(
                    "x", currX + WMUtils.getRandom(-0.3f,0.3f), 
                    "y", currY + WMUtils.getRandom(-0.3f,0.3f)
                    ), true, "quad", 0, "def");

                _tweener.tween(_sandyBlock.pos, 0.1f, 
                  WMTweener.tweenDict(
                    "x", currX + WMUtils.getRandom(-0.3f,0.3f), 
                    "y", currY + WMUtils.getRandom(-0.3f,0.3f)
                    ), false, "quad", 0, "def");

                _tweener.tween(_sandyBlock.pos, 0.1f, 
                  WMTweener.tweenDict(
                    "x", currX + WMUtils.getRandom(-0.3f,0.3f), 
                    "y", currY + WMUtils.getRandom(-0.3f,0.3f)
                    ), false, "quad", 0, "def");

                _tweener.tween(_sandyBlock.pos, 0.1f, 
                  WMTweener.tweenDict(
                    "x", currX + WMUtils.getRandom(-0.3f,0.3f), 
                    "y", currY + WMUtils.getRandom(-0.3f,0.3f)
                    ), false, "quad", 0, "def");

                _tweener.tween(_sandyBlock.pos, 0.1f, 
                  WMTweener.tweenDict(
                    "x", currX, 
                    "y", currY
                    ), false, "quad", 0, "def");
                break;
            case SandyState.Hit:
                // The flag is cleared before Finish so the finish path sees a loss.
                RalnoTec.instance.setBool("bool_game_win",false);
                Finish();
                RalnoTec.instance.sound.playClip("hit", 1f, true, false, false, 1f);
                break;
        }
    }

    public override void onAnimationEvent()
    {
        switch(_clip)
        {
            case "Sandy Play Tap":
                _play("Sandy Play Idle");
                break;
            case "Sandy Lose Hit":
                // The lose hit clip raises two events. The first reveals the spinning element with
                // its crash sounds. The second switches to the lose idle clip, resets the counter
                // and plays a voice line.
                _eventCounter++;
                if (_eventCounter == 0)
                {
                    _sandySpinning.renderable.visible = true;
                    _sandySpinning.render();
                    _sandySpinning.speed = 0.4f;
                    _sandySpinning.animate("tweety bobs");

                    RalnoTec.instance.sound.playClip("back wall crash 2", 1f, true, false, false, 1f);
                    RalnoTec.instance.sound.playClip("cuckoo_clock_ring_03_x2", 1f, true, false, false, 1f);
                }
                else {
                    _play("Sandy Lose Idle");
                    _eventCounter = -1;
                    sbSound = "SB_046_EN";
                    RalnoTec.instance.sound.playClip(sbSound, 1, true,false, false, 1.5f);
                }
                break;
        }
    }

}
