/*
 * Runs a two-fighter tapping game in which the man (the main animation) and the boy take turns
 * winding up. A tap on whoever is winding up makes him punch the shrimp in the middle. pState
 * holds whose tap window is open, and onUpdate swaps turns after punchSwap seconds. Completion
 * callbacks step through each punch and impact, and every landed punch lowers _tapsToWin until it
 * reaches zero and Finish is called. _onTransition then starts "lose_initial", whose steps branch
 * on gameWon into the win or lose ending.
 */
using UnityEngine;

using System;

public class DefeatJShrimp : Game
{
	private int _tapsMax;
	private int loseLoop;
	private int _shakes;
	private int _shrimpState;
	
	private Element _bg;
	private Element _sign;
	private AnimatedElement _boy;
	private AnimatedElement _shrimp;
	private AnimatedElement _bbEffect;
	private AnimatedElement _mmEffect;
	
	private AnimatedElement _bif;
	private AnimatedElement _bam;
	
	private WMRect _rectMM;
	private WMRect _rectBB;
	
	private bool _punchCharge;
	private bool gameWon;
	
	private WMTweener _tweener;
	
	private float punchSwap;
	private int _tapsToWin = 4;
	/// <summary>
	/// Each of these starts at -1, so the first completion of its clip is step 0.
	/// </summary>
	private int bbCount = -1;
	private int mmCount = -1;
	private int finalCount = -1;
	private float pPitch = 1;
	private float pVolume = 1;
	
	/// <summary>
	/// Starts on the boy's wind-up; a tap counts only in the matching zone while in a WindUp state.
	/// </summary>
	private PunchState pState = PunchState.BarnacleWindUp;
	
	enum PunchState{
		MermaidWindUp,
		BarnacleWindUp,
		MermaidPunch,
		BarnaclePunch
	}
	
	
	public DefeatJShrimp() : base()
	{
		_tweener = new WMTweener();
		// Seconds before the wind-up turn switches: 1.2 at difficulty 0 and 0.6 at difficulty 1.
		// The same formula resets it after each punch.
		punchSwap = 1.2f - 0.6f * _difficulty;

		// Adds 4 × difficulty, truncated, so difficulty 0.5 gives 6 taps and 1.0 gives 8. _tapsMax
		// keeps this starting value for the damage stage.
		_tapsToWin += (int) (4f * _difficulty);
		_tapsMax = _tapsToWin;
	}
	
	public override void dispose()
	{
		_tweener.dispose();
		base.dispose();
		
		_bbEffect = null;
		_mmEffect = null;
		_shrimp = null;
		_boy = null;
		_bg = null;
		_sign = null;

		_bif = null;
		_bam = null;
	}	
	
