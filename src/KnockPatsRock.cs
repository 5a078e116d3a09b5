/*
 * Runs a rhythm-tapping minigame in which a bar animation sweeps past eight fist marks, laid out
 * by one of several random spacing patterns, and each tap must land as the bar's normalized time
 * reaches that mark's entry in _tapPos. Timing checks and taps stay disabled while kState is
 * Listening, its default value, until the intro clip's end event starts the bar moving. onUpdate
 * opens each mark's window and fails the game when the bar runs past it. onEvent counts a tap only
 * in the Ready state, advancing _tapRocks. The win is declared when the knock loop clip ends with
 * no taps left; _onTransition then clears the bar and marks and plays the house outcome clip,
 * whose completion ends the closing animation.
 */
using System;

using UnityEngine;

public class KnockPatsRock : Game
{
    /// <summary>
    /// Listening is the enum's default value, so a fresh instance ignores taps and skips timing
    /// checks until onAnimationEvent switches to Tired. Ready marks an open tap window, and
    /// Knocking marks that the current window has already been used.
    /// </summary>
    private enum KnockState
    {
        Listening,
        Ready,
        Knocking,
        Tired
    }

    /// <summary>
    /// Index of the next mark to hit; it indexes _tapPos, _knockSpaces and _marks, and once it
    /// reaches _marks.Length further taps are ignored.
    /// </summary>
    private int _tapRocks;
    /// <summary>
    /// Counts down once per accepted knock. Its starting value sizes the mark and position arrays
    /// in onInit, and zero is the win condition checked when the knock loop clip ends.
    /// </summary>
    private int _tapsToWin = 8;
    private Element _bg;
    private Element _xIndicator;
    private Element[] _marks;
    /// <summary>
    /// Bar normalized time at the centre of each mark's window. Taps count from 0.02 before the
    /// centre, the mark turns red after 0.02 past it, and 0.05 past it fails the game.
    /// </summary>
    private float[] _tapPos;
    /// <summary>
    /// Horizontal gap after each mark, added to the running x to place the next mark.
    /// </summary>
    private float[] _knockSpaces;

    private AnimatedElement _houseSQ;
    private AnimatedElement uiBar;
    private int validKnocks = 4;
    private int counter = -1;

    private float fullScreenWidth;
    /// <summary>
    /// Multiplier applied to the bar speed every frame. At 0.2 the speed decays geometrically
    /// (0.16, 0.032, 0.0064, ...), so the bar almost stops at the first mark until the player
    /// knocks; at 1 the speed is unchanged.
    /// </summary>
    private float gracePeriod = 1f;

    private float _endTimer;
    private WMTweener _tweener;
    private KnockState kState;
    private bool moveTumble;

    public KnockPatsRock()
    {
        _tweener = new WMTweener();
        fullScreenWidth = ConstantsApp.VIEW_W * 2f;
    }

    public override void dispose()
    {
        _tweener.dispose();
        base.dispose();
        _marks = null;
        _bg = null;
        uiBar = null;
        _xIndicator = null;
        _houseSQ = null;
    }

