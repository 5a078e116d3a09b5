/*
 * Runs a swipe game with two eyeballs whose irises slide vertically: a swipe on an eye's hit box
 * gives that iris a velocity, and an iris pushed past its radius flips the eye to show veins.
 * onEvent turns touches into velocities, and onUpdate moves both irises each frame. The game is
 * won once both eyes show veins and both irises have nearly stopped, held for a short delay.
 * onFinish also counts as a win any finish where both eyes show veins, then removes the eyes and
 * starts the result clip. onAnimationEvent chains that clip to a voice line whose end sets
 * endAnimComplete.
 */
using System;
using UnityEngine;

public class FixEyeballs : Game
{
	/// <summary>
	/// Seconds the win condition must hold: 0.1 the first time, and 0.25 after any frame in which
	/// an eye shows its iris.
	/// </summary>
	private float _timeToWin;
	/// <summary>
	/// True from a press on an eye until the first move applies a velocity, or until release.
	/// </summary>
	private bool _isSwiping;
	private bool _winReady;
	private Element _eyeBG1;
	private Element _eyeBG2;
	private Element _bg;
	private Eyeball _eyeball1;
	private Eyeball _eyeball2;
	private Element _bgBrain;
	private AnimatedElement _confetti;
	private WMRect _hitBoxLeftEye;
	private WMRect _hitBoxRightEye;
	private Vector3 _oWorldPoint;
	private Vector3 _cWorldPoint;
	private Vector3 _pointer;
	private EyeSelection _eyeSelection;
	private int _swipesToWin = 5;
	/// <summary>
	/// Grows by dt while swiping and returns to 0.1 otherwise. It divides the swipe distance, so a
	/// slower swipe gives a lower velocity.
	/// </summary>
	private float _swipeTime = 0.1f;
	private string _sbSound = "SB_108_1_EN";

	public FixEyeballs()
	{
	}

	public override void dispose()
	{
		_eyeBG1 = null;
		_eyeBG2 = null;
		_bg = null;
		_eyeball1 = null;
		_eyeball2 = null;
		_bgBrain = null;
		_confetti = null;
		_hitBoxLeftEye = null;
		_hitBoxRightEye = null;
		_sbSound = null;
		
		base.dispose();
	}

