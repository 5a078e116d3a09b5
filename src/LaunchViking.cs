/*
 * Runs a crank-winding minigame. Pressing inside _hitRect and then circling the pointer scrubs the
 * main clip to the circle's angle, and each circle completed according to CircleGesture advances
 * the gear stages until _windCount reaches the difficulty-based _maxWinds and the game is won.
 * Releasing stops the gear and the crank sounds. On finish, _onTransition rebuilds the scene for
 * the outcome and starts a 1.2 s timer. On a win, that timer drives a chain of tweens (in, up,
 * down) whose end sets endAnimComplete; a loss ends after the third completion of the lose clip.
 */
using System;
using UnityEngine;

public class LaunchViking : Game
{
	private int loseLoop;
	private int _windCount;
	private int _maxWinds;
	private float _rotDirection;

	/// <summary>
	/// Scales speeds down and tween durations up for the launch arc; at 0.15, each 0.25 s tween
	/// stretches to about 1.67 s.
	/// </summary>
	private float _launchSpeedMult = 0.15f;

	private bool _win;
	private bool _down;
	private bool isCircle;

	private Vector3 _pointer;
	private Element _bg;
	private AnimatedElement _viking;
	private AnimatedElement _gear;
	private WMRect _hitRect;
	private WMTweener _tweener;

	private CircleGesture _circleG;

	public LaunchViking()
	{
		_tweener = new WMTweener();
	}

	public override void onInit()
	{
		base.onInit();

		// These are exact float comparisons: only difficulty 0 and 0.5 give 3 and 6 winds, and any
		// other value needs 7.
		if(_difficulty == 0)
		{
			_maxWinds = 3;
		}
		else if(_difficulty == 0.5f)
		{
			_maxWinds = 6;
		}
		else
		{
			_maxWinds = 7;
		}

		_bg = addElement(new Element(new object[]{"asset", "069_background_play", "scaleX", 0.66748046875f, "scaleY", 0.375f}));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement(new object[]{"asset", "069_LaunchViking", "x", 2.5f, "y", -0.5f});
		animation.sortingLayerName = "Midground 2";
		_play("Play");
		animation.speed = 0f;

		_circleG = new CircleGesture(new WMPoint(-1, 0f, 0f), 0.1f, 359, 100f);

		_gear = addElement(new AnimatedElement(new object[]{"asset", "069_LaunchViking", "x", 0.7f, "y", 0.1f}));
		_gear.sortingLayerName = "Midground 4";
		_gear.animate("play_gear");
		_gear.speed = 0f;

		// An 8 by 8 box centred at (-2.5, -1.5), so presses between x -6.5 and 1.5 and between y
		// -5.5 and 2.5 grab the handle.
		_hitRect = new WMRect(0f, 0f, 0f, 0f);
		_hitRect.width = 8f;
		_hitRect.height = 8f;
		_hitRect.centerX = -2.5f;
		_hitRect.centerY = -1.5f;
	}

	public override void dispose()
	{
		_tweener.dispose();
		_circleG.Dispose();

		_gear = null;
		_tweener = null;
		_bg = null;
		_viking = null;
		_hitRect = null;
		_circleG = null;

		base.dispose();
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #069"});
		switch (_stateGame)
		{
			case StateGame.Play:
				// The tweener runs in both states, because the end-game timer and the launch
				// tweens run after the game finishes.
				_tweener.update(dt);
				break;
			case StateGame.Finished:
				_tweener.update(dt);
				break;
		}

		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		_doTransition = true;

		return base.onFinish(won);
	}

