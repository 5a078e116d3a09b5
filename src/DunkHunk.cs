/*
 * Runs a timing minigame: the player runs in place over a scrolling backdrop while a hoop jumps in
 * after a random delay, and a swipe during the hoop's short window wins. All motion goes through
 * the private _tweener. It advances only in the inner game state and after finishing, so tweens
 * started in onInit wait until play begins. A win plays the slam and explodes the hoop. A loss,
 * from an early swipe or a window timeout, flies the player off, defers base.onFinish until that
 * ends, and runs the bubble transition, whose events lead to the slow-motion miss clip.
 */
using System;

public class DunkHunk : Game {

	private enum STATE_GAME {
		STATE_INTRO,
		STATE_GAME,
		STATE_WIN,
		STATE_LOSE
	}
	private STATE_GAME _sState;
	
	private Element _bg1;
	private Element _bg2;

	private AnimatedElement _basket;
	private AnimatedElement _shadow;
	
	private bool _inTheZone;
	private bool _scrollBg = true;
	
	private float _hoopTimer = 0.8f;
	
	private float _runHeight;
	private WMTweener _tweener;
	
	private int _transitionEventCount = -1;
	
	public DunkHunk () {
		_tweener = new WMTweener();	
		
		// The hit window after the hoop arrives lasts 0.8 s at difficulty 0 and 0.5 s at
		// difficulty 1.
		_hoopTimer -= (0.3f * _difficulty);
		
		_runHeight = ConstantsApp.VIEW_H - 4;
	}
	override public void dispose () {
		_tweener.dispose();
		
		base.dispose();
		
		_bg1 = null;
		_bg2 = null;
		_tweener = null;

		_shadow = null; 
		_basket = null;
	}
	
