/*
 * Runs a scrubbing minigame: pressing on the sponge and dragging counts each move event as one
 * rub, and the griddle and gunk clips are frozen and set every frame to a progress fraction of the
 * rubs done. Foam and dirt particles come from fixed pools reused in ring order, with short
 * cooldowns between spawns. Running out of rubs sets the win flag and finishes. On a win,
 * _onTransition removes the table, plays the win clip and a voice line whose end triggers the clip
 * that sets endAnimComplete. On a loss, the frozen dirt transition is released, and its first
 * event schedules moveTransition, which starts the lose scene and the end timer. The sponge's
 * intro clip and the transition share _eventCounter.
 */
using System;
using UnityEngine;

public class DoScrub : Game
{
	/// <summary>
	/// Number, 1 to 4, of the last dirt particle asset chosen, kept so neighbouring particles
	/// differ.
	/// </summary>
	private int loc;

	/// <summary>
	/// Rubs left, and the starting count; their ratio gives the scrub progress.
	/// </summary>
	private int _movesToWin;

	private int _movesToWinMAX;

	private bool _down;

	private int _foamIndex;

	/// <summary>
	/// Spawn cooldowns: a particle spawns only when the delay is exactly 0, and onUpdate clamps it
	/// back to 0.
	/// </summary>
	private float _foamTimeDelay;

	private int _dirtIndex;

	private float _dirtTimeDelay;

	/// <summary>
	/// Set to 3.5 s by moveTransition and counted down after a loss.
	/// </summary>
	private float _endTimer;

	/// <summary>
	/// Once set by a press on the sponge, onUpdate replays the scrub clip whenever it is not
	/// playing.
	/// </summary>
	private bool _soundReady;

	/// <summary>
	/// Outcome stored by onFinish for _onTransition.
	/// </summary>
	private bool _win;

	private Vector3 _pointer;

	private Element _bg;

	private AnimatedElement _sparkle;

	private AnimatedElement _tableDirt;

	private AnimatedElement _table;

	private AnimatedElement _pants;

	private AnimatedElement _swShirt;

	private AnimatedElement _hat;

	private AnimatedElement[] _foam;

	private Element[] _dirt;

	private WMRect _hitRect;

	private WMTweener _tweener;

	public DoScrub()
	{
		this._tweener = new WMTweener();
		this._hitRect = new WMRect(0f, 0f, 0f, 0f);
		this._dirt = new Element[15];
		this._foam = new AnimatedElement[10];
	}

	public override void dispose()
	{
		RalnoTec.instance.sound.stopClip("SB_114_EN");
		this._tweener.dispose();
		this._bg = null;
		this._sparkle = null;
		this._tableDirt = null;
		this._table = null;
		this._pants = null;
		this._swShirt = null;
		this._hat = null;
		this._foam = null;
		this._dirt = null;
		this._hitRect = null;
		this._tweener = null;
		base.dispose();
	}

