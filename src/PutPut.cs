/*
 * Runs a golf minigame: a swing meter rotates back and forth, Plankton hops between a ready spot
 * and a safe spot, and a swipe release swings the club. A swipe counts as a hit only while
 * Plankton is Ready and the meter is at 300 degrees or more. onInit builds the scene and starts
 * the meter loop, and onUpdate drives Plankton's hops and recolours the meter. The hit or miss
 * reaction runs through the swing clips and onAnimationEvent, and the end scene runs through
 * _onTransition. Three small state machines share the work: MeterState for the colour,
 * PlanktonState for position, and GolfState for the swing outcome.
 */
using System;
using UnityEngine;

public class PutPut : Game
{
	/// <summary>
	/// Colour band of the meter, derived from its rotation in _updateMeterColor.
	/// </summary>
	enum MeterState {
		None,
		Red,
		Yellow,
		Green
	}

	/// <summary>
	/// While Plankton is Ready he is on the spot where a hit counts; Safe is the far spot at x 4.
	/// </summary>
	enum PlanktonState {
		Jumping,
		Ready,
		Safe,
		Leaving
	}

	enum GolfState {
		Ready,
		Success,
		Miss
	}

	AnimatedElement _ppPlankton, _shadow, _shadowKrabs;
	Element _meter, _meterGreen, _meterYellow, _meterRed;
	WMTweener _tweener;
	MeterState _meterState;
	PlanktonState _planktonState;
	GolfState _golfState;
    Element _bg;

	/// <summary>
	/// _jumpRight says which way the next hop goes; _meterFilling is true while the meter rotates
	/// upward.
	/// </summary>
	bool _jumpRight = true, _meterFilling = true;
    /// <summary>
    /// Counts events of the lose-loop clip; its value 1 starts Plankton running off, and values
    /// past 2 end the game.
    /// </summary>
    int loseLoop = 0;
    /// <summary>
    /// Seconds left before endAnimComplete in the winning end scene.
    /// </summary>
    float _timeToEnd;
	
	public PutPut() : base(){
		_tweener = new WMTweener();
	}	
	
	public override void dispose()
    {
		_tweener.dispose();
		_ppPlankton = null;
		_shadow = null;
		_shadowKrabs = null;
		_tweener = null;
		_meter = null;
		_meterGreen = null;
		_meterYellow = null;
		_meterRed = null;
		base.dispose();
	}
	
	public override void onInit()
    {		
		base.onInit();

        _bg = addElement(new Element(new object[]
        {
            "asset", "MG_044_play_lose",
            "scaleX", 0.67f,
            "scaleY", 0.375f
        }));

        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement(new object[]
		{
			"asset", "044_mr_krabs",
			"x", 0.1f,
			"y", 2.4f,
			"scale", 1f
		});

		animation.sortingLayerName = "Miground 1";
		animation.lockSortingLayer();
		_play("Flap_testing");

		_ppPlankton = addElement(new AnimatedElement(new object[]
		{
			"asset", "044_plankton",
			"x", 1.74f,
			"y", 2.74f,
			"scale", 0.750f
		}));

		_ppPlankton.sortingLayerName = "Midground 3";
		// The complete delegate chains Plankton's clips: jump into in-air, land into idle.
		_ppPlankton.addCompleteDelegate(OnPlanktonEvent);

		_shadow = addElement(new AnimatedElement(new object[]
		{
			"asset", "044_plankton",
			"x", 1.74f,
			"y", 2.74f,
			"scale", 0.75f
		}));

		_shadow.sortingLayerName = "Midground 4";
		_shadow.animate("shadow");

		_shadowKrabs = addElement(new AnimatedElement(new object[]
		{
			"asset", "044_plankton",
			"x", -0.1f,
			"y", 2.4f,
			"scale", 3.5f
		}));

		_shadowKrabs.sortingLayerName = "Default";
		_shadowKrabs.animate("shadow");

		_meter = addElement(new Element(new object[] {
			"id", "meter",
			"x", -1.9f,
			"y", 0.75f,
			"scale", 0.87f
		}));

		_meterGreen = _meter.addElement(new Element(new object[] {
			"asset", "golf_meter_green_360",
			"x", -0.75f
		}));

		_meterYellow = _meter.addElement(new Element(new object[] {
			"asset", "golf_meter_yellow_360",
			"x", -0.75f
		}));

		_meterRed = _meter.addElement(new Element(new object[] {
			"asset", "golf_meter_red_360",
			"x", -0.75f
		}));
		
		_meter.sortingLayerName = "Background";
		_meter.sortingOrder = -1;
		// The meter starts at 200 degrees and then swings between 195 and 360 through the paired
		// tweens.
		_meter.renderable.rotationZ = 200f;
		
		_tweenMeterUp();
		
		SetGolfState(GolfState.Ready);
		SetPlanktonState(PlanktonState.Ready);

        // When the intro line ends, _krabsReady switches Krabs to his ready clip if no swing has
        // happened yet.
        RalnoTec.instance.sound.playClip("KR_020_EN").onComplete(_krabsReady);        
	}
	
