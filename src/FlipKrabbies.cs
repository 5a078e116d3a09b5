/*
 * Runs a patty-flipping minigame in which raw patties cook through several stages on a timer and
 * the player flips each one with a press followed by an upward swipe. onUpdate ages every
 * unflipped patty and swaps its sprite at fixed fractions of its own burn time. onEvent primes a
 * flip on press and commits it on an upward swipe. onAnimationEvent then counts the events of the
 * flip clip to swap in the flipped sprite, re-enable input and finish the game once enough flips
 * are done. onFinish builds either the win scene or the fire-and-foam lose scene. The Finished
 * state then waits out _endTimer before it reports that the end animation is complete.
 */
using System;
using UnityEngine;

public class FlipKrabbies : Game
{
	/// <summary>
	/// Number of patties and the number of flips needed to win: 3 by default, and the constructor
	/// raises it to 5 or 7 for difficulty 0.5 or 1.
	/// </summary>
	private int _swipesToWin = 3;

	private int _burntCount;

	private int _swipeCount;

	private Element _bg;

	private Element _table1;

	private Element _table2;

	private AnimatedElement _sb;

	private WMTweener _tweener;

	/// <summary>
	/// Counts animation events of the current clip, starting from -1 so that the first event is 0.
	/// It is reset to -1 before each flip clip and before the lose voice clip, so both sequences
	/// restart their counting.
	/// </summary>
	private int _eventCounter = -1;

	/// <summary>
	/// Cleared when a flip is committed and set again on the second flip-clip event, which blocks a
	/// new flip while the arm animation is still playing.
	/// </summary>
	private bool _flipReady = true;

	/// <summary>
	/// KrabbyPatty is a struct, so every change is written through _patties[i]. Writing to a local
	/// copy would leave the array unchanged.
	/// </summary>
	private FlipKrabbies.KrabbyPatty[] _patties;

	private Vector3 _pointer;

	/// <summary>
	/// Index of the patty picked on press; the swipe branch and the flip-clip events act on this
	/// patty.
	/// </summary>
	private int _meatIndex;

	/// <summary>
	/// Seconds left before endAnimComplete is set in the Finished state: 3 after a win and 4.5
	/// after a loss.
	/// </summary>
	private float _endTimer;

	/// <summary>
	/// True between a press that hit an unflipped patty and the upward swipe that flips it. While
	/// it is set, further presses do not re-pick a patty.
	/// </summary>
	private bool _wasPrimed;

	/// <summary>
	/// The patty array is sized from _swipesToWin here, so the difficulty check must come before
	/// the allocation.
	/// </summary>
	public FlipKrabbies()
	{
		if (this._difficulty == 0.5f)
		{
			this._swipesToWin = 5;
		}
		else if (this._difficulty == 1f)
		{
			this._swipesToWin = 7;
		}
		this._swipeCount = this._swipesToWin;
		this._burntCount = 0;
		this._tweener = new WMTweener();
		this._patties = new FlipKrabbies.KrabbyPatty[this._swipesToWin];
	}

	public override void dispose()
	{
		// The tweener is disposed before base.dispose. The element references are then cleared
		// only on this side.
		this._tweener.dispose();
		base.dispose();
		this._bg = null;
		this._table1 = null;
		this._table2 = null;
		this._sb = null;
		for (int i = 0; i < this._patties.Length; i++)
		{
			this._patties[i].meat = null;
			this._patties[i].hitRect = null;
		}
		this._patties = null;
		this._tweener = null;
	}

