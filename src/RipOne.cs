/*
 * Runs a swipe-counting minigame. A swipe that passes through the rect above the animation and is
 * released with a detected swipe adds to _numSwipes, and onUpdate scrubs the play clip forward in
 * proportion to _numSwipes / _swipesToWin. Once the clip reaches its end with enough swipes, the
 * win flag is set and the clip runs backwards while lifting; reaching its start calls Finish.
 * onFinish and onAnimationEvent then chain Win1, a 0.6 s timer, Win2 and win3, or else
 * lose_SIMPLE, before endAnimComplete is set.
 */
using UnityEngine;
using System;

public class RipOne : Game {

	private int _swipesToWin = 15;
	private int _numSwipes;
	private LiftState lState = LiftState.Resting;

	private Element _bg;
	private float _timeToEnd;
	private float _nTime;
	private float swipeTime;
	private float gPitch;
	private WMRect _hitRect;
	private bool wasPrimed;

	enum LiftState{
		Lifting,
		Resting
	}

	public override void dispose(){
		base.dispose();
		_bg = null;
	}

	public override void onInit(){
        base.onInit();

        // Difficulty 0.5 gives 15 - 4 = 11 swipes.
        _swipesToWin -= (int)(_difficulty * 8);
		_nTime = 0;

        gPitch = 1f;

		_bg = addElement<Element> (((BackgroundLoader)RalnoTec.instance.getObject ("object_bg_loader")).GetBackground ("RipOne"));
		_bg.renderable.scaleX *= 0.5f;
		_bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "004_RipOne", "y", ConstantsApp.VIEW_H/2f);
        animation.sortingLayerName = "Midground 1";
        _play("idle",0,0);

        // Built after animation is placed: 5 wide and 6 tall, centered on it horizontally with
        // bottom set to its y.
        _hitRect = new WMRect(0, 0, 0, 0);
        _hitRect.width = 5f;
        _hitRect.height = 6f;
        _hitRect.centerX = animation.pos.x;
        _hitRect.bottom = animation.pos.y;

        RalnoTec.instance.sound.playClip("SB_029_EN", 1f, true, false, false, 1f);
    }
		
	public override void onUpdate(float dt){

		RalnoTec.instance.setObject ("object_game_info", new string[]{"game speed: "+Time.timeScale,"swipes to win: "+_swipesToWin});
		switch(_stateGame){
		case StateGame.Finished:
			// Counts down the 0.6 s set by the Win1 event, then plays Win2 at 0.4 speed.
			if(_timeToEnd>0){
				_timeToEnd -= dt;
				if(_timeToEnd<=0f){
					_timeToEnd=0;
                    _play ("Win2");
                    animation.speed = 0.4f;
                }

			}
			break;
		case StateGame.Play:
			// Freezes the clip once it reaches the swipe fraction; for example, 3 of 11 swipes
			// holds it at about 27% progress. Otherwise _nTime advances by that fraction times (dt
			// / 2 + difficulty * 5).
			if(animation.currentAnimatorStateInfo.normalizedTime >= (float)_numSwipes/(float)_swipesToWin && _clip.Equals("play") && lState.Equals (LiftState.Resting)){
				animation.speed = 0;
			}else{
                _nTime += ((float)_numSwipes / (float)_swipesToWin) * (dt / 2f + (_difficulty * 5));
            }
            // Speed -2 plays the clip backwards, and the Lifting state then waits for it to return
            // to 0 before finishing.
            if (animation.currentAnimatorStateInfo.normalizedTime >= 1f && _numSwipes >= _swipesToWin && lState.Equals(LiftState.Resting))
            {
                Debug.Log("DONE");

                RalnoTec.instance.setBool ("bool_game_win", true);
				animation.speed = -2;
				lState=LiftState.Lifting;
			}else if(animation.currentAnimatorStateInfo.normalizedTime<=0 && _numSwipes>=_swipesToWin && lState.Equals (LiftState.Lifting)){
				Finish();
				animation.speed=1;
				return;
			}
            // Half a second after the last swipe, _nTime is pulled back once by 0.003, never below
            // 0.
            if (swipeTime > 0)
            {
                swipeTime -= dt * Time.timeScale;
                if (swipeTime <= 0)
                {
                    _nTime -= 0.003f;
                    if (_nTime < 0)
                    {
                        _nTime = 0;
                    }
                }
            }
			// Restarts play at _nTime on every resting frame, which is what moves the clip
			// forward.
			if(_numSwipes>0 && lState.Equals (LiftState.Resting)){
				_play("play",0,_nTime);
			}
			break;
		}

		base.onUpdate(dt);
	}

	public override bool onFinish(bool won){
		animation.speed=1;
			if(won){
				_play("Win1");
			}else{
                RalnoTec.instance.sound.playClip("chrowdboosv1", 0.2f, true, false, false, 1f);
                RalnoTec.instance.sound.playClip("Rubber_Stretchv3", 1f, true, false, false, 1f);
                _play("lose_SIMPLE");
			}
		_onGameCompleted (won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer){
		Vector3 wP;
		if(lState.Equals (LiftState.Resting)){
			if(!isFinished() ){

				// A drag with the pointer down primes the swipe when it passes through _hitRect.
				// The swipe then counts on UP only if the pointer reports a swipe direction, and
				// priming is cleared so each swipe counts once.
				if(pPhase.Equals(INPUT_PHASE.MOVE)){
					if(pPointer.down){
						if(!wasPrimed){
							wP=ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
							if(_hitRect.containsVector3(wP)){
								wasPrimed=true;
							}

						}
					}
				}
				if(!pPointer.swipe.Equals(POINTER_SWIPE.NONE)){
					if(wasPrimed && pPhase.Equals(INPUT_PHASE.UP)){
						animation.speed=1;
						_numSwipes++;
						swipeTime=0.5f;
						gPitch+=0.05f;
						wasPrimed = false;
					}
				}


			}
		}
	}

	public override void onAnimationEvent ()
	{

		switch(_clip){
		case "Win1":
			// Starts the countdown in onUpdate's Finished branch that leads to Win2.
			_timeToEnd = 0.6f;
			RalnoTec.instance.sound.playClip("Ripping_pantsv1", 1f, true, false, false, 1f);
			break;
		case "Win2":
			_play("win3");
			animation.speed = 1f;

			RalnoTec.instance.sound.playClip("spongebob_wumboware_wolfwhistle", 0.1f, true, false, false, 1f);
			// getRandom(-1, 1) <= 0 picks between the two voice clips.
			RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f,1f) <= 0 ? "SB_030_EN" : "SB_031_EN", 1f, true, false, false, 1f);
			break;
		case "win3":
			// Both end clips release the game through endAnimComplete.
			endAnimComplete=true;
			break;
		case "lose_SIMPLE":
			endAnimComplete=true;
			break;
		case "play":
			break;
		}
	}
}