	/// <summary>
	/// Bands: above 300 is green, above 240 is yellow, otherwise red. The null check matters
	/// because _onTransition clears _meter while onUpdate keeps calling this.
	/// </summary>
	void _updateMeterColor() {
		if (_meter != null) {
			if (_meter.renderable.rotationZ > 300f)
				_setMeterState(MeterState.Green);
			else if(_meter.renderable.rotationZ > 240f)
				_setMeterState(MeterState.Yellow);
			else
				_setMeterState(MeterState.Red);
		}
	}

    void _krabsReady(params object[] pParams) {
        if (_golfState.Equals(GolfState.Ready))
        {
            // The new clip starts at the current clip's normalized time so the loop does not jump.
            float _pos = this.animation.currentAnimatorStateInfo.normalizedTime;
            _play("testing", 0, _pos);
        }
    }
	
	void _tweenMeterUp(params object[] pParams) {
		// _tweenMeterUp and _tweenMeterDown start each other on completion, forming an endless
		// loop. Each leg takes 1.5 - 0.6 * _difficulty seconds, for example 0.9 s at _difficulty
		// 1.
		_tweener.tween(_meter.renderable, (1.5f) - (_difficulty * 0.6f), WMTweener.tweenDict (new object[]
		{
			"rotationZ", 360f
		})).onComplete(_tweenMeterDown);
		
		_meterFilling = true;
	}
	
	void _tweenMeterDown(params object[] pParams) {
		_tweener.tween(_meter.renderable, (1.5f) - (_difficulty * 0.6f), WMTweener.tweenDict (new object[]
		{
			"rotationZ", 195f
		})).onComplete(_tweenMeterUp);
		
		_meterFilling = false;
	}
	
	void _planktonJump(params object[] pParams) {		
		_ppPlankton.animate("Jump_000");
	}

	/// <summary>
	/// pParams[0] is the state passed with the jump tween's onComplete, Safe after hopping right
	/// and Ready after hopping left; the direction flips for the next hop.
	/// </summary>
	void _planktonLand(params object[] pParams) {
		PlanktonState _tState = (PlanktonState)pParams[0];
		Debug.Log ("PSTATE: "+_tState.ToString());
		SetPlanktonState(_tState);
		_jumpRight = !_jumpRight;
		_ppPlankton.animate("land_000", 0, 0.333f);
	}
	
