/*
 * Counts rubbing input toward a fixed target of 150. Each drag move while pressed, or any event
 * that is neither a move nor a release while not pressed, lowers the count. Reaching 0 sets the
 * win flag and calls Finish. onFinish plays the Win or Lose clip with a crowd sound, and the end
 * is marked on the fourth Win or Lose animation event.
 */
using UnityEngine;

public class WashCar : Game
{
    private int _movesToWin = 150;
    private int loseLoop = 0;

    public WashCar()
    {
    }

    public override void onInit ()
    {
        animation = new AnimatedElement((object) "asset", "BrushTeeth","scale", .5f);
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new []
        {
            "game #027",
            "rubs to win: " + _movesToWin
        });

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

        // The squeak plays on every counted event, including the one that finishes the game.
        if ((pPhase.Equals(INPUT_PHASE.MOVE) && pPointer.down) || (!pPhase.Equals(INPUT_PHASE.MOVE) && !pPhase.Equals(INPUT_PHASE.UP) && pPointer.down == false))
        {
            _movesToWin--;
            if(_movesToWin <= 0)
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
