/*
 * Runs a timing minigame in which each mouse tap starts a punch animation on a second character.
 * The punch lands at that animation's first event. onAnimationEvent opens and closes a hit window
 * on the main character's loop, and OnAnimationEventGuppy tests each punch against that window. A
 * punch outside the window loses, and enough punches inside it win. After the game finishes,
 * onUpdate waits two seconds before marking the end animation complete.
 */
using System;

using UnityEngine;

public class PunchLarry : Game {
	
	/// <summary>
	/// Both counters start at -1, so the first event of a cycle brings them to 0.
	/// </summary>
	private int _eventCounterLarry = -1;
	private int _eventCounterGuppy = -1;

	private int _tapsToWin = 3;
	private float _baseSpeedGuppyPlay;
	
	private bool _canHit = true;
	private bool _inputReady = true;

	private AnimatedElement _guppy;
	private Element _bg;

	private float _endTimer = 2;

	public PunchLarry() {}

	public override void dispose() {
		base.dispose();
		_guppy = null;
		_bg = null;
	}

	public override void onInit() {
		
		base.onInit();
		
		// With _difficulty 0.5 this gives 3 + 2 = 5 hits needed.
		_tapsToWin += (int)(_difficulty * 5);

		_bg = addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("Minigame0067_play_bg"));
		_bg.renderable.scaleX *= 0.5f;
		_bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";
		
		animation = new AnimatedElement("asset", "067_PunchLarry","scaleX",-0.5f,"scaleY",0.5f,"x",0.53f,"y",0.07f); // Larry
		animation.sortingLayerName = "Midground 2";
		_play("Larry_Play");
		
		_guppy = addElement<AnimatedElement>(new AnimatedElement("asset", "067_PunchLarry","scale",0.5f,"x",-1f,"y",1.71f));
		_guppy.addCompleteDelegate(OnAnimationEventGuppy);
		_guppy.sortingLayerName = "Midground 1";
		
		_guppy.animate("Guppy_Play", 0, 0.5f);
		
		_baseSpeedGuppyPlay = _guppy.animator.speed;
		// The punch pose is frozen at its midpoint until a tap restores the saved speed.
		_guppy.animator.speed = 0;
		
		
	}

	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",new string[] {"game #067", "can hit " + _canHit, "hits to win: " + _tapsToWin});
		switch(_stateGame) {
			case StateGame.Finished: 
				if (_endTimer > 0) {
					_endTimer -= dt;
					if (_endTimer <= 0) {
						endAnimComplete = true;
					}
				}
			break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won) {
		_guppy.doDelete = true;
		_guppy = null;
		
		if (won) {
			RalnoTec.instance.sound.playClip("crowd_cheerv1");
			_bg.doDelete = true;
			_bg = addElement<Element>(new Element("asset","bg_larry_newspaper","scale",0.5f)); 
			animation.renderable.visible = false;
		}
		else {
			RalnoTec.instance.sound.playClip("chrowdboosv1");
			// Doubling undoes the halving done in onInit.
			_bg.renderable.scaleX *= 2;
			_bg.renderable.scaleY *= 2;
			animation.pos.to(ConstantsApp.VIEW_W - 2,4,0);
			// Multiplying by -3 flips the facing and triples the size, so a scaleX of -0.5 becomes
			// 1.5.
			animation.renderable.scaleX *= -3;
			animation.renderable.scaleY *= 3;
			_play("Lose");
		}
		
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || 
		    !pPhase.Equals(INPUT_PHASE.DOWN) || 
		    isFinished() || !_inputReady) return;
		
		// Input stays locked until the punch reaches its hit event, so one tap gives one punch.
		_inputReady = false;
		
		_eventCounterGuppy = -1;
		_guppy.animator.speed = _baseSpeedGuppyPlay;
		_guppy.animate("Guppy_Play", 0, 0.5f);
		
	}

	public override void onAnimationEvent() {
		switch(_clip) {
			case "Larry_Play":
				_eventCounterLarry ++;
				// The first event of each loop opens the hit window, and the second closes it and
				// resets the counter.
				if (_eventCounterLarry ==0) {
					_canHit = true;
				}
				else if (_eventCounterLarry ==1) {
					_eventCounterLarry = -1;
					_canHit = false;
				}
				
				break;
			
			default:
				break;
		}
	}
	
	public void OnAnimationEventGuppy() {
		switch(_guppy.currentClip) {
			case "Guppy_Play":
			_eventCounterGuppy ++;
			if (_eventCounterGuppy ==0) {
				_testHit();
				_inputReady = true;// just incase
			}
			else if (_eventCounterGuppy ==1) {// end
				_eventCounterGuppy = -1;
				
				_guppy.animator.speed = 0;
				
			}
			break;
			
			default:
			break;
		}
	}

	private void _testHit() {
		if (_canHit) {

			RalnoTec.instance.sound.playClip("burpv1");

			if (--_tapsToWin == 0) {
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
			}
		}
		else {
			// A single mistimed punch loses the game.
			Finish();
		}
	}
}