    public override void onInit()
    {
        base.onInit();

        _bg = addElement(new Element(new object[]{"asset", "037_BG_All", "scaleX", 0.7f, "scaleY", 0.4f}));
        _bg.sortingLayerName = "Background";
        // The bar clip is frozen at speed 0 here; onAnimationEvent gives it its real speed once
        // the intro clip finishes.
        uiBar = addElement(new AnimatedElement(new object[]{"asset", "037_KnockOnRock", "y", -ConstantsApp.VIEW_H / 1.6f, "scale", ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? 0.68f : 0.51f}));
        uiBar.animate("UI", 0, 0.33333f);
        uiBar.sortingLayerName = "Midground 5";
        uiBar.speed = 0f;

        _xIndicator = addElement(new Element(new object[]{"asset", "Temp_Collection_Exit", "y", -ConstantsApp.VIEW_H / 2.2f, "scale", 2f}));
        _xIndicator.renderable.visible = false;
        _xIndicator.sortingLayerName = "Midground 4";

        // These arrays are sized from _tapsToWin, but the switch replaces _tapPos and _knockSpaces
        // with eight-entry literals, and the mark loop indexes _knockSpaces by mark, so _tapsToWin
        // cannot exceed eight.
        _marks = new Element[_tapsToWin];

        _tapPos = new float[_tapsToWin];
        _knockSpaces = new float[_tapsToWin];

        float startPosX = 0f;

        // Picks a rhythm pattern with a random number from 1 to validKnocks. Each case sets the
        // bar times, the mark spacings and the first mark's x for the current aspect ratio.
        switch (WMUtils.getRandom(1, validKnocks))
        {
            case 1:
                _tapPos = new float[]{0.24f,
                    0.335f,
                    0.43f,
                    0.525f,
                    0.62f,
                    0.715f,
                    0.81f,
                    0.905f};
                float n1 = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? 1.35f : 1.0f;
                _knockSpaces = new float[]{n1,
                    n1,
                    n1,
                    n1,
                    n1,
                    n1,
                    n1,
                    n1};

                startPosX = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? -ConstantsApp.VIEW_W + 3.2f : -ConstantsApp.VIEW_W + 2.5f;
                break;
            case 2:
                _tapPos = new float[]{0.24f,
                    0.3644f,
                    0.42995f,
                    0.5544f,
                    0.6788f,
                    0.7444f,
                    0.8099f,
                    0.9343f};
                // Each 16:9 spacing is the 4:3 spacing times 1.35, e.g. 1.31 × 1.35 = 1.7685 and
                // 0.69 × 1.35 = 0.9315.
                _knockSpaces = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? new float[]{1.7685f,
                    0.9315f,
                    1.7685f,
                    1.7685f,
                    0.9315f,
                    0.9315f,
                    1.7685f,
                    0.9315f} : new float[]{1.31f,
                    0.69f,
                    1.31f,
                    1.31f,
                    0.69f,
                    0.69f,
                    1.31f,
                    0.69f};

                startPosX = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? -ConstantsApp.VIEW_W + 3.2f : -ConstantsApp.VIEW_W + 2.5f;
                break;
            case 3:
                _tapPos = new float[]{0.2876f,
                    0.3351f,
                    0.3826f,
                    0.5251f,
                    0.5726f,
                    0.6201f,
                    0.78634f,
                    0.8576f};

                _knockSpaces = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? new float[]{0.675f,
                    0.675f,
                    2.025f,
                    0.675f,
                    0.675f,
                    2.363f,
                    1.013f,
                    2.363f} : new float[]{0.5f,
                    0.5f,
                    1.5f,
                    0.5f,
                    0.5f,
                    1.75f,
                    0.75f,
                    1.75f};

                startPosX = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? -ConstantsApp.VIEW_W + 3.876f : -ConstantsApp.VIEW_W + 3f;
                break;
            case 4:
                _tapPos = new float[]{0.2581f,
                    0.4006f,
                    0.5431f,
                    0.5906f,
                    0.6381f,
                    0.7331f,
                    0.8946f,
                    0.9421f};
                _knockSpaces = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? new float[]{2.025f,
                    2.025f,
                    0.675f,
                    0.675f,
                    1.35f,
                    2.295f,
                    0.675f,
                    0.675f} : new float[]{1.5f,
                    1.5f,
                    0.5f,
                    0.5f,
                    1f,
                    1.7f,
                    0.5f,
                    0.5f};

                startPosX = ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? -ConstantsApp.VIEW_W + 3.4565f : -ConstantsApp.VIEW_W + 2.69f;
                break;
        }

        // Marks are laid out left to right: each takes the running x, then advances it by its own
        // spacing. In pattern 1 on 16:9 the first mark sits at -VIEW_W + 3.2 and the second at
        // -VIEW_W + 4.55.
        for (int i = 0; i < _marks.Length; i++)
        {
            _marks[i] = addElement(new Element(new object[]{"asset", "KnockPatsRock_Fist", "scale", ConstantsApp.aspectRatio == AspectRatio.Aspect16x9 ? 0.5f : 0.4f}));
            _marks[i].sortingLayerName = "Midground 4";

            _marks[i].pos.x = startPosX;
            startPosX += _knockSpaces[i];

            _marks[i].pos.y = -ConstantsApp.VIEW_H / 1.6f;
        }

        animation = new AnimatedElement(new object[]{"asset", "037_KnockOnRock", "x", -1.5f, "y", ConstantsApp.VIEW_H / 2.2f, "scale", 0.5f});
        animation.sortingLayerName = "Midground 3";

        _play("Game_Initial_listening");
        // The intro clip plays faster at higher difficulty, and its end event is what unlocks
        // play.
        animation.speed = 1.0f + _difficulty;

        _houseSQ = addElement(new AnimatedElement(new object[]{"asset", "037_squidward"}));
        _houseSQ.addCompleteDelegate(_onAnimationHouseEvent);
        _houseSQ.sortingLayerName = "Midground 4";
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]{"game #037", "taps to win: " + _tapsToWin});

        switch (_stateGame)
        {
            case StateGame.Play:
                // Nothing is checked while Listening, because the bar is still frozen.
                if (!kState.Equals(KnockState.Listening))
                {
                    if (_tapRocks < _marks.Length)
                    {
                        // Because this runs every frame, a gracePeriod below 1 compounds. onEvent
                        // restores the base speed on each accepted knock.
                        uiBar.speed *= gracePeriod;

                        // The bar is past the window's late edge. With a mark at 0.24, the game
                        // fails once normalized time reaches 0.29, and the break leaves the switch
                        // so no later check runs this frame.
                        if (uiBar.currentAnimatorStateInfo.normalizedTime >= (_tapPos[_tapRocks] + 0.05f))
                        {
                            _xIndicator.renderable.visible = true;
                            _xIndicator.color = Color.red;
                            Finish();
                            break;
                        }

                        // Between 0.02 and 0.05 past the centre, the mark turns red while a tap is
                        // still accepted. For the first mark this also resets gracePeriod to 1.
                        if (uiBar.currentAnimatorStateInfo.normalizedTime > (_tapPos[_tapRocks] + 0.02f))
                        {
                            _marks[_tapRocks].color = Color.red;

                            if (_tapRocks == 0)
                            {
                                gracePeriod = 1f;
                            }
                        }
                        else if (uiBar.currentAnimatorStateInfo.normalizedTime >= (_tapPos[_tapRocks] - 0.02f))
                        {
                            // Within 0.02 of the centre, the mark is enlarged and the state
                            // becomes Ready so a tap counts. For the first mark, the bar is also
                            // slowed through gracePeriod.
                            _marks[_tapRocks].renderable.scaleX =
                                _marks[_tapRocks].renderable.scaleY = 0.7f;

                            kState = KnockState.Ready;

                            if (_tapRocks == 0)
                            {
                                gracePeriod = 0.2f;
                            }
                        }
                    }

                    // Once every mark has been knocked, the bar passing normalized time 1.40 also
                    // shows the X and calls Finish.
                    if (uiBar.currentAnimatorStateInfo.normalizedTime > 1.40f && _tapsToWin == 0)
                    {
                        _xIndicator.renderable.visible = true;
                        _xIndicator.color = Color.red;
                        Finish();
                    }
                }

                break;
            case StateGame.Finished:
                // The tweener only advances after the game has finished.
                _tweener.update(dt);
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the outcome. Both branches delete the bar and any marks not yet
        // knocked; onEvent has already set knocked slots to null, which the null checks skip.
        bool win = Convert.ToBoolean(pParams[0]);

        if (!win)
        {
            uiBar.doDelete = true;

            for (int i = 0; i < _marks.Length; i++)
            {
                if (_marks[i] != null)
                {
                    _marks[i].doDelete = true;
                }
            }

            animation.pos.x = 2.1f;
            animation.pos.y = ConstantsApp.VIEW_H / 2.7f;

            animation.speed = 1f;

            // The house clip's completion sets endAnimComplete through _onAnimationHouseEvent.
            _houseSQ.animate("lose");
        }
        else
        {
            uiBar.doDelete = true;

            for (int i = 0; i < _marks.Length; i++)
            {
                if (_marks[i] != null)
                {
                    _marks[i].doDelete = true;
                }
            }

            _play("Flap_Win_01");
            animation.speed = 1f;
            _houseSQ.animate("win");
        }

        RalnoTec.instance.sound.playClip(win ? "crowd_cheerv1" : "chrowdboosv1", 0.3f, true, false, false, 1.0f);

        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Only pointer-down presses count, and none once every mark is used, which also keeps the
        // _tapPos index in range.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN) || _tapRocks >= _marks.Length)
        {
            return;
        }

        if (isFinished())
        {
            return;
        }

        if (!kState.Equals(KnockState.Listening))
        {
            // A tap before the current window fails the game, except for the first mark, where an
            // early tap only plays the knock. For example, with the next mark at 0.43, a tap at
            // 0.35 fails.
            if (uiBar.currentAnimatorStateInfo.normalizedTime < (_tapPos[_tapRocks] - 0.02f) && _tapRocks != 0)
            {
                _xIndicator.renderable.visible = true;
                _xIndicator.color = Color.red;
                Finish();
                return;
            }

            _play("Game_SPonge_01a");
            RalnoTec.instance.sound.playClip("knock", 1.0f, true, false, false, 1.0f);

            // Only a tap in the Ready state is counted. Switching to Knocking means the next tap
            // needs the next mark's window open, or the early check above fails it.
            if (kState.Equals(KnockState.Ready))
            {
                kState = KnockState.Knocking;

                // The knocked mark is deleted and its slot set to null, so _onTransition skips it.
                _marks[_tapRocks].doDelete = true;
                _marks[_tapRocks] = null;

                // Restores the base bar speed that gracePeriod may have decayed, and stops any
                // further decay.
                uiBar.speed = 0.16f + (_difficulty * 0.15f);
                gracePeriod = 1f;

                _tapsToWin--;
                _tapRocks++;
            }
        }
    }

    private void moveTransition(params object[] pParams)
    {
        transitionAnim.speed = 1f;
        _tweener.tween(transitionText.renderable, 0.5f, WMTweener.tweenDict(new object[]{"x", -fullScreenWidth}), true, string.Empty, 0f, "def");
        _play("Lose_Sponge_01");
        animation.speed = 0f;
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            // Intro finished: the bar starts moving, the ready clip begins, and the state moves to
            // Tired so the update checks and taps become active.
            case "Game_Initial_listening":
                _play("Game_Initial_ready");
                kState = KnockState.Tired;
                uiBar.speed = 0.16f + (_difficulty * 0.15f);

                RalnoTec.instance.sound.playClip("SB_069_EN", 1.0f, true, false, false, 1.0f);
                break;
            case "Flap_Win_01":
                RalnoTec.instance.sound.playClip("PA_060_EN", 1.0f, true, false, false, 1.0f);
                break;
            case "Flap_Win_02":
                // The counter is incremented before the switch, so case 0 runs only if it was -1
                // when this event arrived.
                _animationEventCounter++;
                switch (_animationEventCounter)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("PA_061_EN", 1.0f, true, false, false, 1.0f);
                        break;
                    case 1:
                        _play("Flap_Win_02_end");
                        break;
                }

                break;

            case "Game_SPonge_01a":
                _play("Game_Sponge_01b_loop");
                break;

            // Runs after each knock animation. With no taps left, the win is recorded and the game
            // finished; otherwise the ready clip resumes near its end, at 0.88.
            case "Game_Sponge_01b_loop":
                if (_tapsToWin <= 0)
                {
                    RalnoTec.instance.setBool("bool_game_win", true);
                    Finish();
                }
                else
                {
                    _play("Game_Initial_ready", 0, 0.88f);
                }

                break;

            case "Game_Initial_ready":
                // Loops the ready clip from 0.11 rather than from its start.
                _play("Game_Initial_ready", 0, 0.11f);
                break;

            case "Lose_Sponge_01":
                break;
        }
    }

    private void _onAnimationHouseEvent()
    {
        // Only the two outcome clips mark the closing animation as complete.
        switch (_houseSQ.currentClip)
        {
            case "win":
            case "lose":

                endAnimComplete = true;
                break;
        }
    }
}
