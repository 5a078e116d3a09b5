/*
 * Runs a safe-cracking minigame in which the player traces a circle around a dial to turn one, two
 * or three stacked wheels until the active wheel's angle comes within 4 degrees of a blinking
 * indicator. onInit builds the wheels according to _difficulty, and onEvent turns circle-gesture
 * movement into rotation and lock-state changes. _setLockState runs the animations, sounds and
 * wheel hand-off for each LockState. Each lock-in decrements _tumblerLocked, and reaching zero
 * sets the win flag and calls Finish. onFinish then swaps in the win or lose animation, whose
 * animation events play timed sounds.
 */
using UnityEngine;

public class StopThief : Game
{
    private enum LockState
    {
        None,
        Idle,
        Spinning,
        Stopping,
        Recombobulating,
        LockedIn,
        Lost,
        Won
    }

    /// <summary>
    /// Pairs a dial element with whether it has stopped turning; as a struct it is copied on
    /// assignment, so the lockedIn flag is copied while the wheel reference still points at the
    /// shared element.
    /// </summary>
    private struct SafeWheel
    {
        public AnimatedElement wheel;
        public bool lockedIn;
    }

    private float _randomAngle;
    private float _tumblerAngle;
    private float _tumblerSpeed;
    /// <summary>
    /// Lock-ins still needed before a win, counted down in _setLockState from the value set in the
    /// constructor.
    /// </summary>
    private int _tumblerLocked;
    /// <summary>
    /// Starting value of _tumblerLocked, kept so _setLockState can tell whether two or three wheels
    /// are in play when one lock remains.
    /// </summary>
    private int _maxTumblers;

    private WMRect _hitRect;
    private CircleGesture _circleG;
    private Vector3 _pointer;
    private Vector3 _originPoint;
    private bool _rightFlick;
    /// <summary>
    /// Set only by a press inside _hitRect and cleared on release; while false, movement turns
    /// nothing.
    /// </summary>
    private bool _down;
    private bool _isCircle;


    private Element _dialShadow;
    private AnimatedElement _fakeIndicator;
    private AnimatedElement _otherFakeIndicator;
    private AnimatedElement _indicator;

    /// <summary>
    /// Copy of whichever wheel is being turned toward the indicator; only its wheel reference is
    /// read, so its lockedIn copy is not kept in step with the wheel it was copied from.
    /// </summary>
    private SafeWheel _activeWheel;
    private SafeWheel _wheel1;
    private SafeWheel _wheel2;
    private SafeWheel _wheel3;
    private Element _bg;


    private LockState _lState;

    private WMTweener _tweener;

    public StopThief()
        : base()
    {
        _tweener = new WMTweener();
        // Difficulty 0 gives 1 target, 0.5 gives 1 + 1 = 2, and 1 gives 1 + 2 = 3, matching how
        // many wheels onInit creates for those values.
        _tumblerLocked = 1 + (int)(_difficulty * 2f);
        _maxTumblers = _tumblerLocked;
        _circleG = new CircleGesture(new WMPoint(0, 0, 0), 0.1f, 360, 100);
    }

    public override void dispose()
    {
        _tweener.dispose();
        base.dispose();

        _hitRect = null;
        _bg = null;
        _indicator = null;
        _fakeIndicator = null;
        _otherFakeIndicator = null;
        _dialShadow = null;
        _wheel1.wheel = null;
        _wheel2.wheel = null;
        _wheel3.wheel = null;
    }

