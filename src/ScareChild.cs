/*
 * Runs a timed swipe minigame: a child walks diagonally across the screen, and a swipe counts as a
 * win only while the child is between two vertical lines. `onUpdate` moves the child, triggers
 * lightning once as it enters the window and calls `Finish` with a loss if it walks far past it.
 * `onEvent` turns a swipe into a win or loss. `onFinish` then starts the end animations, whose
 * completion callbacks chain clips and finally set `endAnimComplete`. The `loseLoop` counter is
 * shared by the child's and the ghost's completion callbacks.
 */
using UnityEngine;

public class ScareChild : Game
{
	float speed			= 1.0f;
	/// <summary>
	/// Counts animation completions; the child's laugh callback and `onAnimationEvent` both
	/// increment it and reset it when their sequence moves on.
	/// </summary>
	int   loseLoop		= 0;
	bool  _swiped		= false;
	
	float _distance		= 2.0f;
	/// <summary>
	/// Seconds the child waits before moving; the value set here is always replaced by a random
	/// delay in `onInit`.
	/// </summary>
	float _releaseChild	= 100;
	/// <summary>
	/// The scare window lies between these lines and is one unit wide, from `VIEW_W-5` up to
	/// `VIEW_W-4`; the child moves toward smaller x.
	/// </summary>
	float _startLine	= (ConstantsApp.VIEW_W-4.0f);
	float _endLine		= (ConstantsApp.VIEW_W-5.0f);

	WMTweener _tweener	= null;
	
	Element _bg;
	Element _rock;
	AnimatedElement _child;
	AnimatedElement _lightning;

	bool _lightningStrike;
	/// <summary>
	/// Set once the child song has been started, so it plays at most once per game.
	/// </summary>
	bool _stopSong		= false;
	/// <summary>
	/// Set when the game is lost before the child has reached `_startLine`, so the child must keep
	/// walking until it arrives and laughs there.
	/// </summary>
	bool _offscreen;

	Element _ghostXing;
	Element _ghostLine1;
	Element _ghostLine2;

	public ScareChild() : base()
	{
		_distance -= (_distance*_difficulty);
		_releaseChild	= 100;

		_tweener		= new WMTweener();
	}

	/*
	* Dispose objects / clean memory
	*/
	public override void dispose()
	{
		_tweener.dispose();
		base.dispose();
		_tweener		= null;
		
		_child			= null;
		_bg				= null;
		_rock			= null;
	}
		
	/*
	* We need to init all objects to use in this game
	*/
	public override void onInit()
	{
		_bg				= addElement(new Element(new object[] {"asset", "Minigame022", "scaleX", 0.667f, "scaleY", 0.375f, "x", (ConstantsApp.VIEW_W-3.0f)}));
		_bg.addElement(new Element(new object[] {"asset", "Minigame022", "scaleX", -1f, "x", -20.4f}));
		_bg.sortingLayerName = "Background";

		_rock			= addElement(new Element(new object[] {"asset", "large_spooky_rock", "x", -ConstantsApp.VIEW_W+2.7f}));
		_rock.sortingLayerName = "Midground 4";

		_ghostXing		= addElement(new Element(new object[] {"asset", "022_Ghost_Xing", "scale", 0.5f, "x", (_endLine), "y", 0.6f}));
		_ghostXing.sortingLayerName = "Midground 2";
		
		_ghostLine1		= addElement(new Element(new object[] {"asset", "022_Ghost_Line", "scale", 1.0f, "x", (_startLine+0.55f), "y", 3.12f}));
		_ghostLine1.renderable.rotationZ = 21;
		_ghostLine1.sortingLayerName = "Midground 4";

		_ghostLine2		= addElement(new Element(new object[] {"asset", "022_Ghost_Line", "scale", 1.0f, "x", (_endLine+0.55f), "y", 3.3f}));
		_ghostLine2.renderable.rotationZ = 23;
		_ghostLine2.sortingLayerName = "Midground 4";

		animation		= new AnimatedElement(new object[] {"asset", "022_ScareChild_Ghost", "scale", 1.0f, "y", 0.57f, "x", -ConstantsApp.VIEW_W+0.9});
		animation.sortingLayerName = "Midground 5";
		_play("idle");
	

		_child			= addElement(new AnimatedElement(new object[] {"asset", "022_ScareChild_Child", "scale", 1.0f, "x", ConstantsApp.VIEW_W+WMUtils.getRandom(2.0f, 4f), "y", 1.7f}));
		_child.addCompleteDelegate(OnAnimationEventChild);
		_child.sortingLayerName = "Midground 1";

		_lightning		= addElement(new AnimatedElement(new object[] {"asset", "LIghtning", "scale", 1.0f, "x", (ConstantsApp.VIEW_W-5.2f), "y", -4.0f}));
		_lightning.addCompleteDelegate(OnAnimationEventLightning);
		_lightning.sortingLayerName = "Midground 5";
		_lightning.renderable.visible = false;


		// At difficulty zero the delay is 1.5 to 2.5 seconds; at any other difficulty it ranges
		// from 0.2 to 3.5 seconds.
		if(_difficulty == 0.0f)
		{
			_releaseChild 	= WMUtils.getRandom(1.5f, 2.5f);
		}else{
			_releaseChild 	= WMUtils.getRandom(0.2f, 3.5f);
		}

		base.onInit();
	}