	override public void onInit () {
		_bg1 = this.addElement<Element>(new Element("asset", "Minigame021_BG")) as Element;
		_bg1.renderable.scaleX *= 0.66748047f;
		_bg1.renderable.scaleY *= 0.375f;
		_bg1.sortingLayerName = "Default";
		
		_bg2 = this.addElement<Element>(new Element("asset", "Minigame021_BG")) as Element;
		_bg2.renderable.scaleX *= 0.66748047f;
		_bg2.renderable.scaleY *= 0.375f;
		_bg2.sortingLayerName = "Default";
		// The second tile sits one width (13.67) to the right. onUpdate scrolls both at 15 units/s
		// and adds two widths (27.34) once a tile is past the left edge.
		_bg2.pos.x += 13.67f;
		
		// The hoop starts off-screen at 2.5 view widths and only enters through
		// _onBasketDelayComplete.
		_basket = this.addElement<AnimatedElement>(new AnimatedElement(
			"asset", "021_DunkHunk",
			"scale", 1.0f,
			"x", ConstantsApp.VIEW_W * 2.5f,
			"y", ConstantsApp.VIEW_H
		)) as AnimatedElement;
		_basket.sortingLayerName = "Midground 4";
		_basket.animate("BasketNewIdle");
		
		animation = new AnimatedElement(
			"asset", "021_DunkHunk",
			"x", -2.5f,
			"y", _runHeight,
			"scale", 1.0f
		);
		animation.sortingLayerName = "Midground 3";
		
		_shadow = this.addElement<AnimatedElement>(new AnimatedElement(
			"asset", "021_shadow",
			"x", -2.5f,
			"y", 3.2f
		)) as AnimatedElement;
		_shadow.sortingLayerName = "Midground 5";


		// The runner drifts forward over 0.75 s plus the hit window.
		_tweener.tween(
			animation.pos,
			0.75f + _hoopTimer,
			WMTweener.tweenDict("x", -1.75f)
		);
		
		// Hoop delay is 2–3 s at difficulty 0 and 0.5–4.5 s otherwise.
		if(_difficulty == 0f) {
			_tweener.timer(
				WMUtils.getRandom(2f, 3f),
				0f
			).onComplete(_onBasketDelayComplete);
		} else {
			_tweener.timer(
				0.5f + WMUtils.getRandom(0f, 4f),
				0f
			).onComplete(_onBasketDelayComplete);
		}
		
		transitionAnim = new AnimatedElement(
			"asset", "Story Transition",
			"y", 0f,
			"z", 0f,
			"scale", 1.1f
		);
		transitionAnim.sortingLayerName = "Midground 2";
		
		// The transition clip is started and frozen at once; _onTransition and
		// onTransitionAnimationEvent resume it.
		_playTransition("Bubble Transition");
		transitionAnim.speed = 0;
		
		// The text starts two view widths to the right and slides in during _onTransition.
		transitionText = LanguageManager.instance.getLocalizedElement(
			"bubbleTransition.text4",
			ConstantsApp.VIEW_W * 2,
			0.1f,
			-0.01f
		);
		(transitionText as TextElement).setAnchor(UnityEngine.TextAnchor.MiddleRight);
		transitionText.sortingLayerName = "Midground 1";
		
		base.onInit();
	}
	
	
	private void _onBasketDelayComplete(params object[] pParams) {
		// Skipped if the round has already ended during the delay.
		if(isFinished()) return;
		RalnoTec.instance.sound.playClip("cartoon_jumpv1", 1f, true, false, false, 1f);
		_tweener.tween(
			_basket.pos,
			0.25f,
			WMTweener.tweenDict("x", 1.75f),
			true
		).onComplete(_onBasketInComplete);
	}
	private void _onBasketInComplete(params object[] pParams) {
		// Opens the hit window only after the 0.25 s jump-in tween completes.
		_inTheZone = true;
	}
	
	
	override public void onUpdate (float dt) {
		switch(_stateGame) {
			case StateGame.Play:

				// The first Play update plays the gust once and switches to the inner game state.
				if(_sState.Equals(STATE_GAME.STATE_INTRO)) {
					RalnoTec.instance.sound.playClip("sbmg_dunkhunk_gustofairv1", 1f, true, false, false, 1f);
					_sState = STATE_GAME.STATE_GAME;
				} else if(_sState.Equals(STATE_GAME.STATE_GAME)) {
					
					_shadow.pos.x = animation.pos.x;
					
					RalnoTec.instance.setObject("object_game_info", new string[] {"game #021", "game speed: "+UnityEngine.Time.timeScale, "in zone: "+_inTheZone, "basket:"+_basket.pos.x});
		
					_tweener.update(dt);
					
					if(_scrollBg) {
						_bg1.pos.x -= (dt * UnityEngine.Time.timeScale) * 15.0f;
						_bg2.pos.x -= (dt * UnityEngine.Time.timeScale) * 15.0f;
						
						if (_bg1.pos.x < -ConstantsApp.VIEW_W - 6.835f) {
							_bg1.pos.x += 27.34f;
						}
						
						if(_bg2.pos.x < -ConstantsApp.VIEW_W - 6.835f) {
							_bg2.pos.x += 27.34f;
						}
					}
					
					// The window counts down only while the hoop is in; running out finishes
					// without setting the win flag.
					if(_inTheZone && _hoopTimer > 0) {
						_hoopTimer -= dt;
						
						if(_hoopTimer <= 0) {
							_inTheZone = false;
							Finish();
						}
					}
				}
			break;
			
			case StateGame.Finished:
				_shadow.pos.x = animation.pos.x;
				_tweener.update(dt);
			break;
		}
		
		base.onUpdate(dt);
	}
	
	private void _initiateLose() {
		
		
		_tweener.tween(
			animation.pos,
			0.5f,
			WMTweener.tweenDict("x", ConstantsApp.VIEW_W * 2f)
		).onComplete(_onLarryFlyComplete);
	}
	
	override public bool onFinish (bool won) {
		_scrollBg = false;
		
		if(won) {
			_play("Dunk New Slam");
			// The slam drop and shadow squash last the length of the animator state read right
			// after _play.
			_tweener.tween(
				animation.pos,
				animation.currentAnimatorStateInfo.length,
				WMTweener.tweenDict("y", 1.25f)
			);
			_tweener.tween(
				_shadow.renderable,
				animation.currentAnimatorStateInfo.length,
				WMTweener.tweenDict("scaleX", 0.75f)
			);
			
			_basket.animate("BasketEXPLODE");
			
			RalnoTec.instance.sound.playClip("dunkv1", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("glass_backboardbreakv1", 1f, true, false, false, 1f);
			
			RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.2f, true, false, false, 1f);
			
			_onGameCompleted(won);
		}
		else {
			
			// A loss defers base.onFinish: the runner flies off over 0.5 s, then
			// _onLarryFlyComplete calls it with false.
			_doTransition = true;
			
			RalnoTec.instance.sound.playClip("sbmg_dunkhunk_gustofairv1", 1f, true, false, false, 1f);
			_tweener.tween(
				animation.pos,
				0.5f,
				WMTweener.tweenDict("x", ConstantsApp.VIEW_W * 2f)
			).onComplete(_onLarryFlyComplete);
		}
		return won;
	}
	
