/*
 * Runs a hold-and-release pump game. Pressing the mouse stores hold time while air slowly leaks
 * out, and releasing turns that hold time into air in the tire. On each Play frame the main clip
 * and the meter are scrubbed to _airToWin / _maxAir, and the tire is rated Low, Perfect or
 * Overinflated from that same fraction. onFinish decides the result from the rating. After that,
 * _onTransition, the clip-complete callbacks and the tweener timers chain together the win or lose
 * sequence, and _endTimer counting down in the Finished state marks the end animation complete.
 */
using System;
using UnityEngine;

public class DontOverpump : Game
{
	public DontOverpump() : base()
	{
		// The tweener is advanced only in the Finished branch of onUpdate, so the text tweens and
		// delayed callbacks queued on it run only after the game has finished.
		this._tweener = new WMTweener();
	}

	public override void dispose()
	{
		this._tweener.dispose();
		this._bg = null;
		this._sb = null;
		this._sw = null;
		this._boom = null;
		this._meter = null;
		this._hose = null;
		base.dispose();
	}

	public override void onInit()
	{
		base.onInit();
		this._bg = this.addElement<Element>(new Element(new object[] { "asset", "054_background_all", "scaleX", 0.66748047f, "scaleY", 0.375f }));
		this._bg.sortingLayerName = "Background";
		// The main clip sits at speed 0 so that onUpdate can scrub it by normalized time instead
		// of playing it.
		this.animation = new AnimatedElement(new object[] { "asset", "054_OverPumpTire", "y", ConstantsApp.VIEW_H / 1.5f, "scale", 0.5f });
		this.animation.sortingLayerName = "Midground 3";
		this.animation.speed = 0f;
		this._sb = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"054_OverPumpTire",
			"x",
			-2.27f,
			"y",
			1.32f,
			"scale",
			0.5f
		}));
		this._sb.sortingLayerName = "Midground 1";
		this._sb.animate("New_SB_Play_EYES");
		// _sb is also frozen here. SetTireFillState later plays it forward while pumping and
		// backward while filling.
		this._sb.speed = 0f;
		this._hose = this.addElement<Element>(new Element(new object[]
		{
			"asset",
			"054_hose",
			"scale",
			0.6f,
			"x",
			-2.1f,
			"y",
			2.46f
		}));
		this._hose.sortingLayerName = "Midground 4";
		this._sw = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"054_OverPumpTire",
			"x",
			ConstantsApp.VIEW_W / 2f,
			"y",
			ConstantsApp.VIEW_H / 1.5f,
			"scale",
			0.3f
		}));
		this._sw.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnSquidwardAnimationEvent));
		this._sw.animate("Squidward_Play");
		this._sw.sortingLayerName = "Midground 2";
		this._meter = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"054_OverPumpTire",
			"x",
			-ConstantsApp.VIEW_W + 1.5f,
			"y",
			-0.5f
		}));
		// _meterNum is 2, so this picks clip "New Meter_2", and onUpdate uses the 44/60 to 54/60
		// band.
		this._meter.animate("New Meter_" + this._meterNum.ToString());
		this._meter.speed = 0f;
		this._meter.sortingLayerName = "Midground 3";
		this.transitionAnim = new AnimatedElement(new object[]
		{
			"asset",
			"Story Transition",
			"y",
			0f,
			"z",
			0f,
			"scale",
			1.1f
		});
		this.transitionAnim.sortingLayerName = "Foreground";
		// The transition clip is started and then frozen at once. Only the win path of
		// _onTransition resumes it.
		this._playTransition("Bubble Transition");
		this.transitionAnim.speed = 0f;
		// The text is created two view widths to the right, off screen, and tweened to x = 0 on a
		// win.
		this.transitionText = LanguageManager.instance.getLocalizedElement("bubbleTransition.text3", ConstantsApp.VIEW_W * 2f, 0.1f, -0.01f, null, 0f);
		(this.transitionText as TextElement).setAnchor(TextAnchor.MiddleCenter);
		this.transitionText.sortingLayerName = "Mechanic";
		// Example: difficulty 0 gives a capacity of 100 and difficulty 0.5 gives 150. The fill and
		// leak rates below also grow with difficulty.
		this._maxAir = 100f + 100f * this._difficulty;
		this._airToWin = 0f;
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #030",
			"current air: " + this._airToWin,
			"> 90 air = win",
			"> 100 air = lose",
			"blowing: " + this._blowing
		});
		Game.StateGame stateGame = this._stateGame;
		switch (stateGame)
		{
		// _endTimer is set by _onTransition or _moveTransition, and the end animation is flagged
		// complete when it crosses zero. A timer still at 0 never fires.
		case Game.StateGame.Finished:
			this._tweener.update(dt);
			if (this._endTimer > 0f)
			{
				this._endTimer -= dt;
				if (this._endTimer <= 0f)
				{
					this.endAnimComplete = true;
				}
			}
			break;
		case Game.StateGame.Play:
			this._play("Boat_Play", 0, this._airToWin / this._maxAir);
			this._meter.animate("New Meter_" + this._meterNum.ToString(), 0, this._airToWin / this._maxAir);
			switch (this._meterNum)
			{
			case 1:
				if (this._airToWin < this._maxAir * 33f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Low);
				}
				else if (this._airToWin >= this._maxAir * 33f / 60f && this._airToWin <= this._maxAir * 39f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Perfect);
				}
				else if (this._airToWin > this._maxAir * 39f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Overinflated);
				}
				break;
			case 2:
				// With _maxAir 100 the Perfect band runs from about 73.3 to 90 inclusive. Reaching
				// _maxAir therefore always rates as Overinflated.
				if (this._airToWin < this._maxAir * 44f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Low);
				}
				else if (this._airToWin >= this._maxAir * 44f / 60f && this._airToWin <= this._maxAir * 54f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Perfect);
				}
				else if (this._airToWin > this._maxAir * 54f / 60f)
				{
					this.SetTireState(DontOverpump.TireState.Overinflated);
				}
				break;
			}
			switch (this.fState)
			{
			case DontOverpump.FillState.Filling:
				// At capacity the round is lost. _pop makes the ending burst the tire.
				if (this._airToWin >= this._maxAir)
				{
					RalnoTec.instance.setBool("bool_game_win", false);
					this.Finish();
					this._pop = true;
					return;
				}
				else if (this._holdTime > 0f)
				{
					if (this._holdTime < 0.3f)
					{
						this._airToWin += 26.25f * dt;
					}
					else
					{
						this._airToWin += dt * Time.timeScale * (87.5f + this._difficulty * 52.5f);
					}
					this._holdTime -= dt;
				}
				else
				{
					this._holdTime = 0f;
					// Once the stored time is used up the state drops to Idle, which starts the
					// leak sound.
					this.SetTireFillState(DontOverpump.FillState.Idle);
				}
				break;
			case DontOverpump.FillState.Pumping:
				this._holdTime += dt;
				// Because of this cap, one release at difficulty 0 adds at most 1.55 × 87.5 +
				// 7.875 ≈ 143.5 air, which can overshoot a capacity of 100.
				if (this._holdTime > 1.85f)
				{
					this._holdTime = 1.85f;
				}
				// The tire keeps leaking while the button is held. The value is reset to zero once
				// it reaches or passes zero.
				if (this._airToWin > 0f)
				{
					this._airToWin -= dt * Time.timeScale * (8f + this._difficulty * 8f);
				}
				else
				{
					this._airToWin = 0f;
				}
				break;
			case DontOverpump.FillState.Idle:
				if (this._airToWin > 0f)
				{
					this._airToWin -= dt * Time.timeScale * (8f + this._difficulty * 8f);
				}
				else
				{
					this._airToWin = 0f;
				}
				break;
			}
			break;
		}
		base.onUpdate(dt);
	}

	private float _airToWin;

	public override bool onFinish(bool won)
	{
		// Only a Perfect tire that has not popped is turned into a win through setBool. A loss
		// sets _pop so the ending bursts the tire.
		if (this.tState.Equals(DontOverpump.TireState.Perfect) && !this._pop)
		{
			won = RalnoTec.instance.setBool("bool_game_win", true);
			this._doTransition = true;
		}
		if (!won)
		{
			this._pop = true;
		}
		return base.onFinish(won);
	}

	/// <summary>
	/// A true first parameter resumes the transition and slides the text in. A false one plays a
	/// lose sequence chosen by the tire rating.
	/// </summary>
	protected override void _onTransition(params object[] pParams)
	{
		bool val = Convert.ToBoolean(pParams[0]);
		this._meter.doDelete = true;
		RalnoTec.instance.sound.stopClip("sbmg_dontoverpump_airleakingv1");
		if (!val)
		{
			RalnoTec.instance.sound.playClip("chrowdboosv1", 1f, true, false, false, 1f);
			// An underinflated tire resumes its clip at speed 0.7 from the current fill point.
			// Since _pop is set on a loss, the Boat_Play completion in onAnimationEvent then
			// bursts it.
			if (this.tState.Equals(DontOverpump.TireState.Low))
			{
				this._play("Boat_Play", 0, this._airToWin / this._maxAir);
				this.animation.speed = 0.7f;
				this._sb.animate("SB_Play");
				this._sb.speed = 2.5f;
				RalnoTec.instance.sound.playClip("sbmg_dontoverpump_fastpumpatendv1", 0.7f, true, true, false, 1f);
				this._endTimer = 3.8f;
			}
			else if (this.tState.Equals(DontOverpump.TireState.Overinflated) || this._airToWin >= this._maxAir)
			{
				this._play("Boat_Lose_Burst_1");
				this.animation.speed = 1f;
				this._sb.speed = -0.8f;
				this._endTimer = 3f;
			}
		}
		else
		{
			this.transitionAnim.speed = 1f;
			this._tweener.tween(this.transitionText.renderable, 0.5f, WMTweener.tweenDict(new object[] { "x", 0f }), true, string.Empty, 0f, "def");
		}
		base._onTransition(pParams);
	}

	/// <summary>
	/// This runs 1.6 s after the first transition completion. It slides the text off to the left,
	/// starts the win clip and removes _sb and the hose.
	/// </summary>
	private void _moveTransition(params object[] pParams)
	{
		this.transitionAnim.speed = 1f;
		this._tweener.tween(this.transitionText.renderable, 0.5f, WMTweener.tweenDict(new object[] { "x", -ConstantsApp.VIEW_W * 2f }), true, string.Empty, 0f, "def");
		this._play("Boat_Win");
		this._sb.doDelete = true;
		this._hose.doDelete = true;
		this.animation.speed = 0f;
		RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.5f, true, false, false, 1f);
		this._endTimer = 4.8f;
		// Both the main clip and _sw are held still until the second transition completion
		// restarts them.
		this._sw.animate("NEW_Squidward_Win_look at player", 0, 0f);
		this._sw.speed = 0f;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only mouse presses and releases count. Moves, other input types and any input after
		// finishing are ignored.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPhase.Equals(INPUT_PHASE.MOVE))
		{
			return;
		}
		if (this.isFinished())
		{
			return;
		}
		if (pPhase.Equals(INPUT_PHASE.DOWN))
		{
			this.SetTireFillState(DontOverpump.FillState.Pumping);
		}
		else if (pPhase.Equals(INPUT_PHASE.UP))
		{
			this.SetTireFillState(DontOverpump.FillState.Filling);
		}
		// When the pointer changes from down to up, _airBlown is added to the air and then
		// cleared.
		bool blowing = this._blowing;
		this._blowing = pPointer.down;
		if (blowing && !this._blowing)
		{
			this._airToWin += this._airBlown;
			this._airBlown = 0f;
		}
	}

	private float _maxAir;
	private float _airBlown;
	private float _endTimer;
	private float _holdTime;
	private Element _bg;
	private AnimatedElement _sb;
	private AnimatedElement _sw;
	private AnimatedElement _boom;
	private AnimatedElement _meter;
	private Element _hose;

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null)
		{
			if (clip == "Boat_Play")
			{
				// A finished, popped tire bursts when Boat_Play completes. In any other case the
				// clip stays frozen at its end.
				if (this._stateGame.Equals(Game.StateGame.Finished) && this._pop)
				{
					this._play("Boat_Lose_Burst_1");
					RalnoTec.instance.sound.stopClip("sbmg_dontoverpump_fastpumpatendv1");
					this._sb.speed = 0f;
					return;
				}
				this.animation.speed = 0f;
			}
			else if (clip == "Boat_Win")
			{
				// The scream and crash are queued on the tweener, which only advances while the
				// game is Finished.
				this._tweener.timer(0.7f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._sbScream), new object[0]);
				this._tweener.timer(1f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._sbCrash), new object[0]);
				return;
			}
			if (!(clip == "Boat_Lose_Burst_1"))
			{
				return;
			}
			this._play("NEW_Boat_Lose_Burst_2_Loop");
			// Clearing _pop means the explosion element and its sound are created once, even if
			// the burst clip completes again.
			if (this._pop)
			{
				this._boom = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
				{
					"asset",
					"054_OverPumpTire",
					"x",
					-1f,
					"y",
					ConstantsApp.VIEW_H / 1.5f - 2f,
					"scale",
					0.3f
				}));
				this._boom.animate("Bang_Lose");
				this._boom.sortingLayerName = "Midground 2";
				this._boom.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnBoomAnimationEvent));
				this._sw.animate("Squidward_Lose");
				this._pop = false;
				RalnoTec.instance.sound.playClip("sbmg_dontoverpump_tireexplodesv1", 1f, true, false, false, 1f);
				return;
			}
			// Without a pending pop, the lose clip starts 23 percent of the way in.
			this._sw.animate("Squidward_Lose", 0, 0.23f);
		}
	}

	private void OnSquidwardAnimationEvent()
	{
		if (this._sw != null)
		{
			string currentClip = this._sw.currentClip;
			if (currentClip != null)
			{
				if (!(currentClip == "Squidward_Lose"))
				{
					return;
				}
				this._sw.animate("Squidward_Lose_Loop", 0, 0f);
			}
		}
	}

	private void OnBoomAnimationEvent()
	{
		if (this._boom != null)
		{
			if (this._boom.currentClip == "Bang_Lose")
			{
				this._boom.doDelete = true;
				// The reference is dropped so that a repeated callback finds null and does
				// nothing.
				this._boom = null;
			}
		}
	}

	public override void onTransitionAnimationEvent()
	{
		string currentClip = this.transitionAnim.currentClip;
		if (currentClip != null)
		{
			if (!(currentClip == "Bubble Transition"))
			{
				return;
			}
			// The counter starts at -1, so the first completion gives case 0 and the second gives
			// case 1. After that it wraps back to 0.
			this._transitionEventCount++;
			if (this._transitionEventCount > 1)
			{
				this._transitionEventCount = 0;
			}
			switch (this._transitionEventCount)
			{
			case 0:
				this.transitionAnim.speed = 0f;
				RalnoTec.instance.sound.playClip("FN_003_EN", 1f, true, false, false, 1f);
				this._tweener.timer(1.6f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._moveTransition), new object[0]);
				break;
			case 1:
				this.transitionAnim.doDelete = true;
				RalnoTec.instance.sound.playClip("SB_129_hahaha_" + WMUtils.getRandom(1, 3) + "_EN", 0.6f, true, false, false, 1f);
				RalnoTec.instance.sound.playClip("spongebob_wumboware_tiressquealing", 1f, true, false, false, 1f);
				this.animation.speed = 0.9f;
				this._sw.speed = 1f;
				break;
			}
		}
	}

	private void _sbScream(params object[] pParams)
	{
		RalnoTec.instance.sound.playClip("SB_133_wahaaah_3_EN", 0.8f, true, false, false, 1f);
	}

	private void _sbCrash(params object[] pParams)
	{
		RalnoTec.instance.sound.playClip("sbmg_dontoverpump_carcrashv2", 1f, true, false, false, 1f);
		this._play("Boat_Parts_Win");
		this.animation.speed = 0.6f;
	}

	private bool _pop;
	private bool _blowing;
	private int _transitionEventCount = -1;
	private int _meterNum = 2;
	private WMTweener _tweener;
	private WMSound _sbLaugh;
	/// <summary>
	/// This defaults to None, which onUpdate does not handle, so air stays at zero until the first
	/// press.
	/// </summary>
	private DontOverpump.FillState fState;
	private DontOverpump.TireState tState;

	private void SetTireState(DontOverpump.TireState tS)
	{
		if (this.tState == tS)
		{
			return;
		}
		this.tState = tS;
	}

	private void SetTireFillState(DontOverpump.FillState fS)
	{
		this.fState = fS;
		switch (this.fState)
		{
		case DontOverpump.FillState.Idle:
			RalnoTec.instance.sound.playClip("sbmg_dontoverpump_airleakingv1", 0.6f, true, false, false, 1f);
			break;
		case DontOverpump.FillState.Filling:
			RalnoTec.instance.sound.stopClip("sbmg_dontoverpump_suckairv2");
			RalnoTec.instance.sound.playClip("blow-balloon", 1f, true, false, false, 1f);
			// Filling plays _sb backward. It is first pulled back to its end if it has run past
			// it, so reverse play starts inside the clip.
			if (this._sb.currentAnimatorStateInfo.normalizedTime > 1f)
			{
				this._sb.animate("New_SB_Play_EYES", 0, 1f);
			}
			this._sb.speed = -0.8f;
			break;
		case DontOverpump.FillState.Pumping:
			RalnoTec.instance.sound.playClip("sbmg_dontoverpump_suckairv2", 0.8f, true, false, false, 1f);
			// Pumping plays _sb forward from where it is, but never from before its start.
			if (this._sb.currentAnimatorStateInfo.normalizedTime < 0f)
			{
				this._sb.animate("New_SB_Play_EYES", 0, 0f);
			}
			else
			{
				this._sb.animate("New_SB_Play_EYES", 0, this._sb.currentAnimatorStateInfo.normalizedTime);
			}
			this._sb.speed = 0.7f;
			break;
		}
	}

	private enum TireState
	{
		Low,
		Perfect,
		Overinflated
	}

	private enum FillState
	{
		None,
		Pumping,
		Filling,
		Idle
	}
}
