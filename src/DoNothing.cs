/*
 * Runs a minigame the player wins by not touching anything: onInit sets the win flag to true, and
 * any input during Play clears it and finishes the game. Patrick's idle behaviour is a loop
 * between SetStatePatrick, which plays a clip per state, and onAnimationEvent, which moves to the
 * next state when a clip signals. A separate chain of voice clips, playRandomClip and
 * readyNewSound, runs until the game finishes. On finishing, _onTransition either zooms the camera
 * out into the lose sequence or swaps in the win background and sprite, and onUpdate raises
 * endAnimComplete four seconds later.
 */
using System;
using UnityEngine;

public class DoNothing : Game
{
	/// <summary>
	/// Each value maps to one clip in SetStatePatrick; onAnimationEvent chooses the next value when
	/// that clip signals.
	/// </summary>
	private enum StatePatrick
	{
		None,
		Idle,
		ScratchLoop,
		ScratchIn,
		ScratchOut,
		Blink,
		LoseIn,
		LoseLoop,
		Win
	}

	/// <summary>
	/// Starts at -1 so the loop's fourth event (values 0, 1 and 2 are skipped, 3 acts) ends the
	/// scratch; reset to -1 each time.
	/// </summary>
	private int _eventCounter = -1;

	private DoNothing.StatePatrick _statePatrick;

	private float _endTimer = 4f;

	private Element _bg;

	/// <summary>
	/// Built from the same asset as the main animation and kept hidden until LoseLoop shows it and
	/// plays the fire clip on it.
	/// </summary>
	private AnimatedElement _objects;

	private Element _winPatrick;

	private WMTweener _tweener;

	private string[] patClips;

	/// <summary>
	/// Name of the voice clip now playing, used to avoid an immediate repeat and to stop it in
	/// dispose and _onTransition.
	/// </summary>
	private string currentClip;

	public DoNothing()
	{
		this._tweener = new WMTweener();
	}

	public override void dispose()
	{
		this._tweener.dispose();
		base.dispose();
		this._bg = null;
		this._winPatrick = null;
		this._tweener = null;
		// The torch clip is the looping lose sound started in LoseLoop, and the camera reset
		// undoes the zoom set in onInit.
		RalnoTec.instance.sound.stopClip("torch_dungeon02");
		RalnoTec.instance.sound.stopClip(this.currentClip);
		ViewManager.instance.worldCamera.reset();
	}

