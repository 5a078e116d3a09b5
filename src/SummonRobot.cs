/// <summary>
/// Runs a tap-counting minigame: each mouse press counts down from five and plays a squeak, and
/// reaching zero sets the win flag and calls Finish. onUpdate publishes the remaining count every
/// frame, and onFinish plays the result clip, whose animation events end the round.
/// </summary>
public class SummonRobot : Game
{
    private int _tapsToWin = 5;
    private int loseLoop;

    public SummonRobot()
        : base()
    {

    }

    public override void onInit()
    {
        animation = new AnimatedElement("asset", "RunFromWorm", "scale", 0.5f);
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]
        {
            "game #038",
            "taps to win: " + _tapsToWin
        });
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        _play(won ? "Win" : "Lose");
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1, true);
        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
        {
            return;
        }
        // The count is decremented before the test, so the fifth press wins; the squeak still
        // plays on that press, after Finish.
        if (--_tapsToWin <= 0)
        {
            RalnoTec.instance.setBool("bool_game_win", true);
            Finish();
        }
        RalnoTec.instance.sound.playClip("valtenex_wumboware_nosesqueak2", 1, true);
    }
    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "Win":
            case "Lose":
                // Post-increment lets three Win or Lose events through with values 0, 1 and 2; the
                // fourth sees 3 and ends the animation.
                if (loseLoop++ > 2)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }

}