	protected override void _onTransition(params object[] pParams)
	{
		_win = Convert.ToBoolean(pParams[0]);

		_bg.doDelete = true;
		_bg = addElement(new Element(new object[]{"asset", "069_background_" + (_win ? "win" : "lose"), "scaleX", 0.66748046875f, "scaleY", 0.375f}));
		_bg.sortingLayerName = "Background";

		_play(_win ? "win" : "Lose_Squidward");
		_gear.speed = 1f;

		_viking = addElement(new AnimatedElement(new object[]{"asset", "069_LaunchViking", "x", -0.5f, "y", 0}));
		_viking.sortingLayerName = "Midground 1";

		// Stops any crank loops left playing if the game ended mid-drag.
		_stopCrankAndRopeSounds();

		if (_win)
		{
			_gear.animate("win_catapul", 0, 0.083f);
			_gear.sortingLayerName = "Midground 1";

			_gear.renderable.scaleY = _gear.renderable.scaleX = 2f;

			_gear.pos.x = -ConstantsApp.VIEW_W + 1f;
			_gear.pos.y = -2.5f;
            
			_viking.animate("Win_Viking");
			// Negating scaleX mirrors the viking horizontally.
			_viking.renderable.scaleX *= -1;

			animation.pos.x = -ConstantsApp.VIEW_W - 3f;
			animation.renderable.scaleY = animation.renderable.scaleX = 1f;
			animation.pos.y = 0.5f;

			_gear.speed = 0f;
			_viking.speed = 1f;
			animation.speed = 0f;
		}
		else
		{
			_gear.doDelete = true;

			_viking.speed = 0.5f;
			_viking.animate("Lose_Viking");
			animation.pos.x = 0.0f;
			animation.pos.y = -0.7f;
			animation.renderable.scaleY = animation.renderable.scaleX = 1.1f;
			_viking.renderable.scaleY = _viking.renderable.scaleX = 1.15f;
			_viking.pos.y = -0.55f;
			animation.speed = 0.6f;
		}
		// Delays the outcome sounds, and on a win the launch tweens, by 1.2 s.
		_tweener.timer(1.2f, 0f).onComplete(_startEndGameSounds);

		RalnoTec.instance.sound.playClip(_win ? "crowd_cheerv1" : "chrowdboosv1", 0.7f, true, false, false, 1.0f);

		base._onTransition(pParams);
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished())
        {
			return;
        }

		// The gesture is fed every mouse event, including presses outside the handle and releases,
		// before the phase is examined; its result is only used while _down is set.
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

		//check for a completed circle gesture
		isCircle = _circleG.isCircleGesture(pInput, pPhase, pPointer);

