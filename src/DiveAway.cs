/*
 * Runs a stomping minigame: a foot patrols sideways, and a downward swipe drops it onto a small
 * running character. The stomp counts as a hit when the two are within 1.75 units horizontally.
 * onUpdate moves the foot and, at difficulty 0.5 or more, drives the character through run, stall
 * and jump actions on a countdown. onEvent starts stomps, and their tween completion lands in
 * _onStompComplete. Tween callbacks and animation events chain the rest: a jump clip event enters
 * Jumping, a landing clip leads to Stalling, and after a loss the character leaps at the foot and
 * plays its Win taunt.
 */
using System;
using UnityEngine;

public class DiveAway : Game {
	/// <summary>
	/// Speed limits shared by the foot and, halved, by the running character; onInit scales both by
	/// 1 + difficulty, so at difficulty 0.5 they become -12 and 12.
	/// </summary>
	private float _velocityXMin = -8f;
	private float _velocityXMax = 8f;
	
	private int _missedStomps;
	
	private Element	_bg;
	private Element	_foot;
	private Element	_shadow;
	private Element _pShadow;
	private AnimatedElement _effect;
	private AnimatedElement	_pEffect;
	
	private float _endTimer;
	
	/// <summary>
	/// objDist is the current horizontal gap between foot and character; maxDist is the gap below
	/// which the character darkens, e.g. difficulty 0.5 gives (1.75 - 0.275) * 2 = 2.95.
	/// </summary>
	private float objDist;
	private float maxDist;
	
	/// <summary>
	/// _actionTimer counts down to the character's next automatic action, and setting it to 100
	/// parks that countdown during a jump or a spam freeze; _jumpDist is the foot-minus-character
	/// offset the final leap covers.
	/// </summary>
	private float _actionTimer;
	private float _spamTimer;
	private float _jumpDist;
	
	private int _shakes;
	private int _spamCounter;
	
	private WMTweener	_tweener;
	
	private bool _hit;
	private bool stomping;
	
	/// <summary>
	/// Idle patrols, Stomping is the drop tween, Recalling is the lift back, and Spamming freezes
	/// the character for a short time after repeated swipes during recall.
	/// </summary>
	private FootState fState;
	
	private enum FootState {
		Idle,
		Stomping,
		Recalling,
		Spamming
	}
	
	private PlanktonAction _pAction;
	
	private enum PlanktonAction {
		None,
		Idle,
		Running,
		Jumping,
		Landing,
		Stalling
	}
	
	public DiveAway() {
		_tweener = new WMTweener();
		
		objDist = 0;
		maxDist = ((float)1.75f-_difficulty*0.55f)*2;
	}
	
	public override void dispose() {
		_tweener.dispose();
		
		base.dispose();
		
		_bg = null;
		_foot = null;
		_shadow = null;
		_pShadow = null;
		_effect = null;
		_pEffect = null;
		
		_tweener = null;
	}
	
