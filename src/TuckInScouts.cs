/*
 * Runs a swipe minigame with five markers at fixed positions. A swipe that starts within a 2 by 3
 * area around an untucked marker tucks it, moving it up and shrinking it, and counts down the
 * remaining swipes. At zero the win flag is set and Finish is called, and onFinish hides the
 * markers and plays the result clip, whose animation events end the round.
 */
using UnityEngine;

public class TuckInScouts : Game
{
    private int _tapsToWin = 5;
    private WMRect _hitRect;

    private Element[] _marks;
    private int loseLoop;

    public TuckInScouts()
        : base()
    {
    }

    public override void onInit()
    {
        animation = new AnimatedElement("asset", "TuckInScouts", "scale", 0.5f);
        _hitRect = new WMRect(0, 0, 0, 0);
        // One x and y entry per marker; both arrays need at least _tapsToWin entries, since the
        // marker array is sized from that count.
        float[] xPos = {-1.64f, -0.12f, 0.91f, 1.71f, 2.23f};
        float[] yPos = { -1.5f, -1.24f ,-0.81f, 0.17f, 1.06f};
        _marks = new Element[_tapsToWin];
        for (int i = 0; i < _marks.Length; i++)
        {
            _marks[i] = addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f));
            _marks[i].sortingLayerName = "Midground 2";
            _marks[i].pos.x = xPos[i];
            _marks[i].pos.y = yPos[i];

        }

    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]
        {
            "game #062",
            "swipes to win: " + _tapsToWin
        });
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        for (int i = 0; i < _marks.Length; i++)
        {
            _marks[i].renderable.visible = false;
        }
        _play(won ? "Win" : "Lose");
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1, true);
        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Only a mouse release that ended a recognised swipe is handled, and the hit test uses
        // where the swipe began rather than where it ended.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP))
        {
            return;
        }
        WMCamera camera = ViewManager.instance.worldCamera;
        Vector3 point = camera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);
        for (int i = 0; i < _marks.Length; i++)
        {
            if (_marks[i] == null)
            {
                continue;
            }
            _hitRect.width = 2f;
            _hitRect.height = 3f;
            _hitRect.x = _marks[i].pos.x - _hitRect.width * 0.5f;
            _hitRect.y = _marks[i].pos.y - _hitRect.height * 0.5f;
            // A scaleY of .25 marks a tucked marker so it cannot count twice. Neighbouring areas
            // overlap, e.g. markers at -0.12 and 0.91 are 1.03 apart against a width of 2, and the
            // break gives the swipe to the lower index.
            if (_hitRect.containsVector3(point) && _marks[i].renderable.scaleY != .25f)
            {
                RalnoTec.instance.sound.playClip("valtenex_wumboware_nosesqueak2", 1, true);
                _marks[i].pos.y += 0.5f;
                _marks[i].renderable.scaleX = _marks[i].renderable.scaleY = .25f;
                if (--_tapsToWin <= 0)
                {
                    RalnoTec.instance.setBool("bool_game_win", true);
                    Finish();
                    
                }
                break;
            }
        }

    }
    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "Win":
            case "Lose":
                // Post-increment lets three Win or Lose events pass with 0, 1 and 2; the fourth
                // sees 3 and ends the animation.
                if (loseLoop++ > 2)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }

}