    public override void onInit()
    {
        base.onInit();
        _bg = addElement(new Element("asset", "042_BG_play", "scaleX", .7f, "scaleY", .4f));
        _bg.sortingLayerName = "Background";
        animation = new AnimatedElement("asset", "042_StopTheThief", "y", -0.5f, "scale", .3f);
        animation.sortingLayerName = "Foreground";
        // The indicator starts at a random angle from 140 to 220 degrees, which % 360 leaves
        // unchanged, and is the target the first wheel must reach.
        _indicator = addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", WMUtils.getRandom(140f, 220f) % 360));
        _indicator.sortingLayerName = "Midground 1";
        _indicator.animate("Icon_1_blink");
        _dialShadow = addElement(new Element("asset", "dial_shadow"));
        _dialShadow.sortingLayerName = "Default";
        _wheel1.wheel = addElement(new AnimatedElement("asset", "042_StopTheThief"));
        _wheel1.wheel.sortingLayerName = "Midground 5";
        _wheel1.wheel.animate("Dial_1_blink");
        _wheel1.lockedIn = false;
        // The decoy is added to the first wheel itself rather than to the game, and the field is
        // cleared afterwards because it serves only as a scratch reference during setup.
        _fakeIndicator = _wheel1.wheel.addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", WMUtils.getRandom(20f, 340f) % 360));
        _fakeIndicator.sortingLayerName = "Midground 4";
        _fakeIndicator.animate("Dial_1_fake_1");
        _fakeIndicator = null;
        _activeWheel = _wheel1;

        // A second wheel exists from difficulty 0.5 up; its animation speed starts at 0 and is set
        // to 1 only when it becomes active in _setLockState.
        if (_difficulty >= 0.5f)
        {
            _wheel2.wheel = addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", WMUtils.getRandom(30f, 340f) % 360));
            _wheel2.wheel.sortingLayerName = "Midground 4";
            _wheel2.wheel.animate("Dial_2_blink");
            _wheel2.wheel.speed = 0;
            _wheel2.lockedIn = false;
            // The first decoy sits 90 to 270 degrees behind the wheel's own angle and is
            // normalized by _adjustRotation, e.g. wheel at 40 with an offset of 100 gives -60,
            // stored as 300.
            _randomAngle = WMUtils.getRandom(90f, 270f);
            _fakeIndicator = _wheel2.wheel.addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", _wheel2.wheel.renderable.rotationZ - _randomAngle));
            _fakeIndicator.renderable.rotationZ = _adjustRotation(_fakeIndicator);
            _fakeIndicator.sortingLayerName = "Midground 3";
            _fakeIndicator.animate("Dial_2_fake_1");
            // The second decoy is placed at least 15 degrees from the first, subtracting when the
            // offset exceeded 180 and adding otherwise, with the upper bound of the random step
            // taken from the gap between the first decoy and the wheel.
            _otherFakeIndicator = _wheel2.wheel.addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", _randomAngle > 180 ? _fakeIndicator.renderable.rotationZ - WMUtils.getRandom(15f, (_fakeIndicator.renderable.rotationZ - _wheel2.wheel.renderable.rotationZ) + 15) : _fakeIndicator.renderable.rotationZ + WMUtils.getRandom(15f, _fakeIndicator.renderable.rotationZ - _wheel2.wheel.renderable.rotationZ - 15)));
            _otherFakeIndicator.renderable.rotationZ = _adjustRotation(_otherFakeIndicator);
            _otherFakeIndicator.sortingLayerName = "Midground 3";
            _otherFakeIndicator.animate("Dial_2_fake_2");
            _otherFakeIndicator = null;
            _fakeIndicator = null;
        }

        // Only a difficulty of exactly 1 adds the third wheel, whose wheel and decoys use fixed
        // angles instead of random ones.
        if (_difficulty == 1)
        {
            _wheel3.wheel = addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", 100f));
            _wheel3.wheel.sortingLayerName = "Midground 3";
            _wheel3.wheel.animate("Dial_3_blink");
            _wheel3.wheel.speed = 0;
            _wheel3.lockedIn = false;
            _randomAngle = WMUtils.getRandom(90f, 270f);
            _fakeIndicator = _wheel3.wheel.addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", 190f));
            _fakeIndicator.sortingLayerName = "Midground 2";
            _fakeIndicator.animate("Dial_3_fake_1");
            _otherFakeIndicator = _wheel3.wheel.addElement(new AnimatedElement("asset", "042_StopTheThief", "rotZ", 280f));
            _otherFakeIndicator.sortingLayerName = "Midground 2";
            _otherFakeIndicator.animate("Dial_3_fake_2");
            _otherFakeIndicator = null;
            _fakeIndicator = null;
        }

        // A 4 by 4 area centred on the first wheel; a press must start inside it for later
        // movement to turn anything, and it is not moved when another wheel becomes active.
        _hitRect = new WMRect(-2f, -2f, 4f, 4f);
        _hitRect.centerX = _wheel1.wheel.pos.x;
        _hitRect.centerY = _wheel1.wheel.pos.y;

        RalnoTec.instance.sound.playClip("SB_075_EN", 1, true);
        RalnoTec.instance.sound.playClip("KR_020_EN", 1, true);
        // Entering Idle plays the idle clip and stops the dial sound.
        _setLockState(LockState.Idle);
    }


