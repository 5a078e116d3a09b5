/*
 * Runs a tapping game: each tap inside a fixed box pokes a character, raises a tap count, pushes
 * an eye-open animation forward and plays a boing whose pitch rises with each tap. The eye-open
 * clip is frozen at speed 0, and onUpdate poses it every frame from _animTime, which a tap raises
 * and which decays toward 0 once the blink timer runs out. More taps than _tapsToWinMAX win.
 * _onTransition sets up the win or loss ending; on a loss, the transition animation events and
 * moveTransition run a two-stage caption sequence. Both endings set _timeToEnd, which onUpdate
 * counts down in the Finished state.
 */
using System;
using UnityEngine;

public class WakeSquidward : Game
{
    private int _tapsToWin;
    /// <summary>
    /// _winBase and _winRange set the tap target in the constructor.
    /// </summary>
    private int _winBase = 32;
    private int _winRange = 12;
    private int _tapsToWinMAX;
    /// <summary>
    /// Starts at -1 so the first Show Transition event raises it to 0.
    /// </summary>
    private int _transitionEventCount;
    private float _boingPitch = 1f;
    private float _boingVolume = 1f;
    private float _animTime;
    private float _blinkTimer;
    /// <summary>
    /// Seconds the eye pose is held after each tap before it starts to decay.
    /// </summary>
    private float _blinkTime = .5f;
    private bool _doBlink;
    private float _timeToEnd;

    private Vector3 _pointer;
    private WMRect _hitRect;

    private AnimatedElement _SBIdle;
    private AnimatedElement _SBPoke;

    private WMTweener _tweener;

    public WakeSquidward()
    {
        // The rectangle is built at (0.5, 0.25) and then shifted back by half its size, so it is a
        // 2 by 2 box centered there, spanning x -0.5 to 1.5 and y -0.75 to 1.25.
        _hitRect = new WMRect(.5f, .25f, 2f, 2f);
        _hitRect.x -= _hitRect.width * .5f;
        _hitRect.y -= _hitRect.height * .5f;
        // Up to difficulty 0.5, the target is 32 minus the truncated product with 12: 32 at 0, 29
        // at 0.25, 26 at 0.5. Above 0.5 it is 30. The difficulty read is the value present when
        // the constructor runs.
        _tapsToWinMAX = _difficulty <= .5f ? _winBase - (int)(_difficulty * _winRange) : 30;
        _tapsToWin = 0;
        _animTime = 0;
        _transitionEventCount = -1;
        _tweener = new WMTweener();
    }

    public override void dispose()
    {
        // The three poke voice lines are stopped because a tap may leave one playing; base.dispose
        // runs last, after this class releases its own references.
        RalnoTec.instance.sound.stopClip("SB_047_01_EN");
        RalnoTec.instance.sound.stopClip("SB_047_02_EN");
        RalnoTec.instance.sound.stopClip("SB_047_03_EN");
        _tweener.dispose();
        _SBIdle = null;
        _SBPoke = null;
        _hitRect = null;
        _tweener = null;
        base.dispose();
    }

    public override void onInit()
    {
        animation = new AnimatedElement((object)"asset", "016_WakeSquidwardExt", "scale", ConstantsApp.ratio/1.7777778f * 1.36f);
        animation.sortingLayerName = "Midground 5";
        // Speed 0 freezes the eye-open clip; onUpdate poses it by hand from _animTime.
        animation.speed = 0f;
        _play("Game_EyeOpen");

        // The main, idle and poke layers share one scale, so the drawings stay aligned while they
        // are swapped.
        _SBIdle = addElement<AnimatedElement>(new AnimatedElement((object)"asset", "016_WakeSquidwardExt", "scale", ConstantsApp.ratio / 1.7777778f * 1.36f));
        _SBIdle.sortingLayerName = "Midground 4";
        _SBIdle.animate("Idle");

        _SBPoke = addElement<AnimatedElement>(new AnimatedElement((object)"asset", "016_WakeSquidwardExt", "scale", ConstantsApp.ratio / 1.7777778f * 1.36f));
        _SBPoke.sortingLayerName = "Midground 3";
        // Poke starts hidden; its completion handler swaps back to idle after each poke.
        _SBPoke.addCompleteDelegate(OnAnimationEventSBPoke);
        _SBPoke.renderable.visible = false;

        transitionAnim = new AnimatedElement((object)"asset", "Story Transition", "y", 0f, "z", 0f, "scale", 1.1f);
        transitionAnim.sortingLayerName = "Midground 2";
        _playTransition("Show Transition");
        // The transition is started and then frozen, so it raises no events until a loss sets its
        // speed to 1.
        transitionAnim.speed = 0f;

        transitionText = LanguageManager.instance.getLocalizedElement("bubbleTransition.text0", ConstantsApp.VIEW_W * 2, .1f, -.01f);
        (transitionText as TextElement).setAnchor(TextAnchor.MiddleCenter);
        transitionText.sortingLayerName = "Midground 1";

        base.onInit();
    }