	public override void onInit()
	{
		base.onInit();
		base.animation = new AnimatedElement(new object[]
		{
			"asset",
			"035_DoNothing_Patrick",
			"y",
			0.85f
		});
		this._objects = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"035_DoNothing_Patrick",
			"y",
			0.85f
		}));
		this._objects.renderable.visible = false;
		// The win flag starts true and only onEvent clears it, so finishing without any input
		// counts as a win.
		RalnoTec.instance.setBool("bool_game_win", true);
		this._bg = base.addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("Minigame035_lose_bg"));
		this._bg.renderable.scaleX *= 0.5f;
		this._bg.renderable.scaleY *= 0.5f;
		this._bg.sortingLayerName = "Background";
		this._winPatrick = base.addElement<Element>(new Element(new object[]
		{
			"asset",
			"035_DoNothing_Duh",
			"y",
			ConstantsApp.VIEW_H - 3f
		}));
		this._winPatrick.sortingLayerName = "Midground 1";
		this._winPatrick.renderable.visible = false;
		// Zoomed-in view for play; the lose branch of _onTransition tweens back to size 3.8 at y
		// 0, and the win branch resets the camera.
		ViewManager.instance.worldCamera.size = 2.5333333f;
		ViewManager.instance.worldCamera.renderable.y = -1f;
		this.patClips = new string[]
		{
			"PA_054_EN",
			"PA_055_EN_1",
			"PA_055_EN_2",
			"PA_055_EN_3",
			"PA_055_EN_4"
		};
		// Seeding with the first clip stops the first pick from being it: a random index that
		// lands on the current clip steps to the next one, wrapping from 4 to 0, so index 0
		// becomes index 1.
		this.currentClip = "PA_054_EN";
		int random = WMUtils.getRandom(0, 4);
		if (this.currentClip.Equals(this.patClips[random]))
		{
			if (random + 1 > 4)
			{
				random = 0;
			}
			else
			{
				random++;
			}
			this.currentClip = this.patClips[random];
		}
		else
		{
			this.currentClip = this.patClips[random];
		}
		// When this clip ends, readyNewSound schedules the next random clip, which keeps the voice
		// chain going.
		RalnoTec.instance.sound.playClip(this.currentClip, 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this.readyNewSound), new object[0]);
		this.SetStatePatrick(DoNothing.StatePatrick.Idle);
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #035"
		});
		switch (this._stateGame)
		{
		case Game.StateGame.Play:
			this._tweener.update(dt);
			break;
		case Game.StateGame.Finished:
			this._tweener.update(dt);
			// Counts down once after finishing; clamping to 0 stops the block from running again
			// after endAnimComplete is set.
			if (this._endTimer > 0f)
			{
				this._endTimer -= dt;
				if (this._endTimer <= 0f)
				{
					this._endTimer = 0f;
					this.endAnimComplete = true;
				}
			}
			break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// Only a win asks for a transition here.
		if (won)
		{
			this._doTransition = true;
		}
		return base.onFinish(won);
	}

	protected override void _onTransition(params object[] pParams)
	{
		// The first parameter carries whether the game was won.
		bool pWin = Convert.ToBoolean(pParams[0]);
		RalnoTec.instance.sound.stopClip(this.currentClip);
		// Cancels pending timers, the idle ChoosePatrickAction and the next voice clip, so neither
		// overrides the ending.
		this._tweener.stopAllTweens();
		if (!pWin)
		{
			this._tweener.tween(ViewManager.instance.worldCamera.renderable, 0.9f, WMTweener.tweenDict(new object[]
			{
				"y",
				0f,
				"size",
				3.8f
			}), true, "quad", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this.startLose), new object[0]);
			// The lose pose is held at speed 0 during the 0.9 s camera tween; startLose restores
			// speed 1 when the tween completes.
			this.animation.speed = 0f;
			this.SetStatePatrick(DoNothing.StatePatrick.LoseIn);
		}
		else
		{
			ViewManager.instance.worldCamera.reset();
			this.currentClip = "PA_055_EN_4";
			// Played without an onComplete handler, so the voice chain stops with this clip.
			RalnoTec.instance.sound.playClip(this.currentClip, 1f, true, false, false, 1f);
			this.SetStatePatrick(DoNothing.StatePatrick.Win);
		}
		base._onTransition(pParams);
	}

	private void startLose(params object[] pParams)
	{
		this.animation.speed = 1f;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Any input type or phase counts, but only during Play.
		Game.StateGame stateGame = this._stateGame;
		if (stateGame != Game.StateGame.Play)
		{
			return;
		}
		RalnoTec.instance.setBool("bool_game_win", false);
		this.Finish();
	}

	public override void onAnimationEvent()
	{
		string clip = base._clip;
		if (this._statePatrick == DoNothing.StatePatrick.Win) return; // the deleted animation's last pass
		if (clip != null)
		{
			if (!(clip == "Play Pat ButtScratch_Loop"))
			{
				if (!(clip == "Play Pat ButtScratch_Start"))
				{
					if (!(clip == "Play Pat ButtScratch_End"))
					{
						if (!(clip == "Play Pat Blink"))
						{
							if (!(clip == "Pat_LOSE"))
							{
								if (!(clip == "Pat_LOSE_INITIAL"))
								{
									return;
								}
								// The glass-break sound plays when the opening lose clip signals,
								// and Pat_LOSE follows; that clip's own event then enters
								// LoseLoop.
								RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking", 1f, true, false, false, 1f);
								base._play("Pat_LOSE");
							}
							else
							{
								this.SetStatePatrick(DoNothing.StatePatrick.LoseLoop);
							}
						}
						else
						{
							this.SetStatePatrick(DoNothing.StatePatrick.Idle);
						}
					}
					else
					{
						this.SetStatePatrick(DoNothing.StatePatrick.Idle);
					}
				}
				else
				{
					this.SetStatePatrick(DoNothing.StatePatrick.ScratchLoop);
				}
			}
			else
			{
				// Counts loop events; see the field's note for why the fourth event ends the
				// scratch.
				this._eventCounter++;
				if (this._eventCounter <= 2)
				{
					return;
				}
				this._eventCounter = -1;
				this.SetStatePatrick(DoNothing.StatePatrick.ScratchOut);
			}
		}
	}

	private void SetStatePatrick(DoNothing.StatePatrick pState)
	{
		this._statePatrick = pState;
		switch (this._statePatrick)
		{
		case DoNothing.StatePatrick.Idle:
			base.animation.speed = 1f;
			base._play("Play Pat Idle");
			// Idle is the hub of the cycle: after 0.5 to 2 s ChoosePatrickAction picks ScratchIn
			// or Blink, and both return to Idle through their clip events.
			this._tweener.timer(WMUtils.getRandom(0.5f, 2f), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this.ChoosePatrickAction), new object[0]);
			break;
		case DoNothing.StatePatrick.ScratchIn:
			base.animation.speed = 1f;
			base._play("Play Pat ButtScratch_Start", 0, 0f);
			break;
		case DoNothing.StatePatrick.ScratchOut:
			base.animation.speed = 1f;
			base._play("Play Pat ButtScratch_End", 0, 0f);
			break;
		case DoNothing.StatePatrick.ScratchLoop:
			base.animation.speed = 1f;
			this._eventCounter = -1;
			base._play("Play Pat ButtScratch_Loop", 0, 0f);
			break;
		case DoNothing.StatePatrick.Blink:
			// A random playback rate varies how long each blink takes.
			base.animation.speed = WMUtils.getRandom(0.4f, 1f);
			base._play("Play Pat Blink", 0, 0f);
			break;
		case DoNothing.StatePatrick.LoseIn:
			// Speed is left as _onTransition set it, 0, until startLose resumes it.
			base._play("Pat_LOSE_INITIAL");
			break;
		case DoNothing.StatePatrick.LoseLoop:
			base.animation.speed = 1f;
			base._play("Pat_LOSE_Idle_PATRICK");
			// The fire element is made visible and rendered before its clip starts.
			this._objects.renderable.visible = true;
			this._objects.render();
			this._objects.animate("Pat_LOSE_Idle_FIRE");
			RalnoTec.instance.sound.playClip("torch_dungeon02", 1f, true, false, false, 1f);
			break;
		case DoNothing.StatePatrick.Win:
			// The lose background is marked for deletion and replaced by a new one with the same
			// half scale and layer, and Patrick's animation is deleted so only the win sprite
			// remains.
			this._bg.doDelete = true;
			this._bg = base.addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("Minigame035_all_bg"));
			this._bg.renderable.scaleX *= 0.5f;
			this._bg.renderable.scaleY *= 0.5f;
			this._bg.sortingLayerName = "Background";
			base.animation.doDelete = true;
			this._winPatrick.renderable.visible = true;
			this._winPatrick.render();
			break;
		}
	}

	private void ChoosePatrickAction(params object[] pParams)
	{
		// A nonzero result starts a scratch, and zero a blink.
		int random = WMUtils.getRandom(0, 1);
		if (random != 0)
		{
			this.SetStatePatrick(DoNothing.StatePatrick.ScratchIn);
		}
		else
		{
			this.SetStatePatrick(DoNothing.StatePatrick.Blink);
		}
	}

	private void readyNewSound(params object[] pParams)
	{
		// Waits 0.2 to 0.5 s before the next clip, and schedules nothing once the game has
		// finished, which ends the chain.
		if (!base.isFinished())
		{
			this._tweener.timer(WMUtils.getRandom(0.2f, 0.5f), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this.playRandomClip), new object[0]);
		}
	}

	private void playRandomClip(params object[] pParams)
	{
		// Same no-repeat rule as onInit: a match with the current clip steps to the next index,
		// wrapping 4 to 0.
		int random = WMUtils.getRandom(0, 4);
		if (this.currentClip.Equals(this.patClips[random]))
		{
			if (random + 1 > 4)
			{
				random = 0;
			}
			else
			{
				random++;
			}
			this.currentClip = this.patClips[random];
		}
		else
		{
			this.currentClip = this.patClips[random];
		}
		RalnoTec.instance.sound.playClip(this.currentClip, 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this.readyNewSound), new object[0]);
	}
}