	public override void onInit() {
		base.onInit();
		
		_velocityXMin += _velocityXMin * _difficulty;
		_velocityXMax += _velocityXMax * _difficulty;
		
		_missedStomps = 3;
		
		_tweener = new WMTweener();
		
		_bg = addElement(new Element(
			"asset", "043_BG_All",
			"scaleX", 0.9f,
			"scaleY", 0.5f
		));
		_bg.sortingLayerName = "Background";
		
	
		animation = new AnimatedElement(
			"asset", "043_SquishPlankton",
			"scale", 0.5f,
			"x", WMUtils.getRandom(-ConstantsApp.VIEW_W+1, ConstantsApp.VIEW_W-1),
			"y", 2f
		);
		animation.sortingLayerName = "Midground 3";
		
		// Below difficulty 0.5 the character stays idle, and onUpdate skips its movement block
		// entirely.
		if(_difficulty >= 0.5f) {
			_setPlanktonAction(PlanktonAction.Running);
		} else {
			_setPlanktonAction(PlanktonAction.Idle);
		}
		
		_foot = addElement(new Element(
			"asset", "giant_spongebob_foot",
			"y", -6f,
			"scaleX", 1f,
			"scaleY", 1f
		));
		_foot.sortingLayerName = "Midground 1";
		
		_shadow = addElement(new Element(
			"asset", "foot_shadow",
			"scale", 1f,
			"y", 2f
		));
		_shadow.sortingLayerName = "Midground 4";
		
		_pShadow = addElement(new Element(
			"asset", "foot_shadow",
			"scale", 0.2f,
			"y", 2f
		));
		_pShadow.sortingLayerName = "Midground 4";
				
		_effect = addElement(new AnimatedElement(
			"asset", "043_SquishPlankton",
			"x", ConstantsApp.VIEW_W+7.8f,
			"y", 1.75f
		));
		
		_effect.sortingLayerName = "Foreground";
		_effect.animate("poof", 0, 1);
		
		_pEffect = addElement(new AnimatedElement(
			"asset", "Mini_Effects",
			"scale", 0.5f,
			"x", ConstantsApp.VIEW_W+7.8f,
			"y", animation.pos.y
		));
		_pEffect.color = new Color(255.0f / 255.0f, 246.0f / 255.0f, 195.0f / 255.0f);
		
		_pEffect.sortingLayerName = "Foreground";
		_pEffect.animate("Smoke_01", 0, 1);
				
		// The foot's first direction is random: a draw of 0 or less picks the leftward minimum
		// speed, otherwise the rightward maximum.
		_foot.velocity.x = WMUtils.getRandom(-2, 2) <= 0 ? _velocityXMin : _velocityXMax;
	}
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {"game #027"});
		
		switch(_stateGame) {
			
			case StateGame.Play:
				_tweener.update(dt);
				
				_pShadow.pos.x = animation.pos.x;
        Debug.Log("ACTION TIMER: "+_actionTimer);
				if(!isFinished()) {
          
					// As the foot closes in, the shadow alpha equals the gap itself and the tint
					// is (gap + 1) / maxDist; with maxDist 2.95 a gap of 1 gives about 0.68 and a
					// gap of 0 about 0.34.
					objDist = Math.Abs(_foot.pos.x - animation.pos.x);
					
					if(objDist > maxDist) {
						animation.color = new Color(1,1,1);
						_pShadow.renderable.alpha = 1f;
					} else if(objDist <= maxDist) {
						_pShadow.renderable.alpha = objDist;
					
						float c = (objDist+1) / maxDist;
						animation.color = new Color(c, c, c);
					}
				}
				
				if(fState.Equals(FootState.Idle)) {
					_foot.updatePosFromVelocity(dt);
					
					_shadow.pos.x = _foot.pos.x;
					
					if(_foot.pos.x > ConstantsApp.VIEW_W-1) {
						_foot.pos.x = ConstantsApp.VIEW_W-1;
						_foot.velocity.x *= -1;
					} else if(_foot.pos.x < -ConstantsApp.VIEW_W+1) {
						_foot.pos.x = -ConstantsApp.VIEW_W+1;
						_foot.velocity.x *= -1;
					}
				} else if(fState.Equals(FootState.Spamming)) {
					// Each further swipe while Spamming resets this to 0.5 s in onEvent; when it
					// runs out the foot patrols again and the character resumes running.
					_spamTimer -= dt;
					
					if(_spamTimer < 0) {
						fState = FootState.Idle;
						_spamCounter = 0;
						_setPlanktonAction(PlanktonAction.Running);
					}
				}
				
				if(_difficulty >= 0.5f) {
					animation.updatePosFromVelocity(dt);
					
					_actionTimer -= dt;
			
					// On expiry a stall always resumes running, while a run either stalls (a draw
					// up to 40 out of 0..50) or starts the jump clip. The hop itself begins from
					// that clip's animation event, and the 100 s timer stops this branch firing
					// again meanwhile.
					if(_actionTimer < 0) {
						if(_pAction.Equals(PlanktonAction.Stalling)) {
							_setPlanktonAction(PlanktonAction.Running);
						} else if(_pAction.Equals(PlanktonAction.Running)) {
							if(WMUtils.getRandom(0,50)<=40) {
								_setPlanktonAction(PlanktonAction.Stalling);
							} else {
								_play("play_jump");
								animation.velocity.x = 0;
								_actionTimer = 100;
							}
						}
					}
					
					if(animation.pos.x > ConstantsApp.VIEW_W-0.5) {
						animation.pos.x = ConstantsApp.VIEW_W-0.5f;
						animation.velocity.x *= -1;
						animation.renderable.scaleX = -0.5f;
					} else if(animation.pos.x < -ConstantsApp.VIEW_W+0.5) {
						animation.pos.x = -ConstantsApp.VIEW_W+0.5f;
						animation.velocity.x *= -1;
						animation.renderable.scaleX = 0.5f;
					}
				}
				break;
				
			case StateGame.Finished:
				_tweener.update(dt);
				
				_pShadow.pos.x = animation.pos.x;
				
				// Set only by a won onFinish; when the 3 s run out the camera is reset and the end
				// animation is reported complete.
				if(_endTimer > 0) {
					_endTimer -= dt;
					
					if(_endTimer <= 0) {
						ViewManager.instance.worldCamera.reset();
						endAnimComplete = true;
					}
				}
				break;
		}
		
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won) {
		if(won) {
			_endTimer = 3;
			
			_play("squish");
			
			_shadow.sortingLayerName = "Midground 2";
			
			RalnoTec.instance.sound.playClip("game_food_splat_3");
			RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1,1) >= 0 ? "SB_078_EN" : "SB_079_EN");
		} else {
			// On a loss the foot first drops to stomp height, recording the gap the character will
			// leap, and the taunt starts when that tween ends.
			if(_missedStomps != 0)
			{
				_jumpDist = _foot.pos.x - animation.pos.x;
				_tweener.tween(_foot.pos, 0.2f, WMTweener.tweenDict("y", -1.25)).onComplete(_prepPlanktonsTaunt);
			} else {
				_prepPlanktonsTaunt();
			}
		}
		
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1");
		
		_onGameCompleted(won);
		
		return won;
	}
	
	private void _setPlanktonAction(PlanktonAction _pA) {
		
		_pAction = _pA;
		
		switch(_pAction) {
			
			case PlanktonAction.Idle:
				_play("play_idle");
				
				animation.velocity.x = 0;
				break;
			
			case PlanktonAction.Jumping:
				// After the game ends this is the taunt leap across _jumpDist toward the foot; the
				// "vert" tag lets _stopPlanktonJump cancel the arc, and zoom factor 2 gives camera
				// size 3.8 / 2 = 1.9 at the landing point.
				if(isFinished()) {
					float jx = animation.pos.x + _jumpDist;
				
					_tweener.tween(animation.pos, 0.6f, WMTweener.tweenDict("x", jx), true, string.Empty, 0f, "horz");
					_tweener.tween(animation.pos, 0.4f, WMTweener.tweenDict("y", -1.5f), true, "ease", 0, "vert").onComplete(_planktonZoomIn, jx, -0.2f, 2f);
					_tweener.tween(animation.pos, 0.2f, WMTweener.tweenDict("y", 0.5f), false, "ease", 0, "vert").onComplete(_plankTaunt);
				} else {
					// During play it is a hop at 1.5 times the speed limit in the facing
					// direction, rising to y 0 and back to 2, then _planktonIdle switches to
					// Landing.
					animation.velocity.x = animation.renderable.scaleX < 0 ? _velocityXMin*1.5f : _velocityXMax*1.5f;
					
					_tweener.tween(animation.pos, 0.4f, WMTweener.tweenDict("y", 0f), true, "ease", 0, "vert");
					_tweener.tween(animation.pos, 0.2f, WMTweener.tweenDict("y", 2f), false, "ease", 0, "vert").onComplete(_planktonIdle);
				}
				break;
				
			case PlanktonAction.Landing:
				RalnoTec.instance.sound.playClip("land");
				animation.velocity.x = 0;
				_play("play_land", 0, 0);
				break;
			
			case PlanktonAction.Running:
				_actionTimer = WMUtils.getRandom(0.5f, 2);
				
				_play("play_run", 0, 0f);
				
				animation.velocity.x = (World.random.Next(0,2)==0) ? _velocityXMin/2 : _velocityXMax/2;
				
				if(Mathf.Sign(animation.velocity.x)==-1f) {
					animation.renderable.scaleX = -0.5f;
				} else {
					animation.renderable.scaleX = 0.5f;
				}
				break;
			
			case PlanktonAction.Stalling:
				animation.velocity.x = 0;
				
				_play("play_idle", 0, 0f);
				
				_actionTimer = WMUtils.getRandom(0.1f, 0.4f);
				break;
		}
	}
	
	private void _onStompComplete(params object[] pParams) {
		
		RalnoTec.instance.sound.playClip("book_land_on_table");
		
		_tweener.stop(ViewManager.instance.worldCamera.renderable, "def");
		ViewManager.instance.worldCamera.reset();
		
		_shakeCamera();
		
		_effect.pos.x = _foot.pos.x;
		_effect.animate("poof", 0, 0);
		
		// On a hit the foot lifts away while the camera zooms onto the character at size 3.8 /
		// 1.5, and the gap is recorded for the end sequence. Finish then ends the round, and the
		// return skips the recall below.
		if(_hit) {
			_tweener.tween(_foot.pos, 0.15f, WMTweener.tweenDict("y", -9f), false).onComplete(_planktonZoomIn, animation.pos.x, animation.pos.y, 1.5f);
			_tweener.tween(_shadow.renderable, 0.15f, WMTweener.tweenDict("alpha", 0));
			
			animation.renderable.scaleY = 0.5f;
			animation.color = new Color(1,1,1);
			
			_jumpDist = _foot.pos.x - animation.pos.x;
			
			Finish();
			
			return;
		}
		
		if(!_hit)
		{
			if(_missedStomps != 0) {
				_tweener.tween(_foot.pos, 0.2f, WMTweener.tweenDict("y", -6f), false).onComplete(_startMovement);
			}
		}
		
		if(!fState.Equals(FootState.Spamming)) {
			fState = FootState.Recalling;
		}
	}
	
	/// <summary>
	/// Only mouse input before the end and before any hit counts. A swipe during recall restarts
	/// the drop from wherever the foot is.
	/// </summary>
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished() || _hit)  {
			return;
		}
		
		if(pPointer.swipe.Equals(POINTER_SWIPE.DOWN) && pPointer.down && !fState.Equals(FootState.Stomping)) {
			
			// The counter is read before it is incremented, so the first swipe during recall only
			// counts. From the second on (difficulty 0.5 or more) the character's jump is cut
			// short, it idles, and the 100 s timer suspends its actions.
			if(fState.Equals(FootState.Recalling) || fState.Equals(FootState.Spamming)) {
				if(_difficulty >= 0.5f) {
					if(_spamCounter++ >= 1) {
						fState = FootState.Spamming;
						_actionTimer = 100;
						_stopPlanktonJump(0.1f);
						_setPlanktonAction(PlanktonAction.Idle);
						_spamTimer = 0.5f;
					}
				}
			}
			
			// The hit test uses a fixed 1.75 gap, independent of maxDist; the squash starts 0.055
			// s in, before the 0.12 s stomp lands.
			if(Math.Abs(_foot.pos.x-animation.pos.x) <= 1.75f) {
				_hit = true;
				
				RalnoTec.instance.setBool("bool_game_win", true);
				
				_stopPlanktonJump(0.11f);
				
				_tweener.timer(0.055f).onComplete(squishPlankton);
			}
			
			_tweener.tween(_foot.pos, 0.12f, WMTweener.tweenDict("y", -1.25)).onComplete(_onStompComplete);
			if(!fState.Equals(FootState.Spamming)) {
				fState = FootState.Stomping;
			}
		}
	}
	
	/// <summary>
	/// Each step tweens the camera to a random offset within 0.2 over 0.05 s and re-calls itself on
	/// completion; starting from 0 that gives seven steps, and the eighth call resets camera and
	/// counter.
	/// </summary>
	private void _shakeCamera(params object[] pParams) {
		
		if(!isFinished()) {
			if(ViewManager.instance.worldCamera == null) {
				ViewManager.instance.worldCamera.size *= 0.95f;
			}
			if(_shakes++ > 6) {
				ViewManager.instance.worldCamera.reset();
				_shakes = 0;
				return;
			}
			_tweener.tween(ViewManager.instance.worldCamera.renderable, 0.05f, WMTweener.tweenDict("x", WMUtils.getRandom(-0.2f, 0.2f), "y", WMUtils.getRandom(-0.2f, 0.2f)), false, "bump").onComplete(_shakeCamera);
		} else {
			ViewManager.instance.worldCamera.reset();
		}
	}
	
	private void _stopPlanktonJump(float tLength) {
		_tweener.stop(animation.pos, "vert");
						
		if(_pAction.Equals(PlanktonAction.Jumping)) {
			_tweener.tween(animation.pos, tLength, WMTweener.tweenDict("y", 2f), true, "ease");
		}
	}
	
	/// <summary>
	/// The character turns to face the foot, loses its proximity tint and starts the jump clip,
	/// whose event triggers the finished-game leap; if it stands under the foot it stays on its
	/// layer for 0.45 s.
	/// </summary>
	private void _prepPlanktonsTaunt(params object[] pParams) {
		
		if(_missedStomps != 0)
		{
		RalnoTec.instance.sound.playClip("book_land_on_table");
		
		_effect.pos.x = _foot.pos.x;
		_effect.animate("poof", 0, 0);
		}
		
		if(animation.pos.x < _foot.pos.x) {
			animation.renderable.scaleX = 0.5f;
		} else {
			animation.renderable.scaleX = -0.5f;
		}
		
		animation.color = new Color(1,1,1);
		
		if(Math.Abs(_foot.pos.x-animation.pos.x) <= 1.75f) {
			_tweener.timer(0.45f).onComplete(_changePlanktonLayer);
		} else {
			animation.sortingLayerName = "Foreground";
		}
		
		_play("play_jump", 0, 0f);
	}
	
	private void _changePlanktonLayer(params object[] pParams) {
		animation.sortingLayerName = "Foreground";
	}
	
	private void _planktonIdle(params object[] pParams) {
		_pEffect.pos.x = animation.pos.x;
		_pEffect.animate("Smoke_01", 0, 0);
		
		_setPlanktonAction(PlanktonAction.Landing);
	}
	
	private void squishPlankton(params object[] pParams) {
		_tweener.tween(animation.renderable, 0.055f, WMTweener.tweenDict("scaleY", 0.1f));
	}
	
	private void _startMovement(params object[] pParams) {
		
		if(!fState.Equals(FootState.Spamming)) {
			fState = FootState.Idle;
			_spamCounter = 0;
		}
	}
	
	 private void _plankTaunt(params object[] pParams) {
		_play("Win", 0, 0f);
	}
	
	/// <summary>
	/// pParams are x, y and a zoom factor, all floats; the camera size becomes 3.8 divided by the
	/// factor.
	/// </summary>
	private void _planktonZoomIn(params object[] pParams) {
		_tweener.tween(ViewManager.instance.worldCamera.renderable, 0.25f, WMTweener.tweenDict("x", (float)pParams[0], "y", (float)pParams[1], "size", 3.8f/(float)pParams[2]), true, "quad");
	}
	
	/// <summary>
	/// Each Win event advances the counter to pick a hit sound, and reaching 8 resets the camera
	/// and reports the end animation complete.
	/// </summary>
	public override void onAnimationEvent() {
		switch(_clip) {
			case "Win":
				_animationEventCounter++;
				
				switch(_animationEventCounter) {
					case 0:
						RalnoTec.instance.sound.playClip("hollywood_punch_05", 0.8f);
						break;
					
					case 1:
						RalnoTec.instance.sound.playClip("hit_2");
						break;
					
					case 2:
						RalnoTec.instance.sound.playClip("hollywood_punch_05", 0.8f);
						break;
					
					case 3:
						RalnoTec.instance.sound.playClip("hit_2");
						break;
					
					case 4:
					case 5:
						RalnoTec.instance.sound.playClip("hit_generic_3");
						break;
						
					case 6:
					case 7:
						RalnoTec.instance.sound.playClip("popv1");
						break;
						
					case 8:
						ViewManager.instance.worldCamera.reset();
						endAnimComplete = true;
						break;
				}
				break;
			
			
			case "play_jump":
				RalnoTec.instance.sound.playClip("jump-boing");
				_setPlanktonAction(PlanktonAction.Jumping);
				break;
			
			case "play_land":
				_setPlanktonAction(PlanktonAction.Stalling);
				break;
				
			case "squish":
				animation.speed = WMUtils.getRandom(0.1f,1.5f);
				RalnoTec.instance.sound.playClip("cartoonblin");
				break;
		}
		
		
	}
}