    public override void onUpdate(float dt)
    {
        // The tweener advances only while the game is in Play, and always before the base update
        // runs.
        switch (_stateGame)
        {
            case Game.StateGame.Play:
                _tweener.update(dt);
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        RalnoTec.instance.sound.stopClip("safe_dial");
        // Marks every dial element for deletion, checking the optional wheels for null since they
        // exist only at higher difficulty, then replaces the play background with the result
        // background.
        _indicator.doDelete = true;
        _wheel1.wheel.doDelete = true;
        if (_wheel2.wheel != null)
        {
            _wheel2.wheel.doDelete = true;
        }
        if (_wheel3.wheel != null)
        {
            _wheel3.wheel.doDelete = true;
        }
        _bg.doDelete = true;
        _bg = addElement(new Element("asset", "042_BG_win_lose", "scaleX", .7f, "scaleY", .4f));
        _bg.sortingLayerName = "Background";
        _dialShadow.doDelete = true;
        if (won)
        {
            _setLockState(LockState.Won);
        }
        else
        {
            // On a loss the looping dial sound starts again here; the LOSE animation event that
            // brings the counter to 4 stops it.
            RalnoTec.instance.sound.playClip("safe_dial", 1, true, true);
            _setLockState(LockState.Lost);
        }
        RalnoTec.instance.sound.playClip("valtenex_wumboware_glassbreaking", 1, true);
        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Once finished, input is ignored, so a late gesture cannot change the lock state or the
        // lock count.
        if (isFinished())
        {
            return;
        }

        // The pointer is mapped into world space at the root's depth so it can be tested against
        // the hit rectangle in world units.
        _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
        // The gesture object is fed every event before the phase checks, so it sees the press,
        // moves and release of the stroke.
        _isCircle = _circleG.isCircleGesture(pInput, pPhase, pPointer);
        if (pPhase.Equals(INPUT_PHASE.DOWN))
        {
            if (_hitRect.containsVector3(_pointer))
            {
                _down = true;
            }
        }

        else if (pPhase.Equals(INPUT_PHASE.MOVE))
        {
            if (_down)
            {
                // Captures the active wheel's angle before this move's rotation, normalized as in
                // _adjustRotation: in C# -30 % 360 is -30, and adding 360 gives 330.
                if (_activeWheel.wheel.renderable.rotationZ < 0)
                {
                    _tumblerAngle = (_activeWheel.wheel.renderable.rotationZ % 360) + 360;
                }
                else
                {
                    _tumblerAngle = _activeWheel.wheel.renderable.rotationZ % 360;
                }
                // Half the gesture's current angle becomes this move's rotation step; a magnitude
                // above 0.25 counts as spinning and anything smaller as idle, e.g. an angle of 0.4
                // gives a step of 0.2, which idles.
                _tumblerSpeed = (_circleG.CurrentAngle * .5f);
                // Direction only decides which way the thief sprite faces when Spinning is
                // entered.
                if (_circleG.Direction > 0)
                {
                    _rightFlick = false;
                }
                else
                {
                    _rightFlick = true;
                }
                if (Mathf.Abs(_tumblerSpeed) > .25f)
                {
                    _setLockState(LockState.Spinning);
                }
                else if (Mathf.Abs(_tumblerSpeed) <= .25f)
                {
                    _setLockState(LockState.Idle);
                }
                _activeWheel.wheel.renderable.rotationZ += _tumblerSpeed;
                if (!_wheel1.lockedIn)
                {
                    _wheel1.wheel.renderable.rotationZ += _tumblerSpeed;
                }
                if (_wheel2.wheel != null)
                {
                    if (!_wheel2.lockedIn)
                    {
                        _wheel2.wheel.renderable.rotationZ += _tumblerSpeed;
                    }
                }

                if (_wheel3.wheel != null)
                {
                    if (!_wheel2.lockedIn)
                    {
                        _wheel3.wheel.renderable.rotationZ += _tumblerSpeed;
                    }
                }

                // The lock test uses the pre-move angle and is strict on both sides, e.g. an
                // indicator at 180 accepts 176.5 or 183.9 but not 176 or 184. Because it runs
                // after Spinning or Idle was set, a match overrides that state for this event.
                if (_tumblerAngle < _indicator.renderable.rotationZ + 4 && _tumblerAngle > _indicator.renderable.rotationZ - 4)
                {
                    _setLockState(LockState.LockedIn);
                }
            }
        }

        else if (pPhase.Equals(INPUT_PHASE.UP))
        {
            _down = false;
            // Releasing from any state other than Idle goes to Stopping; the Play_STOP animation
            // event from that clip later returns the game to Idle.
            if (!_lState.Equals(LockState.Idle))
            {
                _setLockState(LockState.Stopping);
            }
        }

    }

    public override void onAnimationEvent()
    {
        // Dispatches on the clip that raised the event; WIN and LOSE step a shared counter to time
        // their sounds, and the step that reaches 6 sets endAnimComplete.
        switch (_clip)
        {
            case "Play_STOP":
                _setLockState(LockState.Idle);
                break;
            case "WIN":
                // The counter is raised before the switch, so each case fires on the event that
                // brings the counter to that value.
                _animationEventCounter++;
                switch (_animationEventCounter)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("jump-boing", 1, true);
                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("pinball_flipper08", 1, true);
                        break;
                    case 2:
                        RalnoTec.instance.sound.playClip("sbmg_tapping_globalv1", 1, true);
                        break;
                    case 3:
                        RalnoTec.instance.sound.playClip("sbmg_googas_spraygassv1", 1, true);
                        break;
                    case 4:
                        RalnoTec.instance.sound.playClip("KR_030_EN", 1, true);
                        break;
                    case 5:
                        RalnoTec.instance.sound.playClip("slidewhistledown_faster", 1, true);
                        break;
                    case 6:
                        endAnimComplete = true;
                        break;
                }
                break;
            case "LOSE":
                _animationEventCounter++;
                switch (_animationEventCounter)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("boingv1", 1, true);
                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("short_swoosh 2", 1, true);
                        break;
                    case 2:
                        RalnoTec.instance.sound.playClip("splat_09", 1, true);
                        break;
                    case 3:
                        RalnoTec.instance.sound.playClip("cartoonblin", 1, true);
                        break;
                    case 4:
                        RalnoTec.instance.sound.stopClip("safe_dial");
                        break;
                    case 5:
                        RalnoTec.instance.sound.playClip("cartoonblin", 1, true);
                        break;
                    case 6:
                        endAnimComplete = true;
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Maps an angle into 0 to under 360 by adding 360 to a negative remainder, e.g. -725 gives -5
    /// and then 355, while 725 gives 5.
    /// </summary>
    private float _adjustRotation(AnimatedElement e1)
    {
        if (e1.renderable.rotationZ < 0)
        {
            return (e1.renderable.rotationZ % 360) + 360;
        }
        else
        {
            return (e1.renderable.rotationZ % 360);
        }
    }

    /// <summary>
    /// Stores the new state and runs its entry actions on every call, even when the state is
    /// unchanged; for Spinning the isPlaying check keeps the looping dial sound from being started
    /// a second time.
    /// </summary>
    private void _setLockState(LockState lS)
    {
        _lState = lS;
        switch (_lState)
        {
            case LockState.Idle:
                _play("Play_idle");
                RalnoTec.instance.sound.stopClip("safe_dial");
                break;
            case LockState.Stopping:
                // The squeak and stop clip play only if the wheel was moving, and the speed is
                // zeroed either way, so a later Stopping with no movement stays silent.
                if (Mathf.Abs(_tumblerSpeed) > 0)
                {
                    RalnoTec.instance.sound.playClip("metal_squeak_small_02", 1f, true, false, false, 0.7f);
                    RalnoTec.instance.sound.stopClip("safe_dial");
                    _play("Play_STOP");
                }
                _tumblerSpeed = 0f;
                break;
            case LockState.Spinning:
                if (!RalnoTec.instance.sound.isPlaying("safe_dial"))
                {
                    RalnoTec.instance.sound.playClip("safe_dial", 1, true, true);
                }
                if (_rightFlick)
                {
                    animation.renderable.scaleX = .3f;
                }
                else
                {
                    animation.renderable.scaleX = -.3f;
                }
                _play("Play_run_slow");
                break;
            case LockState.Recombobulating:
                RalnoTec.instance.sound.playClip("safe_dial", 1, true, true);
                _play("Play_run_fast");
                _tumblerSpeed = 20;
                break;
            case LockState.LockedIn:
                RalnoTec.instance.sound.stopClip("safe_dial");
                RalnoTec.instance.sound.playClip("pinball_plunger02", 1, true);
                // Counts one lock and picks the hand-off from what remains together with
                // _maxTumblers: with three wheels, 3 becomes 2 and wheel 1 locks, then 2 becomes 1
                // and wheel 2 locks; with two wheels, 2 becomes 1 and wheel 1 locks; reaching 0
                // wins.
                _tumblerLocked--;
                switch (_tumblerLocked)
                {
                    case 0:
                        RalnoTec.instance.setBool("bool_game_win", true);
                        Finish();
                        break;
                    case 1:
                        // A remaining count of 1 means wheel 1 just locked when there are two
                        // wheels, and wheel 2 when there are three.
                        if (_maxTumblers == 2)
                        {
                            // The locked wheel snaps exactly onto the indicator, and the next
                            // wheel's animation starts. The indicator then blinks for that wheel
                            // and jumps 140 to 220 degrees behind the wheel's current angle,
                            // normalized to 0..360.
                            _wheel1.lockedIn = true;
                            _wheel1.wheel.renderable.rotationZ = _indicator.renderable.rotationZ;
                            _wheel2.wheel.speed = 1;
                            _activeWheel = _wheel2;
                            _indicator.animate("Icon_2_blink");
                            _indicator.renderable.rotationZ = _wheel2.wheel.renderable.rotationZ - WMUtils.getRandom(140f, 220f);
                            _indicator.renderable.rotationZ = _adjustRotation(_indicator);
                        }
                        else
                        {
                            _wheel2.lockedIn = true;
                            _wheel2.wheel.renderable.rotationZ = _indicator.renderable.rotationZ;
                            _wheel3.wheel.speed = 1;
                            _activeWheel = _wheel3;
                            _indicator.animate("Icon_3_blink");
                            _indicator.renderable.rotationZ = _wheel3.wheel.renderable.rotationZ - WMUtils.getRandom(140f, 220f);
                            _indicator.renderable.rotationZ = _adjustRotation(_indicator);
                        }
                        break;
                    case 2:
                        _wheel1.lockedIn = true;
                        _wheel1.wheel.renderable.rotationZ = _indicator.renderable.rotationZ;
                        _wheel2.wheel.speed = 1;
                        _activeWheel = _wheel2;
                        _indicator.animate("Icon_2_blink");
                        _indicator.renderable.rotationZ = _wheel2.wheel.renderable.rotationZ - WMUtils.getRandom(140f, 220f);
                        _indicator.renderable.rotationZ = _adjustRotation(_indicator);
                        break;
                }
                break;
            case LockState.Won:
                // The thief animation is replaced by a separate win element whose WIN clip events
                // are handled in onAnimationEvent.
                animation.doDelete = true;
                animation = new AnimatedElement("asset", "042_Win");
                animation.sortingLayerName = "Midground 1";
                _play("WIN", 0, .0f);
                break;
            case LockState.Lost:
                RalnoTec.instance.sound.playClip("KR_021_EN", 1, true);
                animation.doDelete = true;
                // Likewise, a loss replaces the thief with a lose element whose LOSE clip events
                // drive the timed sounds.
                animation = new AnimatedElement("asset", "042_Lose");
                animation.sortingLayerName = "Midground 1";
                _play("LOSE", 0, .0f);
                break;
        }
    }

}
