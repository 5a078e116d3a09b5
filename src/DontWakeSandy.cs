/*
 * Runs a minigame that is lost by touching the screen outside a small exempt box, while two
 * walkers pass back and forth. onUpdate moves both walkers together and reverses them beyond
 * ±2·VIEW_W. It also starts each walker's voice line once, as the first walker passes set x
 * positions. On a win, the frozen bubble transition is released, and its events play the snoring
 * finish and then remove it. On a loss, the wake-up clip's event switches to the lose clip and
 * background. loseLoop and the transition event counter decide when endAnimComplete is set.
 */
using UnityEngine;

public class DontWakeSandy : Game
{
    private int loseLoop;

    private Element _bg;
    private AnimatedElement _sb;
    private AnimatedElement _pat;
    /// <summary>
    /// −1 walks left and +1 walks right. It flips at each turn, together with both sprites' scaleX.
    /// </summary>
    private int _facing = -1;
    private bool _sbSpoke;
    /// <summary>
    /// One-shot guards, so each voice line plays once per game, even across turns.
    /// </summary>
    private bool _patSpoke;

    public DontWakeSandy() : base()
    {
    }

    public override void dispose()
    {
        _bg = null;
        _sb = null;
        _pat = null;
        RalnoTec.instance.sound.stopClip("snore_loop");
        base.dispose();
    }

