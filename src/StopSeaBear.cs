/*
 * Runs a drag-and-circle minigame. The player grabs a character and drags it around a ring bounded
 * by two ellipses, and each completed circling gesture fills a sand ring. Once enough circles are
 * done, the game is won, or at higher difficulty the sea bear blows the sand away and the player
 * must start again. Growl and whimper sounds reschedule themselves on a private tweener, which
 * only advances in onUpdate. The finish transition then plays either the win clips or a lose
 * sequence of jump, smash and camera shake, and each step is chained through animation-complete
 * callbacks.
 */
using System;
using UnityEngine;
public class StopSeaBear : Game
{
    //timers
    private float _endTimer;

    /// <summary>
    /// True from a press inside _hitRect until the next UP. It gates both dragging and the layer
    /// and facing updates in onUpdate.
    /// </summary>
    private bool _down;
    /// <summary>
    /// Result of the circle gesture check for the latest pointer-down event. It is only read during
    /// MOVE.
    /// </summary>
    private bool isCircle;
    private bool won;
    /// <summary>
    /// _pointer holds the latest world-space pointer position and _prevSpot holds the one before
    /// it. Direction flips and the still/moving test compare the two.
    /// </summary>
    private Vector3 _pointer = new Vector3();
    private Vector3 _prevSpot = new Vector3();

    /// <summary>
    /// Starts at -1, so the first completed set of circles brings it to 0. That counts as a
    /// blow-back rather than a win.
    /// </summary>
    private int _retryCount = -1;
    private int _windCount;
    /// <summary>
    /// Circles needed per round. Drops to 1 once _retryCount reaches 1.
    /// </summary>
    private int _maxCount = 3;
    private int _voNum = 1;
    /// <summary>
    /// numShakes is the shake limit passed to _shakeCamera. _shakes counts the shakes done so far
    /// and is reset to 0 when the limit is passed.
    /// </summary>
    private int numShakes;
    private int _shakes;

    public StopSeaBear()
    {
        _tweener = new WMTweener();
        // Both ellipses share their first two arguments, (0, 1.2). The gesture point, the sand
        // circle's y and the layer threshold in onUpdate use the same values. The outer ellipse
        // clamps the drag from outside and the inner one from inside.
        _outerCircle = new WMEllipse(0, 1.2F, 2.8F, 1F);
        _innerCircle = new WMEllipse(0, 1.2F, 2.2F, 0.6F);
        // Seeded so that the first _doWhimpering call has clip names to stop.
        _sbLine = "PA_095_whimpering_1_EN";
        _patLine = "SB_147_whimpering_1_EN";
    }

    public override void dispose()
    {
        // The tweener is disposed first so that no pending timer fires _doBearGrowl or
        // _doWhimpering against the nulled elements.
        _tweener.dispose();
        _bg = null;
        _seaBear = null;
        _patSquid = null;
        _circle = null;
        _circleG = null;
        _puff = null;
        _bearBreath = null;
        base.dispose();
    }

    //Create stage objects
    public override void onInit()
    {
        base.onInit();
       
        _bg = addElement<Element>(new Element( "asset", "002_BG_All", "scaleX", 0.7F, "scaleY", 0.4F));
        _bg.sortingLayerName = "Background";
    
        _seaBear = addElement<AnimatedElement>(new AnimatedElement( "asset", "002_StopSeaBear_seabear", "x", ConstantsApp.VIEW_W, "y", 1.15F));
        _seaBear.addCompleteDelegate(_onAnimationBearEvent);
        _seaBear.sortingLayerName = "Midground 1";
        _seaBear.animate("mad_idle");

        animation = new AnimatedElement( "asset", "002_StopSeaBear_main", "scaleX", -0.6F, "scaleY", 0.6F, "x", -2F, "y", 1.75F);
        animation.sortingLayerName = "Midground 2";
        _play("SB play_idle_rt");
        // A size-2 box built from the character's position minus one on each axis, so it surrounds
        // the character. A press must start inside it to begin dragging. It is only moved on UP.
        _hitRect = new WMRect(animation.pos.x - 1, animation.pos.y - 1, 2, 2);

        _patSquid = addElement<AnimatedElement>(new AnimatedElement( "asset", "002_StopSeaBear_main", "scale", 0.6F, "x", -0.6F, "y", 0.4F));
        _patSquid.sortingLayerName = "Midground 3";
        _patSquid.animate("Play_idle");

        _circle = addElement<AnimatedElement>(new AnimatedElement( "asset", "002_Circle", "y", 1.2F));
        _circle.sortingLayerName = "Midground 5";
        _circle.animate("sand_circle", 0, 0.0F);
        // Speed 0 freezes the ring. Progress is shown by jumping to a fixed normalized time (0.3,
        // 0.6, 0.8) rather than by playing the clip.
        _circle.speed = 0;

        // Starts frozen and to the right of the view width. It is moved onto the pointer and given
        // speed only while dragging.
        _puff = addElement<AnimatedElement>(new AnimatedElement( "asset", "Mini_Effects","scale", 0.5F,
                "x", ConstantsApp.VIEW_W + 7.8F, "y", animation.pos.y));
        _puff.addCompleteDelegate(_onAnimationPuffEvent);
        _puff.color = new Color(1f, 0.9647f, 0.7647f);
        _puff.sortingLayerName = "Foreground";
        _puff.animate("puff");
        _puff.speed = 0;

        // Parked at x 100, out of view, until a BLOW event moves it beside the bear.
        _bearBreath = addElement<AnimatedElement>(new AnimatedElement( "asset", "002_StopSeaBear_seabear", "x", 100F, "y", 1.15F));
        _bearBreath.sortingLayerName = "Foreground";
        _bearBreath.animate("sand");
        _bearBreath.speed = 3;
        _circleG = new CircleGesture(new WMPoint(0, 1.2F, 0), 0.2F, 359, 100);

        _doBearGrowl();
        _doWhimpering();
    }

