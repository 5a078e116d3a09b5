/*
 * A tilt-aiming minigame where device acceleration turns an arm, and the arm's angle decides
 * whether the stream lands in the mouth, hits the face or misses. Landing in the mouth drains the
 * remaining amount and wins at zero; any other band refills it. The character animation is held at
 * speed zero and scrubbed each frame to the fraction eaten. onInit must build the eating clip and
 * the blink element before the first _checkCheeseStream call, because SetStateAimCheese writes to
 * both. After finishing, voice-over callbacks and animation events drive the dirt spray and set
 * endAnimComplete.
 */
using UnityEngine;

public class AimCheeseNew : Game
{
	//
	// Class Properties
	//

	private enum StateAimCheese : int
	{	None,
		NoCheese,
		HittingFace,
		Cheese
	}

	private float 			_lipFlapTimer = 0.2f;

	/// <summary>
	/// Stays zero until OnCompleteVO sets it to 0.5; it is then counted down in the Finished state
	/// to end the game.
	/// </summary>
	private float 			_endTimer;
	private AnimatedElement	_arm;
	private AnimatedElement	_cheese;
	private AnimatedElement _eyeBlink;
	
	// game specific properties
	private float			_maxCheese;
	private float			_cheeseRemaining;
	
	private float			_randomVelocity;
	private float			_randomRange;
	/// <summary>
	/// Read nowhere in the methods here.
	/// </summary>
	private float			_difScaler;
	
	/// <summary>
	/// One twelfth of the "float_seconds_left" value, so the drift direction is re-rolled up to
	/// twelve times per round.
	/// </summary>
	private float			_swapLimit;
	private float			_swapTimer;
	
	// audio state machine
	private StateAimCheese _stateAimCheese = StateAimCheese.None;
	private WMSoundClip _patrickEatingCheese;

	// particle effects
	private Element[]			_dirt;
	private int					_dirtIndex;
	private float				_dirtTimeDelay;
	
	/// <summary>
	/// Last particle variant chosen (1 to 3). It starts at 0, so the first particle never clashes
	/// with it.
	/// </summary>
	private int loc;
	private string _patEatState;
	
	//
	// Constructor / Destructor
	//
	
	public AimCheeseNew ()
	{
		// Lower difficulty means more to eat: difficulty 0 gives 80 and difficulty 0.5 gives 60.
		// Difficulty phase 3 takes a further 10 off both values.
		_cheeseRemaining = _maxCheese = 80f - (_difficulty * 40f);
		if (SaveManager.instance.saveData.gameData.session.difficultyPhase == 3)
		{
			_cheeseRemaining -= 10f;
			_maxCheese -= 10f;
		}
		_patEatState = "play_Patrick_mouth_filling_up_good";

		// Below difficulty 0.5, _swapLimit, _swapTimer and _randomVelocity stay 0, so there is no
		// drift and the swap timer never runs.
		if (_difficulty >= 0.5f)
		{
			_swapLimit = RalnoTec.instance.getFloat("float_seconds_left") / 12f;
			_swapTimer = _swapLimit;
			_randomRange = 0.02f * _difficulty;
			_getNewRandomVelocity();
		}
	}
	
	public override void dispose()
	{
		_arm = null;
		_cheese = null;
		
		_patrickEatingCheese = null;
		
		base.dispose();
	}
	
	//
	// New Methods
	//

