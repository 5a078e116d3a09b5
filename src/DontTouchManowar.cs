/*
 * Runs a minigame that any input event loses. onEvent clears the win flag, calls Finish and plays
 * a squeak, with no pause check or position check. Init loads the win background through the
 * shared BackgroundLoader and adds two hidden animated elements. On a loss, _onTransition swaps to
 * the lose background and reveals the falling character; on a win it reveals the signature.
 * onAnimationEvent ends the game after one Win event, or once Manowar_Lose has led to three
 * Manowar_Lose_Loop events.
 */
using UnityEngine;

public class DontTouchManowar : Game
{
    private int loseLoop;

    private float _endTimer;

    private Element _bg;
    private AnimatedElement _signature;
    private AnimatedElement _patrickFall;

    public DontTouchManowar() : base()
    {
    }

    public override void onInit()
    {
        // Backgrounds come from the loader stored under object_bg_loader and are halved in size,
        // both here and on a loss.
        _bg = addElement(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("DontTouchManowar_Game_Win"));
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "071_DontTouchManowar", "scale", 0.5f, "x", 0.5f, "y", 3f);
        animation.sortingLayerName = "Midground 3";
        _play("Game");

        // The signature and the falling character are created now but hidden. _onTransition later
        // makes one of them visible and calls render() before animating it.
        _signature = addElement(new AnimatedElement("asset", "071_DontTouchManowar", "scale", 0.5f, "x", -1f, "y", 2.7f));
        _signature.sortingLayerName = "Midground 2";
        _signature.renderable.visible = false;

        _patrickFall = addElement(new AnimatedElement("asset", "071_DontTouchManowar", "scale", 0.5f, "x", 4f, "y", 2f));
        _patrickFall.sortingLayerName = "Midground 2";
        _patrickFall.renderable.visible = false;

        RalnoTec.instance.setBool("bool_game_win", true);

        RalnoTec.instance.sound.playClip("heartbeat", 1f, true, true);

        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] { "game #071" });

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // Only a loss sets _doTransition here; a win leaves it unchanged.
        if (!won)
        {
            _doTransition = true;
        }

        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        bool won = System.Convert.ToBoolean(pParams[0]);

        if (!won)
        {
            _bg.doDelete = true;
            _bg = addElement(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("DontTouchManowar_Lose"));
            _bg.renderable.scaleX *= 0.5f;
            _bg.renderable.scaleY *= 0.5f;
            _bg.sortingLayerName = "Background";

            animation.pos.x = 1.8f;
            animation.pos.y = 2.4f;

            _patrickFall.renderable.visible = true;
            _patrickFall.render();
            _patrickFall.animate("Patrick_Lose");

            RalnoTec.instance.sound.playClip("blow-balloon", 0.8f);
        }
        else
        {
            _signature.renderable.visible = true;
            _signature.render();
            _signature.animate("Signature");

            animation.pos.x = 0;
            animation.pos.y = 1f;
            animation.renderable.scaleX = animation.renderable.scaleY = 0.7f;

            RalnoTec.instance.sound.playClip("PA_096_whoawhoa_2_EN", 1f, true);
        }

        // The heartbeat loop stops for either outcome.
        RalnoTec.instance.sound.stopClip("heartbeat");

        _play(won ? "Win" : "Manowar_Lose");

        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "spongebob_wumboware_glassbreaking", 0.4f);

        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        RalnoTec.instance.setBool("bool_game_win", false);
        Finish();
        RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak", 1f, true);
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "Win":
                endAnimComplete = true;
                break;

            case "Manowar_Lose":
                // The one-shot lose clip hands over to its loop clip, which counts the ending
                // events.
                _play("Manowar_Lose_Loop");
                break;

            case "Manowar_Lose_Loop":
                // Post-increment means the check sees 0, 1, 2, so the third loop event ends the
                // game.
                if (loseLoop++ > 1)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }
}