    /// <summary>
    /// Plays a growl and then schedules itself again after a random delay of 2 to 5 seconds. The
    /// loop stops once the game is finished and only advances while onUpdate updates _tweener.
    /// </summary>
    private void _doBearGrowl(params object[] pParams)
    {
        if (!isFinished())
        {
            RalnoTec.instance.sound.playClip("growlv1", 0.75F, true, false, false, 1f);
            _tweener.timer(WMUtils.getRandom(2.0F, 5.0F), 0F).onComplete(_doBearGrowl);
        }
    }

    /// <summary>
    /// Stops the previous pair of whimper lines and plays a new pair, then reschedules itself after
    /// 4.5 to 7 seconds. Both lines always use the same _voNum.
    /// </summary>
    private void _doWhimpering(params object[] pParams)
    {
        if (!isFinished())
        {
            RalnoTec.instance.sound.stopClip(_sbLine);
            RalnoTec.instance.sound.stopClip(_patLine);

            int lastNum = WMUtils.getRandom(1, 4);
            // _voNum only changes when the random roll equals it. It then advances by one and
            // wraps from above 4 to 0. For example, with _voNum 4 and a roll of 4 it becomes 0.
            if (_voNum == lastNum)
            {
                _voNum++;
                if (_voNum > 4)
                {
                    _voNum = 0;
                }
            }

            _sbLine = "PA_095_whimpering_" + _voNum + "_EN";
            _patLine = "SB_147_whimpering_" + _voNum + "_EN";

            RalnoTec.instance.sound.playClip(_sbLine, 1f, true, false, false, 1f);
            RalnoTec.instance.sound.playClip(_patLine, 1f, true, false, false, 1f);
            _tweener.timer(WMUtils.getRandom(4.5F, 7.0F), 0F).onComplete(_doWhimpering);
        }
    }