    public void OnAnimationEventSBPoke()
    {
        // Either poke clip ending hides the poke layer and restarts Idle, undoing the swap made on
        // each tap.
        switch (_SBPoke.currentClip)
        {
            case "Game_Poke":
            case "Game_Poke_VO":
                _SBPoke.renderable.visible = false;
                _SBIdle.renderable.visible = true;
                _SBIdle.render();
                _SBIdle.animate("Idle");
                break;
        }
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new[]
        {
            "game speed: " + Time.timeScale,
            "taps to win: " + _tapsToWin            
        });

        switch (_stateGame)
        {
            case StateGame.Play:
                // The blink timer counts down only while a blink is active; when it runs out,
                // _doBlink clears and decay begins.
                if (_blinkTimer > 0)
                {
                    if (_doBlink)
                    {
                        _blinkTimer -= dt;
                        if (_blinkTimer <= 0)
                        {
                            _doBlink = false;
                        }
                    }
                }

                // When not blinking, _animTime drops by a fixed 0.003 per update, not scaled by
                // dt. A value below 0 is reset to 0 on the following update.
                if (!_doBlink)
                {
                    if (_animTime < 0f)
                    {
                        _animTime = 0f;
                    }
                    else
                    {
                        _animTime -= 0.003f;
                    }
                }
                // A tap can push _animTime past 1, and such a value is reset to 0 before the pose
                // is applied.
                if (_animTime > 1f)
                {
                    _animTime = 0f;
                }
                _play ("Game_EyeOpen", 0, _animTime);
                break;
            case StateGame.Finished:
                // After finishing, tweens advance, and endAnimComplete is set on the update where
                // a positive _timeToEnd crosses 0.
                _tweener.update(dt);
                if (_timeToEnd > 0)
                {
                    _timeToEnd -= dt;
                    if (_timeToEnd <= 0)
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
        // Only a loss sets _doTransition, before base.onFinish runs.
        if(!won)
            _doTransition = true;
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the game result.
        bool won = Convert.ToBoolean(pParams[0]);
        _SBPoke.renderable.visible = false;
        if (won)
        {
            _SBIdle.renderable.visible = false;
            // The win ending lasts 2 seconds through _timeToEnd. The main animation is replaced by
            // the win asset, stretched 1.33 times in x.
            _timeToEnd = 2;
            animation.doDelete = true;
            animation = new AnimatedElement((object)"asset", "016_WakeSquidward_Win");
            animation.renderable.scaleX *= 1.33f ;
            animation.renderable.scaleY = .99750006f ;
            _play("016_WakeSquidward_Win");
            RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.3f);
        }
        else
        {
            _SBIdle.renderable.visible = true;
            _SBIdle.render();
            _SBIdle.animate("Idle");
            // On a loss, the frozen transition resumes and the caption slides to x = 0 over half a
            // second.
            transitionAnim.speed = 1f;
            _tweener.tween(transitionText.renderable, .5f, WMTweener.tweenDict(new object[] { "x", 0f }), true);
        }

        base._onTransition(pParams);
    }

    public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
            return;

