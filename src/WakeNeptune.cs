/*
 * Wins a one-round game either by tilting, once the accelerometer's x reading passes 0.6 during
 * Play, or by a single released swipe, since the swipe count starts at 1. onFinish plays the Win
 * or Lose clip with a crowd sound and reports the result. onAnimationEvent marks the end complete
 * on the fourth Win or Lose event.
 */
using UnityEngine;

public class WakeNeptune : Game
{
    private int _tapsToWin = 1;
    private int loseLoop = 0;
    public WakeNeptune()
    {
    }

    public override void onInit ()
    {
        animation = new AnimatedElement((object) "asset", "MakeItSnow","scale", .5f);
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new []
        {
            "game #034",
            "taps to win: " + _tapsToWin
        });

        switch (_stateGame)
        {
            case StateGame.Play:
                // Input.acceleration is in g, so this needs a reading above 0.6 g on the x axis.
                if(Input.acceleration.x > 0.6f)
                {
                    RalnoTec.instance.setBool("bool_game_win", true);
                    Finish();
                }
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        _play(won ? "Win" : "Lose");
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1");
        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
            return;

        // Only the UP phase of a gesture classed as a swipe counts, and the squeak still plays
        // after Finish is called.
        if (!pPointer.swipe.Equals(POINTER_SWIPE.NONE) && pPhase.Equals(INPUT_PHASE.UP))
        {
            _tapsToWin--;
            if(_tapsToWin <= 0)
            {
                RalnoTec.instance.setBool("bool_game_win", true);
                Finish();
            }
            RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2");
        }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "Win":
            case "Lose":
                if (loseLoop++ > 2)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }
}
