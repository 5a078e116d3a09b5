/*
 * Runs a chase in which a worm closes in from the left on two runner sprites while two background
 * tiles scroll past. onInit builds the scene and sets the worm's starting speed and grace time
 * from _difficulty. Each Play frame, onUpdate calls UpdateWorm, which speeds the worm up, scrolls
 * and wraps the tiles, and counts down a devour timer while the worm is close. Taps in onEvent
 * slow the worm, or, on the lit speed button, start a sprint that drives it back. onFinish
 * switches UpdateWorm into its ending branch, and tween callbacks and onAnimationEvent then set
 * the end timers.
 */
using UnityEngine;

public class RunFromWorm : Game
{
	private Element _bg1;
	private Element _bg2;
	private Element winCoral;
	private Element speedOff;
	private Element speedOn;

	private AnimatedElement sandyAnim;
	private AnimatedElement worm;
	private AnimatedElement wormBack;
	private AnimatedElement fire;
	private AnimatedElement effects;
	private AnimatedElement _sbEffect;
	private AnimatedElement _sandyEffect;
 
    private WMTweener _tweener;

    private WMRect _speedRect;
    private Vector3 _pointer;

    /// <summary>
    /// Set by onFinish on both outcomes. It switches UpdateWorm from the chase branch to the ending
    /// branch, where the worm runs off and the coral scrolls in.
    /// </summary>
    private bool wormMove;
    /// <summary>
    /// Direction of the speed button's colour pulse: true while the red channel steps down toward
    /// 0.645, false while it climbs back to 1.0.
    /// </summary>
    private bool dimDown = true;
    /// <summary>
    /// Set only on a loss, where the worm, its back copy and sandyAnim are deleted; it makes
    /// UpdateWorm do nothing.
    /// </summary>
    private bool _stopUpdate;
    /// <summary>
    /// True from a tap on the lit speed button until the worm is back at its start x. While it is
    /// set, worm speed stops growing, taps no longer slow the worm and the devour countdown pauses.
    /// </summary>
    private bool _sprinting;
    /// <summary>
    /// Seconds left in the Finished state before endAnimComplete is set. It is 3.5 after a loss and
    /// 1.0 once the winning "land" clip fires its event.
    /// </summary>
    private float _timeToEnd;
    /// <summary>
    /// Seconds the worm may spend within 5 units of sandyAnim before the game is lost. It keeps
    /// counting down across approaches and is restored only when a sprint starts.
    /// </summary>
    private float _devourTime;
    /// <summary>
    /// Worm x speed in units per second. It is set to -8 during a sprint, so the worm moves left.
    /// </summary>
    private float _speedIncrease;
    /// <summary>
    /// Footstep counter shared by the run and dash clips. It starts at -1, so the first animation
    /// event lands on 0.
    /// </summary>
    private int animCount;
    /// <summary>
    /// Cycles 1, 2, 1, … during the dash and picks the footstep sound variant.
    /// </summary>
    private int stepCount;

    private Color standardColor;
    /// <summary>
    /// Per-frame RGB step for the speed button's pulse.
    /// </summary>
    private Color smallChange;