	public override void onInit()
	{
		Element bg;
		bg = addElement(new Element(
			"asset", "036_background_all"
		));
		bg.renderable.scaleY = 0.375f;
		bg.renderable.scaleX = 0.667480469f;
		
		animation = new AnimatedElement(
			"asset", "036_AimCheese_Patrick",
			"scale", 0.7f,
			"x", ConstantsApp.VIEW_W - 4f,
			"y", 3.25f
		);	
		animation.sortingLayerName = "Midground 4";
		
		_play(_patEatState);
		
		// Speed 0 freezes the clip, so onUpdate sets its frame directly from the fraction eaten.
		animation.speed = 0f;
		
		_arm = (AnimatedElement) animation.addElement(new AnimatedElement(
			"asset", "036_AimCheese_Patrick",
			"x", -1.25f,
			"y", 1.6f
		));
		_arm.sortingLayerName = "Midground 5";
		_arm.animate("play_arm_squeeze");
		
		_cheese = (AnimatedElement) _arm.addElement(new AnimatedElement(
			"asset", "036_AimCheese_Patrick",
			"x", 0,
			"y", 0
		));
		_cheese.sortingLayerName = "Midground 2";
		_cheese.speed = 1f;
		// The arm starts either in -40 to -5 or in 35 to 60. Neither range overlaps the 2 to 30
		// mouth band, so the player always has to aim.
		_arm.renderable.rotationZ = (WMUtils.getRandom(-1f, 1f)) <= 0f ? WMUtils.getRandom(-40f, -5f) : WMUtils.getRandom(35f, 60f);

		_playNextEating();
		
		_eyeBlink = (AnimatedElement)addElement(new AnimatedElement(
			"asset", "036_AimCheese_Patrick",
			"scale", 0.7f,
			"x", ConstantsApp.VIEW_W - 4f,
			"y", 3.25f,
			"z", -1f
		));
		_eyeBlink.sortingLayerName = "Midground 3";
		_eyeBlink.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(OnAnimationBlink));
		_eyeBlink.animate("BLINK");
		

		int prev = loc;
		// PARTICLES //
		_dirt = new Element[15];
		// Each of the 15 particles picks variant 1 to 3, different from the previous one. If the
		// previous was 3 and the roll is also 3, the value goes to 4 and wraps to 1.
		for (int i = 0; i < 15; i++)
		{
			prev = loc;
			loc = World.random.Next(3);
			loc ++;
			if (loc == prev)
			{
				loc ++;
				if (loc > 3)
					loc = 1;
			}
			_dirt[i] = (Element) addElement(new Element(
				"asset", "036_cheese_part_" + loc,
				"scale", WMUtils.getRandom(0.6f, 0.8f)
			));
			_dirt[i].sortingLayerName = "Foreground";
			_dirt[i].renderable.alpha = 0f;
		}

		RalnoTec.instance.sound.playClip("sbmg_cheesefizz_cheesesprayv1", 0.8f, true, true, false, 1f);
		
		// Called with dt 0 here, so it only sets the starting sound, blink and stream state
		// without changing the amount.
		_checkCheeseStream();
		