    public override void onInit()
    {
        _bg = addElement(new Element("asset", "059_MG_059_play_win", "scaleX", 0.68f, "scaleY", 0.375f, "x", 0f, "y", 0f));
        _bg.sortingLayerName = "Background";

        _sb = addElement(new AnimatedElement("asset", "059_DontWakeSandy", "scale", 0.9f, "x", 4f, "y", 1f));
        _sb.sortingLayerName = "Midground 4";
        _sb.animate("play_sb");
        // _pat starts 6 units right of _sb and moves at the same speed, so the gap stays 6.
        _pat = addElement(new AnimatedElement("asset", "059_DontWakeSandy", "scale", 0.9f, "x", 10f, "y", 1f));
        _pat.sortingLayerName = "Midground 4";
        _pat.animate("play_pat_");

        animation = new AnimatedElement("asset", "059_DontWakeSandy", "scale", 1f, "y", 3.5f);
        animation.sortingLayerName = "Midground 3";
        _play("play_sandy");

        RalnoTec.instance.setBool("bool_game_win", true);
        RalnoTec.instance.sound.playClip("snore_loop", 0.3f, true, true);

        transitionAnim = new AnimatedElement("asset", "Story Transition", "y", 0f, "z", 0f, "scale", 1.1f);
        transitionAnim.sortingLayerName = "Midground 2";
        // The transition clip is started and then set to speed 0, which holds it frozen until a
        // win sets its speed to 1.
        _playTransition("Bubble Transition");
        transitionAnim.speed = 0f;

        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] { "game #059" });

        switch (_stateGame)
        {
            case StateGame.Play:
                // Both walkers step 5·dt·Time.timeScale along _facing, so they move in lockstep.
                _sb.pos.x += 5 * _facing * dt * Time.timeScale;
                _pat.pos.x += 5 * _facing * dt * Time.timeScale;

                // Both voice triggers test _sb's x. With VIEW_W 10, the first fires below 3 and
                // the second below −3.
                if (_sb.pos.x < ConstantsApp.VIEW_W * 0.3 && !_sbSpoke)
                {
                    _sb.animate("play_sb_VO");

                    // When the voice clip ends, the callback returns the walker to its plain walk
                    // clip.
                    RalnoTec.instance.sound.playClip("SB_098_EN", 1f, true).onComplete(_stopVoSb);

                    _sbSpoke = true;
                }
                if (_sb.pos.x < -ConstantsApp.VIEW_W * 0.3 && !_patSpoke)
                {
                    _pat.animate("play_pat_VO");

                    RalnoTec.instance.sound.playClip("PA_066_EN", 1f, true).onComplete(_stopVoPat);

                    _patSpoke = true;
                }

                // The turn points are at ±2·VIEW_W. After a turn the walker is just past the bound
                // and moves back inside on the next frame.
                if (_sb.pos.x < -ConstantsApp.VIEW_W * 2)
                {
                    _facing *= -1;
                    _sb.renderable.scaleX *= -1;
                    _pat.renderable.scaleX *= -1;
                }
                else if (_sb.pos.x > ConstantsApp.VIEW_W * 2)
                {
                    _facing *= -1;
                    _sb.renderable.scaleX *= -1;
                    _pat.renderable.scaleX *= -1;
                }
                break;

            case StateGame.Finished:
                // After finishing, the walkers keep moving without turning, so they continue in
                // their last direction.
                _sb.pos.x += 5 * _facing * dt * Time.timeScale;
                _pat.pos.x += 5 * _facing * dt * Time.timeScale;
                break;
        }

        base.onUpdate(dt);   
    }

    private void _stopVoSb(params object[] pArgs)
    {
        // Reverts only if the VO clip is still playing, so a clip set in the meantime is not
        // overwritten.
        if (_sb.currentClip == "play_sb_VO")
        {
            _sb.animate("play_sb");
        }
    }

    private void _stopVoPat(params object[] pArgs)
    {
        if (_pat.currentClip == "play_pat_VO")
        {
            _pat.animate("play_pat_");
        }
    }

    public override bool onFinish(bool won)
    {
        _doTransition = true;
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        bool won = System.Convert.ToBoolean(pParams[0]);

        if (won)
        {
            // On a win the walkers are hidden and the frozen transition resumes; its events drive
            // the rest of the ending.
            _sb.renderable.visible = false;
            _pat.renderable.visible = false;
            transitionAnim.speed = 1f;
        }
        else
        {
            // On a loss, Sandy_Wakeup's animation event does the switch to the lose clip and
            // background.
            _play("Sandy_Wakeup");
        }

        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "spongebob_wumboware_glassbreaking", 0.3f);
        
        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (Main.isPaused)
        {
            return;
        }

        switch (pInput)
        {
            case INPUT_TYPE.INPUT_MOUSE:
                switch (pPhase)
                {
                    case INPUT_PHASE.DOWN:
                    case INPUT_PHASE.MOVE:
                        Vector3 vec = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

                        if (vec.x > ConstantsApp.VIEW_W * 0.85f - 1f && vec.x < ConstantsApp.VIEW_W * 0.85f + 1f &&
                            vec.y < -ConstantsApp.VIEW_H * 0.75f + 1f && vec.y > -ConstantsApp.VIEW_H * 0.75f - 1f)
                        {
                            return;
                        }

                        RalnoTec.instance.setBool("bool_game_win", false);
                        Finish();
                        RalnoTec.instance.sound.playClip("spongebob_wumboware_glasssqueak1", 1f, true);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Starts at −1, so the first Bubble Transition event makes it 0.
    /// </summary>
    private int _transitionEventCount = -1;
    public override void onTransitionAnimationEvent()
    {
        switch (transitionAnim.currentClip)
        {
            case "Bubble Transition":
                _transitionEventCount++;
                // Wraps 2 back to 0, so events cycle 0, 1, 0, 1. Event 0 starts the snoring win
                // clip and its voice; event 1 marks the transition for deletion.
                if (_transitionEventCount > 1)
                {
                    _transitionEventCount = 0;
                }

                switch (_transitionEventCount)
                {
                    case 0:
                        _play("win_Snoring");
                        RalnoTec.instance.sound.playClip("PA_067_EN", 1f, true);
                        break;

                    case 1:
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
            case "win_Snoring":
                // The first win_Snoring event ends the game.
                endAnimComplete = true;
                break;

            case "Sandy_Wakeup":
                _sb.renderable.visible = false;
                _pat.renderable.visible = false;
                _play("lose_NEW");
                animation.renderable.scaleX = animation.renderable.scaleY = 0.9f;

                _bg.doDelete = true;
                _bg = addElement(new Element("asset", "059_MG_059_lose", "scaleX", 0.68f, "scaleY", 0.375f, "x", 0f, "y", 0f));
                _bg.sortingLayerName = "Background";

                // The snore loop stops only once the wake-up clip finishes; otherwise dispose
                // stops it.
                RalnoTec.instance.sound.stopClip("snore_loop");
                RalnoTec.instance.sound.playClip("bruteroar");
                break;

            case "lose_NEW":
                // Post-increment means the check value first reaches 5 on the sixth lose_NEW
                // event, which ends the game.
                if (loseLoop++ > 4)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }
}