    public RunFromWorm()
    {

        animCount = -1;
        stepCount = 0;

    }
    public override void dispose()
    {


        // The tweener is created in onInit, so it is null if dispose runs before init.
        if (_tweener != null)
        {
            _tweener.dispose();
        }

        _bg1 = null;
        _bg2 = null;
        winCoral = null;
        sandyAnim = null;
        worm = null;
        wormBack = null;
        fire = null;
        effects = null;
        _sbEffect = null;
        _sandyEffect = null;
        speedOff = null;
        speedOn = null;

        base.dispose();
    }
	public override void onInit()
	{
		base.onInit();
        
        // Defaults to a win. Only the devour countdown in UpdateWorm sets this to false before
        // calling Finish.
        RalnoTec.instance.setBool("bool_game_win", true);

        _tweener = new WMTweener();

		_bg1 = addElement (new Element (new object[]{
            "asset", "038_MG_038_play_win",
            "scaleX", 0.68f,
            "scaleY", 0.375f,
            "x", 0.0f,
            "y", 0.0f,
        }));
        _bg1.sortingLayerName = "Background";

        _bg2 = addElement (new Element (new object[]{
            "asset", "038_MG_038_play_win",
            "scaleX", 0.68f,
            "scaleY", 0.375f,
            "x", 0.0f,
            "y", 0.0f,
        }));
        _bg2.sortingLayerName = "Background";
        // _bg2 sits one tile width (13.67) to the right of _bg1, so the two tiles cover the floor
        // side by side. UpdateWorm wraps each tile forward by two widths (27.34).
        _bg2.pos.x += 13.67f;


        // The worm starts off-screen at -(VIEW_W + 3). A sprint pushes it back to this same x.
        worm = addElement (new AnimatedElement (new object[] {
            "asset", "038_worm",
            "z", 1,
            "x", -(ConstantsApp.VIEW_W + 3.0f),
            "y", ConstantsApp.VIEW_H / 1.8f
        }));
        worm.sortingLayerName = "Midground 1";



        // Second worm element, playing "run_back" on another sorting layer. UpdateWorm moves it by
        // the same amounts as worm every frame, so the two stay aligned.
        wormBack = addElement (new AnimatedElement (new object[] {
            "asset", "038_worm",
            "z", 1,
            "x", -(ConstantsApp.VIEW_W + 3.0f),
            "y", ConstantsApp.VIEW_H / 1.8f
        }));
        wormBack.animate ("run_back");
        wormBack.sortingLayerName = "Midground 3";


        winCoral = addElement (new Element (new object[]
            {
                "asset", "038_coral",
                "z", -2,
                "scale", 0.8f,
                "x", (ConstantsApp.VIEW_W),
                "y", -ConstantsApp.VIEW_H / 4.0f
            }));
        winCoral.sortingLayerName = "Midground 5";
        // Hidden until a win, when it scrolls in from the right edge (x = VIEW_W).
        winCoral.renderable.visible = false;

		// Assigned to the base class's animation rather than added with addElement. _play drives
		// it, and its clip name is what onAnimationEvent switches on.
		animation = new AnimatedElement (new object[] {
            "asset", "038_spongebob",
            "x", ConstantsApp.VIEW_W / 1.4,
            "y", ConstantsApp.VIEW_H / 2.0f,
            "z", 1
        });
        animation.sortingLayerName = "Midground 2";
        _play ("Regular Run", 0, 0);


        sandyAnim = addElement (new AnimatedElement (new object[] {
            "asset", "038_sandy",
            "x", ConstantsApp.VIEW_W / 2.0f,
            "y", ConstantsApp.VIEW_H / 2.0f,
            "z", 1
        }));
        sandyAnim.sortingLayerName = "Midground 2";
        sandyAnim.animate ("run", 0, 0);


        effects = addElement ( new AnimatedElement (new object[] {
            "asset", "Mini_Effects",
            "x", 20.0f,
            "y", ConstantsApp.VIEW_H / 2.0f,
            "scale", 0.3f
        }));
        effects.sortingLayerName = "Default";
        effects.animate ("puff");
        effects.speed = 4.0f;
        
        // Puff effects 0.35 units behind each runner. The footstep events in onAnimationEvent
        // retrigger them.
        _sbEffect = addElement ( new AnimatedElement (new object[] {
            "asset", "Mini_Effects",
            "x", animation.pos.x - 0.35f,
            "y", ConstantsApp.VIEW_H / 2.0f,
            "scale", 0.3f
        }));
        _sbEffect.sortingLayerName = "Midground 2";
        _sbEffect.animate ("puff", 0, 1.0f);
        _sbEffect.speed = 4.0f;
        
        _sandyEffect = addElement ( new AnimatedElement (new object[] {
            "asset", "Mini_Effects",
            "x", sandyAnim.pos.x - 0.35f,
            "y", ConstantsApp.VIEW_H / 2.0f,
            "scale", 0.3f
        }));
        _sandyEffect.sortingLayerName = "Midground 2";
        _sandyEffect.animate ("puff", 0, 1.0f);
        _sandyEffect.speed = 4.0f;


        speedOff = addElement (new Element (new object[]
        {
            "asset", "Swift_OFF",
            "x", 4.0f,
            "y", -1.0f,
            "scale", 0.8f
        }));
        speedOff.sortingLayerName = "Foreground";


        speedOn = addElement (new Element (new object[]
            {
                "asset", "Swift_ON",
                "x", 4.0f,
                "y", -1.0f,
                "scale", 0.8f
            }));
        speedOn.sortingLayerName = "Mechanic";
        speedOn.renderable.visible = false;
        // Starts the button's scale ping-pong. This tween and _shrink both target 0.9, then _grow
        // targets 0.7, alternating every 0.1 s until onFinish stops the "def" tweens on
        // speedOn.renderable.
        _tweener.tween(speedOn.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0.9f, "scaleY", 0.9f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_shrink), new object[0]);
        


