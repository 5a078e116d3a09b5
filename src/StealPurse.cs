/*
 * A swipe-at-the-marker game: each released swipe that started inside a box around the marker
 * plays a squeak and counts down from five, and at zero it sets the win flag and finishes.
 * onFinish hides the marker and plays the matching result animation and crowd sound, and the
 * result clips finish after repeated animation events.
 */
using System;
using UnityEngine;

public class StealPurse : Game {
    
    int loseLoop = 0;
    private int _tapsToWin = 5;
    private Element _mark;

    
    public StealPurse() {


    }

    public override void onInit() {
        animation = new AnimatedElement("asset", "StealPurse", "scale", 0.5f);

        _mark = this.addElement<Element>(new Element("asset", "MiniGameMarker", "scale", 0.5f, "y", 1, "x", -0.2f));
        _mark.sortingLayerName = "Midground 1";
    }

    public override void onUpdate(float dt) {
        RalnoTec.instance.setObject("object_game_info", new string[] {"game #057", "swipes to win: " + _tapsToWin});
        base.onUpdate(dt);
    }

    public override bool onFinish (bool won)
    {
        _mark.renderable.visible = false;
        
        _play(won ? "Win" : "Lose");
        
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1, true, false);

        _onGameCompleted (won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {

        if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
            return;
        if(pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP))
            return;
        // The box is built from the marker's position, offset by half of its 1.5 width and 3
        // height.
        var r = new WMRect(_mark.pos.x-0.75f, _mark.pos.y-1.5f, 1.5f, 3.0f);
        // The swipe's origin point is tested, not where it ended.
        if(r.containsVector3(ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z))) {
            RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2", 1, true, false);
            
            // The decrement happens inside the test, so each hit counts exactly once.
            if((_tapsToWin  -= 1) <= 0) {
                RalnoTec.instance.setBool("bool_game_win", true);
                Finish();
            } 
        }
    }
	
    public override void onAnimationEvent() {
        switch (_clip) {
            case "Win":
            case "Lose":
            // Post-increment means the fourth event (counter 3) completes the end animation.
            if(loseLoop++ > 2)
                endAnimComplete = true;
            break;
        }
    }
}
