/*
 * Runs a tap minigame in which the player pops bubbles on a 4-by-5 grid until a count set by
 * difficulty is reached. onInit lays out the grid and leaves only the first _tapsToWin bubbles
 * poppable. onEvent hit-tests each mouse-down point against the active bubbles and counts down,
 * and onUpdate runs the voice cooldown and a short delay before Finish. onFinish sets up the end
 * scene and starts a voice clip. When that clip completes, the character switches to the final win
 * or lose clip, which onAnimationEvent then reports as done.
 */
using UnityEngine;

public class PopBubbleWrap : Game {

	private int _tapsToWin;

	private Vector3 _pointer;

	private float _timeToWin;
	private float _soundsTimer;

	private Element _bg;
	private WMRect _hitRect;
	private Bubble [] _bubbles;

	public PopBubbleWrap() {}
	
	
	public override void onInit() {
		base.onInit();
		
		_bg = addElement<Element>(new Element("asset","090_background_play","scaleX",0.66748046875f,"scaleY",0.375f));
		_bg.sortingLayerName = "Background";
		
		// With _difficulty 0.5 this gives 10 + 5 = 15 pops needed.
		_tapsToWin = 10 + (int)(_difficulty * 10);
		_hitRect = new WMRect(0,0,0,0);

		animation = new AnimatedElement("asset","090_PopBubbleWrap","scale",0.5f);
		animation.sortingLayerName = "Midground 3";
		_play("play_bubble_wrap");
		
		_bubbles = new Bubble[20];
		int row = 0;

		for (int i = 0; i < _bubbles.Length; i++) {
			// row is bumped before it is used, so it runs from 1 to 4 across the 20 bubbles, five
			// per row.
			if (i % 5 == 0) row++;
			// Each column step moves a bubble 0.75 right and 0.15 lower, and each row step moves
			// it 0.305 right and 0.9 higher; bubble 0 (row 1) lands at x -0.775, y -1.65.
			_bubbles[i].element = addElement<AnimatedElement>(
				new AnimatedElement(
					"asset","090_PopBubbleWrap",
					"scale",0.4f,
					"x",(i % 5) * 0.75f - 2.33f + row * 0.28f + 1.25f + 0.025 * row,
					"y",row * 0.9f - (i % 5) * 0.15f - 2.55f));

			_bubbles[i].element.sortingLayerName = "Midground 1";
			// Bubbles past the target count start on the end of the popping clip and stay
			// inactive, so exactly _tapsToWin bubbles can be popped and the count reaches zero as
			// the last one goes.
			_bubbles[i].element.animate(i >= _tapsToWin ? "play_bubble_popping" : "play_bubble_idle",0, i >= _tapsToWin ? 1f : 0f);
			_bubbles[i].active = (i >= _tapsToWin ? false : true);
		}

		animation.pos.to(0.1f,-0.25f,0);
	}

	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",new string[] {"game #090", "pops to win: " + _tapsToWin});
		// update logic
		switch(_stateGame) {
			case StateGame.Play:
				if (_soundsTimer > 0) {
					_soundsTimer -= dt;
					// Clamping to exactly zero matters because onEvent starts a new voice line
					// only when this timer equals 0.
					if (_soundsTimer < 0) _soundsTimer = 0;
				}
				// timer to delay the animation to let the pop sound play before it ends
				if (_timeToWin > 0) {
					_timeToWin -= dt;
					if (_timeToWin <= 0) {
						_timeToWin = 0;
						Finish();
					}
				}
			break;
		}
		base.onUpdate(dt);
	} 
	
	public override void dispose() {
		_bg = null;
		_hitRect = null;
		_bubbles = null;
		
		base.dispose();
	}
	
	public override bool onFinish(bool won)
	{
		_bg.doDelete = true;
		_bg = addElement<Element>(new Element("asset","090_background_end","scaleX",0.66748046875f,"scaleY",0.375f));
		_bg.sortingLayerName = "Background";

		animation.renderable.scaleX = animation.renderable.scaleY = 0.7f;
		animation.pos.y = 0.5f;
		_play(won ? "win_lipFlap" : "lose_lipFlap");
		animation.speed = won ? 1f : 0.92f;

		for (int i = 0; i < _bubbles.Length; i++) {
			if (_bubbles[i].element != null) {
				_bubbles[i].element.renderable.visible = false;
				_bubbles[i].element = null;
			}
		}
		
		RalnoTec.instance.sound.playClip(won ? "KR_036_EN" : "KR_035_EN").onComplete(_endVOComplete);
		
		_onGameCompleted(won);
		return won;
	}

	private void _endVOComplete(params object [] pArgs) {
		// Switches only if a lip-flap clip is still playing, carrying over its normalized time so
		// the change does not jump.
		if (_clip == "win_lipFlap") _play("win",0,animation.currentAnimatorStateInfo.normalizedTime);
		else if (_clip == "lose_lipFlap") _play("lose",0,animation.currentAnimatorStateInfo.normalizedTime);
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE)) return;
		
		if (isFinished()) return;
		
		if (pPhase.Equals(INPUT_PHASE.DOWN)) {
			_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(
				pPointer.currentPos.x,
				pPointer.currentPos.y,
				_rootTransform.position.z);

			for (int i = 0; i < _bubbles.Length; i++) {
				if (!_bubbles[i].active) continue;
				
				// The hit box is 2.5 times the bubble's scale, centred on its position; for a
				// scale of 0.4 that is a 1-by-1 square.
				_hitRect.width = 2.5f * _bubbles[i].element.renderable.scaleX;
				_hitRect.height = 2.5f * _bubbles[i].element.renderable.scaleY;
				_hitRect.x = _bubbles[i].element.pos.x - _hitRect.width *0.5f;
				_hitRect.y = _bubbles[i].element.pos.y - _hitRect.height *0.5f;

				if (_hitRect.containsVector3(_pointer) && _bubbles[i].active) {
					_bubbles[i].active = false;
					_bubbles[i].element.animate("play_bubble_popping");

					RalnoTec.instance.sound.playClip("pop_bubble");
					
					// The loop does not stop after a hit that doesn't win, so one tap pops every
					// active bubble whose box holds the point.
					if (--_tapsToWin <= 0) {
						RalnoTec.instance.setBool("bool_game_win", true);
						_timeToWin = 0.5f; // wait for the pop sound to play once
						return;
					}
					else 
					{
						// A voice line plays only when the cooldown has run out and more than a
						// second of play remains; the cooldown then restarts at a random 3 to 5
						// seconds.
						if ((_soundsTimer == 0) && (RalnoTec.instance.getFloat("float_seconds_left") > 1)) {
							_soundsTimer = WMUtils.getRandom(3f,5f);
							if (WMUtils.getRandom(0,1) == 0) RalnoTec.instance.sound.playClip("KR_034_EN");
							else RalnoTec.instance.sound.playClip("KR_030_EN");
						}
					}
				}
			}			
		}
	}

	public override void onAnimationEvent() {
		/*	We are gonna play the end animation based on the audio duration because the VO files are longer
		and we dont want the animation to end before the audio does. Otherwise the character with lips flap will suddenly stop.
		So in this case we just set true to the endAnimComplete variable manually at the end of the clip instead of on
		every animation complete.
		*/
		switch(_clip) {
			case "win" :
			case "lose" :
				endAnimComplete = true;
			break;
		}
	}

}
