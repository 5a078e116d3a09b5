/*
 * Blocking minigame. A marker slides in from x -12 toward 0, and if no swipe has opened a block
 * window when it arrives, the player is hit and loses. A released swipe opens a window of
 * _checkHitTimer seconds; a kick that lands inside it is blocked, tweened back to x -13 and reset
 * through _restoreKick. _state gates the sequence: the kick only advances in "state_idle",
 * "state_block" waits for the return tween, and "state_hit" ends the round. bool_game_win starts
 * true and only the hit sets it false.
 */
using UnityEngine;

public class DontGetPopped : Game
{
    private Element _bg;
    private int loseLoop;
    private Element _mark;
    /// <summary>
    /// Allows one swipe per window; it is cleared when the window expires or when a blocked kick
    /// has returned.
    /// </summary>
    private bool _tapped;
    private Element _sbKick;
    /// <summary>
    /// Remaining block window in seconds; while it is above 0, a kick arriving now is blocked.
    /// </summary>
    private float _checkHitTimer;
    /// <summary>
    /// Delay before each approach starts: at difficulty 0.5 and above, a random 0–0.6 s before the
    /// first approach and 0.1–0.8 s after each block; otherwise 0.
    /// </summary>
    private float _kickTimer;
    /// <summary>
    /// Time waited so far toward _kickTimer; reset when a kick ends.
    /// </summary>
    private float _timeToKick;
    private string _state = "";

    public DontGetPopped()
    {
    }

    public override void onInit()
    {
        RalnoTec.instance.setBool("bool_game_win", true);

        base.onInit();
        // Background taken from the shared loader, halved in both axes.
        _bg = this.addElement(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("FightSandy_Play"));
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
        _bg.sortingLayerName = "Background";
        animation = new AnimatedElement(new object[] {
            "asset", "DontGetPopped",
            "scale", 0.5f,
			"x", 0f,
			"y", 0f
        });
        animation.sortingLayerName = "Midground 3";
        _play("Game");

        // The kick marker starts off to the left at x -12.
        _sbKick = this.addElement(new Element(new object[] {
            "asset", "MiniGameMarker",
            "scale", 0.5f,
            "x", -12f
        }));
        _sbKick.sortingLayerName = "Midground 1";

        _state = "state_idle";

        if (_difficulty >= 0.5f)
        {
            _kickTimer = WMUtils.getRandom(0f, 0.6f);
        }
        else
        {
            _kickTimer = 0;
        }
        _timeToKick = 0;
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #014"
        });

        switch (_stateGame)
        {
            case StateGame.Play:
                if (_state == "state_idle")
                {
                    _timeToKick += dt;

                    if (_timeToKick >= _kickTimer)
                    {
                        if (_sbKick.pos.x < 0)
                        {
                            // Speed is 1.5 × (2 + 4 × difficulty) units per second: 3 at
                            // difficulty 0, taking 4 s from -12, and 9 at difficulty 1, taking
                            // about 1.3 s.
                            _sbKick.pos.x += dt * Time.timeScale * 1.5f * (2f + _difficulty * 4f);
                        }
                        else
                        {
                            // An arrival with an open window is a block. The window closes, the
                            // marker is tweened back to -13 and _restoreKick returns to idle, and
                            // a fresh delay is drawn before the next approach.
                            if (_checkHitTimer > 0f)
                            {
                                _checkHitTimer = 0f;
                                _state = "state_block";
                                RalnoTec.instance.sound.playClip("miss", 1f, true, false, false);
                                World.tween.tween(_sbKick.pos, (0.5f - 0.3f * _difficulty) * Time.timeScale, WMTweener.tweenDict(new object[] { "x", -13f }), true).onComplete(_restoreKick);
                                if (_difficulty >= 0.5f)
                                {
                                    _kickTimer = WMUtils.getRandom(0.1f, 0.8f);
                                }

                                _timeToKick = 0;
                            }
                            else if (_state == "state_idle")
                            {
                                // An arrival without a window is a hit: the marker is hidden and
                                // the result set to a loss before Finish.
                                _play("Game");
                                RalnoTec.instance.sound.playClip("hit", 1f, true, false, false);
                                _state = "state_hit";
                                World.tween.tween(_sbKick.pos, (0.5f - 0.3f * _difficulty) * Time.timeScale, WMTweener.tweenDict(new object[] { "x", -13f }), true);
                                _timeToKick = 0f;
                                _sbKick.renderable.visible = false;
                                RalnoTec.instance.setBool("bool_game_win", false);
                                Finish();
                            }
                        }
                    }
                    // When a window expires without a block, the player may swipe again.
                    if (_checkHitTimer > 0)
                    {
                        _checkHitTimer -= Time.timeScale * dt;
                        if (_checkHitTimer <= 0)
                        {
                            _checkHitTimer = 0f;
                            _restoreTap();
                        }
                    }
                }
                break;
        }
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // Stops every tween on World.tween, including a marker return still in flight.
        World.tween.stopAllTweens();

        if (won)
        {
            // Moves the marker far off to the right for the win clip.
            _sbKick.pos.x = 100f;
            _play("Win");
        }
        else
        {
            _play("Lose");
        }

        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
        {
            if (!pPointer.swipe.Equals(POINTER_SWIPE.NONE))
            {
                // Only a swipe, on release, opens the window. Its length is 0.6 - 0.4 ×
                // difficulty, e.g. 0.6 s at 0 and 0.2 s at 1.
                if (pPhase.Equals(INPUT_PHASE.UP))
                {
                    if (!_tapped)
                    {
                        _tapped = true;
                        _checkHitTimer = 0.6f - 0.4f * _difficulty;
                    }
                }
            }
        }
    }

    private void _checkHit(params object[] pParams)
    {
        _checkHitTimer = 0.6f - 0.4f * _difficulty;
    }

    private void _restoreTap(params object[] pParams)
    {
        _tapped = false;
    }

    /// <summary>
    /// Return-tween callback after a block: goes back to idle and allows swipes again.
    /// </summary>
    private void _restoreKick(params object[] pParams)
    {
        _state = "state_idle";

        _restoreTap();
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "Win":
            case "Lose":
                // Because of the post-increment, the third Win or Lose event marks the end
                // animation complete.
                if (loseLoop++ > 1)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }
}