	/// <summary>
	/// The three coloured meter layers cross-fade in 0.1 s so only the layer for the chosen band is
	/// visible.
	/// </summary>
	void _setMeterState(MeterState pState) {
		_meterState = pState;
		
		switch (_meterState) {
			case MeterState.Green :
				_tweener.tween(_meterRed.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				_tweener.tween(_meterYellow.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				_tweener.tween(_meterGreen.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 1f
				}));
				break;
			case MeterState.Yellow :
				_tweener.tween(_meterRed.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				_tweener.tween(_meterYellow.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 1f
				}));
				_tweener.tween(_meterGreen.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				break;
			case MeterState.Red :
				_tweener.tween(_meterRed.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 1f
				}));
				_tweener.tween(_meterYellow.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				_tweener.tween(_meterGreen.renderable, 0.1f, WMTweener.tweenDict (new object[]
				{
					"alpha", 0f
				}));
				break;
		}
	}

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] { "game #044" });

        switch (_stateGame)
        {
			case Game.StateGame.Play:                
				_shadow.pos.x = _ppPlankton.pos.x;
				
				// Hops only happen at _difficulty 0.5 or more. From Ready, Plankton leaves when
				// the meter is inside a 10-degree window at 300 - 50 * _difficulty, for example
				// 275 to 285 at 0.5. From Safe, he returns only while the meter is filling and
				// inside 300 + 20 * _difficulty, for example 310 to 320.
				if(_meter.renderable.rotationZ > (300f - (_difficulty * 50f)) && _meter.renderable.rotationZ < (310f - (_difficulty * 50f)) && _planktonState.Equals(PlanktonState.Ready) && _golfState.Equals(GolfState.Ready) && _difficulty >= 0.5f)
					SetPlanktonState(PlanktonState.Jumping);
				else if(_meter.renderable.rotationZ > (300f + (_difficulty * 20f)) && _meter.renderable.rotationZ < (310f + (_difficulty * 20f)) && _planktonState.Equals(PlanktonState.Safe) && _golfState.Equals(GolfState.Ready) && _difficulty >= 0.5f && _meterFilling)
					SetPlanktonState(PlanktonState.Jumping);
					
				break;
			case Game.StateGame.Finished:
				// The countdown only runs once _onTransition has set _timeToEnd for the winning
				// scene.
				if(_timeToEnd > 0) {
					_timeToEnd -= dt;	
					
					if(_timeToEnd <= 0) {
						_timeToEnd = 0;
						endAnimComplete = true;
					}
				}
				
				// After the first lose-loop event, loseLoop is 1, so a landed Plankton starts
				// running off.
				if(!_planktonState.Equals(PlanktonState.Jumping) && !_planktonState.Equals(PlanktonState.Leaving) && loseLoop == 1) {
					SetPlanktonState(PlanktonState.Leaving);
				}

                if (_planktonState.Equals(PlanktonState.Leaving))
                {
                    // Running off moves Plankton right at 4 and up at 0.6 units per second, scaled
                    // by Time.timeScale.
                    _ppPlankton.pos.x += dt * Time.timeScale * 4f;
                    _ppPlankton.pos.y += dt * Time.timeScale * 0.6f;
                }

                if (_ppPlankton != null)
                {
                    _shadow.pos.x = _ppPlankton.pos.x;
                    _shadow.pos.y = _ppPlankton.pos.y;
                }

				break;
		}
		
		// Tweens advance before the meter colour is read, so the colour matches this frame's
		// rotation.
		_tweener.update(dt);
		_updateMeterColor();
		base.onUpdate (dt);
	}
	
	public override bool onFinish (bool won)
	{
        if (won)
        {
            // Only a win sets the transition flag before the base finish logic runs.
            _doTransition = true;
        }

		return base.onFinish (won);
	}
	
	protected override void _onTransition (params object[] pParams)
	{
		// When the first parameter is true, Krabs loses: tweens stop, Krabs and the meter are
		// removed, and the chum bucket scene plays for 3.5 s. Otherwise the miss swing plays.
		bool _loserKrabs = Convert.ToBoolean(pParams[0]);
		
		if(_loserKrabs) {
			_tweener.stopAllTweens();
			
			animation.doDelete = true;
			_meter.doDelete = true;
			// Setting _meter to null relies on the null guard in _updateMeterColor.
			_meter = null;
			
			animation = new AnimatedElement(new object[]
			{
				"asset", "044_LOSE chum bucket",
				"scale", 0.6f
			});
	
			animation.sortingLayerName = "Midground 1";
			
			_play("initial");

            _shadow.renderable.visible = false;
            _shadowKrabs.renderable.visible = false;

            _bg.doDelete = true;
            _bg = addElement(new Element(new object[]
            {
                "asset", "MG_044_win",
                "scaleX", 0.667f,
                "scaleY", 0.375f
            }));

            _ppPlankton.renderable.visible = false;
			_timeToEnd = 3.5f;
		}
		else
			SetGolfState(GolfState.Miss);

        RalnoTec.instance.sound.playClip(_loserKrabs ? "crowd_cheerv1" : "chrowdboosv1", 0.3f, true, false, false, 1);

        base._onTransition (pParams);
	}
	
	/// <summary>
	/// Only a completed mouse swipe counts, checked on release.
	/// </summary>
	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP))
			return;

        RalnoTec.instance.sound.stopClip("KR_020_EN");		
		
		// The hit needs Plankton Ready and the meter at 300 degrees or more; the Ready check does
		// not consider the colour band or difficulty.
		if(_planktonState.Equals(PlanktonState.Ready) && _meter.renderable.rotationZ >= 300) {
            RalnoTec.instance.setBool("bool_game_win", true);
            SetGolfState(GolfState.Success);			
		}
		else {
            RalnoTec.instance.setBool("bool_game_win", false);
            Finish();
		}		
	}
	
	/// <summary>
	/// Plays a random club-hit sound and a random wobble sound together.
	/// </summary>
	void PlayHitSounds() {
        RalnoTec.instance.sound.playClip("golf_hit_" + WMUtils.getRandom(1, 2));
        RalnoTec.instance.sound.playClip("wobble" + WMUtils.getRandom(1, 2));
	}

    void PlayMissSounds()
    {
        RalnoTec.instance.sound.playClip("swish09");
    }
	
	/// <summary>
	/// Entering a state triggers its animations once. Success and Miss stop the meter tween,
	/// freezing the meter where the swipe caught it.
	/// </summary>
	void SetGolfState(GolfState gS) {
		_golfState = gS;
		
		switch (_golfState) {
			case GolfState.Ready :
				_ppPlankton.animate("idle_000");
				// Ready mirrors Plankton by negating scaleX rather than setting it.
				_ppPlankton.renderable.scaleX = -_ppPlankton.renderable.scaleX;
				break;
			case GolfState.Success :
				_tweener.stop(_meter.renderable);
				PlayHitSounds();
				_play("swing");
				_ppPlankton.animate("scared_000");
				break;
			case GolfState.Miss :
				_tweener.stop(_meter.renderable);
				PlayMissSounds();
				_play("NEW_swing_lose");
				break;
		}
	}
	
	/// <summary>
	/// Jumping schedules the hop and then immediately changes state.
	/// </summary>
	void SetPlanktonState(PlanktonState pS) {
		_planktonState = pS;
		
		switch (_planktonState) {
			case PlanktonState.Safe :
				break;
			case PlanktonState.Ready :
				break;
			case PlanktonState.Jumping :
				// Hopping right tweens x to 4 over 0.5 - 0.25 * _difficulty seconds. The y tweens,
				// each half that long, raise Plankton to 2 and bring him back to 2.74.
				if(_jumpRight) {
                    _tweener.tween(_ppPlankton.pos, 0.5f - (_difficulty * 0.25f), WMTweener.tweenDict (new object[]{
						"x", 4f
					}), true, string.Empty, 0f, "x").onComplete(_planktonLand, PlanktonState.Safe);
	
					_tweener.tween(_ppPlankton.pos, 0.25f - (_difficulty * 0.125f), WMTweener.tweenDict(new object[] {
						"y", (2f)
					}), true, "quadIn", 0f, "y");

					_tweener.tween(_ppPlankton.pos, 0.25f - (_difficulty * 0.125f), WMTweener.tweenDict(new object[] {
                        "y", (2.74f)
                    }), false, "quadOut", 0f, "y");
				}
				else {
                    // Hopping left returns him to x 1.74, the ready spot.
                    _tweener.tween(_ppPlankton.pos, 0.5f - (_difficulty * 0.25f), WMTweener.tweenDict(new object[]
					{
						"x", 1.74f
					}), true, string.Empty, 0f, "x").onComplete(_planktonLand, PlanktonState.Ready);
	
					_tweener.tween(_ppPlankton.pos, 0.25f - (_difficulty * 0.125f), WMTweener.tweenDict(new object[] {
						"y", (2f)
					}), true, "quadIn", 0f, "y");

					_tweener.tween(_ppPlankton.pos, 0.25f - (_difficulty * 0.125f), WMTweener.tweenDict(new object[] {
                        "y", (2.74f)
                    }), false, "quadOut", 0f, "y");
					
					// The state becomes Ready as soon as the return hop starts, so a swipe during
					// the hop back can already count as a hit.
					SetPlanktonState(PlanktonState.Ready);
				}
				
				_ppPlankton.animate("Jump_000");
				break;
			case PlanktonState.Leaving :
				// A positive scaleX faces Plankton the way he runs off.
				_ppPlankton.renderable.scaleX = 0.75f;
				_ppPlankton.animate("runs off_000");
				break;
		}
	}
	
	/// <summary>
	/// Called when a Plankton clip completes; landing restores the facing with scaleX -0.75 and
	/// idles.
	/// </summary>
	void OnPlanktonEvent() {
		switch (_ppPlankton.currentClip) {
			case "Jump_000" :
				_ppPlankton.animate("in the air_000");
				break;
			case "land_000" :
				_ppPlankton.renderable.scaleX = -0.75f;
				_ppPlankton.animate("idle_000");
				break;
		}
	}
	
	public override void onAnimationEvent ()
	{		
		switch (_clip) {
			case "swing" :
				// The counter is incremented before the switch, so case 0 matches only if it was
				// -1 before the event. That first event launches Plankton to (10, -2.5), and the
				// next event starts Krabs' look clip.
				_animationEventCounter++;

                switch (_animationEventCounter) {
					case 0 :
                        _tweener.tween(_ppPlankton.pos, 0.3f, WMTweener.tweenDict(new object[]
                        {
                            "x", 10f,
                            "y", -2.5f
                        }));
                        break;
					case 1 :
						_play("Flap_swing_look");
						break;
				}
				break;
			// On the look clip the first counted event plays Krabs' line, and the next event
			// finishes the game.
			case "swing_look" :
			case "Flap_swing_look" :
				_animationEventCounter++;

                switch (_animationEventCounter) {
					case 0 :

                        RalnoTec.instance.sound.playClip("KR_023_EN");
                        break;
					case 1 :
						Finish();
						break;
				}
				break;
			// The lose clip hands off to its looping version at 0.9 speed while Plankton plays his
			// lose clip.
			case "NEW_swing_lose" :

                RalnoTec.instance.sound.playClip("KR_022_EN");
				_play("NEW_swing_lose_loop");
				animation.speed = 0.9f;
				_ppPlankton.animate("lose_000");
				_ppPlankton.renderable.scaleX = -0.75f;
				break;
			case "NEW_swing_lose_loop" :
				// Post-increment compares the old value, so the fourth loop event, with old value
				// 3, ends the game and stops the voice line.
				if(loseLoop++ > 2) {
					endAnimComplete = true;
                    RalnoTec.instance.sound.stopClip("KR_022_EN");
                }
				break;
			// The chum bucket scene's opening clip plays a punch sound on its event.
			case "initial" :
                RalnoTec.instance.sound.playClip("hollywood_punch_05");
				break;
		}
	}
}
