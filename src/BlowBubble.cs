/*
 * A hold-and-release minigame: holding input inhales and builds up hold time, and releasing
 * exhales, spending that time to drain the air needed and grow the bubble. The run is won when the
 * air needed reaches zero. On a win, onFinish sets _doTransition; _onTransition then picks the Won
 * or Lost state, the sounds and the end animations. Lost ends after the third "SB Lose" animation
 * event; Won ends through _endTimer counting down in onUpdate.
 */
using UnityEngine;

public class BlowBubble : Game
{
	//
	// Class Properties
	//

	private enum StateBlowBubble : int
	{
		None,
		Inhale,
		Idle,
		Exhale,
		Lost,
		Won
	}
	
	// animation
	private int					_eventCounter;
	private float				_exhaleAnimTime;
	private float				_endTimer;
	
	// physics
	private float 				_holdTime;
	private float				_airToWinTotal = 100f;
	private float				_airToWin = 100f;
	private float				_failYVel = -1f;
	
	private StateBlowBubble 	_stateBlowBubble;

	// elements
	private Element				_bg;
	private AnimatedElement		_bubble;
	private AnimatedElement		_patrick;
	private WMTweener			_tweener;

	//
	// Constructor / Destructor
	//

	public BlowBubble ()
	{
		// Difficulty adds up to 100 to the air needed: difficulty 0.5 gives 150 and difficulty 1
		// gives 200. The total is kept for scaling the bubble.
		_airToWinTotal = _airToWin = _airToWin + (_difficulty * 100.0f);
		
		_tweener = new WMTweener();
	}
	
	public override void dispose ()
	{
		_tweener.dispose();
		base.dispose();
		
		_patrick = null;
		_bubble = null;
		_bg = null;
	}
	
	//
	// New Methods
	//

	public override void onInit ()
	{
		_bg = (Element) addElement(new Element(
			"asset", "Minigame028_v02",
			"scaleX", 0.667f,
			"scaleY", 0.375f
		));
		_bg.sortingLayerName = "Background";
		
		animation = new AnimatedElement(
			"asset", "028_BlowBubble",
			"scale", 1.2f,
			"x", -3f,
			"y", 1.1f
		);
		animation.sortingLayerName = "Midground 2";
		animation.sortingOrder=5;
		
		SetStateBlowBubble(StateBlowBubble.Idle);

		_patrick = (AnimatedElement) addElement(new AnimatedElement(
			"asset", "028_BlowBubble",
			"scale", 1.2f,
			"x", 4f,
			"y", 1.5f
		));
		_patrick.sortingLayerName = "Midground 2";
		_patrick.animate("Pat Play");

		_bubble = (AnimatedElement) addElement(new AnimatedElement(
			"asset", "028_BlowBubble",
			"scale", 0.1f,
			"x", -1.4f,
			"y", -0.35f
		));
		_bubble.sortingLayerName = "Midground 1";
		_bubble.animate("Bubble Play");
		
		base.onInit();
	}
	