    public override void onUpdate(float dt)
    {
        switch (_stateGame)
        {
            case StateGame.Play:

                _tweener.update(dt);
                if (_down)
                {
                    // A y above 1.2 puts the character on the layer below _patSquid (Midground 3),
                    // and a lower y puts it on the one above. This lets it pass behind and in
                    // front while circling.
                    if (animation.pos.y > 1.2f)
                    {
                        animation.sortingLayerName = "Midground 2";
                        animation.render();

                    }
                    else
                    {
                        animation.sortingLayerName = "Midground 4";
                        animation.render();
                    }
                    // When the pointer crosses x = 0 between two events, the run clip is switched
                    // and mirrored through the sign of scaleX. The current normalized time is
                    // passed along so the cycle carries on without restarting.
                    if (_prevSpot.x >= 0f && _pointer.x < 0f)
                    {

                        _play("SB play_fast_lft", 0, animation.currentAnimatorStateInfo.normalizedTime);
                        animation.renderable.scaleX = -0.6F;

                    }
                    else if (_prevSpot.x <= 0f && _pointer.x > 0f)
                    {

                        _play("SB play_fast_rt", 0, animation.currentAnimatorStateInfo.normalizedTime);
                        animation.renderable.scaleX = 0.6F;
                    }
                }
                break;
            case StateGame.Finished:

                _tweener.update(dt);
                // Only the lose path sets _endTimer (4 seconds). When it runs out, endAnimComplete
                // is raised. The win path raises the same flag from the New Win_bear events
                // instead.
                if (_endTimer > 0F)
                {
                    _endTimer -= dt;
                    if (_endTimer <= 0F)
                    {
                        endAnimComplete = true;
                    }
                }
                break;

        }
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // The transition flag is set before base.onFinish so that base handling sees it.
        _doTransition = true;
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {

        // pParams[0] carries the win result, converted with Convert.ToBoolean.
        won = Convert.ToBoolean(pParams[0]);
        
        RalnoTec.instance.sound.stopClip("pencil_erase_03");
        RalnoTec.instance.sound.stopClip(_patLine);
        RalnoTec.instance.sound.stopClip(_sbLine);
        // Moves the puff out of view and restores the bear's speed, which BLOW may have left at 3.
        _puff.pos.x = 100;

        _seaBear.speed = 1;
        if (won)//happy ending
        {
            animation.pos.x = 100;
            _patSquid.renderable.scaleX = _patSquid.renderable.scaleY = 0.75f;
            _patSquid.pos.y = 1f;
            _patSquid.pos.x = 0f;
            _patSquid.animate("New Win_group");

            // The old bear element is flagged for deletion and replaced with one from the main
            // asset. The same complete delegate is registered so that New Win_bear completions
            // reach _onAnimationBearEvent.
            _seaBear.doDelete = true;
            _seaBear = addElement<AnimatedElement>(new AnimatedElement( "asset",
                "002_StopSeaBear_main", "x", -1f, "y", 1.3F));
            _seaBear.addCompleteDelegate(_onAnimationBearEvent);
            _seaBear.sortingLayerName = "Midground 1";
            _seaBear.animate("New Win_bear");
            RalnoTec.instance.sound.playClip("slidewhistledown", 1f, true, false, false, 1f);
        }
        else//sad ending
        {
            _endTimer = 4f;
            // Lose sequence: the bear slides to x 3.6 over 0.2 s, then _onSeaBearJump plays the
            // jump. The jump and smash completions in _onAnimationBearEvent finish the sequence.
            _tweener.tween(_seaBear.pos, 0.2F, WMTweener.tweenDict("x", 3.6F)).onComplete(_onSeaBearJump);
        }

        _onGameCompleted(won);
    }

    private void _onSeaBearJump(params object[] pParams)
    {
        _seaBear.animate("jump");
        _tweener.tween(_seaBear.pos, 0.2F, WMTweener.tweenDict("x", 0F), true, "easeOut");
        RalnoTec.instance.sound.playClip("SB_Weird SB Noisev3", 1f, true, false, false, 1f);
    }

    /// <summary>
    /// Each call shrinks the camera size by 5%. While _shakes, checked before it is incremented,
    /// has not passed the limit, it tweens the camera to a random offset of ±0.3 over 0.04 s and
    /// calls itself again. For a limit of 3, calls with _shakes 0 to 3 tween, so the fifth call
    /// resets the camera after five shrinks (0.95^5 ≈ 0.77).
    /// </summary>
    private void _shakeCamera(params object[] pParams)
    {
        numShakes = (int)pParams[0];
        if (!isFinished())
        {
            if (ViewManager.instance.worldCamera != null)
            {
                ViewManager.instance.worldCamera.size *= 0.95f;
            }
            if (_shakes++ > numShakes)
            {
                ViewManager.instance.worldCamera.reset();
                _shakes = 0;
            }
            else
            {
                World.tween.tween(ViewManager.instance.worldCamera.renderable, 0.04f,
                WMTweener.tweenDict("x", WMUtils.getRandom(-0.3f, 0.3f),
                        "y", WMUtils.getRandom(-0.3f, 0.3f)),
                    false, "bump").onComplete(_shakeCamera, numShakes);
            }
        }
        else
        {
            ViewManager.instance.worldCamera.reset();
        }
    }

    //Input
    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Only mouse input is handled, and all of it is ignored once the game has finished.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished())
        {
            return;
        }