	public override void onInit()
	{
		base.onInit();
		
		_bg = this.addElement<Element>(new Element(new object[]{
			"asset", "MG_023_all",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 1
		}));
		_bg.sortingLayerName = "Background";
		
		_shrimp = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_effect",
			"x", 0.5f,
			"y", 0.8f,
			"rotZ", -10f
		}));
		_shrimp.sortingLayerName = "Midground 5";
		// _shrimpState is still 0 here, so the shrimp starts on its stage-0 pose.
		_shrimp.animate("Play_Lose_JumboShrimp_" + _shrimpState);
		
		animation = new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_man",
			"x", -3.8f,
			"y", 3.56f
		});
		this._play("tired & lose");
		animation.sortingLayerName = "Midground 1";
		
		_boy = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_boy",
			"x", 3.8,
			"y", 3.65f
		}));
		_boy.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(OnAnimationEventBB));
		_boy.animate("winding_up_updated_initial");
		_boy.sortingLayerName = "Midground 2";
		
		// The fighters speed up with difficulty and the shrimp by less; _onTransition sets both
		// fighters back to speed 1.
		_boy.speed = 1 + _difficulty;
		animation.speed = 1 + _difficulty;
		_shrimp.speed = 1 + _difficulty * 0.4f;

		// Impact effects are parked off-screen at x = ±20 and moved to ±1 only while an impact
		// plays.
		_bbEffect = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_effect",
			"x", 20f,
			"y", 0.35f
		}));
		_bbEffect.sortingLayerName = "Midground 4";
		_bbEffect.animate("Play_impact");
		
		_mmEffect = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_effect",
			"x", -20f,
			"y", 0.35f
		}));
		_mmEffect.sortingLayerName = "Midground 4";
		_mmEffect.animate("Play_impact");
		
		_rectMM = new WMRect(0f,0f,0f,0f);
		_rectMM.width = 4f;
		_rectMM.height = 5.4f;
		
		// Tap zones are 4 × 5.4 boxes whose bottom is the fighter's y, with the centre shifted 1.5
		// toward the middle.
		_rectMM.centerX = animation.pos.x + 1.5f;
		_rectMM.bottom = animation.pos.y;
		
		_rectBB = new WMRect(0f,0f,0f,0f);
		_rectBB.width = 4f;
		_rectBB.height = 5.4f;
		
		_rectBB.centerX = _boy.pos.x - 1.5f;
		_rectBB.bottom = _boy.pos.y;

		_bif = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_effect",
			"x", -1f,
			"y", -ConstantsApp.VIEW_H / 4,
			"scale", 1.5f
		}));
		
		_bif.sortingLayerName = "Midground 2";
		_bif.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(OnAnimationEventBif));
		// BIF and BAM stay hidden until a punch lands, and their completion callbacks deactivate
		// them again.
		_bif.renderable.visible = false;
		_bif.speed = 1.5f;

		_bam = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
			"asset", "023_DefeatJShrimp_effect",
			"x", 1.8f,
			"y", - ConstantsApp.VIEW_H / 2
		}));
		_bam.sortingLayerName = "Midground 2";
		_bam.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(OnAnimationEventBam));
		_bam.renderable.visible = false;
		_bam.speed = 1.5f;
	}	
	
	public override void onUpdate(float dt)
	{		
		RalnoTec.instance.setObject("object_game_info", new string[] {
			"game #023",
			"taps to win: " + this._tapsToWin
		}); 

		switch(_stateGame) {
			case Game.StateGame.Play:

				// Scaled by Time.timeScale, so the turn timer follows game time.
				punchSwap -= dt * Time.timeScale;

				if(punchSwap <= 0){

					// When the timer runs out during a wind-up, _punchCharge flips: true starts
					// the man's wind-up and false the boy's. A tap sets the timer to 10, which
					// holds off this swap until the punch sequence resets it.
					if(pState.Equals(PunchState.BarnacleWindUp) || pState.Equals(PunchState.MermaidWindUp)){
					  _punchCharge = !_punchCharge;
					  if(_punchCharge){
					    _play("winding_up_initial");
					  }else{
					    _boy.animate("winding_up_updated_initial");
					  }
					  punchSwap = 1.2f - 0.6f * _difficulty;
				  }
				}
				
				break;

			case Game.StateGame.Finished:
				// The tweener runs only after the game ends, where it moves the lose sign.
				_tweener.update(dt);
				break;
		}
		
		base.onUpdate(dt);
	}	
	
	public override bool onFinish(bool won)
	{
		// _onTransition reads the result from pParams[0].
		this._doTransition = true;
		return base.onFinish(won);
	}
	
	protected override void _onTransition(params object[] pParams)
	{
		bool won = Convert.ToBoolean(pParams[0]);
		
		this._play("lose_initial");
		this._boy.animate("lose_initial");
		this._bif.doDelete = true;
		this._bam.doDelete = true;

		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1, true, false, false, 1f);
		
		// gameWon is kept because the ending branches run later, in the "lose_initial"
		// completions.
		if(won == false)
		{
			gameWon = false;
			this._shrimp.animate("Lose_JumboShrimp_0");
		}else{
			gameWon = true;
		}

		this._boy.speed = 1;
		this.animation.speed = 1;

		base._onTransition(pParams);
	}
	
	/// <summary>
	/// Chains short random camera tweens of up to ±0.05 in x and y through its own completion
	/// callback. The eighth call, when _shakes passes 6, resets the camera and zeroes the counter,
	/// which ends the chain.
	/// </summary>
	private void _shakeCamera(params object[] pParams)
	{
		if(ViewManager.instance.worldCamera == null)
			ViewManager.instance.worldCamera.size *= 0.95f;
		
		if(_shakes++ > 6)
		{
			ViewManager.instance.worldCamera.reset();
			_shakes = 0;
			return;
		}
		World.tween.tween(ViewManager.instance.worldCamera.renderable, 0.05f, WMTweener.tweenDict(new object[]{
			"x", WMUtils.getRandom(-0.05f, 0.05f),
			"y", WMUtils.getRandom(-0.05f, 0.05f)
		}), false, "bump", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._shakeCamera));
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only presses count.
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN)) return;
		Vector3 _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

		// A tap counts only inside a fighter's zone during his wind-up. It starts the punch,
		// spends a tap and sets punchSwap to 10.
		if(this._rectMM.contains(_pointer.x, _pointer.y) && this.pState.Equals(PunchState.MermaidWindUp))
		{
			RalnoTec.instance.sound.playClip("sbmg_beatshrip_punchaltv1", pVolume, true, false, false, 1);
			RalnoTec.instance.sound.playClip("sbmg_jumboshrimp_punchpowv1", 0.5f, true, false, false, pPitch);
			
			this._play("(play)winding_up_to_punch", 0, 0f);
			--this._tapsToWin;

			pState = PunchState.MermaidPunch;
			punchSwap = 10;
			_punchCharge = !_punchCharge;
		}
		else if(this._rectBB.contains(_pointer.x, _pointer.y)  && this.pState.Equals(PunchState.BarnacleWindUp))
		{
			this._boy.animate("(play)Winding_up_to punch", 0, 0f);
			RalnoTec.instance.sound.playClip("sbmg_beatshrip_punchaltv1", pVolume, true, false, false, 1);
			RalnoTec.instance.sound.playClip("sbmg_jumboshrimp_punchpowv1", 0.5f, true, false, false, pPitch);
			
			--this._tapsToWin;

			pState = PunchState.BarnaclePunch;
			punchSwap = 10;
			_punchCharge = !_punchCharge;
		}
		
		// The damage stage is taps used divided by 1 + difficulty, truncated and capped at 3. For
		// example, 5 taps at difficulty 0.5 gives 5 / 1.5 = 3.33, so stage 3.
		int length = (int) ((float) (this._tapsMax - this._tapsToWin) / (1 + this._difficulty));
		this._shrimpState = length;
		if(length > 3)
			this._shrimpState = 3;
			
		// Volume and pitch rise on every press, including misses.
		pVolume += 0.05f;
		pPitch += 0.08f;
	}
	
	public void OnAnimationEventBif()
	{
		switch(_bif.currentClip)
		{
		case "Win_BIF":
			_bif.setActive(false);
			break;
		}
	}	

	public void OnAnimationEventBam()
	{
		switch(_bam.currentClip)
		{
		case "Win_BAM":
			_bam.setActive(false);
			break;
		}
	}
	
	public void OnAnimationEventBB()
	{
		switch(_boy.currentClip)
		{
		// The boy's wind-up intro finished: loop it, put the man at rest and open the boy's tap
		// window.
		case "winding_up_updated_initial":
			_boy.animate("winding_up_updated_loop");

			this._play("tired & lose");
			pState = PunchState.BarnacleWindUp;
			
			break;
			
		case "(play)Winding_up_to punch":
			// The punch clip completes twice per punch. Step 0 shows the impact, shake and BAM and
			// hits the shrimp from the left. Step 1 parks the impact, then either wins or hands
			// the turn to the man with a fresh timer.
			if(++bbCount > 1) { bbCount = 0; }
			switch (bbCount) {
				case 0:
					_bbEffect.animate("Play_impact", 0, 0f);
					this._shakeCamera();
					
					_bam.setActive(true);
					_bam.animate("Win_BAM");
					
					_bbEffect.pos.x = 1f;
					_bbEffect.speed = 1.5f;
					
					this._shrimp.animate("Jumbo_HIT_left_" + this._shrimpState);
					break;
				case 1:
					_bbEffect.pos.x = 20f;
					if(this._tapsToWin <= 0)
					{
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}
					else
					{
						_boy.animate("tired & lose");
						_play("winding_up_initial");
						punchSwap = 1.2f - 0.6f * _difficulty;
					}
					break;
				default:
					break;
			}
			break;
			
		default:
			break;
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			// The man's wind-up intro finished: loop it, rest the boy and open the man's tap
			// window.
			case "winding_up_initial":
			this._play("winding_up_loop");
			_boy.animate("tired & lose");

			pState = PunchState.MermaidWindUp;
			break;
			
		case "(play)winding_up_to_punch":
			// Mirrors the boy's punch sequence, with BIF and the shrimp hit from the right.
			if(++mmCount > 1) { mmCount = 0; }
			switch (mmCount) {
				case 0:
					_mmEffect.animate("Play_impact", 0, 0f);
					
					this._shakeCamera();

					_bif.setActive(true);
					_bif.animate("Win_BIF");

					_mmEffect.pos.x = -1f;
					_mmEffect.speed = 1.5f;
					
					this._shrimp.animate("Jumbo_HIT_right_" + this._shrimpState);
					break;

				case 1:
					_mmEffect.pos.x = -20f;
					if(this._tapsToWin <= 0)
					{
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}
					else
					{
						this._play("tired & lose");
						this._boy.animate("winding_up_updated_initial");
						punchSwap = 1.2f - 0.6f * _difficulty;
					}
					break;
			}
			break;
			
		case "win":
			// loseLoop is shared with the "tired & lose" case, and here it ends the animation on
			// the fourth completion.
			if(loseLoop++ > 2) { 
				endAnimComplete = true;
			}
			break;
			
		case "lose_initial":
			// Step 0 plays the finishing hit on a win or a swish on a loss. Step 1 shows the win
			// poses, or the language-specific sign tween with sleeping effects.
			if(++finalCount > 1) { finalCount = 0; }
			switch (finalCount) {
				case 0:
				if(gameWon)
				{
					/*
					 * Making Bif Animation big and displaying over the jumbo shrimp.
					 */
					_bif = this.addElement<AnimatedElement>(new AnimatedElement(new object[]{
						"asset", "023_DefeatJShrimp_effect",
						"y", -ConstantsApp.VIEW_H / 2,
						"scale", 1.5f
					}));
					
					_bif.sortingLayerName = "Midground 2";
					_bif.animate("Win_POW");
					_shrimp.animate("win2_JumboShrimp_000");
					_shrimp.speed = 0.8f;
					RalnoTec.instance.sound.playClip("hit_generic_3", 1, true, false, false, 1);
					RalnoTec.instance.sound.playClip("hit", 1, true, false, false, 1);
					RalnoTec.instance.sound.playClip("sbmg_jumboshrimp_punchpowv1", 1, true, false, false, 1);

				}else{
					RalnoTec.instance.sound.playClip("swish", 1f, true, false, false, 1);
				}
					break;
					
				case 1:
				if(gameWon)
				{
					_bbEffect.doDelete = true;
					_mmEffect.doDelete = true;

					RalnoTec.instance.sound.playClip("sbmg_jumboshrimp_shripfallsv1", 1f, true, false, false, 1);
					_shrimp.animate("win_JumboShrimp_001");
					_shrimp.speed = 1f;
					this._play("win");
					_boy.animate("win");

				}else
				{
					_sign = this.addElement<Element>(new Element(new object[]{
						"asset",
						"lame_" + LanguageManager.instance.getLanguage(),
						"rotZ", 360,
						"scale", 1.5f
					}));
					_sign.sortingLayerName = "Midground 2";
					_tweener.tween(_sign.pos, 0.5f, WMTweener.tweenDict(new object[]{
						"x", -ConstantsApp.VIEW_W/1.8,
						"y", -2.5f
					}), true, "ease", 0f, "def");
					_tweener.tween(_sign.renderable, 0.75f, WMTweener.tweenDict(new object[]{
						"scaleX", 1f,
						"scaleY", 1f,
						"rotationZ",-30f
					}), true, "bounceOut", 0f, "def");
				
					this._play("tired & lose");
					this._boy.animate("tired & lose");
					this._mmEffect.animate("Lose_Zzzzz", 0, 0f);
					this._mmEffect.color = Color.white;
					this._mmEffect.pos.to(-2.3f, 0f, 0f);
					this._bbEffect.animate("Lose_Zzzzz", 0, 0f);
					this._bbEffect.color = Color.white;
					this._bbEffect.pos.to(4.3f, -0.5f, 0f);
					RalnoTec.instance.sound.playClip("snoring1-temp", 1f, true, false, false, 1);
				}
					break;

			}
			break;
			
		case "tired & lose":
			switch(_stateGame) {
				case Game.StateGame.Play:
					
					break;
				case Game.StateGame.Finished:
					// After the game ends, the rest loop sets endAnimComplete once loseLoop has
					// passed 1.
					if(loseLoop++ > 1) { 
						endAnimComplete = true;
					}
					break;
			}
			break;
		}
	}
}