	public override void onInit()
	{
		base.onInit();
		// Rubs needed fall with difficulty and then hold steady: 138 - 70d, truncated, gives 138
		// at d 0, 120 at d 0.25 (120.5) and 103 at d 0.5, and any difficulty above 0.5 gives 96.
		if (this._difficulty <= 0.5f)
		{
			this._movesToWin = (this._movesToWinMAX = (int)(138f - 70f * this._difficulty));
		}
		else
		{
			this._movesToWin = (this._movesToWinMAX = 96);
		}
		this._bg = base.addElement<Element>(new Element(new object[]
		{
			"asset",
			"080_background",
			"scaleX",
			0.66748047f,
			"scaleY",
			0.375f
		}));
		this._bg.sortingLayerName = "Background";
		this._table = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"y",
			1.35f
		}));
		this._table.sortingLayerName = "Midground 3";
		// The clip is frozen at speed 0 and used as a progress bar: onUpdate sets its normalized
		// time each frame.
		this._table.animate("game_dirty to clean griddle");
		this._table.speed = 0f;
		this._tableDirt = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.65f,
			"y",
			1.35f
		}));
		this._tableDirt.sortingLayerName = "Midground 2";
		this._tableDirt.animate("game_gunk to clean", 0, 0f);
		this._tableDirt.animator.speed = 0f;
		this._sparkle = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.5f,
			"x",
			-1.5f,
			"y",
			2.4f
		}));
		this._sparkle.sortingLayerName = "Foreground";
		this._sparkle.renderable.visible = false;
		for (int i = 0; i < 10; i++)
		{
			// Each foam bubble starts at x 20 with a frozen clip; onEvent moves it to the pointer,
			// makes it visible and sets its speed.
			this._foam[i] = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"080_DoScrub",
				"scale",
				0.5f,
				"x",
				20f
			}));
			this._foam[i].sortingLayerName = "Midground 1";
			this._foam[i].animate("game_bubble");
			this._foam[i].speed = 0f;
		}
		// Picks particle assets 1 to 4, since Next(4) gives 0 to 3 plus one. A repeat of the
		// previous number steps on and wraps 5 to 1; for example, previous 4 and a draw of 3 give
		// 4, then 5, then 1.
		int previous = this.loc;
		for (int j = 0; j < this._dirt.Length; j++)
		{
			previous = this.loc;
			this.loc = World.random.Next(4);
			this.loc++;
			if (this.loc == previous)
			{
				this.loc++;
				if (this.loc > 4)
				{
					this.loc = 1;
				}
			}
			this._dirt[j] = base.addElement<Element>(new Element(new object[]
			{
				"asset",
				"080_particle_" + this.loc,
				"scale",
				0.3f
			}));
			this._dirt[j].sortingLayerName = "Midground 2";
			// Hidden until a spawn sets alpha to 1.
			this._dirt[j].renderable.alpha = 0f;
		}
		base.animation = new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.5f,
			"y",
			1.5f
		});
		base.animation.sortingLayerName = "Midground 5";
		base._play("game_sponge_animation");
		this._hat = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.5f,
			"y",
			1.5f
		}));
		base.animation.sortingLayerName = "Default";
		this._hat.animate("game_hat_animation");
		this._pants = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.5f,
			"x",
			20f,
			"y",
			1.5f
		}));
		this._pants.sortingLayerName = "Midground 4";
		this._pants.animate("game pants idle");
		base.transitionAnim = new AnimatedElement(new object[]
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
		base.transitionAnim.sortingLayerName = "Foreground";
		// Started and then frozen on the dirt transition; only the lose branch of _onTransition
		// releases it.
		base._playTransition("Dirt Transition");
		base.transitionAnim.speed = 0f;
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #027",
			"rubs to win: " + this._movesToWin
		});
		switch (this._stateGame)
		{
		case Game.StateGame.Play:
			this._tweener.update(dt);
			// Progress is 1 - left/max; with 138 needed and 69 left, both clips sit at 0.5.
			this._table.animate("game_dirty to clean griddle", 0, 1f - (float)this._movesToWin / (float)this._movesToWinMAX);
			if (this._soundReady && !RalnoTec.instance.sound.isPlaying("sbmg_scrub_scrub_singlev1"))
			{
				RalnoTec.instance.sound.playClip("sbmg_scrub_scrub_singlev1", 1f, true, false, false, 1f);
			}
			if (this._foamTimeDelay > 0f)
			{
				this._foamTimeDelay -= dt;
				if (this._foamTimeDelay <= 0f)
				{
					this._foamTimeDelay = 0f;
				}
			}
			for (int i = 0; i < 10; i++)
			{
				// The test also holds at alpha 0, so idle particles are decremented and then
				// clamped back to 0 every frame.
				if (this._foam[i].renderable.alpha >= 0f)
				{
					// Foam fades over 1.5 s. Dirt moves by its velocity, its y velocity rises by 5
					// per second, and it fades over 5 s.
					this._foam[i].renderable.alpha -= dt / 1.5f;
					if (this._foam[i].renderable.alpha <= 0f)
					{
						this._foam[i].renderable.alpha = 0f;
					}
				}
			}
			if (this._dirtTimeDelay > 0f)
			{
				this._dirtTimeDelay -= dt;
				if (this._dirtTimeDelay <= 0f)
				{
					this._dirtTimeDelay = 0f;
				}
			}
			for (int j = 0; j < 10; j++)
			{
				if (this._dirt[j].renderable.alpha >= 0f)
				{
					this._dirt[j].updatePosFromVelocity(dt);
					this._dirt[j].velocity.y = this._dirt[j].velocity.y + 5f * dt;
					this._dirt[j].renderable.alpha -= dt / 5f;
					if (this._dirt[j].renderable.alpha <= 0f)
					{
						this._dirt[j].renderable.alpha = 0f;
					}
				}
			}
			this._tableDirt.animate("game_gunk to clean", 0, 1f - (float)this._movesToWin / (float)this._movesToWinMAX);
			break;
		case Game.StateGame.Finished:
			this._tweener.update(dt);
			if (this._foamTimeDelay > 0f)
			{
				this._foamTimeDelay -= dt;
				if (this._foamTimeDelay <= 0f)
				{
					this._foamTimeDelay = 0f;
				}
			}
			for (int k = 0; k < 10; k++)
			{
				if (this._foam[k].renderable.alpha >= 0f)
				{
					this._foam[k].renderable.alpha -= dt / 1.5f;
					if (this._foam[k].renderable.alpha <= 0f)
					{
						this._foam[k].renderable.alpha = 0f;
					}
				}
			}
			if (this._dirtTimeDelay > 0f)
			{
				this._dirtTimeDelay -= dt;
				if (this._dirtTimeDelay <= 0f)
				{
					this._dirtTimeDelay = 0f;
				}
			}
			for (int l = 0; l < 10; l++)
			{
				if (this._dirt[l].renderable.alpha >= 0f)
				{
					this._dirt[l].updatePosFromVelocity(dt);
					// After finishing, dirt speeds up faster (12 per second) and fades in 1 s.
					this._dirt[l].velocity.y = this._dirt[l].velocity.y + 12f * dt;
					this._dirt[l].renderable.alpha -= dt;
					if (this._dirt[l].renderable.alpha <= 0f)
					{
						this._dirt[l].renderable.alpha = 0f;
					}
				}
			}
			if (this._endTimer > 0f)
			{
				// The countdown is scaled by Time.timeScale; reaching 0 sets endAnimComplete.
				this._endTimer -= dt * UnityEngine.Time.timeScale;
				if (this._endTimer <= 0f)
				{
					this.endAnimComplete = true;
				}
				RalnoTec.instance.sound.stopClip("sbmg_scrub_scrub_losermultiloopv1");
			}
			break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// Only a loss asks for a transition here, and the outcome is stored for _onTransition.
		if (!won)
		{
			this._doTransition = true;
		}
		this._win = won;
		return base.onFinish(won);
	}

	protected override void _onTransition(params object[] pParams)
	{
		RalnoTec.instance.sound.stopClip("SB_113_EN");
		RalnoTec.instance.sound.stopClip("sbmg_scrub_scrub_singlev1");
		for (int i = 0; i < 10; i++)
		{
			// Leftover foam keeps animating slowly through the ending.
			this._foam[i].speed = 0.2f;
		}
		if (this._win)
		{
			// The win scene drops the table, gunk and pants and clears their references, so later
			// code must not use them after a win.
			this._tableDirt.doDelete = true;
			this._table.doDelete = true;
			this._pants.doDelete = true;
			this._tableDirt = null;
			this._table = null;
			this._pants = null;
			base.animation.pos.to(0f, 1.5f, 0f);
			base._play("win_NEWFLAP");
			base.animation.sortingLayerName = "Midground 4";
			this._sparkle.renderable.visible = true;
			this._sparkle.render();
			this._sparkle.animate("win_sparkle");
			// When the voice line ends, _finishSBVO plays the win clip, whose animation event sets
			// endAnimComplete.
			RalnoTec.instance.sound.playClip("SB_115_EN", 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this._finishSBVO), new object[0]);
			RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.4f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("sbmg_scrub_scrub_winsparklev1", 0.8f, true, false, false, 1f);
		}
		else
		{
			// Releases the frozen transition; its events then drive onTransitionAnimationEvent.
			base.transitionAnim.speed = 1f;
		}
		base._onTransition(pParams);
	}

	private void _finishSBVO(params object[] pParams)
	{
		// Skips the win clip if the game is already being deleted.
		if (base.animation != null && !base.doDelete)
		{
			base._play("win", 0, 0.1f);
		}
	}

	/// <summary>
	/// Scheduled 0.1 s after the first dirt transition event: it replaces the pants with the shirt,
	/// plays the lose clip and sounds, returns the griddle to its dirty frame and starts the 3.5 s
	/// end timer.
	/// </summary>
	private void moveTransition(params object[] pParams)
	{
		this._pants.doDelete = true;
		base.animation.pos.to(0f, 1.5f, 0f);
		base._play("Lose_2");
		this._swShirt = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"080_DoScrub",
			"scale",
			0.5f,
			"y",
			1.5f
		}));
		this._swShirt.sortingLayerName = "Midground 4";
		this._swShirt.animate("Lose_2_BOTTOM");
		RalnoTec.instance.sound.playClip("SB_114_EN", 1f, true, false, false, 1f);
		RalnoTec.instance.sound.playClip("chrowdboosv1", 0.3f, true, false, false, 1f);
		RalnoTec.instance.sound.playClip("sbmg_scrub_scrub_losermultiloopv1", 0.8f, true, true, false, 1f);
		this._table.animate("game_dirty to clean griddle", 0, 0f);
		this._endTimer = 3.5f;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			if (!base.isFinished())
			{
				// The pointer is converted to world space at the root's depth so it can be
				// compared with element positions.
				this._pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, this._rootTransform.position.z);
				if (pPhase.Equals(INPUT_PHASE.DOWN))
				{
					// A press counts only inside a 6 by 3 rectangle centred on the sponge.
					this._hitRect.width = 6f;
					this._hitRect.height = 3f;
					this._hitRect.x = base.animation.pos.x - this._hitRect.width * 0.5f;
					this._hitRect.y = base.animation.pos.y - this._hitRect.height * 0.5f;
					if (this._hitRect.containsVector3(this._pointer))
					{
						this._soundReady = true;
						this._down = true;
					}
				}
				else if (pPhase.Equals(INPUT_PHASE.MOVE))
				{
					if (this._down)
					{
						// The drag is clamped to x from -(VIEW_W/2 + 2.5) to VIEW_W/2 and y from
						// 1.2 to 1.5, and the pants follow the sponge.
						if (this._pointer.x <= -(ConstantsApp.VIEW_W / 2f + 2.5f))
						{
							this._pointer.x = -(ConstantsApp.VIEW_W / 2f + 2.5f);
						}
						else if (this._pointer.x >= ConstantsApp.VIEW_W / 2f)
						{
							this._pointer.x = ConstantsApp.VIEW_W / 2f;
						}
						this._pointer.y = Mathf.Clamp(this._pointer.y, 1.2f, 1.5f);
						base.animation.pos.to(this._pointer.x, this._pointer.y, 0f);
						this._pants.pos.to(this._pointer.x, this._pointer.y, 0f);
						// Each move event while pressed is one rub, however short the move; the
						// last rub wins straight away.
						if (--this._movesToWin <= 0)
						{
							RalnoTec.instance.setBool("bool_game_win", true);
							this.Finish();
						}
						else
						{
							if (this._foamTimeDelay == 0f)
							{
								this._foamTimeDelay = 0.2f;
								this._foam[this._foamIndex].renderable.alpha = 1f;
								this._foam[this._foamIndex].speed = 0.75f;
								// The bubble lands 1.4 left or 2 right of the pointer, depending
								// on the sign of the random value, and 1 below it.
								this._foam[this._foamIndex].pos.x = this._pointer.x + ((WMUtils.getRandom(-1, 1) < 0) ? -1.4f : 2f);
								this._foam[this._foamIndex].pos.y = this._pointer.y - 1f;
								this._foamIndex++;
								if (this._foamIndex >= 10)
								{
									this._foamIndex = 0;
								}
							}
							if (this._dirtTimeDelay == 0f)
							{
								this._dirtTimeDelay = 0.2f;
								this._dirt[this._dirtIndex].renderable.alpha = 1f;
								this._dirt[this._dirtIndex].pos.x = this._pointer.x;
								this._dirt[this._dirtIndex].pos.y = this._pointer.y;
								// Dirt leaves with x velocity -5 to 5 and y velocity -5 to -2; the
								// ring index wraps at 10.
								this._dirt[this._dirtIndex].velocity.x = WMUtils.getRandom(-5f, 5f);
								this._dirt[this._dirtIndex].velocity.y = WMUtils.getRandom(-5f, -2f);
								this._dirtIndex++;
								if (this._dirtIndex >= 10)
								{
									this._dirtIndex = 0;
								}
							}
						}
					}
				}
				else if (pPhase.Equals(INPUT_PHASE.UP))
				{
					this._down = false;
					RalnoTec.instance.sound.stopClip("sbmg_scrub_scrub_singlev1");
				}
			}
		}
	}

	/// <summary>
	/// Shared by the intro and transition handlers; the intro leaves it at -1 again, so the
	/// transition's first event also reads 0.
	/// </summary>
	private int _eventCounter = -1;

	private int _dirtDirection = 1;

	public override void onTransitionAnimationEvent()
	{
		string currentClip = base.transitionAnim.currentClip;
		if (currentClip != null)
		{
			if (!(currentClip == "Dirt Transition"))
			{
				return;
			}
			// The counter alternates 0 and 1: the first event schedules moveTransition after 0.1
			// s, and the second deletes the transition animation.
			this._eventCounter++;
			if (this._eventCounter > 1)
			{
				this._eventCounter = 0;
			}
			int eventCounter = this._eventCounter;
			if (eventCounter != 0)
			{
				if (eventCounter != 1)
				{
					return;
				}
				base.transitionAnim.doDelete = true;
			}
			else
			{
				this._tweener.timer(0.1f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this.moveTransition), new object[0]);
			}
		}
	}

	public override void onAnimationEvent()
	{
		string clip = base._clip;
		if (clip != null)
		{
			if (!(clip == "game_sponge_animation"))
			{
				if (!(clip == "win"))
				{
					if (!(clip == "Lose_2"))
					{
						return;
					}
					// Each lose clip event throws a burst of three dirt particles from the sponge,
					// horizontal speed 7 to 10, with the side flipped after every event.
					if (this._dirtTimeDelay == 0f)
					{
						for (int i = 0; i < 3; i++)
						{
							this._dirtTimeDelay = 0.05f;
							this._dirt[this._dirtIndex].renderable.alpha = 1f;
							this._dirt[this._dirtIndex].pos.x = base.animation.pos.x;
							this._dirt[this._dirtIndex].pos.y = base.animation.pos.y;
							this._dirt[this._dirtIndex].velocity.x = WMUtils.getRandom(-10f, -7f) * (float)this._dirtDirection;
							this._dirt[this._dirtIndex].velocity.y = WMUtils.getRandom(-8f, -2f);
							this._dirtIndex++;
							if (this._dirtIndex >= 10)
							{
								this._dirtIndex = 0;
							}
						}
					}
					this._dirtDirection *= -1;
				}
				else
				{
					// The win clip's event ends the game.
					this.endAnimComplete = true;
				}
			}
			else
			{
				// The intro clip signals twice: the first event (counter 0) moves the sponge's
				// layer, plays the splat sounds and brings the pants to x 0; the second starts the
				// voice line and the idle clip and resets the counter.
				this._eventCounter++;
				if (this._eventCounter != 0)
				{
					if (this._eventCounter == 1)
					{
						RalnoTec.instance.sound.playClip("SB_113_EN", 1f, true, true, false, 1f);
						base._play("game_sponge_idle");
						this._eventCounter = -1;
					}
				}
				else
				{
					base.animation.sortingLayerName = "Midground 1";
					RalnoTec.instance.sound.playClip("splat_07", 1f, true, false, false, 1f);
					RalnoTec.instance.sound.playClip("suck", 1f, true, false, false, 1f);
					this._pants.pos.x = 0f;
				}
			}
		}
	}
}