        switch (_stateGame)
        {
            case StateGame.Play:
            {
                _pointer = ViewManager.instance.worldCamera.screenToWorldPoint (pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
                if (pPhase.Equals (INPUT_PHASE.DOWN)) {
                    // Taps count only on DOWN inside the fixed box, and only during Play.
                    if (_hitRect.containsVector3 (_pointer)) 
                    {
                        // A poke voice line starts only when none of the three is still playing;
                        // its number comes from WMUtils.getRandom(1, 3).
                        if (!RalnoTec.instance.sound.isPlaying("SB_047_01_EN") && !RalnoTec.instance.sound.isPlaying("SB_047_02_EN") && !RalnoTec.instance.sound.isPlaying("SB_047_03_EN"))
                        {
                            RalnoTec.instance.sound.playClip("SB_047_0" + WMUtils.getRandom(1, 3) + "_EN");
                        }

                        // Pre-increment means the count must exceed the target: with a target of
                        // 32, the 33rd tap wins.
                        if (++_tapsToWin > _tapsToWinMAX) 
                        {
                            RalnoTec.instance.setBool ("bool_game_win", true);
                            Finish ();
                        }
                        else
                        {
                            _blinkTimer = _blinkTime;
                            _doBlink = true;
                            // _animTime is the tap count over the target minus 1; with a target of
                            // 32, tap 16 gives 16/31 ≈ 0.52 and tap 31 gives 1.0.
                            _animTime = (float)_tapsToWin/(float)(_tapsToWinMAX - 1);
                            _SBIdle.renderable.visible = false;
                            _SBPoke.renderable.visible = true;
                            _SBPoke.render();
                            _SBPoke.animate("Game_Poke_VO", 0, 0f);
                            // The pitch rises by 1/target after each boing, so with a target of
                            // 32, tap n plays at 1 + (n - 1)/32. _boingVolume grows 0.05 per tap
                            // and is used by the boing in the lose sequence.
                            RalnoTec.instance.sound.playClip("boingv1", .8f, true, false, false, _boingPitch);
                            _boingPitch += 1f/(float)_tapsToWinMAX;
                            _boingVolume += .05f;
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Runs on the 1.8-second timer set at the first transition stop. It resumes the transition,
    /// slides the caption off to x = -2 × VIEW_W, hides idle and plays lose_VO from the start at
    /// 0.4 speed.
    /// </summary>
    private void moveTransition(params object[] pParams)
    {
        transitionAnim.speed = 1f;
        _tweener.tween(transitionText.renderable, .5f, WMTweener.tweenDict(new object[] { "x", -ConstantsApp.VIEW_W * 2 }), true);
        _SBIdle.renderable.visible = false;
        animation.pos.y = .5f;
        _play("lose_VO", 0, 0f);
        animation.speed = .4f;
    }

    public override void onTransitionAnimationEvent()
    {
        switch (transitionAnim.currentClip) 
        {
            case "Show Transition":
                // The counter alternates 0, 1 on each Show Transition event. At 0 it pauses the
                // transition and schedules moveTransition; at 1 it starts a 3-second end countdown
                // and removes the transition.
                ++_transitionEventCount;
                if(_transitionEventCount > 1)
                    _transitionEventCount = 0;
                switch (_transitionEventCount)
                {
                    case 0:
                        transitionAnim.speed = 0f;
                        // FN_000_EN is skipped when the language is DE.
                        if (!LanguageManager.instance.getLanguage().Equals("DE"))
                            RalnoTec.instance.sound.playClip("FN_000_EN");
                        _tweener.timer(1.8f).onComplete(moveTransition);
                        break;
                    case 1:
                        _timeToEnd = 3;
                        transitionAnim.doDelete = true;
                        break;
                }
                break;
        }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "016_WakeSquidward_Win":
                RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking");
                break;
            case "lose_VO": 
                // Until the end is marked, lose_VO events play a random SB_049 line and a boing.
                // That boing passes _boingVolume where the tap boing passes 0.8, and 0.5 where the
                // tap boing passes the rising pitch.
                _animationEventCounter++;
                if (!endAnimComplete)
                {
                    if (_animationEventCounter >= 1)
                    {
                        RalnoTec.instance.sound.playClip("boingv1", _boingVolume, true, false, false, 0.5f);
                    }
                    RalnoTec.instance.sound.playClip("SB_049_0" + WMUtils.getRandom(1, 2) + "_EN");
                }
                break;
        }
    }
}