	private void _onLarryFlyComplete(params object[] pParams) {
		base.onFinish(false);
	}
	
	override protected void _onTransition(params object[] pParams) {
		transitionAnim.speed = 1;
		_tweener.tween(
			transitionText.renderable,
			0.5f,
			WMTweener.tweenDict("x", 0f)
		);
		base._onTransition(pParams);
	}
	
	override public void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP) || isFinished()) return;
		
		// Swipes that end over the pause control are ignored.
		if (_isContainedByPause(ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z))) {
			return;
		}
		
		if(!pPointer.swipe.Equals(POINTER_SWIPE.NONE)) {
			
			// Any swipe ends the round: inside the window it wins, outside it finishes without the
			// win flag.
			if(_inTheZone) {
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
				
				RalnoTec.instance.sound.playClip("dunkv1", 1f, true, false, false, 1f);
				RalnoTec.instance.sound.playClip("sbmg_dunkhunk_breakbackboardv1", 1f, true, false, false, 1f);
			} else {
				RalnoTec.instance.sound.playClip("sbmg_dunkhunk_gustofairv1", 1f, true, false, false, 1f);
				Finish();
			}
		}
	}
	
	override public void onAnimationEvent(){
		switch(_clip) {
			case "Dunk New Slam":
				_play("Dunk Win Pose");
				break;
			case "Dunk Win Pose":
				_animationEventCounter++;
				// The sound plays only when the increment lands on zero; any later event ends the
				// animation.
				if(_animationEventCounter == 0) {
					RalnoTec.instance.sound.playClip("balloon_pop_4", 0.9f, true, false, false, 1f);	
				} else {
					endAnimComplete = true;
				}
			break;
			
			
			case "Dunk Lose Miss_1 scale_arc_2":
				_animationEventCounter++;
				if(_animationEventCounter == 0) {
					RalnoTec.instance.sound.playClip("sbmg_dunkhunk_desert_explosionv1", 1f, true, false, false, 1f);	
				} else {
					RalnoTec.instance.sound.stopClip("SlowmoSandy");
					endAnimComplete = true;
				}
			break;
		}
	}
	
	private void moveTransition(params object[] pParams) {
		transitionAnim.speed = 1;
		_tweener.tween(
			transitionText.renderable,
			0.5f,
			WMTweener.tweenDict("x", -ConstantsApp.VIEW_W * 2)
		);
		_basket.renderable.visible = false;
		_shadow.renderable.visible = false;
		// Moves the runner to the left edge at y 3.8 for the miss arc, which plays at quarter
		// speed.
		animation.pos.to(-ConstantsApp.VIEW_W, 3.8f, 0);
		_play("Dunk Lose Miss_1 scale_arc_2");
		animation.speed = 0.25f;
		
		
		RalnoTec.instance.sound.playClip("chrowdboosv1", 0.2f, true, false, false, 1f);
		
		
		RalnoTec.instance.sound.playClip("SlowmoSandy", 1f, true, false, false, 1f);
	}
	
	override public void onTransitionAnimationEvent() {
		
		switch(transitionAnim.currentClip) {
			
			case "Bubble Transition":
				// The counter starts at -1, so the first event yields 0: the bubble pauses, the
				// line plays, and moveTransition resumes it after 1.6 s. The second event (1)
				// deletes the transition, and values past 1 wrap back to 0.
				_transitionEventCount++;
				if(_transitionEventCount > 1) _transitionEventCount = 0;
				
				switch(_transitionEventCount) {
					
					case 0:
						transitionAnim.speed = 0;
						RalnoTec.instance.sound.playClip("FN_004_EN", 1f, true, false, false, 1f);
						_tweener.timer(1.6f, 0).onComplete(moveTransition);
						break;
					
					case 1:
						transitionAnim.doDelete = true;
						break;
				}
				
				break;
		}
	}
}
