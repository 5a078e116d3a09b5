/*
 * Runs a rubbing minigame: each drag event that moves far enough inside a box around the main
 * animation counts one move and runs the body and shadow clips. The snow clip is scrubbed to the
 * fraction of moves made, and reaching zero remaining moves records the win and finishes.
 * Meanwhile, spoken clips chain through _timeNextSound, which sets a short random delay that
 * onUpdate counts down before playing the next clip and starting the mouth. On finish, the
 * transition clip's first completion swaps in the outcome clip after 0.1 s; its second removes the
 * transition and restarts the main clip 0.5 s later.
 */
using System;
using UnityEngine;

public class MakeAngel : Game
{
	private int _movesToMake, _movesToWin;

	private int loseLoop;
	private Element _bg;
	private AnimatedElement _snow;
	private AnimatedElement _shadow;
	private AnimatedElement _patrickMouth;
	private WMRect _hitRect;
	private Vector3 cPos, lPos;

	private WMTweener _tweener;
	private float _timeToEnd;
	private float _nextSoundTimer;
	private bool _win;
	private string _patSound = "PA_065_3_EN";
	private int animCount = -1;

	public MakeAngel()
	{
		cPos = new Vector3();
		lPos = new Vector3();
		_tweener = new WMTweener();
		// The large start value keeps onUpdate from picking a new clip until the opening clip's
		// completion callback sets a short delay.
		_nextSoundTimer = 100f;
	}

	public override void dispose()
	{
		_snow = null;
		_shadow = null;
		_bg = null;
		_hitRect = null;
		_patrickMouth = null;

		_tweener.dispose();
		_tweener = null;
		base.dispose();
	}