	public override void onUpdate (float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #028", "air needed: " + _airToWin});
		
		switch (_stateGame)
		{
		case StateGame.Play:
			switch (_stateBlowBubble)
			{
				case StateBlowBubble.Exhale:
					// Hold time counts down at one per second while it drains air, so the exhale
					// lasts about as long as the hold. Once hold time drops below 0.15 the drain
					// falls to 15 per second.
					if (_holdTime > 0)
					{
						if (_holdTime < 0.15f)
						{ // quick taps don't do much
							_airToWin -= 15f * dt;
						}
						else
						{
							if (_difficulty == 1f) { // LF-869
								_airToWin -= 160f * dt;
							} else {
								_airToWin -= 120f * dt;
							}
						}
						_holdTime -= dt;
						// The bubble grows from 0.3 when no air is spent to 2.0 when all of it is
						// spent. With a total of 150 and 75 left, the scale is 1.15.
						_bubble.renderable.scaleY = _bubble.renderable.scaleX = 0.3f + 1.7f * (_airToWinTotal - _airToWin) / _airToWinTotal;
						if (_airToWin <= 0)
						{
							RalnoTec.instance.setBool("bool_game_win", true);
							Finish();
							
						}
					}
					else
					{
						_holdTime = 0;
						SetStateBlowBubble(StateBlowBubble.Idle);
					}
					break;
				case StateBlowBubble.Inhale:
					_holdTime += dt;
					break;
			}
			break;
		
		case StateGame.Finished:
			_tweener.update(dt);
			// The lost bubble drifts right until x reaches 0. Its vertical speed rises from -1 by
			// 2 per second and is capped near 1.
			if (_stateBlowBubble.Equals(StateBlowBubble.Lost))
			{
				if (_bubble.pos.x < 0)
					_bubble.pos.x += 1.5f * dt;

				if (_failYVel < 1f)
					_failYVel += 2f * dt;
				
				_bubble.pos.y += _failYVel * dt;
			}
			else if (_endTimer > 0)
			{
				_endTimer -= dt;
				if (_endTimer <= 0)
					endAnimComplete = true;
			}
			break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish (bool won)
	{
		if (won)
			_doTransition = true;
		return base.onFinish(won);
	}
	
	protected override void _onTransition (params object[] pParams)
	{
		// pParams[0] must hold the won flag.
		bool won = System.Convert.ToBoolean(pParams[0]);

		RalnoTec.instance.sound.stopClip("SB_058_exhale_EN");
		RalnoTec.instance.sound.stopClip("SB_058_inhale_EN");
		if (won)
		{
			SetStateBlowBubble(StateBlowBubble.Won);
			// Waits 1.2 seconds before the character's talking clip starts.
			_tweener.timer(1.2f).onComplete(_startPatTalking);
			RalnoTec.instance.sound.playClip("SB_129_hahaha_1_EN", 0.8f, true, false, false, 1f);
		}
		else
		{
			SetStateBlowBubble(StateBlowBubble.Lost);
			RalnoTec.instance.sound.playClip("SB_135_eh_EN", 0.9f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("PA_087_awww_EN", 1.0f, true, false, false, 1f);
		}
		animation.speed = 1f;
		_play((won) ? "SB Win" : "SB Lose");
		_patrick.animate((won) ? "Pat Win" : "Pat Lose");
		RalnoTec.instance.sound.playClip((won) ? "crowd_cheerv1" : "chrowdboosv1", 0.4f, true, false, false, 1);
		
		base._onTransition(pParams);
	}
	
	private void _startPatTalking (params object[] pParams)
	{
		// we are syncing the animation to the audio for this particular clip
		RalnoTec.instance.sound.playClip("PA_041_EN", 1f, true, false, false, 1f).onComplete(_patPlayWinAnim);
		_patrick.animate("Pat Play_VO");
	}
	
	/// <summary>
	/// Runs when that voice clip ends. It only switches to the win animation and random laughs if
	/// the talking clip is still showing.
	/// </summary>
	private void _patPlayWinAnim (params object[] pArgs)
	{
		if (_patrick.currentClip == "Pat Play_VO") { // LF-869
			_patrick.animate("Pat Win");
			int sbRand = WMUtils.getRandom(1,3);
			int patRand = WMUtils.getRandom(2,3);
			// variation of the Hahaha sfx
			RalnoTec.instance.sound.playClip("PA_085_hahaha_" + sbRand + "_EN", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("SB_129_hahaha_" + patRand + "_EN", 0.8f, true, false, false, 1f);
		}
	}
	
	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only mouse presses and releases count; movement is ignored.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPhase.Equals(INPUT_PHASE.MOVE))
			return;
		
		if (pPhase.Equals(INPUT_PHASE.DOWN))
		{ // inhale
			SetStateBlowBubble(StateBlowBubble.Inhale);
		}
		else if (pPhase.Equals(INPUT_PHASE.UP))
		{ // exhale
			UnityEngine.Debug.Log("HOLD TIME: " + _holdTime);
			// Records how far the inhale clip got, so the exhale can start from the matching
			// point.
			_exhaleAnimTime = animation.currentAnimatorStateInfo.normalizedTime;
			SetStateBlowBubble(StateBlowBubble.Exhale);
		}
	}
	
	public override void onAnimationEvent ()
	{
		switch (_clip)
		{
		case "SB EXHALE":
			SetStateBlowBubble(StateBlowBubble.Idle);
			UnityEngine.Debug.Log("HOLD: " + _holdTime);
			break;
		case "SB Win":
			break;
		case "SB Lose":
			// The second "SB Lose" event pops the bubble with a sound, and the third ends the game
			// and resets the counter.
			_eventCounter++;
			if (_eventCounter > 2)
			{
				endAnimComplete = true;
				 _eventCounter = 0;
			}
			else if (_eventCounter == 2)
			{
				RalnoTec.instance.sound.playClip("spongebob_wumboware_fart", 1f, true, false, false, 1f);
				_bubble.animate("Bubble_lose_pop");
			}
			break;
		}
	}
	
	private void SetStateBlowBubble (StateBlowBubble pState)
	{
		_stateBlowBubble = pState;
		
		switch (_stateBlowBubble)
		{
			case StateBlowBubble.Exhale:
				RalnoTec.instance.sound.stopClip("SB_058_inhale_EN");
				RalnoTec.instance.sound.playClip("SB_058_exhale_EN", 1f, true, false, false, 1f);
			
				// Play exhale animation from start if it was a short tap, 
				// or from its last time if it was an input hold
				if (_exhaleAnimTime > 1f) {
					_exhaleAnimTime = 1f;
				}
				// The start point mirrors the inhale progress: an inhale that reached 0.25 starts
				// the exhale at 0.75, and a finished inhale, capped at 1, starts it at 0.
				_play("SB EXHALE", 0, 1f-_exhaleAnimTime);
				
				animation.speed = 1f;
				break;
			case StateBlowBubble.Inhale:
				RalnoTec.instance.sound.playClip("SB_058_inhale_EN", 1f, true, false, false, 1f);
				 _play("SB INHALE");
				animation.speed = 1f;
				// Each new press starts the hold time again from zero.
				_holdTime = 0f;
				break;
			case StateBlowBubble.Idle:
				 _play("SB INHALE");
				RalnoTec.instance.sound.stopClip("SB_058_exhale_EN");
				// Idle holds the inhale clip at speed 0 instead of letting it play.
				animation.speed = 0f;
				break;
			case StateBlowBubble.Won:
				_bubble.pos.x = 0.8f;
				_bubble.pos.y = -1;
				
				_bubble.renderable.scaleY = _bubble.renderable.scaleX = 0.5f;
							
				// onUpdate counts this down to set endAnimComplete after the win.
				_endTimer = 4.6f;
				
				int randAnim = WMUtils.getRandom(1, 3);
				string animString = "Bubble Win " + randAnim;
				// A roll of 1 maps to the unnumbered clip name; other rolls use the numbered name.
				if (randAnim == 1) animString = "Bubble Win";
				_bubble.animate(animString);
				break;
			case StateBlowBubble.Lost:
				// shrink the bubble when you lose
				_bubble.renderable.scaleY = _bubble.renderable.scaleX = 0.7f;
				_bubble.animate("Bubble Lose");
				break;
		}
	}
}