	public void OnAnimationEventChild()
	{
		switch(_child.currentClip)
		{
			case "scare":		// Child seen the ghost, scared?
				_child.animate("run_scared");
				// Once scared, the child runs away at speed 3, overriding the 0 set in `onFinish`,
				// because `UpdateChild` keeps moving it in the Finished state.
				speed = 3.0f;
				break;
				
			// The check uses a post-increment, so it passes on the second laugh completion
			// (`loseLoop` goes 0, then 1); the on-screen child then walks on, while an
			// offscreen-lost game ends.
			case "laugh":		// Child laughs, this cycles twice before gameover
				if(_offscreen == false)
				{
					if(loseLoop++ >= 1)
					{
						loseLoop = 0;
						speed = (1.0f+_difficulty*4.0f);
						_child.animate("walk");
					}
				}else{
					if(loseLoop++ >= 1)
					{
						endAnimComplete = true;
					}
				}
				break;
		}
	}

	public void OnAnimationEventLightning()
	{
		switch(_lightning.currentClip)
		{
			case "Zap1":	// Lightning zap done, hide it
				_lightning.speed = 0;
				_lightning.renderable.visible = false;
				break;
		}
	}


	/*
	* Main game loop
	*/
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #022", "swiped: "+_swiped});

		switch(_stateGame)
		{
			case Game.StateGame.Play:						// Game Playing...
				_tweener.update(dt);
				UpdateChild(dt);
				
				// Fires a single time when the child is 0.2 units inside the window; it also swaps
				// the child song for thunder.
				if(_lightningStrike == false && _child.pos.x < (_startLine- 0.2f))
				{
					_lightningStrike = true;
					_lightning.renderable.visible = true;
					_lightning.render();
					_lightning.animate("Zap1");
					RalnoTec.instance.sound.stopClip("ChildSong");
					RalnoTec.instance.sound.playClip("sbmg_scarekid_thunderv1", 1.0f, true);
				}

				//Between both lines, slow down and wait for the scare
				if(_child.pos.x < _startLine && _child.pos.x > _endLine)
				{
					speed = 0.3f;
					_child.animate("Scare Now");
				}else{
					speed = (1.0f+_difficulty*4.0f);
					_child.animate("walk");
					_child.speed = 2.0f+_difficulty;
				}

				// Losing happens 2.5 units beyond `_endLine`, which gives a late swipe time to
				// fail through `onEvent` first.
				if(_child.pos.x <= (_endLine-2.5f))
				{
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish();
				}
				
				break;
				
			case Game.StateGame.Finished:					// Game Complete, doing finish animation
				_tweener.update(dt);
				UpdateChild(dt);
				// Checking for the `walk` clip makes the laugh start only once; after that the
				// clip is `laugh` and this branch no longer matches.
				if(_child.pos.x <= _startLine && _offscreen == true && _child.currentClip == "walk")
				{
					speed = 0;
					_child.animate("laugh");
					RalnoTec.instance.sound.playClip("child_giggles01", 1.0f, true);
				}
				break;
		}