	public override void onInit()
	{
		base.onInit();
		_bg = this.addElement<Element>(new Element(new object[]{"asset", "058_MG_058_all", "scaleX", 0.68f, "scaleY", 0.375f, "x", 0f, "y", 0f}));
		_bg.sortingLayerName = "Background";

		_snow = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "058_MakeSnowAngel", "scale", 0.7f}));
		_snow.speed = 0f;
		_snow.sortingLayerName = "Midground 3";

		_shadow = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "058_MakeSnowAngel", "x",0.1f, "y", 0.1f, "scale", 0.7f}));
		_shadow.animate("Patrick_ShadowPlay");
		_shadow.speed = 0f;
		_shadow.sortingLayerName = "Midground 4";

		animation = new AnimatedElement(new object[]{"asset", "058_MakeSnowAngel", "scale", 0.7f});
		_play("Patrick_NO_MOUTH");
		animation.sortingLayerName = "Midground 2";
		animation.speed = 0f;

		_patrickMouth = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "058_MakeSnowAngel", "scale", 0.7f}));
		_patrickMouth.animate("Patrick_ONLY_MOUTH");
		_patrickMouth.sortingLayerName = "Midground 1";

		//set number of moves needed to win based on difficulty
		_movesToMake = _movesToWin = (int)(150 - (_difficulty * 50f));
		// The number of moves comes from difficulty: 0 gives 150, 0.5 gives 125 and 1 gives 100.
		// Difficulty phase 3 takes 15 more off both counters, e.g. 135 at difficulty 0.
		var session = SaveManager.instance.saveData.gameData.session;
		if (session.difficultyPhase == 3)
		{
			_movesToMake-=15;
			_movesToWin-=15;
		}

		_hitRect = new WMRect(0f, 0f, 0f, 0f);
		_hitRect.width = 8f;
		_hitRect.height = 8f;
		// The 8 by 8 rub area is centred on the main animation's starting position and is not
		// moved afterwards.
		_hitRect.centerX = animation.pos.x;
		_hitRect.centerY = animation.pos.y;

		RalnoTec.instance.sound.playClip(_patSound, 1f, true).onComplete(_timeNextSound);

		transitionAnim = new AnimatedElement(new object[]{"asset", "Story Transition",
			"y", 0f, "z", 0f, "scale", 1.1f});
		transitionAnim.sortingLayerName = "Midground 1";
		_playTransition("Snow Transition");
		// The transition clip stays frozen until _onTransition starts it.
		transitionAnim.speed = 0f;

		Debug.Log("MOVES: " + _movesToWin);
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #058", "rubs to win: " + _movesToWin});
		switch (_stateGame)
		{
			case StateGame.Play:

				// Scrubs the snow clip by progress: with 150 moves and 75 left, normalized time is
				// (150 - 75) / 150 = 0.5.
				_snow.animate("Snow_play", 0, (float)(_movesToMake - _movesToWin) / (float)_movesToMake);

				if(!RalnoTec.instance.sound.isPlaying(_patSound))
				{
					// Scaled by Time.timeScale, unlike the end countdown below.
					_nextSoundTimer -= dt * Time.timeScale;
					if(_nextSoundTimer <= 0f)
					{
						int randoSound = WMUtils.getRandom(1, 3);
						_patSound = "PA_065_" + randoSound + "_EN";
						RalnoTec.instance.sound.playClip(_patSound, 1f, true).onComplete(_timeNextSound);
						_patrickMouth.speed = 1f;
						// A placeholder delay; the clip's completion callback replaces it with a
						// 0.8 to 1.5 s wait.
						_nextSoundTimer = 10f;
					}
				}

				break;
			case StateGame.Finished:
				_tweener.update(dt);
				if(_timeToEnd > 0f)
				{
					_timeToEnd -= dt;
					if(_timeToEnd <= 0f)
					{
						// Restarts the outcome clip once the half second set by the transition's
						// second event has run out.
						animation.speed = 1f;
					}
				}
				break;
		}

		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		_doTransition = true;
		_win = won;

		return base.onFinish(won);
	}

	protected override void _onTransition(params object[] pParams)
	{
		transitionAnim.speed = 1f;

		base._onTransition(pParams);
	}

	public override void onTransitionAnimationEvent()
	{
		// The mouth overlay is deleted as soon as the transition clip reports an event, so the
		// outcome clip plays without it.
		_patrickMouth.doDelete = true;
        switch (transitionAnim.currentClip)
        {
			case "Snow Transition":
            	// animCount starts at -1 and alternates between 0 and 1. The first completion
            	// schedules moveTransition after 0.1 s; the second deletes the transition and
            	// starts the 0.5 s countdown in onUpdate.
            	animCount++;
				if(animCount > 1)
				{
					animCount = 0;
				}
				switch (animCount)
				{
					case 0:
						_tweener.timer(0.1f, 0f).onComplete(moveTransition);
						break;

					case 1:
						_timeToEnd = 0.5f;
						transitionAnim.doDelete = true;
						break;
            	}
            break;
        }
	}
	private void _timeNextSound(params object[] pParams)
	{
		if(!isFinished())
		{
			// Only while the game is playing: sets the gap before the next spoken clip and stops
			// the mouth. The null check covers the field being cleared by dispose before the sound
			// completes.
			_nextSoundTimer = WMUtils.getRandom(0.8f, 1.5f);
			if(_patrickMouth != null)
			{
				_patrickMouth.speed = 0f;
			}
		}
	}

	private void moveTransition(params object[] pParams)
	{
		_play(_win ? "Patrick_win" : "New_Patrick_lose_1");
		_shadow.doDelete = true;
		if(_win)
		{
			RalnoTec.instance.sound.playClip("elmo_rainbow_bridge_sfx", 1f, true, false, false, 1f);
		}
		_snow.doDelete = true;
		animation.speed = _win ? 0.6f : 1f;
		// Stops whichever spoken clip is current before the outcome line plays.
		RalnoTec.instance.sound.stopClip(_patSound);
		RalnoTec.instance.sound.playClip(_win ? "PA_065_1_EN" : "GA_fail_EN", 1f, true, false, false, 1f);
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			return;
		}

		// The previous position is saved before the new one is converted, so the step length can
		// be measured; the first event measures against the origin.
		lPos = cPos;
		cPos = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

		// Both clips stop and the event is ignored unless it is a drag (a move with the pointer
		// down) of more than 0.025 world units since the previous event.
		if ((pPhase.Equals(INPUT_PHASE.MOVE) && !pPointer.down) || pPhase.Equals(INPUT_PHASE.UP) || (pPointer.down && !pPhase.Equals(INPUT_PHASE.MOVE)) || Mathf.Abs(WMMath.distBetweenVecPoints(cPos, lPos)) <= 0.025f)
		{
			animation.speed = 0f;
			_shadow.speed = 0f;
			return;
		}

		if (_hitRect.containsVector3(cPos))
		{
			if (!RalnoTec.instance.sound.isPlaying("land_snow"))
			{
				RalnoTec.instance.sound.playClip("land_snow", 1f, true, false, false, 1f);
			}
			animation.speed = 1f;
			_shadow.speed = 1f;
			// Each qualifying drag event inside the box uses up one move; at zero, the win is
			// recorded before Finish.
			if (--_movesToWin <= 0)
			{
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
			}
		}
		else
		{
			animation.speed = 0f;
			_shadow.speed = 0f;
		}
	}

	public override void onAnimationEvent()
	{
		switch (_clip)
		{
			case "Patrick_win":
				// The counter is post-incremented, so endAnimComplete is set on the fourth
				// completion, when loseLoop was 3. The win clip keeps looping at 0.6 speed.
				if (loseLoop++ > 2)
				{
					endAnimComplete = true;
				}
				animation.speed = 0.6f;
				break;

			case "New_Patrick_lose_1":
				// The lose clips chain from 1 to 2 to the looping 3, and the loop's first
				// completion ends the closing animation.
				_play("New_Patrick_lose_2");
				RalnoTec.instance.sound.playClip("PA_087_awww_EN", 1f, true, false, false, 1f);
				break;
			case "New_Patrick_lose_2":
				_play("New_Patrick_lose_3_loop");
				break;
			case "New_Patrick_lose_3_loop":
				endAnimComplete = true;
				break;
		}
	}
}
