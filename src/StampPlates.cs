/*
 * Runs a timing minigame in which five plates slide along a fixed slanted direction, and each tap
 * raises the stamp machine to stamp whichever unstamped plate sits in the window −2.5 < x < −0.5.
 * Plates that leave the right edge are recycled behind their neighbour, so the same five form an
 * endless belt. A tap that hits nothing, or a plate passing x 0.5 unstamped, counts as a miss, and
 * three misses lose; the win flag is set true at start, so surviving is a win. After finishing,
 * onUpdate plays out the lose walk-in or keeps the belt running, and animation and sound callbacks
 * end the round.
 */
using UnityEngine;

public class StampPlates:Game {
	private int _platesTotal = 3;
	private int _platesTotalMAX = 3;
	private int endGameLoop = 0;

	private Plate[] _plates;
	
	private float _plateAngle = 10.5f;
	private float _plateSpeed = 3f;

	private Element _bg;
	
	private Element _stampMachine;

	private AnimatedElement _conveyorBelt;
	private AnimatedElement _SBLose;
	private AnimatedElement _puffHand;

	private bool _lost;

	private bool puffed;
	
	private int missedStamps;
	
	/// <summary>
	/// Seconds until the raised machine drops back; taps are ignored while it is nonzero.
	/// </summary>
	private float _machineResetTimer;

	private float _timeToEnd;
	
	private float _rand;
	
	/// <summary>
	/// Unit direction of plate travel, built with rotateTo(360 − _plateAngle) and a y flip;
	/// spacing, recycling and all motion scale this vector.
	/// </summary>
	private WMPoint _plateDirection;
	
	public StampPlates():base() {
		_plateDirection = new WMPoint(1f, 0f, 0f);
		_plateDirection.rotateTo(360f - _plateAngle);
		_plateDirection.y *= -1f;
		
	}
	
	public override void dispose() {
		_plateDirection.dispose();
		base.dispose();
		
		_conveyorBelt = null;
		_SBLose = null;
		_puffHand = null;
		_bg = null;
		_stampMachine = null;
		_plateDirection = null;
		
		for (int i = 0; i < _plates.Length; i ++) {
			_plates[i].stamp.doDelete = true;
			_plates[i].element.doDelete = true;
		}
		
		_plates = null;
		
		RalnoTec.instance.sound.stopClip("ambient_machine");
	}
	