		base.onUpdate(dt);
	}

	private void UpdateChild(float dt)
	{
		if(_child != null)
		{
			// Scaling by `Time.timeScale` keeps both the delay and the movement in step with the
			// game's time scale.
			_releaseChild -= dt * Time.timeScale;
			if(_releaseChild <= 0)
			{
				if (RalnoTec.instance.sound.isPlaying("ChildSong") == false && isFinished() == false && _stopSong == false)
				{
					RalnoTec.instance.sound.playClip("ChildSong", 1.0f, true);
					_stopSong = true;
				}

				// Each frame the child moves left 3 to 4.5 times and up 0.52 to 0.72 times
				// `speed*dt`; at speed 1 and dt 0.016, x drops by about 0.048 to 0.072.
				_child.pos.x -= speed * dt * Time.timeScale * (3 + WMUtils.getRandom(0.0f, 1.5f));
				_child.pos.y += speed * dt * Time.timeScale * (0.52f + WMUtils.getRandom(0.0f, 0.2f));
			}
		}
	}
	
	public override bool onFinish(bool won)
	{
		// The ghost backs off 2 units; on a win, `stopAllTweens` below cancels this tween before
		// the ghost is placed directly.
		_tweener.tween(animation.pos, 0.2f*Time.timeScale, WMTweener.tweenDict(new object[] {"x", animation.pos.x + 2.0f}), true, string.Empty, 0.0f, WMTweener.TWEEN_METHOD.def);

		speed = 0;
		if(won == true)
		{
			_tweener.stopAllTweens();

			animation.pos.x = -2.25f;
			animation.pos.y = 0.77f;
			animation.sortingLayerName = "Midground 3";
			_ghostXing.sortingLayerName = "Midground 4";
			_ghostXing.lockSortingLayer();

			_play("Haunted");
			RalnoTec.instance.sound.playClip("young_girl_scream_terror_16", 0.3f, true);

			_child.animate("scare");

			_lightning.renderable.visible = true;
			_lightning.render();
			_lightning.animate("Zap1", 0, 0);
			RalnoTec.instance.sound.playClip("sbmg_scarekid_thunderv1", 0.6f, true);
		}else{
			_play("lose");
			RalnoTec.instance.sound.stopClip("sbmg_scarekid_thunderv1");
			// A child already past `_startLine` laughs in place; otherwise it keeps walking in the
			// Finished state until it reaches that line.
			if(_child.pos.x < _startLine)
			{
				_child.animate("laugh");
				RalnoTec.instance.sound.playClip("sbmg_scarekid_laughv1", 1.0f, true);
			}else{
				_offscreen = true;
				speed = (1.0f+_difficulty*4.0f);
				_child.animate("walk");
				_child.speed = 2.0f+_difficulty;
			}
			_lightning.renderable.visible = false;
			_lightning.speed = 0;
		}
		
			
		_onGameCompleted(won);

		return won;
	}

	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			if(pPhase.Equals(INPUT_PHASE.UP) && pPointer.swipe.Equals(POINTER_SWIPE.NONE) == false)
			{
				if(isFinished()) return;

				//Swiped between both lines
				if(_child.pos.x < _startLine && _child.pos.x > _endLine)
				{
					_swiped = true;
					RalnoTec.instance.sound.playClip("sbmg_ungah_firev1", 1.0f, true);
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}else{
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish();
					_child.speed = 1.0f;

				}
			}
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "Haunted":					// Start the Haunted looping
				_play("haunted_loop", 0, 0f);
				break;
				
			case "haunted_loop":			// We already looped twice, end
				// Post-increment means the third completion of `haunted_loop` moves on to
				// `VICTORY` and resets the counter for it.
				if(loseLoop++ >= 2)
				{	
					loseLoop = 0;
					animation.pos.x = -2.4f;
					animation.pos.y = 0.88f;
					animation.sortingLayerName = "Midground 3";
					_play("VICTORY");
					_ghostXing.sortingLayerName = "Midground 2";
					_ghostXing.lockSortingLayer();
				}
				break;
				
			case "lose":					// We already looped twice, end
				// Because `loseLoop` is never negative, the first completion of `lose` ends the
				// game whenever the child was not offscreen; offscreen games end from the child's
				// laugh callback instead.
				if(loseLoop++ >= 0 && _offscreen == false)
				{
						endAnimComplete = true;
				}
				break;

			case "VICTORY":					// After win
				// Ends the game on the third `VICTORY` completion, counting from the reset done in
				// `haunted_loop`.
				if(loseLoop++ >= 2)
				{
					endAnimComplete = true;
				}
				break;
		}
	}
	
}