		//mouse down
		if (pPhase.Equals(INPUT_PHASE.DOWN))
		{
			//check if clicked on handle
			if (_hitRect.containsVector3(_pointer))
			{
				_down = true;
				_playCrankAndRopeSounds();
			}
		}
		//mouse move
		else if (pPhase.Equals(INPUT_PHASE.MOVE))
		{
			if (_down)
			{
				// Maps the accumulated angle onto the clip: +90° gives normalized time 0.25 and
				// -90° gives 1 - 0.25 = 0.75, whichever branch runs.
				if (_circleG.Direction > 0)
				{
					if (_circleG.TotalAngle < 0f)
					{
						_play("Play", 0, 1f - Mathf.Abs(_circleG.TotalAngle / 360f));
					}
					else
					{
						_play("Play", 0, _circleG.TotalAngle / 360f);
					}

					_gear.speed = 1;
				}
				else
				{
					if (_circleG.TotalAngle > 0f)
					{
						_play("Play", 0, _circleG.TotalAngle / 360f);
					}
					else
					{
						_play("Play", 0, 1f - Mathf.Abs(_circleG.TotalAngle / 360f));
					}

					_gear.speed = 1;
				}

				//if circle gesture
				if (isCircle)
				{
					// Each completed circle counts one wind. At difficulty 0, winds 1, 2 and 3
					// give gear 1, gear 2 and the win. At 0.5, winds 1 and 2 give gear 1, wind 3
					// gives gear 2, and wind 6 wins. At 1, winds 1 and 2 give gear 1, wind 4 gear
					// 2, wind 5 gear 3, and wind 7 wins.
					_playCrankAndRopeSounds();
					//increment wind count
					_windCount++;

					//if max reached - WIN
					if (_windCount == _maxWinds)
					{
						_gear.animate("play_gear_3");
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}
					else if (_windCount == 5 && _difficulty == 1)
					{
						_gear.animate("play_gear_3");
					}
					else if (_windCount == (2 + (int)(_difficulty * 2f)))
					{
						_gear.animate("play_gear_2");
					}
					else if (_windCount == 1 || (_windCount == 2 && _difficulty >= 0.5f))
					{
						_gear.animate("play_gear_1");
					}
				}
			}
		}
		//mouse up
		else if (pPhase.Equals(INPUT_PHASE.UP))
		{
			_down = false;
			_gear.speed = 0;

			_stopCrankAndRopeSounds();
			// On release, the main clip runs on at three times speed if the last direction was
			// negative or difficulty is below 0.5.
			if (_circleG.Direction < 0 || _difficulty < 0.5f)
			{
				animation.speed = 3f;
			}
		}
	}

	private void _startEndGameSounds(params object[] pParams)
	{
		// On a win, the main element is tweened toward (-3.5, -2) over 0.25 s, and goUp continues
		// the arc from there.
		if (_win)
		{
			_gear.speed = 0.7f;
			animation.speed = 1f;
			_tweener.tween(animation.pos, 0.25f, WMTweener.tweenDict("x", -3.5f, "y", -2f), true, "blastIn", 0f, "def").onComplete(goUp);
			RalnoTec.instance.sound.playClip("vikinglaugh", 1.0f, true, false, false, 1.0f);
			RalnoTec.instance.sound.playClip("sbmg_catapult_release", 1f, true, false, false, 1);
			RalnoTec.instance.sound.playClip("SlowmoSandy", 1.0f, true, false, false, 1.0f);
			
		}
		else
		{
			RalnoTec.instance.sound.playClip("vikinggrunt", 1.0f, true, false, false, 1.0f);
		}
	}
	private void _playCrankAndRopeSounds()
	{
		// Checked first so that repeated calls, such as one per circle, never stack a second copy
		// of a loop already playing.
		if (!RalnoTec.instance.sound.isPlaying("sbmg_launchsquid_crankv1"))
		{
			RalnoTec.instance.sound.playClip("sbmg_launchsquid_crankv1", 1.0f, true, false, false, 1.0f);
		}
		if (!RalnoTec.instance.sound.isPlaying("sbmg_rope_tension"))
		{
			RalnoTec.instance.sound.playClip("sbmg_rope_tension", 1.0f, true, false, false, 1.0f);
		}
	}
	private void _stopCrankAndRopeSounds()
	{
		RalnoTec.instance.sound.stopClip("sbmg_launchsquid_crankv1");
		RalnoTec.instance.sound.stopClip("sbmg_rope_tension");
	}

	private void goUp(params object[] pParams)
	{
		// The gear, viking and main clip all drop to 15% speed, and the rise to y -3.2 is
		// stretched to match.
		_gear.speed = 0.7f * _launchSpeedMult;
		_viking.speed = 1f * _launchSpeedMult;
		animation.speed = 1f * _launchSpeedMult;
		_tweener.tween(animation.pos, 0.25f / _launchSpeedMult, WMTweener.tweenDict("y", -3.2f)).onComplete(goDown);
	}

	private void goDown(params object[] pParams)
	{
		// The fall back to y -1.7 takes the same stretched time, and its end marks the closing
		// animation as done.
		_tweener.tween(animation.pos, 0.25f / _launchSpeedMult, WMTweener.tweenDict("y", -1.7f)).onComplete(EndAnimation);
	}

	private void EndAnimation(params object[] pArgs)
	{
		endAnimComplete = true;
	}

	private void _endGame(params object[] pParams)
	{
		Finish();
	}

	public override void onAnimationEvent()
	{
		switch (_clip)
		{
			case "win":
				// Each completion of the win clip sets the main element's scale to 0.2.
				animation.renderable.scaleY = animation.renderable.scaleX = 0.2f;
				break;
			case "Lose_Squidward":
				// The counter is pre-incremented, so the third completion of the lose clip
				// (loseLoop 3) ends the closing animation.
				if (++loseLoop > 2)
				{
					endAnimComplete = true;
				}
				break;
		}
	}

}
