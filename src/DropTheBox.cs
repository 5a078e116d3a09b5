/// <summary>
/// Runs a tap game in which a marker drops onto y 0, a swipe ending on the marker while it rests
/// lifts it, and three such hits win. onEvent validates the hit and sets _dropped. onUpdate
/// consumes that flag to lift the box 2 units, then lowers it 0.1 per update until it lands; only
/// then is the next hit accepted.
/// </summary>
public class DropTheBox : Game {
	private int _tapsToWin = 3;
	private int loseLoop;
	private Element _box;
	private bool _dropped;
	
	public DropTheBox() {
		
	}
	
	override public void dispose() {
		base.dispose();
		
		_box = null;
	}
	
	override public void onInit() {
		animation = new AnimatedElement("asset", "DropTheBox", "scale", 0.5f);
		
		_box = this.addElement<Element>(new Element(
			"asset", "MiniGameMarker",
	    	"scale", 0.3f
		)) as Element;
		_box.sortingLayerName = "Midground 1";
	}

	override public void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {"game #049", "drops to win: "+_tapsToWin});
		
		switch(_stateGame) {
			case StateGame.Play:
				if(_box.pos.y > 0) {
					// The box falls per update, not per second, so a lift of 2 takes about 20
					// updates.
					_box.pos.y -= 0.1f;
				} else {
					if(_dropped) {
						_dropped = false;
						_box.pos.y += 2f;
					}
				}
			break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish (bool won) {
		_box.doDelete = true;
		
		_play(won ? "Win" : "Lose");
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
		
		
		_onGameCompleted(won);

		return won;
	}

	override public void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP) || isFinished()) return;
		
		// Ignores input until the box has landed and the last hit has been consumed.
		if(_dropped || _box.pos.y > 0) return;
		
		// Tests the swipe's start point against a 0.5 by 1 rectangle centred on the box.
		var p = pPointer.originPos;
		var w = ViewManager.instance.worldCamera.screenToWorldPoint(p.x, p.y, _rootTransform.position.z);
		
		var hitRect = new WMRect(0f, 0f, 0f, 0f);
		hitRect.width = 0.5f;
		hitRect.height = 1;
		hitRect.x = _box.pos.x - hitRect.width * 0.5f;
		hitRect.y = _box.pos.y - hitRect.height * 0.5f;
		
		if(hitRect.containsVector3(w)) {
			_dropped = true;
			RalnoTec.instance.sound.playClip("burpv1", 1f, true, false, false, 1f);
			if(--_tapsToWin <= 0) {
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
			}
		}
	}
	
	override public void onAnimationEvent(){
		switch(_clip) {
			
			case "Win":
			case "Lose":
				// With the post-increment, the fourth result event ends the animation.
				if(loseLoop++ > 2) {
					endAnimComplete = true;
				}
				
			break;
		}
	}
	
}
