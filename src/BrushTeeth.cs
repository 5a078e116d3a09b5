/*
 * A tooth-brushing minigame: onInit puts a paste blob on each of ten hit rectangles, and each blob
 * needs a number of rubs that drops as difficulty rises. onEvent counts mouse drags over visible
 * blobs, shrinking them and throwing dirt particles, and spawns foam on a press or drag inside the
 * mouth rectangle. onUpdate fades and moves those pooled particles and replays the brush sound on
 * a timer. When the shared rub total reaches zero, Finish is called; onFinish hides the paste and
 * starts the transition clip, and onAnimationEvent chains it into the win or lose ending that
 * eventually sets endAnimComplete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BrushTeeth : Game {
	
	
	//VARIABLES ===============================================================================
	static Dictionary<string, int> hr = new Dictionary<string, int>{
		{"135",90},
		{"64",270},
		{"front",180},
		{"back",0}
	};
	static Dictionary<string, int> hs = new Dictionary<string, int>{
		{"front",1}, //No Change
		{"back",-1} //Flip Horizontally
	};
	
	
	//PRIVATE VARIABLES ==============================================================================
	int _counter = 0;
	int _endLoop = 0;
	/// <summary>
	/// Starts as the sum of all per-blob counts and loses one per counted rub, so it reaches zero
	/// exactly when the last blob is cleared.
	/// </summary>
	float _totalMovesToWin; //proper estimate of total X number of moves to win the game (based on parameters of each brush hintbox)
	float _individualMoves; //X number of moves allotted for each brush hintbox
	float _soundTimer;
	bool _soundReady;
	int _dirtIndex = 0;
	float _dirtTimeDelay = 0f;
	int _foamIndex = 0;
	float _foamTimeDelay = 0f;
	int loc = 0;
	bool _win;
	bool _isDown; //for detecting drag/move with mouse button down
	float _timeToEnd;
	Vector3 _pointer;
	Element _bg;
	WMRect _hitRectTop; //canine, incisor, molar areas on the top
	WMRect _hitRectBottom; //canine, incisor, molar areas on the bottom
	WMRect _garyMouthRect;
	Element[] _pastes;
	WMRect[] _hitRects;
	float[] _movesToWin;//X number of moves to remove paste per individual brush hintbox
	AnimatedElement _badBreath;
	AnimatedElement _sparkle;
	AnimatedElement _teethFall;
	Element[] _dirt;
	Element[] _foam;

	//CONSTRUCTOR AND INIT METHODS ==============================================================================
	public BrushTeeth ():base() {
		
		// The given x and y are shifted back by half the width and height, so they act as the
		// rectangle's center.
		_hitRectTop = new WMRect(0.04000002f, -1.6f, 5f, 2.5f);
		_hitRectTop.x-=(_hitRectTop.width*0.5f);
		_hitRectTop.y-=(_hitRectTop.height*0.5f);
		_hitRectBottom = new WMRect(0.04000002f, 1.67f, 5f, 2.5f);
		_hitRectBottom.x-=(_hitRectBottom.width*0.5f);
		_hitRectBottom.y-=(_hitRectBottom.height*0.5f);
		// The first five rects have negative y and the last five positive y; onInit copies each
		// rect's x and y into its centerX and centerY.
		_hitRects = new WMRect[]{
			new WMRect(-1.86f, -2.36f, 2f, 2f),
			new WMRect(-1.3399999f, -2.63f, 2f, 2f),
			new WMRect(-0.78999996f, -2.65f, 2f, 2f),
			new WMRect(-0.049999952f, -2.50f, 2f, 2f),
			new WMRect(0.65f, -1.36f, 2f, 2f),
			new WMRect(-2.15f, 1.34f, 2f, 2f),
			new WMRect(-1.46f, 1.44f, 2f, 2f),
			new WMRect(-1f, 1.48f, 2f, 2f),
			new WMRect(-0.32f, 1.71f, 2f, 2f),
			new WMRect(0.38f, 2.30f, 2f, 2f)
		};
		// Sized from _hitRects, so index i links a rect, its paste blob and its remaining rub
		// count.
		_movesToWin = new float[_hitRects.Length];
		_pastes = new Element[_hitRects.Length];
		// Foam is spawned only while the pointer is inside this 4 by 4 area.
		_garyMouthRect = new WMRect(0f, 0f, 4f, 4f);
		_garyMouthRect.centerX = -0.01999998f;
		_garyMouthRect.centerY = 0f;
		
	}
	
	public override void dispose() {
		_hitRectTop = null;
		_hitRectBottom = null;
		_pastes = null;
		_hitRects = null;
		_movesToWin = null;
		_dirt = null;
		_foam = null;
		_bg = null;
		_badBreath = null;
		_hitRects = null;
		_teethFall = null;
		_garyMouthRect = null;
		base.dispose();
	}
	
	public override void onInit() {
		base.onInit();

		//create game
		_individualMoves = 20f - 6f * _difficulty; //20 moves, -6 for each step in difficulty
		_bg = addElement<Element>(new Element("asset", "045_background_all", "scaleX", 0.66748046875f,"scaleY", 0.375f));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement("asset", "045_BrushTeeth", "scale", 1.2f, "x", 0.75f, "y", 0f);
		animation.sortingLayerName = "Midground 5";
		// Speed 0 holds the transition clip frozen until onFinish sets the speed to 1 and plays it
		// again.
		animation.speed = 0f;
		_play("Play_transistion");

		//Paste
		 //random 4 pastes except the first to come
		int lastLoc = loc;
		for(int i = 0; i < _pastes.Length; i++) {
			_hitRects[i].centerX = _hitRects[i].x;
			_hitRects[i].centerY = _hitRects[i].y;

			// Draws a sprite number from 1 to 4 and bumps it on a repeat, so neighbours differ;
			// for example, a previous 4 and a draw of 4 gives 5, which wraps to 1.
			lastLoc = loc;
			loc = World.random.Next(4);
			loc++;
			if(loc == lastLoc) {
				loc++;
				if(loc > 4) loc = 1;
			}
			
			_pastes[i] = addElement<Element>(new Element("asset", "045_BrushTeeth_particle_"+loc, "scale", 0.7f,"x",_hitRects[i].centerX, "y",_hitRects[i].centerY));
			_pastes[i].sortingLayerName = "Midground 4";
			
			_movesToWin[i] = _individualMoves;	
		}
		// With 20 rubs per blob this is 10 × 20 = 200.
		_totalMovesToWin = _hitRects.Length * _individualMoves; //using the number of top and bottom brush hintboxes
		
		_badBreath = addElement<AnimatedElement>(new AnimatedElement("asset", "045_BrushTeeth", "scale", 0.7f, "x", 0.45f, "y", 1f));
		_badBreath.sortingLayerName = "Midground 2";
		_badBreath.renderable.visible = false;
		// When the bad-breath clip completes, OnAnimationEventBreath starts the falling-teeth
		// clip.
		_badBreath.addCompleteDelegate(OnAnimationEventBreath);
		_teethFall = addElement<AnimatedElement>(new AnimatedElement("asset", "045_BrushTeeth", "scale", 1f, "x", 0f, "y", 2.8f));
		_teethFall.sortingLayerName = "Midground 1";
		_teethFall.renderable.visible = false;
		_sparkle = addElement<AnimatedElement>(new AnimatedElement("asset", "045_BrushTeeth", "scale", 0.7f, "x", 0.3f, "y", 1.1f));
		_sparkle.sortingLayerName = "Midground 1";
		_sparkle.renderable.visible = false;

		//some foams
		_foam = new Element[10];
		for(int i = 0; i < 10; i++) {
			_foam[i] = addElement<Element>(new Element("asset", "BrushTeeth_Foam", "scale", 1f));
			_foam[i].sortingLayerName = "Midground 2";
			_foam[i].renderable.alpha = 0f;
		}
		
		//some dirts
		_dirt = new Element[10];
		// A second pool of ten, used through _dirtIndex; loc carries over from the paste loop, so
		// the no-repeat rule continues across both loops.
		for(int i = 0; i < 10; i++) {
			lastLoc = loc;
			loc = World.random.Next(4);
			loc++;
			if(loc == lastLoc) {
				loc++;
				if(loc > 4) loc = 1;
			}
			_dirt[i] = addElement<Element>(new Element("asset", "045_BrushTeeth_particle_"+loc, "scale", 0.3f));
			_dirt[i].sortingLayerName = "Midground 3";
			_dirt[i].renderable.alpha = 0f;
		}
		RalnoTec.instance.sound.playClip("SB_080_EN",1f,true,false,false,1f);
	}
	
	/// <summary>
	/// _counter is 0 only on the first completion, so the teeth fall is started once even if the
	/// clip completes again.
	/// </summary>
	public void OnAnimationEventBreath () {
		switch(_badBreath.currentClip) {
			case("Bad Breath Lose"): 
				if(_counter++ <= 0){	
					_teethFall.renderable.visible = true;
					_teethFall.render();
					_teethFall.animate("Lose_teeth_falling",0,0);
				}
			break;
		}
	}
	
	// LOOP =================================================================
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #027", "rubs to win: "+_totalMovesToWin});
		switch(_stateGame) {
			case (StateGame.Play):
				// After the first rub sets this to 5.9 seconds, the brush clip replays once when
				// it runs out; only a new press followed by a rub arms it again.
				if(_soundTimer > 0f) {
					_soundTimer -= dt;
					if(_soundTimer <= 0f) {
						_soundTimer = 0f;
						RalnoTec.instance.sound.playClip("brush_teeth",1f,true,false,false,1f);
					}
				}
				// Clamping to exactly 0 matters because onEvent spawns foam only when the delay ==
				// 0f.
				if(_foamTimeDelay > 0f) {
					_foamTimeDelay -= dt;
					if(_foamTimeDelay <= 0f) {
						_foamTimeDelay = 0f;
					}
				}
				for(int i = 0; i < 10; i++) {
					// Foam fades at half a unit per second, so a fresh puff disappears in 2
					// seconds.
					if(_foam[i].renderable.alpha >= 0f) {
						_foam[i].renderable.alpha -= dt/2f;
						if(_foam[i].renderable.alpha <= 0f) {
							_foam[i].renderable.alpha = 0f;
						}
					}
				}

				if(_dirtTimeDelay > 0f) {
					_dirtTimeDelay -= dt;
					if(_dirtTimeDelay <= 0f) {
						_dirtTimeDelay = 0f;
					}
				}
				// Dirt starts with negative y velocity, and 5 per second is added to it, so a
				// particle launched at -5 turns around after 1 second; it fades out over 5
				// seconds.
				for(int i = 0; i < 10; i++) {
					if(_dirt[i].renderable.alpha >= 0f) {
						_dirt[i].updatePosFromVelocity(dt);
						_dirt[i].velocity.y += 5f*dt;
						
						_dirt[i].renderable.alpha -= dt/5f; 
						if (_dirt[i].renderable.alpha <= 0f){
							_dirt[i].renderable.alpha = 0f;
						}
					}
				}
					
			break;
			// _timeToEnd is set to 2 by onAnimationEvent, and reaching zero here sets
			// endAnimComplete; dirt keeps moving, but foam is deleted in onFinish and is no longer
			// updated.
			case (StateGame.Finished):
				if(_timeToEnd > 0f) {
					_timeToEnd -= dt;
					if(_timeToEnd <= 0f) {
						_timeToEnd = 0f;
						endAnimComplete = true;
					}
				}
				if(_dirtTimeDelay > 0f) {
					_dirtTimeDelay -= dt;
					if(_dirtTimeDelay <= 0f) {
						_dirtTimeDelay = 0f;
					}
				}
				for(int i = 0; i < 10; i++) {
					if(_dirt[i].renderable.alpha >= 0f) {
						_dirt[i].updatePosFromVelocity(dt);
						_dirt[i].velocity.y += 5f*dt;
						
						_dirt[i].renderable.alpha -= dt/5f; 
						if (_dirt[i].renderable.alpha <= 0f){
							_dirt[i].renderable.alpha = 0f;
						}
					}
				}
				break;
			default: 
			break;
		}
		
		base.onUpdate(dt);
	}
	
	/// <summary>
	/// Hides the blobs, deletes the foam, stops the brushing sound, and on a win picks one of two
	/// voice clips at random, then starts the transition and stores the result for
	/// onAnimationEvent.
	/// </summary>
	public override bool onFinish(bool won) {
		foreach(Element p in _pastes)
			p.renderable.visible = false;
		for(int i = 0; i < 10; i++)
			_foam[i].doDelete = true;

		//stop playing brushteeth sound
		RalnoTec.instance.sound.stopClip("brush_teeth");
		if(won) {
			if(WMUtils.getRandom(-1f, 1f) >= 0) {
				RalnoTec.instance.sound.playClip("SB_081_EN",1f,true,false,false,1f);
			}else {
				RalnoTec.instance.sound.playClip("SB_082_EN",1f,true,false,false,1f);
			}
		}
		
		animation.speed = 1f;
		_play("Play_transistion",0,0);
		_win = won;
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		// Input is ignored once the game is finished; the pointer is converted to world space at
		// the root's depth so it can be compared with the rects.
		if(pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && !isFinished()) {
			_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
			
			if(pPhase.Equals(INPUT_PHASE.DOWN)) {
				_soundReady = true;
				_isDown = true;
				if(_garyMouthRect.containsVector3(_pointer) && _foamTimeDelay == 0f) {
					_foamTimeDelay = 0.2f;
					_foam[_foamIndex].renderable.alpha = 1f;
					_foam[_foamIndex].pos.x = _pointer.x;
					_foam[_foamIndex].pos.y = _pointer.y;
					_foam[_foamIndex].renderable.rotationZ = WMUtils.getRandom(0f, 360f);
					// Foam gets a random uniform scale from 0.4 to 1, then the next line randomly
					// negates scaleX to mirror it.
					_foam[_foamIndex].renderable.scaleY = _foam[_foamIndex].renderable.scaleX = WMUtils.getRandom(0.4f, 1f);
					_foam[_foamIndex].renderable.scaleX = WMUtils.getRandom(-1f, 1f) <= 0f ? -_foam[_foamIndex].renderable.scaleX : _foam[_foamIndex].renderable.scaleX;
					_foamIndex++;
					if(_foamIndex >= 10) {
						_foamIndex = 0;
					}
				}
			}else if(pPhase.Equals(INPUT_PHASE.MOVE) && _isDown) {
				// Each MOVE event with the button down counts one rub for every visible blob whose
				// rect contains the pointer.
				for(int i = 0; i < _hitRects.Length; i++) {
					if (_pastes[i].renderable.visible && _hitRects[i].containsVector3(_pointer)) {
						if(--_movesToWin[i] <= 0) {
							_pastes[i].renderable.visible = false;
						}else{
							// The scale is (remaining + 5) / per-blob rubs, capped at 0.7; with 20
							// rubs, 15 left gives 1.0, which is capped to 0.7, and 4 left gives
							// 0.45.
							_pastes[i].renderable.scaleY = _pastes[i].renderable.scaleX = (_movesToWin[i]+5f)/(_individualMoves) > 0.7f ? 0.7f :(_movesToWin[i]+5f)/(_individualMoves);
							// Dirt is thrown at most once every 0.2 seconds, cycling through the
							// pool of ten.
							if(_dirtTimeDelay == 0f) {
								_dirtTimeDelay = 0.2f;
								_dirt[_dirtIndex].renderable.alpha = 1f;
								_dirt[_dirtIndex].pos.x = _pointer.x;
								_dirt[_dirtIndex].pos.y = _pointer.y;
								_dirt[_dirtIndex].velocity.x = WMUtils.getRandom(-5f, 5f);
								_dirt[_dirtIndex].velocity.y = WMUtils.getRandom(-5f, -2f);
								
								_dirtIndex++;
								if(_dirtIndex >= 10) {
									_dirtIndex = 0;
								}
							}
						}
						// Reaching zero records the win and ends the game through Finish, which
						// leads to onFinish.
						if(--_totalMovesToWin <= 0) {
							RalnoTec.instance.setBool("bool_game_win",true);
							Finish();
						}
						// The brush sound starts only on the first counted rub after each press.
						if(_soundReady) {
							RalnoTec.instance.sound.playClip("brush_teeth",1f,true,false,false,1f);
							_soundTimer = 5.9f;
							_soundReady = false;
						}
					}		
				}
				if(_garyMouthRect.containsVector3(_pointer) && _foamTimeDelay == 0f) {
					_foamTimeDelay = 0.2f;
					_foam[_foamIndex].renderable.alpha = 1f;
					_foam[_foamIndex].pos.x = _pointer.x;
					_foam[_foamIndex].pos.y = _pointer.y;
					_foam[_foamIndex].renderable.rotationZ = WMUtils.getRandom(0f, 360f);
					_foam[_foamIndex].renderable.scaleY = _foam[_foamIndex].renderable.scaleX = WMUtils.getRandom(0.4f, 1f);
					_foam[_foamIndex].renderable.scaleX = WMUtils.getRandom(-1f, 1f) <= 0f ? -_foam[_foamIndex].renderable.scaleX : _foam[_foamIndex].renderable.scaleX;
					_foamIndex++;
					if(_foamIndex >= 10) {
						_foamIndex = 0;
					}
				}
			}else if(pPhase.Equals(INPUT_PHASE.UP)) {
				// Releasing cancels the pending replay and stops the brush clip.
				_soundTimer = 0f;
				_isDown = false;
				RalnoTec.instance.sound.stopClip("brush_teeth");
			}
		}
	}
	
	public override void onAnimationEvent() {
		Debug.Log(_clip);
		switch(_clip) {
			case ("Gary Win"):
				// Sets endAnimComplete on the third event for this clip, when _endLoop was 2.
				if(_endLoop++ == 2) endAnimComplete = true;
				break;
			case ("Gary Lose"):
				endAnimComplete = true;
				break;
			case ("Play_transistion"): 
				// When the transition ends, the clip chosen by the stored result plays, with a
				// cheer or boos.
				_play(_win ? "play to win" : "play to lose");
				RalnoTec.instance.sound.playClip(_win ? "crowd_cheerv1" : "chrowdboosv1",0.75f,true,false,false,1f);
				break;
			case("play to win"):
			case("play to lose"):
				if (++_animationEventCounter > 0) break; // once, on the clip's first end
				// Starts the 2-second countdown that onUpdate runs in the Finished state.
				_timeToEnd = 2f;
				if(!_win){
					_badBreath.renderable.visible = true;
					_badBreath.render();
					_badBreath.animate("Bad Breath Lose",0,0);
					RalnoTec.instance.sound.playClip("foghorn",1f,true,false,false,1f);
				}else{
					_sparkle.renderable.visible = true;
					_sparkle.render();
					_sparkle.animate("Win_Sparkling",0,0);
					RalnoTec.instance.sound.playClip("dinner_bell_01",1f,true,false,false,1f);
				}
				break;
		}
		
		
		
	}
}
