/*
 * A tilt-steering driving game: the accelerometer reading, re-based against the pose captured at
 * start, feeds a rotation velocity that turns the car, and the car's angle splits its speed into
 * sideways drift (sine) and forward motion (cosine). A random push of fixed size but flipping sign
 * keeps nudging the steering. The road moves from Beginning, where the car drives down to y 0, to
 * Middle, where the background scrolls, to End, where the car drives on once one second or less is
 * left. Leaving the view at any point switches to Crash. onFinish swaps in a win or lose
 * animation, and onAnimationEvent chains its clips and ends the game after a crash.
 */
using System;
using UnityEngine;


public class StayOnRoad : Game
{
	private int loseLoop = 0;

	//Tilt
	private float _tiltVelocity = 0;
	private float _prevVelocity = 0;

	private float _randomVelocity = 0;
	private float _randomRange;
	
	private float _swapLimit;
	private float _swapTimer;

	private float _prevAcc = 0;

	private float _turnLimit;
	private float _deviceAcceleration;

	private enum StateRoad {Beginning = 0, Middle, End, Crash};

	private bool _sbWoah = false;
	private float _woahTimer = 0;
	private string _sbWoahClip;

	private Matrix4x4 _calibrationMatrix;
	private Vector3 initialOrientation;
	private Vector3 adjustedOrientation = new Vector3();

	private RepeatElement _road;
	private StateRoad _stateRoad;

	public StayOnRoad() 
	{	
		// The interval between sign flips of the random push shrinks with difficulty, e.g. 10
		// seconds left gives 5 s at difficulty 0 and 10/6 ≈ 1.67 s at 0.5.
		_swapLimit = RalnoTec.instance.getFloat("float_seconds_left")/(2 + 8*_difficulty);

		_swapTimer = _swapLimit;
		// The push strength is 0.1 at difficulty 0, 0.2 at 0.5 and 0.3 at 1.
		_randomRange = 0.1f + 0.2f*_difficulty;
		GetNewRandomVelocity();

		// Rotation is clamped to ±_turnLimit degrees only while difficulty is 0.5 or less (see the
		// clamp in onUpdate).
		if(_difficulty == 0)
			_turnLimit = 35;
		else if(_difficulty == 0.5)
			_turnLimit = 90;
		else
			_turnLimit = 360;

		_sbWoahClip = "SB_145_hihihihi_2_EN";
	}



	public override void dispose() 
	{
		base.dispose ();

		_road = null;
		RalnoTec.instance.sound.stopClip("car_engine_loop_4_cylinder_06_fast_b");
	}