        // A 3 × 1.5 hit box centred on the speed button, tested in onEvent.
        _speedRect = new WMRect(0, 0, 3.0f, 1.5f);
        _speedRect.centerX = speedOff.pos.x;
        _speedRect.centerY = speedOff.pos.y;

        // Kept so that a sprint can undo whatever the pulse has dimmed.
        standardColor = speedOn.color;
        smallChange = new Color(0.012f, 0.012f, 0.012f);


        // With _difficulty 0.5, the worm starts at 5 units/s and the runner gets 0.8 s of grace;
        // with _difficulty 1, 6 units/s and 0.6 s.
        _speedIncrease = 4 + _difficulty * 2.0f;

        _devourTime = 1.0f - _difficulty * 0.4f;


        // Looping chase clip. onFinish stops it, and the end of a sprint starts SB_071_2_EN in its
        // place.
        RalnoTec.instance.sound.playClip ("SB_071_3_EN", 0.8f, true, false, false, 1);



	}
	//--------------------------------------
	// PUBLIC/PROTECTED FUNCTIONS
	//--------------------------------------
	public override void onUpdate(float dt)
	{
		
        RalnoTec.instance.setObject("object_game_info", new string[]{"game #038"});
        

		switch (_stateGame)
		{
            case Game.StateGame.Play:
                // Tweens, including the button pulse and the win jump, advance only in the Play
                // and Finished states.
                _tweener.update(dt);
                UpdateWorm(dt);

                // The red channel moves 0.012 per frame between 0.645 and 1.0, about 30 frames
                // each way. On the frame it crosses a bound, dimDown flips and the second test
                // steps the colour back the same frame.
                if (speedOn.renderable.visible)
                {
                    if ((speedOn.color.r > 0.645f) && (dimDown))
                        speedOn.color -= smallChange;
                    else
                        if (speedOn.color.r <= 0.645f)
                            dimDown = false;

                    if ((speedOn.color.r < 1.0f) && (!dimDown))
                        speedOn.color += smallChange;
                    else
                        if (speedOn.color.r >= 1.0f)
                            dimDown = true;
                }
                break;
            
            
            
            case Game.StateGame.Finished:
                _tweener.update(dt);
                UpdateWorm(dt);
                // A loss also sets endAnimComplete directly from the "idle" clip event, whichever
                // comes first.
                if (_timeToEnd > 0f)
                {
                    _timeToEnd -= dt;
                    if (_timeToEnd <= 0f)
                    {
                        _timeToEnd = 0f;
                        endAnimComplete = true;
                    }
                }
                break;

		}
		
		base.onUpdate(dt);
	}

	/// <summary>
	/// Advances the chase by dt. In the chase branch the tiles scroll, the worm gains on the runner
	/// and the sprint can end. In the ending branch the worm exits and the coral slides in. Both
	/// branches share the tile wrap at the end.
	/// </summary>
	void UpdateWorm(float dt)
	{
		if (!_stopUpdate) {

			if (!_sprinting) {
				// Growth is (1.2 + d·4) per second up to a cap of 4 + d·6. With d = 0.5, speed
				// climbs from 5 at 3.2/s and reaches the cap of 7 after about 0.6 s without taps.
				_speedIncrease = (_speedIncrease >= 4.0f + _difficulty * 6.0f) ? (4.0f + _difficulty * 6.0f) : (_speedIncrease + (1.2f + _difficulty * 4.0f) * dt);
			}


			if (!wormMove) {
					// The floor scrolls at a fixed 15 units/s whatever the worm's speed.
					_bg1.pos.x -= dt * 15;
					_bg2.pos.x -= dt * 15;

					worm.pos.x += _speedIncrease * dt;
					wormBack.pos.x += _speedIncrease * dt;                       



				if (!_sprinting) {
					// Closeness is measured to sandyAnim only. Entering range swaps the dim button
					// for the lit one, which makes sprinting possible.
					if (WMMath.distBetweenPoints (worm.pos, sandyAnim.pos) <= 5f) {

						if (!speedOn.renderable.visible) {
							speedOn.renderable.visible = true;
							speedOff.renderable.visible = false;
						}

						// The countdown is scaled by Time.timeScale on top of dt, so it slows when
						// the game time scale is lowered.
						_devourTime -= dt * Time.timeScale;
						if (_devourTime <= 0f) {
							RalnoTec.instance.setBool ("bool_game_win", false);
							Finish ();
						}
					}
				}




				// At -8 units/s the worm retreats until it reaches its start x. It is then clamped
				// there and the chase restarts at the initial speed with the run clips and the
				// second music loop.
				if (_sprinting && (worm.pos.x <= -(ConstantsApp.VIEW_W + 3.0f))) {
					RalnoTec.instance.sound.stopClip ("SB_071_EN");

					worm.pos.x = -(ConstantsApp.VIEW_W + 3.0f);
					wormBack.pos.x = -(ConstantsApp.VIEW_W + 3.0f);

					_sprinting = false;
					_speedIncrease = 4 + _difficulty * 2.0f;

					_play ("Regular Run", 0, 0);
					sandyAnim.animate ("run", 0, 0);

					_sbEffect.speed = 4.0f;
					_sandyEffect.speed = 4.0f;

					RalnoTec.instance.sound.playClip ("SB_071_2_EN", 0.8f, true, false, false, 1);
				}


			} else {

				// After finishing, the worm runs right at 12 units/s and stops at x = 23.5.
				if (worm.pos.x < 23.5f) {
					worm.pos.x += dt * 12.0f;
					wormBack.pos.x += dt * 12.0f;
				}





				winCoral.pos.x -= dt * 15;


				// The coral stops at VIEW_W / 3.8. The floor scrolls only while the coral is still
				// moving, so both halt together.
				if (winCoral.pos.x <= ConstantsApp.VIEW_W / 3.8f)
					winCoral.pos.x = ConstantsApp.VIEW_W / 3.8f;
				else {
				
					_bg1.pos.x -= dt * 15;
					_bg2.pos.x -= dt * 15;
				
				}


				
			}

			// 6.835 is half a tile width. Once a tile is more than half a width past -VIEW_W, it
			// jumps two widths forward behind the other tile. For example, x = -VIEW_W - 7 becomes
			// 20.34 - VIEW_W.
			if (_bg1.pos.x < -ConstantsApp.VIEW_W - 6.835f) {
				_bg1.pos.x += 27.34f;
			}
			if (_bg2.pos.x < -ConstantsApp.VIEW_W - 6.835f) {
				_bg2.pos.x += 27.34f;
			}

		}
	}

    /// <summary>
    /// Ends the round. It removes the speed button, stops all chase audio, then plays either the
    /// jump onto the coral or the lose scene, and reports the result through _onGameCompleted.
    /// </summary>
    public override bool onFinish(bool won)
    {
        _tweener.stop(speedOff.renderable, "def");
        _tweener.stop(speedOn.renderable, "def");
        speedOff.doDelete = true;
        speedOn.doDelete = true;

        RalnoTec.instance.sound.stopClip ("SB_071_3_EN");
        RalnoTec.instance.sound.stopClip ("SB_071_2_EN");
        RalnoTec.instance.sound.stopClip ("SB_071_EN");

        if (won)
        {
            sandyAnim.animate("jump pre", 0, 0.49f);
            sandyAnim.sortingLayerName = "Midground 4";
            animation.sortingLayerName = "Midground 4";
            winCoral.renderable.visible = true;
            // Each runner jumps 1/1.1 of the way toward its landing x in 0.5 s, then falls onto it
            // in the follow-up tween. For example, from x = 6 the jump ends at 6 - 3.9/1.1 ≈ 2.45
            // before settling at 2.1.
            _tweener.tween(animation.pos, 0.5f, WMTweener.tweenDict(new object[]{"x", animation.pos.x - (animation.pos.x - 2.1f) / 1.1f, "y", -2.7f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_fallingSB), new object[0]);
            _tweener.tween(sandyAnim.pos, 0.5f, WMTweener.tweenDict(new object[] { "x", sandyAnim.pos.x - (sandyAnim.pos.x - 1.2f)/1.1f, "y", -1.4f }), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_fallingSandy), new object[0]);


            wormMove = true;
        }
        else
        {
            wormMove = true;
            // The chase stops outright, and the worm, back worm and sandyAnim are removed before
            // the lose scene is built.
            _stopUpdate = true;
            worm.doDelete = true;
            wormBack.doDelete = true;
            sandyAnim.doDelete = true;

            fire = addElement(new AnimatedElement(new object[]
            {
            "asset", "038_lose",
            "x", -0.2f,
            "y", 1.8f,
            "z", 1
            }));
            fire.sortingLayerName = "Midground 3";
            fire.animate("fire on the log");

            animation.doDelete = true;
            // Replaces the main animation with the lose asset, so the following _play("idle") runs
            // on it.
            animation = new AnimatedElement(new object[] {
            "asset", "038_lose",
            "x", -1.65f,
            "y", 2.4f,
            "z", 1
        });
            animation.speed = 0.8f;
            _bg1.doDelete = true;
            _bg2.doDelete = true;

            _bg1 = addElement(new Element(new object[]{
            "asset", "038_MG_038_lose",
            "scaleX", 0.68f,
            "scaleY", 0.375f,
            "x", 0.0f,
            "y", 0.0f,
            }));
            _bg1.sortingLayerName = "Background";

            // Fallback end timer for a loss. A win waits for the "land" event instead.
            _timeToEnd = 3.5f;
        }

        // On a win, the main runner starts "jump pre" at the same 0.49 as sandyAnim.
        _play(won ? "jump pre" : "idle", 0, won ? 0.49f : 0);
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
        _onGameCompleted(won);

        return won;
    }

    

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{

		// Only pointer-down events count, so holding or dragging does nothing.
		if (!pInput.Equals (INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals (INPUT_PHASE.DOWN))
			return;

        if (isFinished())
            return;

        _pointer = ViewManager.instance.worldCamera.screenToWorldPoint (pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
            

        // The button is lit only while the worm is within range, so sprints are possible only
        // under threat.
        if (speedOn.renderable.visible && _speedRect.contains(_pointer.x, _pointer.y))
        {
            _sprinting = true;
            _speedIncrease = -8.0f;
            // Sprinting grants a longer grace than the start: with d = 0.5, 0.9 s instead of 0.8
            // s.
            _devourTime = 1.0f - _difficulty * 0.2f;

            speedOn.renderable.visible = false;
            speedOn.color = standardColor;
            speedOff.renderable.visible = true;
            _play("DASH", 0, 0);
            sandyAnim.animate("DASH", 0, 0);

            _sbEffect.speed = 10.0f;
            _sandyEffect.speed = 10.0f;
            

            RalnoTec.instance.sound.playClip("sbmg_wormescape_arrowspeedupv1", 1f, true, false, false, 1f);
            RalnoTec.instance.sound.playClip("SB_071_EN", 1f, true, false, false, 1f);


        }
        
        
        // A tap that starts a sprint has already set _sprinting, so it does not also slow the
        // worm.
        if (!_sprinting)
		{
            // Each tap takes 0.8 + d·0.35 off the speed. A speed already at or below 2 is reset to
            // 2; above that, the full step is subtracted.
            _speedIncrease = (_speedIncrease <= 2.0f) ? 2.0f : (_speedIncrease - (0.8f + _difficulty * 0.35f));
        
            effects.pos.x = _pointer.x;
            effects.pos.y = _pointer.y;
            effects.animate("puff", 0, 0);
        }


	}


    /// <summary>
    /// _shrink and _grow chain into each other forever, so only stopping the "def" tweens on
    /// speedOn.renderable ends the loop.
    /// </summary>
    private void _shrink(params object[] pParams)
    {
        _tweener.tween(speedOn.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0.9f, "scaleY", 0.9f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_grow), new object[0]);
    }


    private void _grow(params object[] pParams)
    {
        _tweener.tween(speedOn.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0.7f, "scaleY", 0.7f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_shrink), new object[0]);
    }
    

    /// <summary>
    /// The second half of the win jump: it drops the runner to its landing spot in 0.3 s, and the
    /// "land" clip then starts the 1 s end timer.
    /// </summary>
    private void _fallingSB (params object[] pParams)
    {
        _tweener.tween(animation.pos, 0.3f, WMTweener.tweenDict(new object[]{"x", 2.1f, "y", -1.8f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_landingSB), new object[0]);

        _play("jump down idle");

    }

    private void _fallingSandy (params object[] pParams)
    {
        _tweener.tween(sandyAnim.pos, 0.3f, WMTweener.tweenDict(new object[]{"x", 1.2f, "y", -0.5f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_landingSandy), new object[0]);

        sandyAnim.animate("jump down idle");
    }

    private void _landingSB (params object[] pParams)
    {
        _play("land", 0, 0);
    }

    private void _landingSandy (params object[] pParams)
    {
        sandyAnim.animate("land", 0, 0);
    }




    public override void onAnimationEvent()
    {
        // Footstep sounds and puffs are keyed to events from the main runner's clips.
        switch (_clip)
        {
            case "Regular Run":
                
                animCount++;
                // The run clip alternates variants 01 and 02 through animCount 0 and 1.
                if (animCount > 1)
                    animCount = 0;

                switch (animCount)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("footstep_single_sand_01_var01", 1f, true, false, false, 1f);

                        _sbEffect.animate("puff", 0, 0); 
                        _sandyEffect.animate("puff", 0, 0);

                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("footstep_single_sand_01_var02", 1f, true, false, false, 1f);

                        _sbEffect.animate("puff", 0, 0);
                        _sandyEffect.animate("puff", 0, 0);
                        break;

                }

                break;

            case "DASH":
                animCount++;

                stepCount++;
                if (stepCount > 2)
                    stepCount = 1;

                // The dash cycles animCount through 0–2. All three cases do the same thing, and
                // the sound variant comes from stepCount instead.
                if (animCount > 2)
                    animCount = 0;

                switch (animCount)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("footstep_single_sand_01_var0" + stepCount, 1f, true, false, false, 1f);

                        _sbEffect.animate("puff", 0, 0);
                        _sandyEffect.animate("puff", 0, 0);
                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("footstep_single_sand_01_var0" + stepCount, 1f, true, false, false, 1f);

                        _sbEffect.animate("puff", 0, 0);
                        _sandyEffect.animate("puff", 0, 0);
                        break;
                    case 2:
                        RalnoTec.instance.sound.playClip("footstep_single_sand_01_var0" + stepCount, 1f, true, false, false, 1f);

                        _sbEffect.animate("puff", 0, 0);
                        _sandyEffect.animate("puff", 0, 0);
                        break;


                }

                break;


            case "jump":

            	break;
            case "land":
                // Only the main runner's landing starts the 1 s wait before the win ends.
                _timeToEnd = 1.0f;
                break;

            case "idle":
                // The lose clip ends the round as soon as it fires an event.
                endAnimComplete = true;
                break;


        }
    }



}