	public override void onInit() {
		_platesTotalMAX = _platesTotal = 5;
		missedStamps = 0;
		// Win is the default; only three misses in onUpdate set it false.
		RalnoTec.instance.setBool("bool_game_win", true);
		
		_bg = addElement(new Element(new object[] {
			"asset", "047_background_all",
			"scaleX", 0.66748047f,
			"scaleY", 0.375f
		}));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement(new object[] {
			"asset", "047_StampPlates",
			"scale", 1f,
			"x", 3f,
			"y", .6f
		});
		animation.sortingLayerName = "Midground 5";
		_play("PuffStart");
		
		_puffHand = addElement(new AnimatedElement(new object[] { 
			"asset", "047_StampPlates",
			"scale", 1f,
			"x", 3f,
			"y", .7f
		}));
		_puffHand.sortingLayerName = "Midground 5";

		_puffHand.animate("PuffARM", 0, 1f);       
		
		_conveyorBelt = addElement(new AnimatedElement(new object[] { 
			"asset", "047_StampPlates",
			"scale", 1.5f,
			"x", 7.4f,
			"y", 4.8f
		}));
		_conveyorBelt.sortingLayerName = "Midground 4";
		_conveyorBelt.animate("ConveyorBelt");
		_conveyorBelt.speed = 1f + 1 * _difficulty;
		 

		_stampMachine = addElement(new Element(new object[] { 
			"asset", "047_stamp_machine", 
			"scale", 1.2f,
			"x", -1.4f,
			"y", -3.6f
		}));
		_stampMachine.sortingLayerName = "Midground 1";
		
		_SBLose = addElement(new AnimatedElement(new object[] { 
			"asset", "047_StampPlates", 
			"scale", .7f,
			"x", -8.6f, 
			"y", 0.5f 
		}));
		_SBLose.sortingLayerName = "Midground 2";
		
		_SBLose.speed = 0f;
		_SBLose.animate("SBLose");
		
		
		_plates = new Plate[_platesTotal];
		
		float x 			= -6f;
		float y 			= 1f;
		
		float newX			= 0f;
		float newY			= 0f;
		
		// Each plate sits 4 × r units behind the previous one along the travel direction, with r
		// random in 0.7–1.75, starting from (−6, 1), so plate 0 leads; the jitter is added only to
		// the position, not to the running x and y, so it does not accumulate.
		for (int i = 0; i < _plates.Length; i ++) {
			_plates[i].element 		= addElement(new Element(new object[] { 
				"asset", "047_blankplate",
				"scale", .5f
			}));
			_plates[i].element.sortingLayerName = "Midground 3";
			_plates[i].element.sortingOrder = 1;
			
			_rand = WMUtils.getRandom(0.7f, 1.75f);
			newX = x - (4f * _plateDirection.x * _rand);
			newY = y - (4f * _plateDirection.y * _rand);
			
			x = newX;			
			y = newY;
			
			_plates[i].element.pos.x = newX + WMUtils.getRandom(-0.05f, 0.05f);
			_plates[i].element.pos.y = newY + WMUtils.getRandom(-0.05f, 0.05f);
			
			_plates[i].stamped 		= false;
			
			_plates[i].stamp 		= _plates[i].element.addElement(
				new Element(new object[] { 
					"asset", "047_plate_0" + 
					WMUtils.getRandom(1, 3), 
					"scale", 1f
				}));
			_plates[i].stamp.sortingLayerName = "Midground 3";
			_plates[i].stamp.sortingOrder = 10;
			// The child stamp image stays hidden until a hit reveals it.
			_plates[i].stamp.renderable.alpha = 0f;
		}
		RalnoTec.instance.sound.playClip("ambient_machine", 0.2f, true, true);
		
		base.onInit();
	}
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",
			new string[] {
			"game #015",
			"bubbles left:" + _platesTotal
		});
		switch (_stateGame) {
			case StateGame.Finished:
				if (_machineResetTimer > 0f) {
					_machineResetTimer-=dt;
					if (_machineResetTimer <= 0f) {
						_machineResetTimer = 0f;
						_stampMachine.pos.y -= 2.6f;
					}
				}
				
				// On a loss _SBLose travels with the plates until x reaches −1; then the lose
				// sequence starts once, guarded by puffed, and the belt stops.
				if (_lost) {
					if (!puffed) {
						_SBLose.pos.x += dt * Time.timeScale * _plateDirection.x * _plateSpeed * ((_difficulty * 3.2f) < 1 ? 1 : (float)(_difficulty * 3.2));
						_SBLose.pos.y += dt * Time.timeScale * _plateDirection.y * _plateSpeed * ((_difficulty * 3.2f) < 1 ? 1 : (float)(_difficulty * 3.2));
					
						UpdatePlates(dt);
					}
					if (_SBLose.pos.x >= -1f && !puffed) {     
						_SBLose.speed = 1f;
						_SBLose.animate("SBLose");
                        _puffHand.renderable.visible = false;						
                        _play("PuffLose");
                        RalnoTec.instance.sound.playClip("blow-balloon", 1f, true);
                        RalnoTec.instance.sound.playClip("scream_fem02", 1f, true);
                        RalnoTec.instance.sound.playClip("SB_085_EN", 1f, true).onComplete(OnSBLose);
						puffed = true;
						_conveyorBelt.speed = 0;
					}
					
					// Counts down the 1.4 seconds set when PuffLose first ends, then ends the
					// round.
					if (_timeToEnd > 0) {
						_timeToEnd-=dt;
						if (_timeToEnd <=0) {
							_timeToEnd = 0;
							endAnimComplete = true;
						}
					}
				} else {
					UpdatePlates(dt);
				}
				break;
			case StateGame.Play:
				// A tap raises the machine 2.6 units and sets this 0.2 second timer; when it
				// expires the machine is lowered the same amount and taps work again.
				if (_machineResetTimer > 0f) {
					_machineResetTimer-=dt;
					if (_machineResetTimer <= 0f) {
						_machineResetTimer = 0f;
						_stampMachine.pos.y -= 2.6f;
					}
				}
				
				UpdatePlates(dt);
				
				// The laugh follows _platesTotal / _platesTotalMAX: above 0.6 plays Laugh1, above
				// 0.3 plays Laugh2, anything lower plays Laugh3; e.g. 3 of 5 is 0.6, giving
				// Laugh2. At exactly 1 no branch matches and the current clip is left playing.
				if ((_platesTotal / (float)_platesTotalMAX) < 1 && (_platesTotal / (float) _platesTotalMAX) > 0.6) {
					_play("Puff_Laugh1");
				} else if ((_platesTotal / (float) _platesTotalMAX) <= 0.6 && (_platesTotal / (float) _platesTotalMAX) > 0.3) {
					_play("Puff_Laugh2");
				} else if ((_platesTotal / (float) _platesTotalMAX) <= 0.3 ) {
					_play("Puff_Laugh3");
				}
				
				if (missedStamps >= 3) {
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish();
				}
				break;
		}
		
		base.onUpdate(dt);
	}
	
	/// <summary>
	/// When the lose voice ends, freezes _SBLose on the first frame of "SBLose", unless it is gone
	/// or marked for deletion.
	/// </summary>
	private void OnSBLose(params object[] pParams) {
		if (_SBLose != null && !_SBLose.doDelete) {
			_SBLose.speed = 0;
			_SBLose.animate("SBLose", 0, 0);
		}
	}
	
	/// <summary>
	/// Speed is dt × timeScale × 3 × max(1, 3.2 × difficulty) along the direction; difficulty 0.5
	/// gives a factor of 1.6, so 4.8 units per second, and below 0.3125 the factor is 1. Once
	/// finished, the plates only drift, with no misses or recycling.
	/// </summary>
	private void UpdatePlates(float dt) {
		for (int i = 0; i < _plates.Length; i ++) {
			
			_plates[i].element.pos.x += dt * Time.timeScale * _plateDirection.x * _plateSpeed * ((_difficulty * 3.2f) < 1 ? (float)1f : _difficulty * 3.2f);
			_plates[i].element.pos.y += dt * Time.timeScale * _plateDirection.y * _plateSpeed * ((_difficulty * 3.2f) < 1 ? (float)1f : _difficulty * 3.2f);

			if (!isFinished()) {
				// Marking the missed plate stamped stops it counting twice.
				if (!_plates[i].stamped && _plates[i].element.pos.x > 0.5f) {
					_plates[i].stamped = true;
					missedStamps ++;
					_play("PuffStart_Miss_" + missedStamps);
				}
				
				// Plate i is re-placed behind plate i−1 (plate 0 behind the last), keeping the
				// belt's cyclic order, with its scale, stamp and flag reset.
				if (_plates[i].element.pos.x > ConstantsApp.VIEW_W + 2) {
					int prev = i - 1;
					if (prev < 0) {
						prev = _plates.Length - 1;
					}
					
					_rand = WMUtils.getRandom(0.7f, 1.75f);
					_plates[i].element.pos.x = _plates[prev].element.pos.x - (4f * _plateDirection.x * _rand) + WMUtils.getRandom(-0.05f, 0.05f);
					_plates[i].element.pos.y = _plates[prev].element.pos.y - (4f * _plateDirection.y * _rand) + WMUtils.getRandom(-0.05f, 0.05f);
					
					_plates[i].element.renderable.scaleX = _plates[i].element.renderable.scaleY = 0.5f;
					
					_plates[i].stamp.renderable.alpha = 0f;
					_plates[i].stamped = false;
				}
			}
		}
	}

	/// <summary>
	/// Skips the base onFinish: records a loss for onUpdate to play out, or starts the win laugh,
	/// then reports completion itself.
	/// </summary>
	public override bool onFinish(bool won) {
		if (!won) {
			_lost = true;
		} else {
			_puffHand.renderable.visible = false;
			_play("Puff_Laugh_winINITIAL");
		}
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true);
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) ||
			!pPhase.Equals(INPUT_PHASE.DOWN)
			) {
			return;
		}

		if (_machineResetTimer == 0f) {
			_puffHand.animate("PuffARM", 0, 0.5f);
			
			_stampMachine.pos.y += 2.6f;
			
			_machineResetTimer = 0.2f;

			bool stampHit = false;
			// Only the first unstamped plate in the window is stamped per press; with none there,
			// the press is a miss and picks "PuffStart_Miss_" by the new count.
			for (int i = 0; i < _plates.Length; i ++) {
				if (_plates[i].element.pos.x < -0.5f && _plates[i].element.pos.x > -2.5f && !_plates[i].stamped) {
					_plates[i].element.renderable.scaleX = _plates[i].element.renderable.scaleY = 0.6f;
					_plates[i].stamped = true;
					_plates[i].stamp.renderable.alpha = 1f;
					stampHit = true;
					break;
				}
			}
			if (stampHit) {
				RalnoTec.instance.sound.playClip("stamp_hit", 1f, true);
			} else {
				RalnoTec.instance.sound.playClip("stamp_miss", 1f, true);
				missedStamps++;
				_play("PuffStart_Miss_" + missedStamps);
			}
		}
	}
	
	/// <summary>
	/// Tweens the machine down 2.6 units over 0.1 × timeScale seconds.
	/// </summary>
	private void _goUp(params object[] pParams) {
		World.tween.tween(
			_stampMachine.pos, 
			0.1f * Time.timeScale, 
			WMTweener.tweenDict("y", _stampMachine.pos.y - 2.6f), 
			true, 
			string.Empty);
	}
	
	public override void onAnimationEvent() {
		switch (_clip) {
			case "Puff_Laugh_winINITIAL":
				_play("Puff_Laugh_winINITIAL_000");
				break;
			case "Puff_Laugh_winINITIAL_000":
				// Compared before its increment, endGameLoop exceeds 6 on the eighth completion,
				// ending the win loop.
				if (endGameLoop++ > 6) {
					this.endAnimComplete = true;
				}
				break;
			case "PuffLose":
				 if (_animationEventCounter++ < 0) _timeToEnd = 1.4f; // once, on the clip's first end
				break;
		}
	}
}