	public override void onInit()
	{
		this._bg = this.addElement(new Element(new object[]
		{
			"asset",
			"MG_006_play_lose",
			"scaleX",
			0.7f,
			"scaleY",
			0.4f,
			"z",
			1
		}));
		this._bg.sortingLayerName = "Background";
		this._sb = this.addElement(new AnimatedElement(new object[]
		{
			"asset",
			"006_FlipKrabbies",
			"y",
			1.13f
		}));
		this._sb.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnAnimationSbEvent));
		this._sb.animate("Spongebob_Base_Idle");
		this._sb.speed = 2f;
		this._table1 = this.addElement(new Element(new object[]
		{
			"asset",
			"MG_006_Grill_table",
			"z",
			1,
			"scaleX",
			0.9f,
			"scaleY",
			1.8f,
			"x",
			3.5f,
			"y",
			2.8f
		}));
		this._table1.sortingLayerName = "Midground 2";
		this._table2 = this.addElement(new Element(new object[]
		{
			"asset",
			"MG_006_Grill_table",
			"z",
			1,
			"scaleX",
			0.9f,
			"scaleY",
			1.8f,
			"x",
			-5.3f,
			"y",
			2.8f
		}));
		// Negating scaleX mirrors the second grill table horizontally, so the two tables face each
		// other.
		this._table2.renderable.scaleX *= -1f;
		this._table2.sortingLayerName = "Midground 2";
		// The main animated character is not added with addElement. It takes the flip, win and
		// lose clips through _play.
		this.animation = new AnimatedElement(new object[]
		{
			"asset",
			"006_FlipKrabbies",
			"y",
			1.13f
		});
		this.animation.sortingLayerName = "Midground 2";
		// At difficulty 0.5 or below the patties sit 2 units apart around x=0. For example, 3
		// patties give startX=-2 and x=-2, 0, 2, and 5 patties give x=-4 to 4. Above 0.5 they
		// start at -4.2 and step 1.4, so 7 patties span -4.2 to 4.2.
		float startX = (this._difficulty > 0.5f) ? -4.2f : (-this._swipesToWin + 1f);
		for (int i = 0; i < this._swipesToWin; i++)
		{
			if (this._difficulty <= 0.5f)
			{
				this._patties[i].meat = this.addElement(new Element(new object[]
				{
					"asset",
					"patty_raw",
					"scale",
					0.4f,
					"y",
					2.33f,
					"x",
					startX + 2 * i
				}));
				this._patties[i].meat.sortingLayerName = "Midground 1";
			}
			else
			{
				// Even and odd patties are nudged 0.4 down or up, so the tighter 1.4-unit spacing
				// forms a zigzag instead of a row.
				float offsetY = (i % 2 == 0) ? -0.4f : 0.4f;
				this._patties[i].meat = this.addElement(new Element(new object[]
				{
					"asset",
					"patty_raw",
					"scale",
					0.4f,
					"y",
					2.33f + offsetY,
					"x",
					startX + 1.4f * i
				}));
				this._patties[i].meat.sortingLayerName = "Midground 1";
			}
			this._patties[i].pStatus = FlipKrabbies.PattyStatus.Raw;
			// Each patty gets its own random burn time, drawn between 3 and 1 seconds less than
			// the stored game length. maxBurnTime keeps the starting value so that the stage
			// thresholds scale with it.
			this._patties[i].maxBurnTime = (this._patties[i].burnTime = WMUtils.getRandom(RalnoTec.instance.getFloat("float_current_game_seconds") - 3f, RalnoTec.instance.getFloat("float_current_game_seconds") - 1f));
			// The hit area is a 2.5 by 2.5 rectangle centred on the patty. onEvent tests presses
			// against it.
			this._patties[i].hitRect = new WMRect(0f, 0f, 2.5f, 2.5f);
			this._patties[i].hitRect.centerX = this._patties[i].meat.pos.x;
			this._patties[i].hitRect.centerY = this._patties[i].meat.pos.y;
			this._patties[i].wasFlipped = false;
		}
		this.animation.speed = 2.4f;
		base.onInit();
	}

	public override void onUpdate(float dt)
	{
		// Publishes the remaining flip count each frame as game info.
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #006",
			"swipes to win: " + this._swipeCount
		});
		switch (this._stateGame)
		{
		case Game.StateGame.Play:
			this._tweener.update(dt);
			for (int i = 0; i < this._patties.Length; i++)
			{
				if (!this._patties[i].wasFlipped)
				{
					// Only unflipped patties age. Flipping freezes a patty at its current stage.
					this._patties[i].burnTime -= dt * Time.timeScale;
					// The stages trigger at fractions of maxBurnTime. With maxBurnTime 8, the
					// patty turns Cooked at 6 (2 s in), Dark at about 2.67, Burnt at 0 and OnFire
					// at -2 (10 s in). The else-if chain allows at most one stage change per patty
					// per frame.
					if (this._patties[i].burnTime <= this._patties[i].maxBurnTime * 0.75f && this._patties[i].pStatus.Equals(FlipKrabbies.PattyStatus.Raw))
					{
						this._patties[i].pStatus = FlipKrabbies.PattyStatus.Cooked;
						float x = this._patties[i].meat.pos.x;
						float y = this._patties[i].meat.pos.y;
						this._patties[i].meat.doDelete = true;
						this._patties[i].meat = this.addElement(new Element(new object[]
						{
							"asset",
							"patty_cooked",
							"scale",
							0.4f,
							"y",
							y,
							"x",
							x
						}));
						this._patties[i].meat.sortingLayerName = "Midground 1";
					}
					else if (this._patties[i].burnTime <= this._patties[i].maxBurnTime / 3f && this._patties[i].pStatus.Equals(FlipKrabbies.PattyStatus.Cooked))
					{
						this._patties[i].pStatus = FlipKrabbies.PattyStatus.Dark;
						float x = this._patties[i].meat.pos.x;
						float y = this._patties[i].meat.pos.y;
						this._patties[i].meat.doDelete = true;
						this._patties[i].meat = this.addElement(new Element(new object[]
						{
							"asset",
							"patty_dark",
							"scale",
							0.4f,
							"y",
							y,
							"x",
							x
						}));
						this._patties[i].meat.sortingLayerName = "Midground 1";
					}
					else if (this._patties[i].burnTime <= 0f && this._patties[i].pStatus.Equals(FlipKrabbies.PattyStatus.Dark))
					{
						this._patties[i].pStatus = FlipKrabbies.PattyStatus.Burnt;
						float x = this._patties[i].meat.pos.x;
						float y = this._patties[i].meat.pos.y;
						this._patties[i].meat.doDelete = true;
						this._patties[i].meat = this.addElement(new Element(new object[]
						{
							"asset",
							"patty_burnt",
							"scale",
							0.4f,
							"y",
							y,
							"x",
							x
						}));
						this._patties[i].meat.sortingLayerName = "Midground 1";
					}
					else if (this._patties[i].burnTime <= -(this._patties[i].maxBurnTime / 4f) && this._patties[i].pStatus.Equals(FlipKrabbies.PattyStatus.Burnt))
					{
						this._patties[i].pStatus = FlipKrabbies.PattyStatus.OnFire;
						// Each patty reaches OnFire at most once, and flipped patties stop aging.
						// This count therefore reaches _swipesToWin only when no patty was flipped
						// before all of them caught fire.
						if (++this._burntCount >= this._swipesToWin)
						{
							RalnoTec.instance.setBool("bool_game_win", false);
							base.Finish();
						}
					}
				}
			}
			break;
		case Game.StateGame.Finished:
			this._tweener.update(dt);
			// Counts down only from a positive value set by onFinish. endAnimComplete is set once,
			// on the frame it crosses zero.
			if (this._endTimer > 0f)
			{
				this._endTimer -= dt;
				if (this._endTimer <= 0f)
				{
					this.endAnimComplete = true;
				}
			}
			break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		RalnoTec.instance.sound.stopClip("sizzle");
		// This centred position is kept for a win. The lose branch moves the character again.
		this.animation.pos.x = 0f;
		this.animation.pos.y = ConstantsApp.VIEW_H / 2f;
		if (won)
		{
			this._sb.renderable.visible = false;
			this._table1.doDelete = true;
			this._table2.doDelete = true;
			this._bg.doDelete = true;
			this._bg = this.addElement(new Element(new object[]
			{
				"asset",
				"MG_006_win",
				"scaleX",
				0.7f,
				"scaleY",
				0.4f,
				"z",
				1
			}));
			this._bg.sortingLayerName = "Background";
			for (int i = 0; i < this._swipesToWin; i++)
			{
				if (this._patties[i].meat != null)
				{
					this._patties[i].meat.doDelete = true;
					this._patties[i].meat = null;
				}
			}
			this._play("Flap_WIN");
			this.animation.speed = 1f;
			// The two voice lines are picked with roughly equal chance. When the chosen line ends,
			// _playWin switches to the WIN clip.
			RalnoTec.instance.sound.playClip((WMUtils.getRandom(-1f, 1f) <= 0f) ? "KR_009_EN" : "KR_010_EN", 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this._playWin), new object[0]);
			RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.35f, true, false, false, 1f);
			// Three copies of the same celebration clip are created: one element at y=-2 and two
			// more added under it at x=-4 and x=4.
			AnimatedElement animatedElement = this.addElement(new AnimatedElement(new object[]
			{
				"asset",
				"006_FlipKrabbies",
				"y",
				-2f,
				"z",
				-0.1f
			}));
			animatedElement.animate("NewAnimation");
			animatedElement.sortingLayerName = "Foreground";
			AnimatedElement childElement = animatedElement.addElement(new AnimatedElement(new object[]
			{
				"asset",
				"006_FlipKrabbies",
				"x",
				-4f,
				"z",
				-0.1f
			}));
			childElement.animate("NewAnimation");
			childElement = animatedElement.addElement(new AnimatedElement(new object[]
			{
				"asset",
				"006_FlipKrabbies",
				"x",
				4f,
				"z",
				-0.1f
			}));
			childElement.animate("NewAnimation");
			this._endTimer = 3f;
		}
		else
		{
			RalnoTec.instance.sound.playClip("SB_144_aaaaaah_3_EN", 0.6f, true, false, false, 1f);
			this._sb.pos.x = -3.69f;
			this._sb.pos.y = 0.32f;
			this._sb.animate("Spongebob_lose");
			// Resetting the counter makes the MrKrab_Lose_VO events in onAnimationEvent start
			// again from 0.
			this._eventCounter = -1;
			this.animation.speed = 1f;
			this._play("MrKrab_Lose_VO");
			this.animation.sortingLayerName = "Default";
			this.animation.pos.x = 2.27f;
			this.animation.pos.y = 0.29f;
			for (int j = 0; j < this._swipesToWin; j++)
			{
				if (this._patties[j].meat != null && !this._patties[j].wasFlipped)
				{
					this._patties[j].meat.doDelete = true;
					// These layout formulas repeat the ones in onInit, so each unflipped patty is
					// redrawn as burnt in the same spot with a fire animation over it.
					float startX = (this._difficulty > 0.5f) ? -4.2f : (-this._swipesToWin + 1f);
					AnimatedElement animatedElement;
					if (this._difficulty <= 0.5f)
					{
						this._patties[j].meat = this.addElement(new Element(new object[]
						{
							"asset",
							"patty_burnt",
							"scale",
							0.4f,
							"y",
							2.33f,
							"x",
							startX + 2 * j
						}));
						this._patties[j].meat.sortingLayerName = "Midground 2";
						animatedElement = this.addElement(new AnimatedElement(new object[]
						{
							"asset",
							"006_FlipKrabbies",
							"x",
							this._patties[j].meat.pos.x,
							"y",
							2f,
							"scaleX",
							0.7f
						}));
					}
					else
					{
						float offsetY = (j % 2 == 0) ? -0.4f : 0.4f;
						this._patties[j].meat = this.addElement(new Element(new object[]
						{
							"asset",
							"patty_burnt",
							"scale",
							0.4f,
							"y",
							2.33f + offsetY,
							"x",
							startX + 1.4f * j
						}));
						this._patties[j].meat.sortingLayerName = "Midground 2";
						animatedElement = this.addElement(new AnimatedElement(new object[]
						{
							"asset",
							"006_FlipKrabbies",
							"x",
							this._patties[j].meat.pos.x,
							"y",
							2f + offsetY,
							"scaleX",
							0.7f
						}));
					}
					// The patty is drawn at sorting order 0 and its fire at 1, so the flames
					// render above the burnt sprite.
					this._patties[j].meat.sortingOrder = 0;
					animatedElement.animate("fire");
					animatedElement.sortingLayerName = "Midground 1";
					animatedElement.sortingOrder = 1;
				}
			}
			RalnoTec.instance.sound.playClip("sizzle", 1f, true, false, false, 1f);
			this._endTimer = 4.5f;
		}
		base._onGameCompleted(won);
		return won;
	}

	private void _playWin(params object[] pArgs)
	{
		// Passing the current normalized time makes WIN continue from the same point in its cycle,
		// not from its start.
		float normalizedTime = this.animation.currentAnimatorStateInfo.normalizedTime;
		this._play("WIN", 0, normalizedTime);
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only mouse input is handled, and only while no flip animation is in progress.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !this._flipReady)
		{
			return;
		}
		Game.StateGame stateGame = this._stateGame;
		if (stateGame != Game.StateGame.Play)
		{
			return;
		}
		if (pPhase.Equals(INPUT_PHASE.DOWN) && !this._wasPrimed)
		{
			this._pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, this._rootTransform.position.z);
			// The first unflipped patty whose hit rectangle contains the world-space press is
			// picked. If none contains it, nothing is primed.
			for (int i = 0; i < this._patties.Length; i++)
			{
				if (!this._patties[i].wasFlipped && this._patties[i].hitRect.containsVector3(this._pointer))
				{
					this._meatIndex = i;
					this._wasPrimed = true;
					break;
				}
			}
		}
		else if (pPointer.swipe.Equals(POINTER_SWIPE.UP) && this._wasPrimed)
		{
			// Committing a flip uses up one of the required flips and locks input until the flip
			// clip's second event.
			RalnoTec.instance.sound.playClip("sizzle_short", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("spinninggame_plunger_throw", 1f, true, false, false, 1f);
			this._flipReady = false;
			this._swipeCount--;
			// SpongeBob and the arm animation both slide over 0.1 s to 0.7 left of the chosen
			// patty, so the flip lines up with it.
			float targetX = this._patties[this._meatIndex].meat.pos.x - 0.7f;
			this._tweener.tween(this._sb.pos, 0.1f, WMTweener.tweenDict(new object[]
			{
				"x",
				targetX
			}), true, string.Empty, 0f, "def");
			this._tweener.tween(this.animation.pos, 0.1f, WMTweener.tweenDict(new object[]
			{
				"x",
				targetX
			}), true, string.Empty, 0f, "def");
			this._eventCounter = -1;
			this._play("Spongebob_Arm_Flip", 0, 0f);
			this._patties[this._meatIndex].wasFlipped = true;
		}
	}

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null)
		{
			if (!(clip == "Spongebob_Arm_Flip"))
			{
				if (!(clip == "MrKrab_Lose_VO"))
				{
					return;
				}
				// Lose sequence. Event 0 plays a voice line and event 1 adds the first foam. Every
				// later event plays the static clip and two growing foam bursts, then resets the
				// counter.
				this._eventCounter++;
				if (this._eventCounter == 0)
				{
					RalnoTec.instance.sound.playClip("KR_011_EN", 1f, true, false, false, 1f);
					return;
				}
				if (this._eventCounter == 1)
				{
					Debug.Log("doing first lose thing");
					RalnoTec.instance.sound.playClip("sbmg_flipfast_extiguishershortv1", 1f, true, false, false, 1f);
					AnimatedElement animatedElement = this.addElement(new AnimatedElement(new object[]
					{
						"asset",
						"006_FlipKrabbies",
						"x",
						-1.04f,
						"y",
						0.87f
					}));
					animatedElement.animate("foam_in");
					animatedElement.sortingLayerName = "Midground 1";
					animatedElement.sortingOrder = 2;
					return;
				}
				this._play("MrKrab_Lose_VO_static");
				RalnoTec.instance.sound.playClip((WMUtils.getRandom(-2f, 2f) >= 0f) ? "KR_012_EN" : "KR_013_EN", 1f, true, false, false, 1f);
				RalnoTec.instance.sound.playClip("sbmg_flipfast_extiguisherlongv1", 1f, true, false, false, 1f);
				AnimatedElement animatedElement2 = this.addElement(new AnimatedElement(new object[]
				{
					"asset",
					"006_FlipKrabbies",
					"x",
					-3.27f,
					"y",
					1.79f
				}));
				animatedElement2.animate("foam on the griller");
				animatedElement2.speed = 1.5f;
				animatedElement2.sortingLayerName = "Foreground";
				animatedElement2.sortingOrder = 3;
				this._tweener.tween(animatedElement2.renderable, 2f, WMTweener.tweenDict(new object[]
				{
					"scaleX",
					animatedElement2.renderable.scaleX * 5f,
					"scaleY",
					animatedElement2.renderable.scaleY * 5f
				}), true, string.Empty, 0f, "def");
				animatedElement2 = this.addElement(new AnimatedElement(new object[]
				{
					"asset",
					"006_FlipKrabbies",
					"x",
					1.4f,
					"y",
					1.79f
				}));
				animatedElement2.animate("foam on the griller");
				animatedElement2.speed = 1.5f;
				animatedElement2.sortingLayerName = "Foreground";
				animatedElement2.sortingOrder = 3;
				// Both foam bursts grow to five times their size over 2 s. Only the second burst's
				// completion triggers the full-screen foam overlay.
				this._tweener.tween(animatedElement2.renderable, 2f, WMTweener.tweenDict(new object[]
				{
					"scaleX",
					animatedElement2.renderable.scaleX * 5f,
					"scaleY",
					animatedElement2.renderable.scaleY * 5f
				}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._onFoamComplete), new object[0]);
				this._eventCounter = -1;
				return;
			}
			else
			{
				// Flip clip sequence. Event 0 swaps in the flipped sprite, event 1 re-enables
				// input, and later events end the game when no flips remain.
				this._eventCounter++;
				if (this._eventCounter == 0)
				{
					if (this._swipeCount >= 0)
					{
						float x = this._patties[this._meatIndex].meat.pos.x;
						float y = this._patties[this._meatIndex].meat.pos.y;
						// The flipped clip name is the stage name plus "Flipped", with Dark mapped
						// to Cooked and OnFire to Burnt. A raw patty uses "RawFlipped" and a burnt
						// one uses "BurntFlipped", so renaming an enum member changes which clip
						// is requested.
						string stage = this._patties[this._meatIndex].pStatus.ToString();
						if (stage.Equals("Dark"))
						{
							stage = "Cooked";
						}
						else if (stage.Equals("OnFire"))
						{
							stage = "Burnt";
						}
						this._patties[this._meatIndex].meat.doDelete = true;
						this._patties[this._meatIndex].meat = this.addElement(new AnimatedElement(new object[]
						{
							"asset",
							"006_FlipKrabbies",
							"x",
							x,
							"y",
							y
						})).animate(stage + "Flipped");
						(this._patties[this._meatIndex].meat as AnimatedElement).sortingLayerName = "Midground 1";
					}
					// After the last flip, the win flag is set at event 0, but Finish is called
					// only on a later event of the clip.
					if (this._swipeCount <= 0)
					{
						RalnoTec.instance.setBool("bool_game_win", true);
						return;
					}
				}
				else if (this._eventCounter != 1)
				{
					if (this._swipeCount <= 0)
					{
						base.Finish();
					}
					this._eventCounter = -1;
					return;
				}
				else
				{
					// Event 1 releases the primed patty and lets a new press pick the next one.
					this._wasPrimed = false;
					this._flipReady = true;
				}
				return;
			}
		}
	}

	private void OnAnimationSbEvent()
	{
		string currentClip = this._sb.currentClip;
		if (currentClip != null)
		{
			if (currentClip == "Spongebob_Base_Idle")
			{
				// Each time the idle clip completes, its speed is re-rolled between 0.5 and 2,
				// which varies the idle pace.
				this._sb.speed = WMUtils.getRandom(0.5f, 2f);
				return;
			}
		}
	}

	private void _onFoamComplete(params object[] pParams)
	{
		// The overlay starts fully transparent and fades in over 0.1 s.
		Element foam = this.addElement(new Element(new object[]
		{
			"asset",
			"FOAM",
			"scaleX",
			0.7f,
			"scaleY",
			0.4f
		}));
		foam.sortingLayerName = "Mechanic";
		foam.renderable.alpha = 0f;
		this._tweener.tween(foam.renderable, 0.1f, WMTweener.tweenDict(new object[]
		{
			"alpha",
			1f
		}), true, string.Empty, 0f, "def");
	}

	/// <summary>
	/// Per-patty state: its current sprite, cooking stage, remaining and starting burn times,
	/// flipped flag and press area.
	/// </summary>
	private struct KrabbyPatty
	{
		public Element meat;

		public FlipKrabbies.PattyStatus pStatus;

		public float maxBurnTime;

		public float burnTime;

		public bool wasFlipped;

		public WMRect hitRect;
	}

	/// <summary>
	/// Stages in cooking order. onUpdate moves a patty forward one stage at a time, and the member
	/// names form clip names in onAnimationEvent.
	/// </summary>
	private enum PattyStatus
	{
		Raw,
		Cooked,
		Dark,
		Burnt,
		OnFire
	}
}