	public override void onInit()
	{
		_timeToWin = 0.1f;

		_eyeSelection = EyeSelection.NoEye;

		_bg = addElement(new Element("asset", "078_background_end", "scaleX", 0.66748046875f, "scaleY", 0.375f)) as Element;
		_bg.sortingLayerName = "Background";

		_eyeBG1 = addElement(new Element("asset", "078_eyeColor", "scale", 2f, "x", -2.9f, "y", -0.4f)) as Element;
		_eyeBG1.sortingLayerName = "Midground 5";

		_hitBoxLeftEye = new WMRect(-2.5f,-0.5f,5,8);
		_hitBoxLeftEye.centerX = -2.5f;
		_hitBoxLeftEye.centerY = -0.5f;
		_eyeball1 = addElement(new Eyeball("id", "LeftEye", "x", -1.5f, "y", -0.5f)) as Eyeball;
		_eyeball1.sortingLayerName = "Midground 4";
		_eyeball1.difficulty = _difficulty;

		_eyeBG2 = addElement(new Element("asset", "078_eyeColor", "scale", 1f, "x", 0.13f, "y", -0.69f)) as Element;
		_eyeBG2.sortingLayerName = "Midground 3";

		_hitBoxRightEye = new WMRect(0.65f,-0.65f,1.5f,8);
		_hitBoxRightEye.centerX = 0.65f;
		_hitBoxRightEye.centerY = -0.65f;
		_eyeball2 = addElement(new Eyeball("id", "RightEye", "x", 0.65f, "y", -0.75f)) as Eyeball;
		_eyeball2.sortingLayerName = "Midground 2";
		_eyeball2.difficulty = _difficulty;

		_bgBrain = addElement(new Element("asset", "078_background_play", "scaleX", 0.66748046875f, "scaleY", 0.375f)) as Element;
		_bgBrain.sortingLayerName = "Midground 1";

		animation = new AnimatedElement("asset", "078_FixEyeballs", "scale", 0.4f, "x", 0.5f, "y", 0.5f); 
		animation.renderable.visible = false;
		animation.sortingLayerName = "Midground 1";

		_confetti = addElement(new AnimatedElement("asset", "078_FixEyeballs", "scale", 1, "x", 0f, "y", -2f)) as AnimatedElement;
		_confetti.sortingLayerName = "Foreground";
		_confetti.renderable.visible = false;

		// On 16:9 screens the whole game is scaled by 1.33.
		if(ConstantsApp.aspectRatio == AspectRatio.Aspect16x9)
			renderable.scaleX = renderable.scaleY = 1.33f;

		base.onInit();
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #039", "swipes to win: " + _swipesToWin});
		switch (_stateGame)
		{
			case StateGame.Play:
				if(_winReady)
				{
					_timeToWin -= dt;
					if (_timeToWin <= 0)
					{
						_winReady = false;
						Finish();
					}
				}

				if(_isSwiping)
					_swipeTime += dt;
				else
					_swipeTime = 0.1f;

				// The win needs both eyes flipped to veins and both speeds below 0.01. The
				// condition must then hold for the whole _timeToWin delay, and any un-flip resets
				// the delay.
				if(_eyeball1.areVeinsShowing() && _eyeball2.areVeinsShowing())
				{
					if(Mathf.Abs(_eyeball1.getIrisVelocity()) < 0.01f && Mathf.Abs(_eyeball2.getIrisVelocity()) < 0.01f && !_winReady)
					{
						_winReady = true;
					}	
				}
				else
				{
					_winReady = false;
					_timeToWin = 0.25f;
				}

				// Runs after the win check, so that check sees the velocities left by the previous
				// frame.
				_eyeball1.updateIrisPosFromVelocity(dt);
				_eyeball2.updateIrisPosFromVelocity(dt);
				break;
		}

		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// A finish while both eyes show veins counts as a win even when won was passed as false.
		won = won || ((_eyeball1.areVeinsShowing() && _eyeball2.areVeinsShowing()) == true);

		if(won == true)
		{
			RalnoTec.instance.setBool("bool_game_win", true);
		}

		_eyeball1.doDelete = true;
		_eyeball2.doDelete = true;
		_bgBrain.doDelete = true;
		_eyeBG1.doDelete = true;
		_eyeBG2.doDelete = true;
		animation.renderable.visible = true;
		animation.render();
	
		_play(won ? "win_001_INITIAL" : "lose_initial");
		if(won != false)
		{
			_confetti.renderable.visible = true;
			_confetti.render();
			_confetti.animate("Confetti");
			RalnoTec.instance.sound.playClip("partyhorn",1.0f, true, false, false, 1f);
		}

		RalnoTec.instance.sound.playClip((won ? "crowd_cheerv1" : "chrowdboosv1"),0.3f, true, false, false, 1f);
		
		_onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput,  INPUT_PHASE pPhase,  WMPointer pPointer) 
	{
		if (isFinished())
			return;
		
		// Pointer origin and current position in world space; their y difference becomes the swipe
		// on MOVE.
		_oWorldPoint = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);
		_cWorldPoint = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		
		if (pPhase.Equals(INPUT_PHASE.DOWN))
		{
			_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
			// The left box is tested first, so a point inside both boxes selects the left eye.
			if(_hitBoxLeftEye.containsVector3(_pointer))
			{
				_isSwiping = true;
				_eyeSelection = EyeSelection.LeftEye;
			}
			else if(_hitBoxRightEye.containsVector3(_pointer))
			{
				_isSwiping = true;
				_eyeSelection = EyeSelection.RightEye;
			}
			else
			{
				_isSwiping = false;
				_eyeSelection = EyeSelection.NoEye;
			}

			// Every press, on an eye or not, stops both irises.
			_eyeball1.setVelocity(0);
			_eyeball2.setVelocity(0);
		}
		else if (pPhase.Equals(INPUT_PHASE.MOVE))
		{
			if(_isSwiping)
			{
				Vector3 diff = _cWorldPoint - _oWorldPoint;
				switch(_eyeSelection)
				{
					case EyeSelection.LeftEye:
						// Example: a 0.5 upward drag with _swipeTime at 0.2 gives 0.5 * 10 / 0.2 =
						// 25.
						_eyeball1.setVelocity(diff.y * 10 / _swipeTime);
					break;
					case EyeSelection.RightEye:
						_eyeball2.setVelocity(diff.y * 10 / _swipeTime);
					break;
				}
				
				RalnoTec.instance.sound.playClip("game_food_splat_3",1.0f, true, false, false, 1f);
				int rand = WMUtils.getRandom(1, 5);
				// A result of 5 becomes 6, so clip 5 is never chosen.
				if(rand == 5)
					rand++;
				_sbSound = "SB_108_" + rand + "_EN";
				RalnoTec.instance.sound.playClip(_sbSound,1.0f, true, false, false, 1f);
				// Clearing the flag means only the first move after a press sets a velocity.
				_isSwiping = false;
			}
		}
		else if (pPhase.Equals(INPUT_PHASE.UP))
		{
			_isSwiping = false;
			_eyeSelection = EyeSelection.NoEye;
		}
	}

	private void _onCompletedVO(params object[] pParams)
	{
		endAnimComplete = true;
	}

	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "win_001_INITIAL":
				_play("win_001_LOOP_VO");
				float r = WMUtils.getRandom(-2f, 2f);
				// The voice line's completion, not the looping clip, sets endAnimComplete.
				RalnoTec.instance.sound.playClip(r <= 0 ? "SB_111_EN" : "SB_110_EN",1.0f, true, false, false, 1f).onComplete(_onCompletedVO);
			break;
			case "lose_initial":
				_play("lose_iloop_VO");
				RalnoTec.instance.sound.playClip("spongebob_wumboware_spongebobscream",1.0f, true, false, false, 1f).onComplete(_onCompletedVO);
			break;
			case "lose_loop":
			break;
		}
	}

	/// <summary>
	/// Holds an iris child and a veins child. Which one is visible follows _stateEye, and the veins
	/// always sit at the mirror of the iris position.
	/// </summary>
	private class Eyeball : Element
	{
		private Element _iris;
		private Element _veins;
		/// <summary>
		/// Distance from the centre at which the iris flips the eye state.
		/// </summary>
		private float _radius = 2;
		private StateEye _stateEye;
		public float difficulty;
		
		public Eyeball(params object[] pParams) : base(pParams)
		{
			_iris = addElement(new Element("asset", "078_pupil", "scale", 1f)) as Element;
			_veins = addElement(new Element("asset", "078_red", "scale", 1f)) as Element;
			_veins.renderable.scaleX = _veins.renderable.scaleY= 0.4f;
			_setStateEye(StateEye.Iris);
		}
		
		public override void dispose()
		{
			_iris = null;
			_veins = null;
			base.dispose();
		}
		
		public override void update(float dt)
		{
			base.update(dt);
		}
		
		public void updateIrisPosFromVelocity(float dt)
		{
			// Damping applies per call, not per second: 0.95 at difficulty 0 and 0.999 at 1. A
			// velocity of 10 falls below the 0.01 win limit after about 135 calls on easy but
			// about 6,900 on hard.
			_iris.velocity.y *= 0.95f + difficulty * 0.049f;
			
			switch(_stateEye)
			{
				case StateEye.Iris:
					_iris.pos.x += _iris.velocity.x * dt;
					_iris.pos.y += _iris.velocity.y * dt;
					_iris.pos.z += _iris.velocity.z * dt;
				break;
				// In the veins state the iris moves against its velocity, so the motion that
				// carried it past the edge now brings it back toward the centre.
				case StateEye.Veins:
					_iris.pos.x -= _iris.velocity.x * dt;
					_iris.pos.y -= _iris.velocity.y * dt;
					_iris.pos.z -= _iris.velocity.z * dt;
				break;
			}
			
			_checkIrisPos();
			
			_veins.pos.x = -_iris.pos.x;
			_veins.pos.y = -_iris.pos.y;
			// Recomputes the length after mirroring so the veins' scale below uses the new
			// position.
			_veins.pos.calculateLength();
			
			// Scale shrinks from 1 at the centre to 0.6 at the radius; a length of 1.5 gives 0.6 +
			// 0.4 * 0.5 = 0.8. The veins use the same curve times 0.4.
			_iris.renderable.scaleX = _iris.renderable.scaleY = 0.6f + 0.4f * Mathf.Clamp01(_radius - _iris.pos.length);
			_veins.renderable.scaleX = _veins.renderable.scaleY = 0.4f *(0.6f + 0.4f * Mathf.Clamp01(_radius - _veins.pos.length));
		}
		
		private void _checkIrisPos()
		{
			_iris.pos.calculateLength();
			// Past the radius the state flips and y is clamped to plus or minus 2. x is left as it
			// is, since setVelocity sets only y.
			if (_iris.pos.length > _radius)
			{
				_toggleStateEye();
				_iris.pos.y = ( _iris.pos.y < 0 ? -1 : 1 ) * _radius;
			}
		}
		
		private void _toggleStateEye()
		{
			if (isIrisShowing())
			{
				_setStateEye(StateEye.Veins);
			}
			else
			{
				_setStateEye(StateEye.Iris);
			}
		}
		
		private void _setStateEye(StateEye pState)
		{
			_stateEye = pState;
			switch(_stateEye)
			{
				case StateEye.Iris:
					_veins.renderable.visible = false;
					_iris.renderable.visible = true;
				break;
				case StateEye.Veins:
					_veins.renderable.visible = true;
					_iris.renderable.visible = false;
				break;
			}
		}
		
		public bool isIrisShowing()
		{
			return (_stateEye == StateEye.Iris);
		}
		
		public bool areVeinsShowing()
		{
			return (_stateEye == StateEye.Veins);
		}
		
		public void setVelocity(float pVelY)
		{
			_iris.velocity.y = pVelY;
		}
		
		public float getIrisVelocity()
		{
			return _iris.velocity.y;
		}

		private enum StateEye
		{
			Iris,
			Veins
		}
	}

	private enum EyeSelection
	{
		NoEye,
		LeftEye,
		RightEye
	}
}
