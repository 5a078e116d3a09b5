/*
 * Runs a winding minigame in which a press inside a 5 by 5 area around (−1, 0) starts a drag, and
 * the drag's angle around that point scrubs the propeller clip. Each full circle the CircleGesture
 * reports counts as a wind, and reaching _maxWinds sets the win flag and finishes. onFinish lets
 * the animation run again, and onAnimationEvent chains the win or lose clips with voice lines
 * until endAnimComplete is set.
 */
using UnityEngine;

public class StartAirplane:Game {
	private int _maxWinds = 3;
	
	private bool _drawing;
	
	private Element _bg;
	
	private AnimatedElement _sb;

	private int _windCount;
	
	private int animLoop;

	private WMRect _hitRect;
	
	private Vector3 _pointer;
	
	private bool isCircle;
	private CircleGesture _circleG;
	
	public StartAirplane():base() {
	}
	
	public override void dispose() {
		base.dispose();

		_sb = null;
		_bg = null;
		
		RalnoTec.instance.sound.stopClip("car_engine_loop_4_cylinder_06_fast_b");
	}
	
	public override void onInit() {
		base.onInit();
		
		_bg = addElement(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("StartAirplane"));
		_bg.renderable.scaleX *= 0.5f;
		_bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";
		
		animation = new AnimatedElement(new object[] {
			"asset", "076_StartPlane",
			"x", -1f
		});
		animation.sortingLayerName = "Midground 3";
		
		animation.speed = 0f;
		
		_sb = addElement(new AnimatedElement(new object[] { 
			"asset", "076_StartPlane",
			"x", -.5f
		}));
		_sb.sortingLayerName = "Midground 2";
		
		_sb.animate("Play_SB_Spin_2nd");
		_sb.speed = 0f;

					
		_hitRect = new WMRect(0, 0, 0, 0);
		_hitRect.width = 5f;
		_hitRect.height = 5f;
		_hitRect.centerX = -1f;
		_hitRect.centerY = 0;
		
		_circleG = new CircleGesture(new WMPoint(-1f, 0f, 0f), 0.6f, 359, 100);
		// Gives 3 + (int)(3 × difficulty) winds, e.g. 4 at difficulty 0.5 and 6 at difficulty 1.
		_maxWinds += (int)(_difficulty * 3);
	}
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",
		new string[] {
			"game #042"
		});
		
		switch (_stateGame) {
			case StateGame.Play:
				// _sb's spin plays only while a drag is active and the propeller clip sits at time
				// 0.
				if (animation.currentAnimatorStateInfo.normalizedTime == 0f && _drawing) {
					_sb.speed = 1f;
				}
				break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won) {           
		animation.speed = 1f;
		
		if (won) {
			RalnoTec.instance.sound.playClip("car_engine_loop_4_cylinder_06_fast_b", 0.08f, true);
		}
		
		_play(won ? "Play_Propellor_fast(lose_initial_02)" : "Play_Propellor_start(lose_initial_01)", 0, 0f);
		RalnoTec.instance.sound.playClip(
			won ? "crowd_cheerv1" : "spongebob_wumboware_glassbreaking",
			0.35f,
			true
		);
		
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished()) {
			return;
		}

		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(
			pPointer.currentPos.x, 
			pPointer.currentPos.y, 
			_rootTransform.position.z
		);
		
		// The gesture is fed every mouse phase before the branches below, so its angle tracks the
		// whole drag.
		isCircle = _circleG.isCircleGesture(pInput, pPhase, pPointer);
		
		if (pPhase.Equals(INPUT_PHASE.DOWN)) {
			if (_hitRect.containsVector3(_pointer)) {
				_drawing = true;
				Debug.Log("downnn");
				_sb.animate("Play_SB_Spin_2nd");
			}
		} else if (pPhase.Equals(INPUT_PHASE.MOVE) && _drawing) {
			// A positive Direction maps TotalAngle/360 onto the clip time; otherwise 1 −
			// |TotalAngle|/360, so a negative sweep scrubs back from the end.
			if (_circleG.Direction > 0) {
				_play("Play_Propellor_start(lose_initial_01)", 0, _circleG.TotalAngle / 360f);
			} else {
				_play("Play_Propellor_start(lose_initial_01)", 0, 1f - Mathf.Abs(((float) _circleG.TotalAngle) / 360f));
			}
			
			if (isCircle) {
				RalnoTec.instance.sound.playClip("spongebob_wumboware_enginerev", 0.5f, true);
				_sb.animate("Play_SB_Spin_2nd", 0, 0f);
				_windCount++;
				// Each circle adds exactly one, so the count passes through _maxWinds and this
				// equality is reached.
				if (_windCount == _maxWinds) {
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
			}
		} else if (pPhase.Equals(INPUT_PHASE.UP)) {
			_drawing = false;
		}
	}
	
	public override void onAnimationEvent() {
		switch (_clip) {
			case "Play_Propellor_start(lose_initial_01)":
				if (isFinished()) {
					// Starting animLoop at −1 makes the first Lose completion land on 0 and play
					// SB_105, and the second land on 1 and end the round.
					animLoop = -1;
					_play("Lose");
					_sb.doDelete = true;
				}
				break;
			case "Play_Propellor_fast(lose_initial_02)":
				if (isFinished()) {
					_sb.doDelete = true;
					_play("Win_propellor_01");
					RalnoTec.instance.sound.playClip("SB_107_EN", 1f, true);
				}
				break;
			case "Win_propellor_01":
				_play("Win_propellor_02");
				break;
			case "Win_propellor_02":
				_play("Win_propellor_03");
				RalnoTec.instance.sound.playClip("SB_104_EN", 1f, true);			
				break;
			case "Win_propellor_03":
				// Win_propellor_03 repeats until its fourth completion; the reset to −1 lets
				// Win_propellor_04 play SB_105 and SB_106 on its next two ends before moving to
				// Win_propellor_05 with animLoop at 0.
				if (++animLoop > 3) {
					animLoop = -1;
					_play("Win_propellor_04");
				}
				break;
			case "Win_propellor_04":
				animLoop++;
				if (animLoop > 2) {
					animLoop = 0;
				}
				switch (animLoop) {
					case 0:
						RalnoTec.instance.sound.playClip("SB_105_EN", 1f, true);
						break;
					case 1:
						RalnoTec.instance.sound.playClip("SB_106_EN", 1f, true);
						break;
					case 2:
						_play("Win_propellor_05");
						animLoop = 0;
						break;
				}     
				break;
			case "Win_propellor_05":
				// Compared before its increment, animLoop exceeds 3 on the fifth completion of
				// Win_propellor_05, ending the sequence.
				if (animLoop++ > 3) {
					endAnimComplete = true;
				}
				break;
				
			case "Lose":
				animLoop++;
				if (animLoop > 1) {
					animLoop = 0;
				}
				switch (animLoop) {
					case 0:
						RalnoTec.instance.sound.playClip("SB_105_EN", 1f, true);
						break;
					case 1:
						endAnimComplete = true; 
						break;
				}     
				break;
		}
	}
}
