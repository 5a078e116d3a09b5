/*
 * Runs a minigame in which the player drags across swimming jellyfish to net a set number of good
 * ones and avoid the red ones. The constructor sizes the counts from _difficulty, onInit spawns
 * every jelly and starts its buzz clip, onUpdate moves and bounces them, and onEvent turns a drag
 * over a jelly into a net_catch animation. The score is only settled in onAnimationEvent, when net
 * clips finish: a good catch is counted, and a red one ends the game. After that, _onTransition
 * builds a win or lose scene driven by clip-complete callbacks, timers and voice-clip completions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CollectJellyfish : Game
{
	/// <summary>
	/// Counts completions of the end-scene loop clips (net_full_FRONT on a win, jelly_idle on a
	/// loss) so the end animation stops after a few loops.
	/// </summary>
	private int loseLoop = 0;

	/// <summary>
	/// Good jellies still to catch, counted down in onAnimationEvent. It also marks where good
	/// jellies end in _jellyfish (see onEvent).
	/// </summary>
	private int _tapCount;
	private int numJellies;
	private int numBubbles;
	/// <summary>
	/// Per-buzz-number count of live jellies sharing a buzz clip, so a shared clip is only stopped
	/// when its count falls to zero.
	/// </summary>
	private int[] jellySounds;

	private WMList<JellyFish> _jellyfish;
	/// <summary>
	/// Jellies caught by the current drag, held until the net_catch clip completes and they are
	/// scored and removed.
	/// </summary>
	private WMList<JellyFish> _capturedJellyfish;

	private AnimatedElement _sb;
	private AnimatedElement _patrick;
	private AnimatedElement _winNetBkrnd;

	private Element _bg;
	private Element _shadowJelly;

	private bool moving = false;
	private bool won = false;

	private WMTweener _tweener;

	private PlayState _state = PlayState.None;

	private float speed;

	private SineMod sineBubbleRot;

	Vector3 tWorldPoint;

	private enum PlayState
	{
		None,
		Idle,
		Catching,
		Talking
	}

	private int _tapsToWin = 3;

	/// <summary>
	/// Only ever reset to -1; nothing in this class reads it.
	/// </summary>
	private int _target = -1;
	/// <summary>
	/// Phase of the net_catch completions: -1 idle, 0 on the first completion (scoring), 1 on the
	/// second (a miss or a red catch).
	/// </summary>
	private int _counter = -1;

	private bool _inputReady = true;
	/// <summary>
	/// True when the most recently caught jelly was good. On a loss it also picks the red or normal
	/// jelly clips.
	/// </summary>
	private bool _isSafe = true;

	public CollectJellyfish()
	{
		// The field initializer runs first, so _difficulty 0.5 gives 3 + 1 = 4 taps. numBubbles is
		// then (int)1.0 = 1, for 5 jellies in all.
		_tapsToWin += (int)(_difficulty * 3f);
		numBubbles = (int)(_difficulty * 2f);
		numJellies = _tapsToWin;

		_jellyfish = new WMList<JellyFish>();
		// Capacity is read back in onInit as the number of jellies to spawn.
		_jellyfish.Capacity = numJellies + numBubbles;

		_capturedJellyfish = new WMList<JellyFish>();

		jellySounds = new int[7];

		_tweener = new WMTweener();
	}
	

	public override void dispose()
	{
		// Buzz clips are started per jelly, so they are stopped by name before the lists are
		// cleared.
		_stopAllJellySounds();

		_tweener.dispose();

		for (int i = 0; i < _jellyfish.Count; ++i)
		{
			_jellyfish[i].dispose();
			_jellyfish[i] = null;
		}
		
		for (int i = 0; i < _capturedJellyfish.Count; ++i)
		{
			_capturedJellyfish[i].dispose();
			_capturedJellyfish[i] = null;
		}

		_jellyfish.Clear();
		_capturedJellyfish.Clear();

		_jellyfish = null;
		_capturedJellyfish = null;

		_sb = null;
		_patrick = null;

		_bg = null;
		_shadowJelly = null;

		sineBubbleRot = null;

		base.dispose();
	}
	
	
	public override void onInit()
	{
		base.onInit();
		
		// The play background is kept in _bg so _onTransition can delete it and put up the win or
		// lose background.
		_bg = (Element)addElement(new Element("asset", "MG_007_play", "scaleX", 0.667f * 1f, "scaleY", 0.375f * 1f, "z", 1));
		_bg.sortingLayerName = "Background";
		
		speed = 1.2f + _difficulty * 1.2f;
		
		// _tapsToWin is fixed by the constructor, so the countdown starts from it.
		_tapCount = _tapsToWin;

		sineBubbleRot = new SineMod();
		sineBubbleRot.doWave(1.5f, 4f * Mathf.PI, Mathf.PI / 2f);
		
		
		// The net starts well off-screen and is moved under a jelly only when a catch begins.
		animation = new AnimatedElement("asset", "007_CollectJellyfish", "x", 0, "y", -ConstantsApp.VIEW_H* 2f);
		animation.sortingLayerName = "Midground 2";
		
		_play("net_idle");
		
		
		JellyFish tNewJlly = null;
		AnimatedElement tAnimMovie = null;
		Vector3 tPointInView = new Vector3();
		int tBuzzNumber = -1;

		// The first numJellies passes create good jellies and the rest create red ones. This puts
		// every good jelly ahead of every red one in _jellyfish, which onEvent depends on.
		for (int i = 0; i < _jellyfish.Capacity; ++i)
		{
			tPointInView.x = WMUtils.getRandom(-ConstantsApp.VIEW_W+0.5f, ConstantsApp.VIEW_W-0.5f);
			tPointInView.y = WMUtils.getRandom(-ConstantsApp.VIEW_H+1f, ConstantsApp.VIEW_H-1f);

			if(numJellies > 0)
			{
				tAnimMovie = (AnimatedElement)addElement(new AnimatedElement("asset", "007_CollectJellyfish", "x", tPointInView.x, "y", tPointInView.y));
				tAnimMovie.sortingLayerName = "Midground 1";
				tAnimMovie.velocity = new WMPoint(WMUtils.getRandom(-speed, speed), WMUtils.getRandom(-speed, speed), 0f);
				if (tAnimMovie.velocity.x > -0.5f)
				{
					tAnimMovie.velocity.x = -1f;
				}
				else if (tAnimMovie.velocity.x < 0.5f)
				{
					tAnimMovie.velocity.x = 1f;
				}
				if (tAnimMovie.velocity.y > -0.5f)
				{
					tAnimMovie.velocity.y = -1f;
				}
				else if (tAnimMovie.velocity.y < 0.5f)
				{
					tAnimMovie.velocity.y = 1f;
				}

				tAnimMovie.animate("jelly_idle", 0, WMUtils.getRandom(0f, 0.9f));


				tBuzzNumber = WMUtils.getRandom(1, 4);

				tNewJlly = new JellyFish(tAnimMovie,
				                         new WMRect(0f, 0f, 1.5f, 2.75f),
				                         tPointInView,
				                         true,
				                         "JE_001_CALM_" + tBuzzNumber + "_EN",
				                         tBuzzNumber);
				
				tNewJlly.buzzNum--;
				jellySounds[tBuzzNumber]++;
				
				numJellies--;
			}
			else
			{
				tAnimMovie = (AnimatedElement)addElement(new AnimatedElement("asset", "007_CollectJellyfish", "scale", 1f, "x", tPointInView.x, "y", tPointInView.y));
				tAnimMovie.sortingLayerName = "Midground 1";
				// Red jellies drift at a tenth of the speed range of good ones.
				tAnimMovie.velocity = new WMPoint(WMUtils.getRandom(-speed * 0.1f, speed * 0.1f), WMUtils.getRandom(-speed * 0.1f, speed * 0.1f), 0f);
				tAnimMovie.animate("jelly_idle_RED", 0, WMUtils.getRandom(0f, 0.9f));

				tBuzzNumber = WMUtils.getRandom(1, 3);

				tNewJlly = new JellyFish(tAnimMovie,
				                         new WMRect(0f, 0f, 1.5f, 2.75f),
				                         tPointInView,
				                         false,
				                         "JE_001_ANGRY_" + tBuzzNumber + "_EN",
				                         tBuzzNumber);
				tNewJlly.buzzNum = tNewJlly.buzzNum + 4 - 1;
				jellySounds[tBuzzNumber]++;
			}
			
			RalnoTec.instance.sound.playClip(tNewJlly.buzzSound, 1f, true, true, false, 1f);
			
			// Jellies are only appended here. Later removals keep the order, so good jellies stay
			// at the front.
			_jellyfish.Add(tNewJlly);
		}
		
		_state = PlayState.Idle;
	}


	public override void onUpdate(float dt)
	{
		// Publishes the remaining catch count to the shared game-info object every frame.
		RalnoTec.instance.setObject("object_game_info", new string[] { "game #007", "swipes to win: " + _tapCount });
		
		switch (_stateGame)
		{
		case StateGame.Play:
			
			// Each jelly moves by its velocity, then its hit box is recentred on it. A jelly past
			// a screen margin has that velocity axis flipped, which makes it bounce.
			for (int i = 0; i < _jellyfish.Count; ++i)
			{
				_jellyfish[i].obj.updatePosFromVelocity(dt);
				_jellyfish[i].hitRect.centerX = _jellyfish[i].obj.pos.x;
				_jellyfish[i].hitRect.centerY = _jellyfish[i].obj.pos.y;
				
				if(_jellyfish[i].obj.pos.y < -ConstantsApp.VIEW_H + 1.5f ||
				   _jellyfish[i].obj.pos.y > ConstantsApp.VIEW_H - 1f)
					     {
					_jellyfish[i].obj.velocity.y *= -1f;
				}
				
				if(_jellyfish[i].obj.pos.x < -ConstantsApp.VIEW_W + 0.7f ||
				   _jellyfish[i].obj.pos.x > ConstantsApp.VIEW_W - 0.7f)
					   {
					_jellyfish[i].obj.velocity.x *= -1f;
				}
			}
			
			break;
			
			
		case StateGame.Finished:
			
			// The tweener is only advanced after the game finishes, so its 1.2 s win timer counts
			// from the transition.
			_tweener.update(dt);
			
			// The shadow tracks the jelly only in the lose scene. During a zap clip it is drawn
			// 2.2 units to the left.
			if( _shadowJelly != null && !animation.currentClip.Contains("jelly_zap") && !won )
			{
				_shadowJelly.pos.x = animation.pos.x;
			}
			else if( _shadowJelly != null && animation.currentClip.Contains("jelly_zap") && !won )
			{
				_shadowJelly.pos.x = animation.pos.x - 2.2f;
			}
			
			// In the lose scene SpongeBob and the jelly run right together at 1.5 units per scaled
			// second until a zap stops them.
			if(moving)
			{
				_sb.pos.x += dt * Time.timeScale * 1.5f;
				animation.pos.x += dt * Time.timeScale * 1.5f;
			}
			
			break;
		}
		
		base.onUpdate(dt);
	}


	public override bool onFinish(bool won)
	{
		// Only a loss sets _doTransition here; a win leaves it to the base class.
		if (!won)
		{
			_doTransition = true;
		}

		return base.onFinish(won);
	}


	protected override void _onTransition(params object[] pParams)
	{
		// pParams[0] carries the outcome; it decides which scene is built below.
		won = Convert.ToBoolean(pParams[0]);

		animation.speed = 1;

		_bg.doDelete = true;

		// Each remaining jelly's buzz clip is stopped and its element deleted. _stopAllJellySounds
		// then stops any shared clip by name.
		while (_jellyfish.Count > 0)
		{
			RalnoTec.instance.sound.stopClip(_jellyfish[_jellyfish.Count - 1].buzzSound);
			_jellyfish.Pop().obj.doDelete = true;
		}

		_stopAllJellySounds();

		_jellyfish.Clear();

		// The shadow starts at the net's x. The win branch rescales and moves it, and in the lose
		// scene onUpdate keeps it under the jelly.
		_shadowJelly = (Element)addElement(new Element("asset", "007_shadow", "x", animation.pos.x, "y", 2.9f));
		_shadowJelly.sortingLayerName = "Midground 3";
		
		if (won)
		{
			RalnoTec.instance.sound.playClip("JE_001_CALM_1_EN", .6f, true, true, false, 1f);
			RalnoTec.instance.sound.playClip("JE_001_CALM_2_EN", .6f, true, true, false, 1f);
			RalnoTec.instance.sound.playClip("JE_001_CALM_3_EN", .6f, true, true, false, 1f);
			RalnoTec.instance.sound.playClip("JE_001_CALM_4_EN", .6f, true, true, false, 1f);
			
			_bg = (Element)addElement(new Element("asset", "MG_007_win", "scaleX", 0.667f * 1f, "scaleY", 0.375f * 1f, "z", 1));
			_bg.sortingLayerName = "Background";
			animation.sortingLayerName = "Midground 3";
			
			_winNetBkrnd = (AnimatedElement)addElement(
				new AnimatedElement("asset", "007_CollectJellyfish", "x", -0.59f, "y", -1.5f, "scale", 1f)
			);
			
			_play("net_full_FRONT");
			_winNetBkrnd.animate("net_full_BACK");
			
			animation.pos.to(-0.69f, -1f, 0f);
			animation.renderable.scaleX = animation.renderable.scaleY = 1f;
			
			
			_sb = (AnimatedElement)addElement(
				new AnimatedElement("asset", "007_CollectJellyfish", "x", -1.8f, "y", 3f, "scale", 1.15f)
			);
			_sb.sortingLayerName = "Midground 2";
			
			_sb.animate("sb_win");
			
			_patrick = (AnimatedElement)addElement(
				new AnimatedElement("asset", "007_CollectJellyfish", "x", 2.11f, "y", 2.84f, "scale", 1.15f)
			);
			_patrick.animate("partrick_win");
			_patrick.sortingLayerName = "Midground 2";
			
			// The lip-flap talk starts after 1.2 s, once onUpdate has advanced the tweener that
			// long.
			_tweener.timer(1.2f, 0f).onComplete(_startEndGameStuff, new object[0]);
			
			_shadowJelly.renderable.scaleX = 8f;
			_shadowJelly.renderable.scaleY = 6f;
			_shadowJelly.pos.x = -4.5f;
		}
		else
		{
			_bg = (Element)addElement(new Element("asset", "MG_007_lose", "scaleX", 0.667f * 1f, "scaleY", 0.375f * 1f, "z", 1));
			_bg.sortingLayerName = "Background";
			
			_sb = (AnimatedElement)addElement(
				new AnimatedElement("asset", "007_CollectJellyfish", "x", -2.02f, "y", ConstantsApp.VIEW_H / 1.3f, "scale", 1.5f)
			);
			
			_sb.animate("sb_run_loop");
			
			_sb.sortingLayerName = "Midground 2";
			
			// In the lose scene the net's animation element shows a jelly chasing SpongeBob 2.5
			// units behind him, red if the last catch was bad.
			animation.pos.to(_sb.pos.x - 2.5f, ConstantsApp.VIEW_H / 2.3f, 0f);
			
			_play(!_isSafe ? "jelly_idle_RED" : "jelly_idle");
			
			moving = true;
			
			RalnoTec.instance.sound.playClip("JE_001_CALM_4_EN", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("spongebob_wumboware_splat2", 1f, true, false, false, 1f);
		}

		// Both branches assign _sb, so the callback always has an element. It restarts the run
		// after the zap loop ends.
		_sb.addCompleteDelegate(onSBAnimationEvent);

		base._onTransition(pParams);
	}


	private void _startEndGameStuff(params object[] pParams)
	{
		// Switches to the talking clips at the same normalized time, so the pose doesn't jump.
		// Each voice clip's completion switches its character back.
		_sb.animate("sb_win_LipFlap", 0, _sb.currentAnimatorStateInfo.normalizedTime);
		_patrick.animate("partrick_win_LipFlap", 0, _patrick.currentAnimatorStateInfo.normalizedTime);

		RalnoTec.instance.sound.playClip("PA_030_EN", 1f, true, false, false, 1f).onComplete(_onWinVoEndPA, new object[0]);
		RalnoTec.instance.sound.playClip("SB_038_EN", 1f, true, false, false, 1f).onComplete(_onWinVoEndSB, new object[0]);
	}


	private void _stopAllJellySounds()
	{
		RalnoTec.instance.sound.stopClip("JE_001_ANGRY_1_EN");
		RalnoTec.instance.sound.stopClip("JE_001_ANGRY_2_EN");
		RalnoTec.instance.sound.stopClip("JE_001_ANGRY_3_EN");
		RalnoTec.instance.sound.stopClip("JE_001_CALM_1_EN");
		RalnoTec.instance.sound.stopClip("JE_001_CALM_2_EN");
		RalnoTec.instance.sound.stopClip("JE_001_CALM_3_EN");
		RalnoTec.instance.sound.stopClip("JE_001_CALM_4_EN");
		RalnoTec.instance.sound.stopClip("superbrawlbbbrawlers_SFX_jellyfishzap");
		RalnoTec.instance.sound.stopClip("JE_001_ANGRY_STING_EN");
	}


	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (isFinished())
		{
			return;
		}
		
		// Only mouse or pointer input is handled.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			return;
		}
		
		if (_state.Equals(PlayState.Idle))
		{
			JellyFish tCollidedJellyFish = null;
			
			// A catch is only looked for while the pointer is held and moving, that is, during a
			// drag.
			if (_inputReady && pPointer.down && pPhase.Equals(INPUT_PHASE.MOVE))
			{
				tWorldPoint = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

				// The first uncaught jelly under the pointer is taken. A non-matching entry resets
				// tCollidedJellyFish to null, so it stays non-null only on a hit.
				for (int i = 0; i < _jellyfish.Count; ++i)
				{
					tCollidedJellyFish = _jellyfish[i];

					if (tCollidedJellyFish.hitRect.containsVector3(tWorldPoint) && !tCollidedJellyFish.caught)
					{
						tCollidedJellyFish.caught = true;
						_capturedJellyfish.Add(tCollidedJellyFish);

						// Good jellies occupy indices below _tapCount, so the index alone tells
						// good from red. Example: 4 good and 1 red give indices 0–3 good. Catching
						// index 2 removes it and drops _tapCount to 3, and the red one moves to
						// index 3.
						if(i < _tapCount)
						{
							_isSafe = true;
						}
						else if (i >= _tapCount)
						{
							_isSafe = false;
						}
						break;
					}
					
					tCollidedJellyFish = null;
				}

				// Once a swipe gesture is recognised, no more catches are taken until the pointer
				// lifts or a catch resets this.
				if(!pPointer.swipe.Equals(POINTER_SWIPE.NONE))
				{
					_inputReady = false;
				}
			}
			
			if (tCollidedJellyFish != null)
			{
				// The net is placed 5.8 units above the jelly and net_catch starts from its first
				// frame. The clip's completion, not this call, decides the score.
				if (_hitGoodJelly())
				{
					RalnoTec.instance.sound.playClip("Food_splatv1", 1f, true, false, false, 1f);

					float tOffsetY = 5.8f;

					animation.pos.x = tCollidedJellyFish.obj.pos.x;
					animation.pos.y = tCollidedJellyFish.obj.pos.y + tOffsetY;

					_play("net_catch", 0, 0f);
				}
				else if (_hitBadJelly())
				{
					RalnoTec.instance.sound.playClip("spongebob_wumboware_fart", 1f, true, false, false, 1f);

					float tOffsetY = 5.8f;

					animation.pos.x = tCollidedJellyFish.obj.pos.x;
					animation.pos.y = tCollidedJellyFish.obj.pos.y + tOffsetY;
					
					_play("net_catch", 0, 0f);
				}
				else if (!_targetsExist())
				{
					RalnoTec.instance.sound.playClip("swish10", 1f, true, false, false, 1f);

					float tOffsetY = 5.5f;
					
					animation.pos.x = tWorldPoint.x;
					animation.pos.y = tWorldPoint.y + tOffsetY;
					
					_play("net_catch", 0, 0f);
				}
				
				// Catching blocks further catches until the pointer lifts and the state returns to
				// Idle. The faster speed shortens the catch clip.
				_state = PlayState.Catching;
				animation.speed = 1.8000001f;
				_inputReady = true;
			}
		}
		
		// Lifting the pointer re-arms input and returns to Idle from any state, including
		// Catching.
		if (pPhase.Equals(INPUT_PHASE.UP))
		{
			_inputReady = true;
			_state = PlayState.Idle;
		}
	}


	public override void onAnimationEvent()
	{
		switch (_clip)
		{
		case "net_catch":
			// The counter starts at -1, so the first completion gives 0. After a good catch it was
			// left at 1, so the next catch's first completion goes to 2 and wraps to 0.
			_counter++;
			if (_counter > 1)
				_counter = 0;

			switch (_counter)
			{
			case 0:
				
				for (int i = 0; i < _capturedJellyfish.Count; ++i)
				{
					// Decrements the shared count for this jelly's buzz number and stops the clip
					// when no jelly still uses it.
					if ((jellySounds[_capturedJellyfish[i].buzzNum] -= 1) == 0)
					{
						RalnoTec.instance.sound.stopClip(_capturedJellyfish[i].buzzSound);
					}
					
					if (_capturedJellyfish[i].isGood)
					{
						// Reaching zero flags the win here. Finish is left to the net_caught
						// completion.
						if ((_tapCount -= 1) <= 0)
						{
							RalnoTec.instance.setBool("bool_game_win", true);
						}

						// A good catch replaces net_catch with net_caught, so its second
						// completion never comes. Setting _counter to 1 keeps the wrap above
						// correct.
						_play("net_caught", 0, 0.416667f);
						_counter = 1;

						_isSafe = true;
					}
					else
					{
						_isSafe = false;
					}

					// A red catch stops scoring any further jellies in this batch.
					if(!_isSafe)
					{
						break;
					}
				}

				// Every captured jelly leaves play, scored or not, and the captured list is
				// emptied for the next drag.
				for (int i = 0; i < _capturedJellyfish.Count; ++i)
				{
					_capturedJellyfish[i].obj.doDelete = true;
					_jellyfish.Remove(_capturedJellyfish[i]);
					_capturedJellyfish[i].dispose();
					_capturedJellyfish[i] = null;
				}
				
				_capturedJellyfish.Clear();
				_capturedJellyfish.TrimExcess();

				break;

			// Reached when net_catch completes a second time, which happens after a red catch.
			// That is treated as a loss, and the net is hidden off-screen.
			case 1:
				
				_play("net_idle");

				if (_hitBadJelly())
				{
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish();
				}

				animation.pos.y = ConstantsApp.VIEW_H * 2f;
				_counter = -1;
				
				break;
			}

			break;
		case "net_caught":
			// After a good catch, the game either finishes once the taps run out or hides the net
			// and resumes.
			if (_tapCount <= 0)
			{
				Finish();
			}
			else
			{
				_play("net_idle");

				if (_hitBadJelly())
				{
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish();
				}

				animation.pos.y = ConstantsApp.VIEW_H * 2f;
			}
			
			_target = -1;
			break;

		case "net_full_FRONT":
			// Post-increment: events see 0 to 4 as false, so the win loop ends on its sixth
			// completion.
			if(loseLoop++ > 4)
			{
				_stopAllJellySounds();
				endAnimComplete = true;
			}
			break;

		case "jelly_idle_RED":
		case "jelly_idle":
			// From the third idle completion on, the lose scene ends, but only once SpongeBob's
			// line has stopped.
			if(loseLoop++ > 1 && !RalnoTec.instance.sound.isPlaying("SB_039_EN"))
			{
				RalnoTec.instance.sound.stopClip("JE_001_CALM_4_EN");
				endAnimComplete = true;
			}
			
			// Talking guards the zap, so later idle completions skip it once the state is set.
			if (!_state.Equals(PlayState.Talking))
			{
				moving = false;
				
				animation.pos.to(_sb.pos.x - 0.4f, ConstantsApp.VIEW_H / 2.3f, 0f);
				
				// The jelly closes to 0.4 units behind SpongeBob, enlarged and slowed. After 2 s
				// his lip-flap run starts, and his voice line's end restores the plain run.
				_play(!_isSafe ? "jelly_zap_RED" : "jelly_zap");
				animation.speed = 0.4f;
				animation.renderable.scaleX = animation.renderable.scaleY = 1.6f;
				
				_sb.animate("sb_zap_loop");
				_sb.speed = 0.65f;
				
				World.tween.timer(2f, 0f).onComplete(SBRunFlap, new object[0]);

				RalnoTec.instance.sound.stopClip("JE_001_CALM_4_EN");
				RalnoTec.instance.sound.playClip("SB_039_EN", 1f, true, false, false, 1f).onComplete(SBRun, new object[0]);
				RalnoTec.instance.sound.playClip("superbrawlbbbrawlers_SFX_jellyfishzap", 1f, true, false, false, 1f);
				RalnoTec.instance.sound.playClip("JE_001_ANGRY_STING_EN", 1f, true, false, false, 1f);

				_state = PlayState.Talking;
			}
			
			break;

		case "jelly_zap_RED":
		case "jelly_zap":
			// After the zap the jelly drops back 2.5 units at normal size and speed, and its calm
			// buzz resumes.
			animation.pos.to(_sb.pos.x - 2.5f, ConstantsApp.VIEW_H / 2.3f, 0f);
			_play(!_isSafe ? "jelly_idle_RED" : "jelly_idle");
			animation.renderable.scaleX = animation.renderable.scaleY = 1f;
			animation.speed = 1f;

			RalnoTec.instance.sound.playClip("JE_001_CALM_4_EN", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.stopClip("JE_001_ANGRY_STING_EN");
			break;
		}
	}


	private void SBRun(params object[] pParams)
	{
		_sb.animate("sb_run_loop");
	}


	private void SBRunFlap(params object[] pParams)
	{
		if (_sb != null)
			_sb.animate("sb_run_loop_LipFlap");
	}


	public void onSBAnimationEvent()
	{
		switch (_sb.currentClip)
		{
		// Only the end of the zap loop matters: running resumes, and onUpdate moves both
		// characters again.
		case "sb_zap_loop":
			moving = true;
			
			_sb.animate("sb_run_loop");
			
			_sb.speed = 1f;
			break;
		}
	}


	private void _onWinVoEndPA(params object[] pArgs)
	{
		// The null guard covers a voice clip that completes after dispose has cleared _patrick.
		if (_patrick == null)
		{
			return;
		}
		
		_patrick.animate("partrick_win", 0, _patrick.currentAnimatorStateInfo.normalizedTime);
	}


	private void _onWinVoEndSB(params object[] pArgs)
	{
		if (_sb == null)
		{
			return;
		}

		_sb.animate("sb_win", 0, _sb.currentAnimatorStateInfo.normalizedTime);
	}


	private bool _targetsExist()
	{
		return _capturedJellyfish.Count > 0;
	}


	private bool _hitBadJelly()
	{
		return !_isSafe;
	}


	private bool _hitGoodJelly()
	{
		bool tTrue = true;

		// True only when a jelly was caught in this drag and the last catch was good.
		return _targetsExist() && _isSafe == tTrue;
	}


	/// <summary>
	/// Pairs a jelly's animated element with its hit box and buzz clip, its good or red role, and
	/// whether it has been caught.
	/// </summary>
	private class JellyFish
	{
		public JellyFish(AnimatedElement pObj, WMRect pHitRect, Vector3 pOriginPos, bool pIsGood,
		                 string pBuzzSound, int pBuzzNum)
		{
			_obj = pObj;
			_hitRect = pHitRect;
			_originPos = pOriginPos;
			_isGood = pIsGood;
			_buzzSound = pBuzzSound;
			_buzzNum = pBuzzNum;
			
			_hitRect.centerX = _obj.pos.x;
			// The box starts centred half a size above the element. onUpdate recentres it on the
			// position each frame.
			_hitRect.centerY = _obj.pos.y + (_obj.size.y / 2f);
		}

		private AnimatedElement _obj;
		public AnimatedElement obj
		{
			get
			{
				return _obj;
			}
		}

		private WMRect _hitRect;
		public WMRect hitRect
		{
			get
			{
				return _hitRect;
			}
		}

		private Vector3 _originPos;
		public Vector3 originPos
		{
			get
			{
				return _originPos;
			}
		}

		private bool _isGood;
		public bool isGood
		{
			get
			{
				return _isGood;
			}
		}

		private bool _caught;
		public bool caught
		{
			get
			{
				return _caught;
			}
			set
			{
				_caught = value;
			}
		}

		private string _buzzSound;
		public string buzzSound
		{
			get
			{
				return _buzzSound;
			}
		}

		private int _buzzNum;
		public int buzzNum
		{
			get
			{
				return _buzzNum;
			}
			set
			{
				_buzzNum = value;
			}
		}

		/// <summary>
		/// Only drops references. The element is deleted through doDelete by the game.
		/// </summary>
		public void dispose()
		{
			_obj = null;
			_hitRect = null;
			_buzzSound = null;
		}
	}
}