	public override void onInit() {
		_road = this.addElement<RepeatElement>(new RepeatElement("094_background_play"));
		_road.renderable.scaleX = _road.renderable.scaleY = 0.75f*ConstantsApp.ratio;
		// The road only moves once Middle sets its velocity.
		_road.direction = Vector3.down;

		// The car starts at the top of the view (y = VIEW_H) and the Beginning state drives it
		// down to 0.
		animation = new AnimatedElement("asset", "094_StayOnRoad", "y", ConstantsApp.VIEW_H);
		animation.sortingLayerName = "Midground 1";
		_play("Drive");

		RalnoTec.instance.sound.playClip("car_engine_loop_4_cylinder_06_fast_b", 0.1f, true, true);
		// The random shouts in onUpdate begin only after this first clip completes, through
		// _startWoahs.
		RalnoTec.instance.sound.playClip(_sbWoahClip, 1, true, false).onComplete(_startWoahs);

		// The win flag starts true, and only entering Crash clears it.
		RalnoTec.instance.setBool("bool_game_win", true);
		_calibrateAccelerometer();

		base.onInit ();
	}

	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {"game speed: " + Time.timeScale});

		switch (_stateGame) {
		
		case StateGame.Play:

			if(!_stateRoad.Equals(StateRoad.Crash)) 
			{
				//whoah randomizer
				if(_sbWoah || _woahTimer > 0) {
					_woahTimer -= dt;
	
					// A new shout waits for both the timer and the end of the current clip, so
					// shouts never overlap.
					if(_woahTimer <= 0 && !RalnoTec.instance.sound.isPlaying(_sbWoahClip)) {
						int r = 0;
						if(WMUtils.getRandom(-1f,1f) <= 0) {
							r = WMUtils.getRandom(1,3);
							_sbWoahClip = "SB_145_hihihihi_" + r + "_EN";
						} else {
							r = WMUtils.getRandom(1,4);
							_sbWoahClip = "PA_094_hihihi_" + r + "_EN";
						}
						RalnoTec.instance.sound.playClip(_sbWoahClip, 1, true, false);
						// A 3 to 4 second gap follows each shout.
						_woahTimer = WMUtils.getRandom(3f, 4f);
					}
				}
			
				adjustedOrientation = _getAccelerometer(Input.acceleration);

				//decide which device acceleration to use
				if(Mathf.Abs(adjustedOrientation.y) > Mathf.Abs(adjustedOrientation.x)) {
					_deviceAcceleration = adjustedOrientation.y;
				} else {
					_deviceAcceleration = adjustedOrientation.x;
				}

				// The tire squeal plays once, on the first Play update, because playSFX is then
				// set false.
				if(playSFX) {
					RalnoTec.instance.sound.playClip("spongebob_wumboware_tiressquealing", 1, true, false);
					playSFX = !playSFX;
				}

				// When the tilt changes sign, the velocity keeps only 10%, so the car answers the
				// reversal at once instead of coasting on.
				if(_prevAcc > 0 && _deviceAcceleration < 0 || _prevAcc < 0 && _deviceAcceleration > 0) {
					_tiltVelocity *= 0.1f;
				}

				// Example: tilt 0.5, push 0.2, dt 0.016 and time scale 1 add (0.7)*4*0.016 ≈ 0.045
				// degrees per frame.
				_tiltVelocity += (_deviceAcceleration + _randomVelocity)*4*dt*Time.timeScale;
				_prevAcc = _deviceAcceleration;

				if(_tiltVelocity > 3) {
					_tiltVelocity = 3;
				} else if(_tiltVelocity < -3) {
					_tiltVelocity = -3;
				}

				animation.renderable.rotationZ += _tiltVelocity;
			
				if(animation.renderable.rotationZ < -_turnLimit && _difficulty <= 0.5f) {
					animation.renderable.rotationZ = -_turnLimit;
					
				} else if(animation.renderable.rotationZ > _turnLimit && _difficulty <= 0.5f) {
					animation.renderable.rotationZ = _turnLimit;
				}
	
				// The speed is 10 units per second split by angle, e.g. 30° gives 5 sideways (sin
				// 0.5) and about 8.66 forward (cos).
				animation.pos.x += dt*(float)(Math.Sin(animation.renderable.rotationZ*Math.PI/180)*10 * Time.timeScale);
				var vel = (float)(Math.Cos(animation.renderable.rotationZ*Math.PI/180)*10*Time.timeScale);

				switch (_stateRoad) {
				case StateRoad.Beginning:
					// Beyond 90° the cosine goes negative, so vel reverses and the car climbs back
					// up.
					if(animation.pos.y <= 0)
						_setStateRoad(StateRoad.Middle);
					else
						animation.pos.y -= vel*dt;
					break;
				case StateRoad.Middle:
					var secsLeft = RalnoTec.instance.getFloat("float_seconds_left");
					
					// With one second or less left, End stops the road and lets the car drive off.
					if(secsLeft <= 1) {
						_setStateRoad(StateRoad.End);
					} else {
						_road.velocity.y = vel;
					}
					break;
				case StateRoad.End:
					animation.pos.y -= vel*dt;
					break;
				}

				_swapTimer -= dt;

				// The timer is reset to the full limit, so this runs once per expiry.
				while(_swapTimer <= 0)
				{				
					_swapTimer = _swapLimit;
					GetNewRandomVelocity();
				}

				// The crash bounds are ±VIEW_W horizontally and above VIEW_H; leaving through the
				// bottom is not a crash.
				if(animation.pos.x <= -ConstantsApp.VIEW_W || animation.pos.x >= ConstantsApp.VIEW_W || animation.pos.y > ConstantsApp.VIEW_H)
					_setStateRoad(StateRoad.Crash);
			}
			break;
		case StateGame.Finished:
			break;
		}
		base.onUpdate (dt);
	}

	private void _setStateRoad(StateRoad pState) {
		_stateRoad = pState;

		switch (_stateRoad) {
		case StateRoad.Beginning:

			break;
		case StateRoad.Middle:
			// Snapping to 0 removes any overshoot from the last Beginning step.
			animation.pos.y = 0;
			break;
		case StateRoad.End:
			_road.velocity.y = 0;
			RalnoTec.instance.sound.playClip("spongebob_wumboware_enginerev", 0.7f, true, false);
			break;
		case StateRoad.Crash:
			RalnoTec.instance.sound.playClip("sbmg_dontoverpump_carcrashv2", 1, true, false);
			RalnoTec.instance.sound.playClip("SB_128_EN", 0.8f, true, false);
			_play("Crash");

			// The extra 90° gives the crash pose. The Crash clip's animation event then calls
			// Finish, and onUpdate stops steering while in Crash.
			animation.renderable.rotationZ += 90;
			_road.velocity.y = 0;
			RalnoTec.instance.setBool("bool_game_win", false);

			break;
		}
	}

	public override bool onFinish (bool won)
	{	
		_road.doDelete = true;
		RalnoTec.instance.sound.stopClip(_sbWoahClip);

		Element _bck = this.addElement<Element>(new Element("asset", "094_background_end", "scaleX", 0.66748047f, "scaleY", 0.375f));
		_bck.sortingLayerName = "Background";

		animation = new AnimatedElement("asset", "094_StayOnRoad" + (won ? "Win" : "Lose"));
		_play(won ? "Start" : "Action");
		if(!won) {
			// The losing art slides to (0.75, 1.25), the winning art to the origin.
			animation.pos.to(0.75f, 1.25f);

			RalnoTec.instance.sound.stopClip("car_engine_loop_4_cylinder_06_fast_b");
			RalnoTec.instance.sound.playClip("book_land_on_table", 1, true, false);
		} else {
			animation.pos.to(0, 1);
		}

		_onGameCompleted(won);
		return won;
	}

	public override void onAnimationEvent() {
		switch (_clip) {
		case "Start":
			_play("Middle");
			RalnoTec.instance.sound.playClip("sbmg_drivecar_carwooshv1", 0.7f, true, false);
			break;
		case "Middle":
			// Each Middle event advances the counter, and the End clip starts when it reaches 1.
			_animationEventCounter++;
			switch (_animationEventCounter) {
			case 0:
				RalnoTec.instance.sound.playClip("sbmg_driveboat_clothingwooshv1", 1, true, false);
				RalnoTec.instance.sound.playClip("sbmg_dunkhunk_gustofairv1", 0.5f, true, false);
				break;
			case 1:
				_play("End");
				break;
			}
			break;
		case "End":
			endAnimComplete = true;
			break;
		case "Action":
			// Post-increment means the lose clip's fifth event (counter 4) completes the end
			// animation.
			if(loseLoop++ > 3)
				endAnimComplete = true;
			break;
		case "Crash":
			Finish();
			break;
		}
	}

	private bool playSFX = true;


	private void _startWoahs(params object[] pParams) {
		_sbWoah = true;
		_woahTimer = 0.5f;
	}

	/// <summary>
	/// Records the current reading as neutral: the inverse of the rotation from (0,0,-1) to that
	/// reading maps it back onto the -z axis, so holding the device as at start reads near zero on
	/// x and y.
	/// </summary>
	private void _calibrateAccelerometer()
	{
		initialOrientation = Input.acceleration;
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), initialOrientation);
		Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f));
		_calibrationMatrix = m.inverse;
	}

	private Vector3 _getAccelerometer(Vector3 acc)
	{
		Vector3 accFixed = _calibrationMatrix.MultiplyVector(acc);
		return accFixed;
	}

	private void GetNewRandomVelocity() {
		// Only the sign is random; the magnitude is always _randomRange.
		var mid = WMUtils.getRandom(0,1) == 0 ? -1 : 1;
		
		_randomVelocity = mid*_randomRange;
	}
}
