/*
 * Runs a pull game in which each full rightward drag advances the frozen main animation by one
 * step, and the player wins once every step is done with progress still near the end. onEvent
 * measures horizontal drag length and, on release, either counts a step or only triggers a
 * snap-back. onUpdate lets progress decay while no drag is held, rewinds the animation to the
 * current progress after a release, and scrubs the idle clip to progress plus a preview of the
 * current drag. onFinish and onAnimationEvent play the win clip or the chained lose clips and end
 * the game on the second loop event.
 */
using System;
using UnityEngine;

public class FindPickles : Game {

    private int loseLoop;

    //Elements
    private Element _bg;
    private AnimatedElement _pBreath;

    //Variables
    private int _tapsToWin = 3;
    /// <summary>
    /// _pullDist is the current drag length in world units, capped at _maxDist, the drag needed for
    /// one step.
    /// </summary>
    private float _pullDist, _maxDist;

    /// <summary>
    /// Progress through the idle clip in normalized time; percentMove is the share added by one
    /// step.
    /// </summary>
    private float currentDist;
    private float percentMove;

    /// <summary>
    /// release follows a right swipe and blocks input until the rewind stops; stretch marks a drag
    /// in progress and pauses the decay.
    /// </summary>
    private bool release, stretch;

    public FindPickles()
    {
    }

    public override void dispose()
    {
        base.dispose();
    }

    public override void onInit()
    {
        base.onInit();

        _bg = addElement(((BackgroundLoader) RalnoTec.instance.getObject("object_bg_loader")).GetBackground("FindPickles") );
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement (new object[] {
            "asset", "048_HiddePickles",
            "x", -1.7f,
            "y", 2.3f,
            "scale", 0.5f
        });
        animation.sortingLayerName = "Midground 3";
        // Speed 0 freezes playback; onUpdate picks the frame by normalized time instead.
        animation.speed = 0;

        _pBreath = addElement(new AnimatedElement (new object[] {
            "asset", "048_HiddePickles",
            "scale", 0.5f,
            "x", ConstantsApp.VIEW_W + 10,
            "y", -ConstantsApp.VIEW_H / 3
        }));
        _pBreath.animate("pickel breath");

        // At difficulty 0.5 this gives 3 + 2 = 5 steps, each 0.2 of the clip and VIEW_W / 5 of
        // drag.
        _tapsToWin += (int)(_difficulty * 5);
        _maxDist = ConstantsApp.VIEW_W / _tapsToWin;
        percentMove = 1f / _tapsToWin;
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #048",
            "swipes to win: " + _tapsToWin
        });
        switch(_stateGame){
            case StateGame.Play:

                if (currentDist > 0 && !stretch)
                {
                    // Decays by 0.04 per scaled second. Only a full step clears stretch, so a
                    // short drag leaves the decay paused.
                    currentDist -= dt * Time.timeScale*0.04f;
                }
                if (release)
                {
                    // Winning needs every step counted and progress of at least 0.95; decay after
                    // the last step can drop it below that.
                    if (_tapsToWin <= 0 && currentDist >= 0.95f)
                    {
                        RalnoTec.instance.setBool("bool_game_win", true);
                        Finish();
                        return;
                    }
                    Debug.Log("HRMM");
                    // Plays backward at -4 to -8 depending on difficulty until the played time
                    // reaches currentDist, then freezes and accepts input again.
                    if (animation.currentAnimatorStateInfo.normalizedTime > currentDist)
                    {
                        animation.speed = -4f - (_difficulty * 4f);
                    }
                    else {
                        Debug.Log("WHAT");
                        animation.speed = 0;
                        release = false;
                    }
                }

                if (_pullDist >= _maxDist)
                {
                    _pullDist = _maxDist;
                }
                // Adds the drag preview to progress: with 5 steps, a half-length drag adds 0.5 ×
                // 0.2 = 0.1.
                _play("game_idle", 0, currentDist + (Mathf.Abs(_pullDist/_maxDist) * percentMove));
                break;
            case StateGame.None:
                break;
        }
        base.onUpdate(dt);

    }

    public override bool onFinish(bool won)
    {
        animation.speed = 1f;
        _play(won ? "win" : "lose_initial_02");
        if (!won)
        {
            animation.pos.x = -1.8f;
            animation.pos.y = 1.33f;
            _pBreath.pos.x = ConstantsApp.VIEW_W / 2;
            _pBreath.speed = 1f;

            RalnoTec.instance.sound.playClip("SB_086_EN", 1, true,false,false,1f);
        }
        else {
            animation.pos.x = 0;
            animation.pos.y = 1.33f;
            // The win scale depends on aspect ratio: 0.7 at 16:9, 0.5 otherwise.
            animation.renderable.scaleY = animation.renderable.scaleX = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? 0.7f : 0.5f;
            RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f,1f) >= 0 ? "SB_087_EN" : "SB_088_EN", 1, true,false,false,1f);

        }

        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.4f, true,false, false, 1f);

        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Input is ignored after the finish, during a rewind, and for moves without a held
        // pointer.
        if (!pInput.Equals (INPUT_TYPE.INPUT_MOUSE) || isFinished() || release || (pPhase.Equals (INPUT_PHASE.MOVE) && !pPointer.down)) {
            return;
        }

        // Both points are projected to world space at the root's depth so the drag compares with
        // _maxDist in world units.
        Vector3 orig = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);
        Vector3 curr = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

        _pullDist = Mathf.Abs(orig.x - curr.x);

        if (pPhase.Equals (INPUT_PHASE.UP)) {
            // A right swipe at least one step long counts a step. A shorter right swipe only plays
            // a sound and rewinds, and other directions change nothing on release.
            if (pPointer.swipe.Equals(POINTER_SWIPE.RIGHT) && _pullDist >= _maxDist)
            {
                _tapsToWin --;
                currentDist += percentMove;
                _pullDist = 0f;
                release = true;
                stretch = false;
            }
            else if(pPointer.swipe.Equals(POINTER_SWIPE.RIGHT) && _pullDist < _maxDist)
            {
                RalnoTec.instance.sound.playClip("suck", 1f, true, false, false, 1f);
                release = true;
            }

        }

        if (pPointer.down)
        {
            if (!stretch)
            {
                RalnoTec.instance.sound.playClip("Rubber_Stretchv2", 1, true, false, false, 1f);
                stretch = true;
            }

            if (_pullDist >= _maxDist)
            {
                _pullDist = _maxDist;
            }
        }

    }
    public override void onAnimationEvent()
    {
        switch(_clip)
        {
        case "win":
            // Post-increment means the second event of win or lose_loop, which share the counter,
            // ends the game.
            if (loseLoop++ > 0)
            {
                endAnimComplete = true;
            }
            break;
        // The lose clips chain from the initial hit to the lip flap and then to the loop.
        case "lose_initial_02":
            _play("lose_LipFLAP");
            break;
        case "lose_LipFLAP":
            _play("lose_loop");
            break;
        case "lose_loop":
            if (loseLoop++ > 0)
            {
                endAnimComplete = true;
            }
            break;
        }
    }

}