		base.onInit();
	}
	
	/// <summary>
	/// Swaps between the two eating clips by chaining each clip's onComplete back to this method.
	/// The chain ends once the game is finished.
	/// </summary>
	private void _playNextEating(params object[] pParams)
	{
		if (!isFinished())
		{
			if(_patrickEatingCheese == null)
			{
				_patrickEatingCheese = RalnoTec.instance.sound.playClip("PA_057_1_EN", 1f, true, false, false, 1f).onComplete(_playNextEating);
			}else if(_patrickEatingCheese.id == "PA_057_1_EN")
			{
				_patrickEatingCheese = RalnoTec.instance.sound.playClip("PA_057_2_EN", 1f, true, false, false, 1f).onComplete(_playNextEating);
			}else
			{
				_patrickEatingCheese = RalnoTec.instance.sound.playClip("PA_057_1_EN", 1f, true, false, false, 1f).onComplete(_playNextEating);
			}
		}
	}

	public override void onUpdate (float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #036", "cheese remaining: " + _cheeseRemaining});
		
		switch (_stateGame)
		{
		case StateGame.Play:
			// update the movement of the straw
			_arm.renderable.rotationZ += (Input.acceleration.x + _randomVelocity) * (100 + (_difficulty * 300)) * dt * Time.timeScale;
			_arm.renderable.rotationZ %= 360f;
			// upper and lower limits on the rotation
			_arm.renderable.rotationZ = Mathf.Clamp(_arm.renderable.rotationZ, -15, 60);
			
			// Re-rolls the drift sign every _swapLimit seconds. Adding the limit, instead of
			// resetting to it, keeps any overshoot.
			if (_swapTimer > 0)
			{
				_swapTimer -= dt * Time.timeScale;
				if (_swapTimer <= 0)
				{
					_swapTimer += _swapLimit;
					_getNewRandomVelocity();
				}
			}

			_checkCheeseStream(dt);
			if (!isFinished())
			{
				// Refilling can push the amount past its maximum, so it is clamped before use.
				// With a maximum of 60 and 15 remaining, the frame sits at 0.75.
				_cheeseRemaining = Mathf.Clamp(_cheeseRemaining, 0f, _maxCheese);
				_play(_patEatState, 0, (_maxCheese-_cheeseRemaining)/_maxCheese);
			}
			
			break;
		case StateGame.Finished:
			if (_endTimer > 0)
			{
				_endTimer -= dt;
				if (_endTimer <= 0)
				{
					endAnimComplete = true;
					RalnoTec.instance.sound.stopClip("sbmg_cheesefizz_cheesesprayv1");
				}
			}
			// Launches in onAnimationEvent only happen while this delay is back at exactly 0.
			if (_dirtTimeDelay > 0)
			{
				_dirtTimeDelay -= dt;
				if (_dirtTimeDelay <= 0)
				{
					_dirtTimeDelay = 0;
				}
			}
			// Moves and fades the particles. Alpha drops by 0.2 per second, so a fresh particle
			// fades out in 5 seconds.
			for (int i = 0; i < 10; i++)
			{
				if (_dirt[i].renderable.alpha >= 0)
				{
					_dirt[i].updatePosFromVelocity(dt);
					_dirt[i].velocity.y += 12 * dt;
					_dirt[i].renderable.rotationZ += 45f * dt;
					_dirt[i].renderable.alpha -= dt / 5;
					if (_dirt[i].renderable.alpha <= 0)
						_dirt[i].renderable.alpha = 0;
				}
			}
			break;
		}
		
		base.onUpdate (dt);
	}
	
	private void _checkCheeseStream(float dt = 0)
	{
		// Angle bands: above 2 and below 30 feeds the mouth, above -17 up to 2 hits the face, 30
		// to 61 falls short, and anything else misses.
		if ((_arm.renderable.rotationZ > 2f) && (_arm.renderable.rotationZ < 30f))
		{ // stream
			SetStateAimCheese(StateAimCheese.Cheese);
			_cheese.animate("play_stream_squeeze_InMouth");
			// At difficulty 0.5 this drains 18 per second, so 60 takes about 3.3 seconds of steady
			// aim. Every other band refills at 6 per second.
			_cheeseRemaining -= dt * Time.timeScale * (20f - (_difficulty * 4f));
			// Starting at 0.2 and then every 0.5 seconds, switches the mouth state between its
			// talk and non-talk clips, based on the clip now playing.
			if (_lipFlapTimer > 0) {
				_lipFlapTimer -= dt;
				if (_lipFlapTimer <= 0) {
					_lipFlapTimer = 0.5f;
					if (_clip == "play_Patrick_mouth_filling_up_good_Talk") {
						_patEatState = "play_Patrick_mouth_filling_up_good";
					} else if (_clip == "play_Patrick_mouth_filling_up_good") {
						_patEatState = "play_Patrick_mouth_filling_up_good_Talk";
					}
				}
			}
			if (_cheeseRemaining <= 0)
			{
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
			}
		}
		else if ((_arm.renderable.rotationZ > -17f) && (_arm.renderable.rotationZ <= 2f))
		{ // hitting face
			SetStateAimCheese(StateAimCheese.HittingFace);
			_cheese.animate("play_stream_squeeze_MEDIUM");
			_cheeseRemaining += dt * Time.timeScale * 6;
		}
		else if ((_arm.renderable.rotationZ >= 30f) && (_arm.renderable.rotationZ <= 61f))
		{ // close enough
			SetStateAimCheese(StateAimCheese.NoCheese);
			_cheese.animate("play_stream_squeeze_SHORT");
			_cheeseRemaining += dt * Time.timeScale * 6;
		}
		else
		{ // miss
			SetStateAimCheese(StateAimCheese.NoCheese);
			_cheese.animate("play_stream_squeeze_LONG");
			_cheeseRemaining += dt * Time.timeScale * 6;
		}
	}
	
	/// <summary>
	/// Stops the eating clips, removes the arm and blink, and plays the win or lose voice-over clip
	/// and animation. On a win the spray sound stops at once; on a loss it stops when _endTimer
	/// runs out.
	/// </summary>
	public override bool onFinish (bool won)
	{
		// LF-201, distinguish between patrick eating and overfilling vos
		RalnoTec.instance.sound.stopClip("PA_057_1_EN");
		RalnoTec.instance.sound.stopClip("PA_057_2_EN");
		
		_arm.doDelete = true;
		_eyeBlink.doDelete = true;
		
		_play((won) ? "win_VO" : "lose_VO", 0, 0f);
		animation.speed = (won) ? 1.5f : 1f;
		animation.sortingLayerName = "Midground 4";


		RalnoTec.instance.sound.playClip((won) ? "PA_059_EN" : "PA_058_EN", 1f, true, false, false, 1f).onComplete(OnCompleteVO);
		if(won)
		{
			RalnoTec.instance.sound.stopClip("sbmg_cheesefizz_cheesesprayv1");
		}

		_onGameCompleted(won);
		return won;
	}
	
	
	/// <summary>
	/// Runs when the voice-over audio ends. It switches to the looping win or lose clip and starts
	/// the 0.5 second end countdown.
	/// </summary>
	private void OnCompleteVO(params object[] pParams)
	{
		_endTimer = 0.5f;
		if (_clip.Equals("win_VO")) {
			_play("win");
		}
		else if (_clip.Equals("lose_VO")) {
			_play("lose");
		}
	}

	private void OnAnimationBlink()
	{
		if (_eyeBlink != null && !_eyeBlink.doDelete)
		{
			switch(_eyeBlink.currentClip)
			{
			case "BLINK":
				_eyeBlink.speed = WMUtils.getRandom(0.5f, 1f);
				break;
			}
		}
	}
	
	public override void onAnimationEvent ()
	{
		switch (_clip)
		{
		case "win_VO":
			// Each event while the delay is clear launches three particles from the character's
			// position, heading left. _dirtIndex cycles through slots 0 to 9 only.
			if (_dirtTimeDelay == 0)
			{
				for (int i = 0; i < 3; i++)
				{
					_dirtTimeDelay = 0.05f;
					_dirt[_dirtIndex].renderable.alpha = 1f;
					_dirt[_dirtIndex].pos.x = animation.pos.x;
					_dirt[_dirtIndex].pos.y = animation.pos.y - 3;
					_dirt[_dirtIndex].velocity.x = WMUtils.getRandom(-10f, -7f);
					_dirt[_dirtIndex].velocity.y = WMUtils.getRandom(-8f, -2f);
					_dirtIndex++;

					if (_dirtIndex >= 10)
						_dirtIndex = 0;
				}
			}
			break;
		}
	}
	
	private void _getNewRandomVelocity()
	{
		int plus = (WMUtils.getRandom(0, 1) == 0) ? -1 : 1;
		_randomVelocity = plus * _randomRange;
	}
	
	/// <summary>
	/// The early return keeps the blink and volume changes from being applied again every frame
	/// while the band stays the same. Only the Cheese state makes the eating sound audible.
	/// </summary>
	private void SetStateAimCheese(StateAimCheese pState)
	{
		if (_stateAimCheese == pState)
		{
			return;
		}
		_stateAimCheese = pState;
		switch(_stateAimCheese)
		{
		case StateAimCheese.NoCheese:
			_patrickEatingCheese.volume = 0f;

			_patEatState = "play_Patrick_mouth_filling_up_bad";

			// LF-201, rules for eating SFX and eye blink
			_eyeBlink.setActive(true);
			_eyeBlink.animate("BLINK",0,0);
			break;
		case StateAimCheese.HittingFace:
			_patrickEatingCheese.volume = 0f;

			_patEatState = "play_Patrick_mouth_filling_up_face_hit";
			//eyeblink
			_eyeBlink.renderable.visible = false;
			break;
		case StateAimCheese.Cheese:
			_patrickEatingCheese.volume = 1f;

			_patEatState = "play_Patrick_mouth_filling_up_good";
			// LF-201, rules for eating SFX and eye blink
			_eyeBlink.setActive(true);
			_eyeBlink.animate("BLINK",0,0);
			break;
		}
	}
}