        if (pPointer.down)
        {
            // Only runs while the pointer is down. The old position is kept before the new world
            // point is taken at the root transform's z. The gesture is then sampled on the same
            // event.
            _prevSpot.x = _pointer.x;
            _prevSpot.y = _pointer.y;
            _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
            isCircle = _circleG.isCircleGesture(pInput, pPhase, pPointer);

        }
        if (pPhase.Equals(INPUT_PHASE.DOWN))
        {
            // A press outside the hit box leaves _down false, so the following MOVE events do
            // nothing.
            if (_hitRect.containsVector3(_pointer))
            {
                _down = true;

                if (animation.pos.x < 0)
                {
                    _play("SB play_fast_lft", 0, 0.0F);
                }
                else
                {
                    _play("SB play_fast_rt", 0, 0.0F);

                }

                _puff.speed = 4;
                _puff.animate("puff", 0, 0.0F);
                _puff.pos.x = _pointer.x;
                _puff.pos.y = _pointer.y;
            }

        }
        else if (pPhase.Equals(INPUT_PHASE.MOVE))
        {
            if (_down)
            {
                // Clamps the target into the ring. A pointer between the ellipses is followed
                // directly, a pointer outside the outer ellipse goes to its closest point, and a
                // pointer inside the inner ellipse goes to the inner closest point. Each case
                // starts a 0.05 s tween.
                if (_outerCircle.containsVector3(_pointer) && !_innerCircle.containsVector3(_pointer))
                {
                    _tweener.tween(animation.pos, 0.05F, WMTweener.tweenDict("x", _pointer.x, "y", _pointer.y));
                    // Targets the character's position before the tween above has moved it, so the
                    // puff trails one step behind.
                    _tweener.tween(_puff.pos, 0.05F, WMTweener.tweenDict("x", animation.pos.x, "y", animation.pos.y));
                    Debug.Log("POS: " + animation.pos.x + ", " + animation.pos.y);
                }
                else if (!_outerCircle.containsVector3(_pointer))
                {
                    _outerCircle._findClosestPtOnEllipse(_pointer);

                    _tweener.tween(animation.pos, 0.05F, WMTweener.tweenDict("x", _outerCircle.closestPoint.x, "y", _outerCircle.closestPoint.y));
                    _tweener.tween(_puff.pos, 0.05F, WMTweener.tweenDict("x", _outerCircle.closestPoint.x, "y", _outerCircle.closestPoint.y));

                }
                else if (_innerCircle.containsVector3(_pointer))
                {
                    _innerCircle._findClosestPtOnEllipse(_pointer);

                    _tweener.tween(animation.pos, 0.05F, WMTweener.tweenDict("x", _innerCircle.closestPoint.x, "y", _innerCircle.closestPoint.y));
                    _tweener.tween(_puff.pos, 0.05F, WMTweener.tweenDict("x", _innerCircle.closestPoint.x, "y", _innerCircle.closestPoint.y));
                }

                // Movement of 0.025 world units or less between events counts as standing still.
                // The character then goes idle, the puff freezes near its end and the scrubbing
                // sound stops.
                if (Mathf.Abs(WMMath.distBetweenVecPoints(_pointer, _prevSpot)) <= 0.025f)
                {
                    if (animation.pos.x < 0)
                    {
                        _play("SB play_idle_lft");
                    }
                    else
                    {
                        _play("SB play_idle_rt");

                    }

                    _puff.speed = 0;
                    _puff.animate("puff", 0, 0.9F);
                    RalnoTec.instance.sound.stopClip("pencil_erase_03");
                }
                else
                {
                    _puff.speed = 4f;
                    if (animation.pos.x < 0)
                    {
                        _play("SB play_fast_lft");

                    }
                    else
                    {
                        _play("SB play_fast_rt");


                    }


                    // Starts the scrubbing sound only if it is not already playing, so repeated
                    // MOVE events do not stack copies.
                    if (!RalnoTec.instance.sound.isPlaying("pencil_erase_03"))
                    {
                        RalnoTec.instance.sound.playClip("pencil_erase_03", 1f, true, false, false, 1f);
                    }
                }

                if (isCircle)
                {
                    _windCount += 1;
                    // This is checked before the 2 and 1 cases, so with _maxCount at 1 the first
                    // circle completes the round.
                    if (_windCount == _maxCount)
                    {
                        _circle.animate("sand_circle", 0, 0.8F);
                        if (_difficulty >= 0.5f)
                        {
                            _retryCount += 1;
                            _windCount = 0;
                            // The win target is (int)(_difficulty * 2). At 0.5 the target is 1:
                            // the first round gives 0 and a blow-back, and the second round gives
                            // 1 and a win. At 1.0 the target is 2: rounds one and two blow back,
                            // the second cuts _maxCount to 1, and a single further circle wins.
                            if (_retryCount == (int)(_difficulty * 2.0f))
                            {
                                RalnoTec.instance.setBool("bool_game_win", true);
                                Finish();
                            }
                            else
                            {
                                if (_retryCount == 1)
                                {
                                    _maxCount = 1;
                                }
                                _seaBear.animate("BLOW");
                                _seaBear.speed = 3;
                            }
                        }
                        else
                        {
                            RalnoTec.instance.setBool("bool_game_win", true);
                            Finish();
                        }
                    }
                    else if (_windCount == 2)
                    {
                        _circle.animate("sand_circle", 0, 0.6F);
                    }
                    else if (_windCount == 1)
                    {
                        _circle.animate("sand_circle", 0, 0.3F);
                    }
                }
            }
        }
        else if (pPhase.Equals(INPUT_PHASE.UP))
        {
            if (animation.pos.x < 0)
            {
                _play("SB play_idle_lft", 0, 0.0F);
            }
            else
            {
                _play("SB play_idle_rt", 0, 0.0F);
            }

            // Moves the hit box to the character's resting place. The next grab has to start
            // there, not at the old spot.
            _hitRect.toXY(animation.pos.x - 1, animation.pos.y - 1);
            _puff.pos.x = ConstantsApp.VIEW_W + 10;
            _down = false;
        }
    }

    /// <summary>
    /// Each clip completion drives the next step. jump leads to smash, smash to the fall sound and
    /// a three-shake camera shake. BLOW and New Win_bear step through stages on
    /// _animationEventCounter, which is incremented before its switch and not reset in this class.
    /// </summary>
    private void _onAnimationBearEvent()
    {
        switch (_seaBear.currentClip)
        {
            case "jump":
                _seaBear.animate("smash");
                _patSquid.animate("lose");
                animation.pos.x = 100;
                break;
           case "smash":
                RalnoTec.instance.sound.playClip("011_pat_fall", 0.7f, true, false, false, 1f);
                _shakeCamera(3);
                break;
            case "BLOW":
                _animationEventCounter++;

                switch (_animationEventCounter)
                {
                    case 0:
                        // Places the sand breath 1.5 units to the bear's left and clears the
                        // progress ring back to its first frame.
                        _bearBreath.pos.x = _seaBear.pos.x - 1.5F;
                        _bearBreath.animate("sand", 0, 0.0F);
                        _circle.animate("sand_circle", 0, 0.0F);
                        break;
                    case 1:
                        _seaBear.speed = 1;
                        _seaBear.animate("mad_idle");
                        break;
                }
                
                break;
            case "New Win_bear":
                _animationEventCounter++;

                switch (_animationEventCounter)
                {
                    case 0:
                    RalnoTec.instance.sound.playClip("glass_backboardbreaksv1", 1f, true, false, false, 1f);
                    RalnoTec.instance.sound.playClip("blood_splat_03", 1F, true, false, false, 1f);
                        break;
                    case 1:
                    RalnoTec.instance.sound.playClip("blood_splat_04", 1F, true, false, false, 1f);
                        break;
                    case 2:
                    RalnoTec.instance.sound.playClip("blood_splat_05", 1F, true, false, false, 1f);
                        break;
                    case 3:
                    RalnoTec.instance.sound.playClip("SB_145_hihihihi_" + WMUtils.getRandom(1,3) + "_EN", 1f, true, false, false, 1f);
                    RalnoTec.instance.sound.playClip("PA_094_hihihi_" + WMUtils.getRandom(1,4) + "_EN", 1f, true, false, false, 1f);
                        break;
                    case 4:
                        // The fifth counted stage of the win clip marks the end animation as
                        // complete.
                        endAnimComplete = true;
                        break;
                }

             break;
        }
    }

    /// <summary>
    /// Restarts the puff whenever it completes, so it loops. Whether it visibly plays depends on
    /// the speed set in onEvent.
    /// </summary>
    private void _onAnimationPuffEvent()
    {
        switch (_puff.currentClip)
        {
            case "puff":
                _puff.animate("puff", 0, 0.0F);
                break;
        }
    }

    /// <summary>
    /// Left empty because completion handling goes through the delegates registered on _seaBear and
    /// _puff.
    /// </summary>
    public override void onAnimationEvent()
    {

    }

    private WMRect _hitRect;
    private WMEllipse _outerCircle;
    private WMEllipse _innerCircle;
    private Element _bg;
    private AnimatedElement _seaBear;
    private AnimatedElement _patSquid;
    private AnimatedElement _circle;
    private AnimatedElement _puff;
    private AnimatedElement _bearBreath;
    /// <summary>
    /// Private tweener for this game's timers and drag tweens. It only advances in onUpdate during
    /// Play and Finished.
    /// </summary>
    private WMTweener _tweener;
    private CircleGesture _circleG;
    /// <summary>
    /// Names of the whimper clips currently playing, kept so that the next cycle and the transition
    /// can stop them.
    /// </summary>
    private string _sbLine;
    private string _patLine;
}
