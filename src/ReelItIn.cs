/*
 * Runs a tilt-controlled fishing minigame: the player tilts the device to steer a lure over
 * floating dollar bills and must keep it on one long enough to hook it. onInit builds the scene
 * and spawns 1 + (int)(2 * _difficulty) bills, then SetPlayState drives a Casting, Fishing and
 * Reeling cycle for each bill. Casting is advanced by onAnimationEvent, which counts animation
 * events 0 to 3 and tweens rod tip, lure and lines before switching to Fishing. onUpdate moves the
 * lure from calibrated accelerometer readings, restretches both lines and checks collisions; a
 * hooked bill is tweened away and _recast either starts the next cast or marks the ocean dry,
 * which ends the game on a later frame. _onTransition plays the win or lose ending and reports
 * completion.
 */
using System;
using UnityEngine;

public class ReelItIn : Game
{
    /// <summary>
    /// Counts happy-animation events in onAnimationEvent; after enough of them the end animation is
    /// reported complete.
    /// </summary>
    int loseLoop;

    /// <summary>
    /// Decremented each frame the lure overlaps an unhooked bill while Fishing and reset to 10 on a
    /// hook; it is only read by the debug dump in onUpdate.
    /// </summary>
    int _catching = 6;        // amount of time given to catch a bill
    /// <summary>
    /// Number of bills still to catch: onInit raises it by (int)(2 * _difficulty), and _recast
    /// lowers it after each reel-in.
    /// </summary>
    int _caught = 1;          // no. of bills to catch
    /// <summary>
    /// Step within the four cast animation events; -1 means no event seen yet, so the first
    /// increment lands on 0.
    /// </summary>
    int animCount = -1;       // for mr krabs casting animation

    ///////////////
    // game assets
    Element _mark;                // mr. krabs mark for lure
    Element _bg;
    /// <summary>
    /// Has no asset, only an id and a position; it is the fixed end of both lines and the point the
    /// lure is pulled back to.
    /// </summary>
    Element _rodTip;              // fake element from svg
    Element _fishingLine;         // line to the lure
    Element _straightLine;        // line from rod tip to mark
    Dollar[] _money;              // dollar bills
    Dollar _currentMoney;         // dollar to animate
    ////////////////// 
    // game variables                                                                                                                                
    bool _makeWaves;           // make the seawater flow
    /// <summary>
    /// Seconds left until _makeWaves flips; counted down with dt scaled by Time.timeScale and reset
    /// to 0.5.
    /// </summary>
    float _swapWaves = 0.5f;      // interval to change waves
    /// <summary>
    /// Sprite width of the slack line at scale 1; dividing a distance by it gives the scaleX that
    /// stretches the line to that length.
    /// </summary>
    float _initialLength;         // initial width of fishing line
    /// <summary>
    /// Inverse of the rotation from a flat, face-up reading to the reading at start, so later
    /// readings are measured relative to how the device was held then.
    /// </summary>
    Matrix4x4 _calibrationMatrix; // adjust values from accelerometer
    Vector3 initialOrientation;   // initial orientation of device
    Vector3 adjustedOrientation = new Vector3();        // calibrate orientation 
    SineMod _billBobs;            // make bills float in the water
    /// <summary>
    /// Half a unit below the lure; both lines are aimed and stretched toward this point rather than
    /// the lure itself.
    /// </summary>
    WMPoint _adjustedMarkPt;
    WMTweener _tweener;           // to move fishing pole etc
    /// <summary>
    /// 0.3 wide and 1 tall, kept centred one unit above the lure by onUpdate.
    /// </summary>
    WMRect _hitRect;              // hitrect for collisions (mr. krab's fishing lure)
    AnimatedElement _waves;       // top waves
    /// <summary>
    /// Gates the tweener update while the game is in the Finished state.
    /// </summary>
    bool _activeTween = true;
    public ReelItIn()
    {
        _tweener = new WMTweener();
    }

    /// <summary>
    /// Tweens are stopped before the tweener is disposed and nulled; bill elements are flagged
    /// doDelete, and _money is null-checked since it is only created in onInit.
    /// </summary>
    override public void dispose()
    {
        _tweener.stopAllTweens ();
        _tweener.dispose ();

        _bg = null;
        _mark = null;
        _rodTip = null;
        _currentMoney.bill = null;
        _currentMoney.hitRect = null;
        _currentMoney.sMod = null;
        _waves = null;
        _adjustedMarkPt = null;
        _fishingLine = null;
        _straightLine = null;
        _tweener = null;
        if (_money != null)
        {
            for (int i = 0; i < _money.Length; ++i)
            {
                _money [i].bill.doDelete = true;
            }
        }
        _money = null;
        base.dispose();
    }

    /// <summary>
    /// Phases within the Play game state: Casting runs the throw animation, Fishing allows steering
    /// and hooking, Reeling pulls a hooked bill in, and OceanDry means no bills remain and the game
    /// finishes.
    /// </summary>
    enum Fishing
    {
        None = 0,
        Fishing = 1,
        Casting = 2,
        Reeling = 3,
        OceanDry = 4
    }

    /// <summary>
    /// Builds background, waves, character animation, lure, rod tip, two line sprites and the
    /// bills, calibrates the accelerometer from the current device pose, then enters Casting and
    /// starts the looping sea sound before the base init.
    /// </summary>
    override public void onInit()
    {
        // Example: _difficulty 1 gives 1 + 2 = 3 bills; the cast truncates, so 0.4 gives 1 + 0 =
        // 1.
        _caught += (int)(2 * _difficulty);

        _bg = addElement(new Element(new object[] {
            "asset", "019_MG_019_all",
            "scaleX", 0.667f,
            "scaleY", 0.375f,
            "x", 0f,
            "y", 0f
        }));

        _bg.sortingLayerName = "Background";

        // moving waves
        _waves = addElement(new AnimatedElement(new object[]
        {
            "asset", "019_CatchMoney",
            "scale", 0.75f,
            "x", ConstantsApp.VIEW_W / 2.5f - 0.5f, 
            "y", 1.4f
        })) as AnimatedElement;

        _waves.sortingLayerName = "Midground 5";
        _waves.animate("New waves");

        animation = new AnimatedElement(new object[]
        {
            "asset", "019_CatchMoney",
            "x", -5,
            "y", 0f,
            "scale", 0.75f
        });

        animation.sortingLayerName = "Midground 2";

        _mark = addElement(new Element(new object[] {
            "asset", "019_fishlures_5",
            "scale", 0.5f,
            "x", -1.65f,
            "y", -1.8f
        }));

        _mark.sortingLayerName = "Foreground";

        _adjustedMarkPt = new WMPoint(_mark.pos.x, _mark.pos.y - 0.5f, 0);

        _hitRect = new WMRect(0, 0, 0.3f, 1);
        _hitRect.centerX = _mark.pos.x;
        _hitRect.centerY = _mark.pos.y;

        _rodTip = addElement(new Element(new object[]
        {
            "id", "rodTip",
            "x", -1.65f,
            "y", -1.8f
        }));

        _fishingLine = addElement(new Element(new object[]
        {
            "asset", "fishingline_slack",
            "x", _rodTip.pos.x,
            "y", _rodTip.pos.y
        }));

        _fishingLine.sortingLayerName = "Midground 1";
        _fishingLine.renderable.alpha = 0; // invis until cast

        _straightLine = addElement(new Element(new object[]
        {
            "asset", "fishingline_straight",
            "x", _rodTip.pos.x,
            "y", _rodTip.pos.y
        }));

        _straightLine.sortingLayerName = "Midground 1";
        _straightLine.renderable.alpha = 0; // invis until cast

        // set initial length
        _initialLength = _fishingLine.renderable.width;

        // Every later reading is measured relative to the pose the device has at this moment.
        _calibrateAccelerometer();

        // add dollar bills
        _money = new Dollar[_caught];
        // Each bill gets a random animation speed, a random x and its own row: y = 3 - 1.05 * i
        // gives 3, 1.95 and 0.9 for three bills, on sorting layers Midground 4, 3 and 2.
        for (int i = 0; i < _caught; ++i)
        {
            _money[i].bill = addElement(new AnimatedElement(new object[]
            {
                "asset", "019_CatchMoney",
                "scale", 0.5f
            })) as AnimatedElement;

            _money[i].bill.sortingLayerName = "Midground " + (4 - i);
            _money[i].bill.animate("Dollar Bill Floating");
            
            _money[i].bill.speed = WMUtils.getRandom(0.2f, 1.4f);

            _money[i].bill.pos.x = WMUtils.getRandom(-1f, ConstantsApp.VIEW_W - 1f);
            _money[i].bill.pos.y = 3f - (1.05f * i);
            // A random sign mirrors roughly half the bills horizontally while keeping the 0.5
            // scale.
            _money[i].bill.renderable.scaleX =
                (WMUtils.getRandom(-1, 1) >= 0) ? -0.5f : 0.5f;

            // The 1 by 1 hit box is centred on the bill and follows it while it drifts.
            _money[i].hitRect = new WMRect(0, 0, 0, 0);
            _money[i].hitRect.width = 1;
            _money[i].hitRect.height = 1;
            _money[i].hitRect.centerX = _money[i].bill.pos.x;
            _money[i].hitRect.centerY = _money[i].bill.pos.y;

            _money[i].hooked = false;
            // Per-bill hook counter, checked with a post-decrement in onUpdate.
            _money[i].catching = 10;
            
            _money[i].sMod = new SineMod();
            // Sets up the sine drift onUpdate applies to the bill's x; the second argument is
            // randomised per bill between 0.4π and 1.5π.
            _money[i].sMod.doWave(0.005f, (float)Math.PI * WMUtils.getRandom(0.4f, 1.5f), (float)Math.PI * 0.1f);
        }
        
        // start game
        SetPlayState(Fishing.Casting);
        
        // waves
        RalnoTec.instance.sound.playClip("sea_ambience", 0.5f, true);
        base.onInit();
    }

    /// <summary>
    /// Only the Play and Finished states are handled here; base.onUpdate runs afterwards in every
    /// state.
    /// </summary>
    override public void onUpdate(float dt)
    {
        // debug dump
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #019",
            "to catch: " + _caught,
            "catching: " + _catching});

        Debug.Log (_stateGame);
        // are you playing?
        switch (_stateGame)
        {
            case StateGame.Play:
			
			// are we dry?
            if (_playState.Equals(Fishing.OceanDry))
            {
                // OceanDry is set by _recast from a tween callback during a tweener update; this
                // check ends the game on a later frame before any more movement or collision.
                Finish();
                break;
            }
			
            // run those tweens!!
            _tweener.update(dt);
            
            // interval to change waves
            _swapWaves -= dt * Time.timeScale;
            // With a 0.5 reset the flag flips twice per second of scaled time.
            if (_swapWaves < 0)
            {
                _swapWaves = 0.5f;
                _makeWaves = !_makeWaves;
            }
            // move hitrect to rod tip
            _hitRect.centerX = _mark.pos.x;
            _hitRect.centerY = _mark.pos.y + 1;

            // Raw acceleration is rotated by the calibration matrix, so holding the device as at
            // start gives x and y near zero.
            adjustedOrientation = _getAccelerometer (Input.acceleration);

            _adjustedMarkPt = new WMPoint(_mark.pos.x, _mark.pos.y - 0.5f, 0);

            // controls on rod tip? move left or right
            if (_playState.Equals(Fishing.Fishing))
            {
                // The lure moves 15 units per second per unit of tilt: an x reading of 0.2 over a
                // 0.016 s frame moves it 0.048; y is subtracted, so the vertical direction is
                // inverted.
                _mark.pos.x += adjustedOrientation.x * dt * 15;         // using iOS accelerometer
                _mark.pos.y -= adjustedOrientation.y * dt * 15;         // using iOS accelerometer

                // don't leave the screen
                if (_mark.pos.x < -1){ _mark.pos.x = -1; }
                // The lure is kept within x from -1 to 0.9 * VIEW_W and y from -1 to 0.8 * VIEW_H.
                if (_mark.pos.y < -1){ _mark.pos.y = -1; }
                if (_mark.pos.x > ConstantsApp.VIEW_W * 0.9f){ _mark.pos.x = ConstantsApp.VIEW_W * 0.9f; }
                if (_mark.pos.y > ConstantsApp.VIEW_H * 0.8f){ _mark.pos.y = ConstantsApp.VIEW_H * 0.8f; }
            }

            // handle the line
            // thicker line from top to mark
            if (_fishingLine.renderable.alpha >= 0)
            {
                // The slack line is rotated to the incline from rod tip to _adjustedMarkPt and
                // scaled to distance over _initialLength; a width of 2 and a distance of 3 give
                // scaleX 1.5.
                _fishingLine.renderable.rotationZ = _angleBetweenLines(_rodTip.pos, _adjustedMarkPt) * Mathf.Rad2Deg;
                _fishingLine.renderable.scaleX = WMMath.distBetweenPoints(_rodTip.pos, _adjustedMarkPt) / _initialLength;
				
                // _angleBetweenLines returns a negative angle when the point lies left of the rod
                // tip, so scale and rotation are both negated to mirror the sprite toward that
                // side.
                if (_mark.pos.x < _rodTip.pos.x)
                {
                    _fishingLine.renderable.scaleX = _fishingLine.renderable.scaleX * -1;
                    _fishingLine.renderable.rotationZ = _fishingLine.renderable.rotationZ * -1;
                }
            }
            // thinner line from mark
            if (_straightLine.renderable.alpha >= 0)
            {
                _straightLine.renderable.rotationZ = _angleBetweenLines(_rodTip.pos, _adjustedMarkPt) * Mathf.Rad2Deg;
                // Stretched against half the initial width, so its scaleX is twice the slack
                // line's for the same distance.
                _straightLine.renderable.scaleX = WMMath.distBetweenPoints(_rodTip.pos, _adjustedMarkPt) / (_initialLength / 2);
				
                if (_mark.pos.x < _rodTip.pos.x)
                {
                    _straightLine.renderable.scaleX = _straightLine.renderable.scaleX * -1;
                    _straightLine.renderable.rotationZ = _straightLine.renderable.rotationZ * -1;
                }
            }

            // check money collisions
            for (int i = 0; i < _money.Length; ++i)
            {
                // ok we g2g
                if (_money[i].hitRect.intersects(_hitRect) &&
                    _playState.Equals(Fishing.Fishing))           // only while fishing
                {
                    // Only the first bill found overlapping while Fishing is handled; the break
                    // below also skips drifting for that bill and all later ones this frame.
                    if (!_money[i].hooked)
                    {
                        _catching -= 1;
                        // Post-decrement compares the old value: starting at 10 the check sees 10
                        // down to 0 and fails, so the bill hooks on its 12th overlapping frame,
                        // when it reads -1. The frames need not be consecutive, as this counter is
                        // never reset.
                        if (_money[i].catching-- < 0)               // we got you
                        {
                            // Copy of the hooked bill kept for the reel animation.
                            _currentMoney = _money[i];               // animate this bill!
                            // The win flag is set as soon as the last remaining bill is hooked,
                            // before it is reeled in.
                            if (_caught - 1 <= 0){ RalnoTec.instance.setBool("bool_game_win", true); }
                            _money[i].bill.animate("DollarBill Complete");

                            // Hides the slack line; entering Reeling shows the straight one
                            // instead.
                            _fishingLine.renderable.alpha = 0;

                            SetPlayState(Fishing.Reeling);          // time to reel it in
                            // Reel time falls with difficulty: 0.4 s at 0 and 0.1 s at 1. Only the
                            // bill's tween calls _recast when done, which moves on to the next
                            // cast or ends the game.
                            _tweener.tween(_money[i].bill.pos,
                                0.4f - (0.3f * _difficulty),                // speed of reel increases with difficulty
                                WMTweener.tweenDict("x", -ConstantsApp.VIEW_W + 2, "y", -ConstantsApp.VIEW_H - 1.5f),
                                true,
                                "circle").onComplete(_recast);

                            // The lure is pulled back to half a unit above the rod tip over the
                            // same time.
                            _tweener.tween(_mark.pos,
                                0.4f - (0.3f * _difficulty),
                                WMTweener.tweenDict("x", _rodTip.pos.x, "y", _rodTip.pos.y + 0.5f),
                                true,
                                "circle");
                            RalnoTec.instance.sound.playClip("cash_register_open_01", 0.8f);
                            _money[i].hooked = true;
                            _catching = 10;
                        }
                    }

                    break;
                }

                // money bobbing around
                if (!_money[i].hooked)
                {
                    // Only unhooked bills drift; a hooked bill's position is left to its reel
                    // tween.
                    _money[i].bill.pos.x = _money[i].sMod.applyWave(_money[i].bill.pos.x, dt);
                    _money[i].hitRect.centerX = _money[i].bill.pos.x;
                    _money[i].hitRect.centerY = _money[i].bill.pos.y;
                }
            }

            break;

            // After finishing, only the wave timer and, while _activeTween is set, the tweener
            // keep running, so the ending tween started in _onTransition still plays.
            case StateGame.Finished:
			
            // ocean waves
            _swapWaves -= dt * Time.timeScale;
            if (_swapWaves < 0)
            {
                _swapWaves = 0.5f;
                _makeWaves = !_makeWaves;
            }
			
            if(_activeTween)
                _tweener.update(dt);

            break;
        }

        base.onUpdate(dt);

    }

    /// <summary>
    /// Tween completion callback for a reeled-in bill. The pre-decrement counts that bill as
    /// caught: with 1 left, _caught drops to 0 and the phase becomes OceanDry; otherwise a new cast
    /// starts and the character animation runs at 1 + 2 * _difficulty.
    /// </summary>
    void _recast(params object[] pParams)
    {
        if ((_caught -= 1) <= 0){ SetPlayState(Fishing.OceanDry); return; }
        SetPlayState(Fishing.Casting);
        animation.speed = 1 + (2 * _difficulty);
    }

    override public bool onFinish(bool won)
    {
        // On a loss _doTransition is set before the base handles finishing; on a win it is left
        // unchanged.
        if(!won)
            _doTransition = true;
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the outcome that picks the ending.
        bool won = Convert.ToBoolean(pParams[0]);

        // Stopping tweens here halts any reel or cast motion before the lines, lure and rod tip
        // are removed.
        _tweener.stopAllTweens();
        _activeTween = false;

        _straightLine.renderable.visible = false;
        _fishingLine.renderable.visible = false;
        _mark.doDelete = true;
        _rodTip.doDelete = true;
        RalnoTec.instance.sound.stopClip("reel");

        if (won)
        {
            // On a win every bill is deleted, including the one being reeled.
            for (int i = 0; i < _money.Length; ++i)
            {
                _money[i].bill.doDelete = true;
            }

            _activeTween = true;
            // getRandom(-1, 1) >= 0 picks either voice clip with about even odds; its completion
            // starts the matching ending callback.
            RalnoTec.instance.sound.playClip((WMUtils.getRandom(-1f, 1f) >= 0) ? "KR_016_EN" : "KR_017_EN", 1f)
.onComplete(_setKrabsWin);
        }
        else
        {
			_activeTween = true;
            RalnoTec.instance.sound.playClip((WMUtils.getRandom(-1f, 1f) >= 0) ? "KR_018_short_EN" : "KR_019_short_EN", 1f)
.onComplete(_setKrabsLose);
        }

        // throw up dat goldencrab
        _tweener.tween(animation.pos,
                       1,
                       WMTweener.tweenDict("x", -ConstantsApp.VIEW_W / 2.5f),
                       true,
                       "ease");
                       // The character slides left to x = -VIEW_W / 2.5 over one second at normal
                       // animation speed while its ending clip plays.
                       animation.speed =  1;
		
        	_play( won ? "MrKrabs_happy_VO2" : "MrKrabs_mad_VO");
      
		_onGameCompleted(won);
    }
    
    /// <summary>
    /// Reacts to events from the clip named in _clip. Cast clips, voiced or not, step animCount
    /// through 0 to 3, one step per event; events after the game has finished are ignored so the
    /// throw no longer moves anything.
    /// </summary>
    override public void onAnimationEvent()
    {
        switch (_clip)
        {
            case "MrKrabsCast_VO":
            case "MrKrabsCast":
            
                if (!isFinished()) {
                    animCount++;
                    // A count above 3 wraps to -1; case 3 normally resets it first.
                    if (animCount > 3) { animCount = -1; }
                    
                    switch (animCount) {
                        case 0:
                            //end of fishing throw
                            _tweener.tween(
                                _rodTip.pos,          
                                0.1f,                 
                                WMTweener.tweenDict("x", -5.9f,  "y", -4.53f));     
                            _tweener.tween(
                                _mark.pos,
                                0.1f,
                                WMTweener.tweenDict("x", -5.9f, "y", -4.53f));
                             _tweener.tween(
                                _straightLine.pos,
                                0.1f,
                                WMTweener.tweenDict("x", -5.9f, "y", -4.53f));
                        break;
                        
                            case 1:
                            //beginning of first frame thrown fishing line
                            _fishingLine.renderable.rotationZ = _angleBetweenLines(_rodTip.pos, _adjustedMarkPt) * Mathf.Rad2Deg;
                            _fishingLine.renderable.scaleX = WMMath.distBetweenPoints(_rodTip.pos, _adjustedMarkPt) / _initialLength;
                            _tweener.tween(
                                       _straightLine.pos,
                                       0.05f,
                                       WMTweener.tweenDict("x", -1.45f,  "y", -2.9f));    
                           
                            _tweener.tween(
                                       _rodTip.pos,
                                       0.1f,
                                       WMTweener.tweenDict("x", -1.45f,  "y", -2.9f));
                            
                             _tweener.tween(
                                       _mark.pos,
                                       0.1f,
                                       WMTweener.tweenDict("x", -1.45f,  "y", -2.9f));
                            RalnoTec.instance.sound.playClip("swish", 1);
                            
                        break;
                            case 2:
                            //beginning of second frame of fishing line
                            // reveal straight line
                            _straightLine.renderable.alpha = 1;
                            _straightLine.render();
                            _straightLine.pos.toPoint(_rodTip.pos);
                            _tweener.tween(
                                _straightLine.pos,
                                0.05f,
                                WMTweener.tweenDict("x", -1.65f, "y", -1.8f));
                            // hide fishing line
                            // 2nd frame of animation, the other line hide
                            _tweener.tween(
                                 _fishingLine.pos,
                                 0.05f,
                                 WMTweener.tweenDict("x", -1.65f, "y", -1.8f));
                            _tweener.tween(
                                _fishingLine.renderable,
                                0.15f,
                                WMTweener.tweenDict("alpha", 1f), true, "ease");
                            _tweener.tween(
                                _straightLine.renderable,
                                0.15f,
                                WMTweener.tweenDict("alpha", 0f), true, "ease");
                            _tweener.tween(
                                _rodTip.pos,
                                0.05f,
                                WMTweener.tweenDict("x", -1.65f, "y", -1.8f));
                            _tweener.tween(
                                _mark.pos,
                                0.05f,
                                WMTweener.tweenDict("x", 1.76f, "y", -0.99f),
                                true,
                                "circle");
                    break;
                    //case 3: last character thrown
                    case 3:
                            // Steering starts here. If KR_015_EN is not playing it starts along
                            // with the voiced reel animation, and its completion switches to the
                            // plain one; otherwise the plain animation plays at once.
                            SetPlayState(Fishing.Fishing);                      // launch fishing it!
                            animation.speed = 1;
                            if (!RalnoTec.instance.sound.isPlaying ("KR_015_EN"))
                            {Debug.Log ("FLAPPING");
                                _play ("MrKrabsCastReel_VO");
                                RalnoTec.instance.sound.playClip ("KR_015_EN", 1).onComplete (_setCrabsIdleAnim);
                            }
                            else
                            {
                                _play("MrKrabsCastReel");
                            }
                            
                            // Reset so the next cast's first event lands on case 0.
                            animCount = -1;

                        break;
                }
                }
            break;
            
            case "MrKrabs_happy_VO2":
            case "MrKrabs_happy":
                // Post-increment: the checks see 0 to 7 and fail, so the ninth happy event sets
                // endAnimComplete.
                if (loseLoop++ > 7)
                {
                    endAnimComplete = true;
                }
                break;

        }

    }

    /// <summary>
    /// Builds the rotation from (0, 0, -1), the reading of a device lying flat and face up, to the
    /// current reading, and stores its inverse; applying that inverse maps the start pose back to
    /// (0, 0, -1).
    /// </summary>
    void _calibrateAccelerometer()
    {
        initialOrientation = Input.acceleration;
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f),
            initialOrientation);
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1.0f, 1.0f, 1.0f));
        _calibrationMatrix = matrix.inverse;
    }

    Vector3 _getAccelerometer(Vector3 acc)
    {
        // MultiplyVector applies only the rotation, with no translation.
        Vector3 accel = _calibrationMatrix.MultiplyVector(acc);
        return accel;
    }

    /// <summary>
    /// Returns the incline of p1 to p2 from horizontal in radians. When p2 lies right of p1, val1
    /// is π and the result is π - |val2|, between 0 and π/2; when it lies left, val1 is 0 and the
    /// result is -|val2|. Example: p1 (-1.65, -1.8), p2 (1.76, -1.49) give val2 ≈ -3.051 and a
    /// result ≈ 0.091 rad, about 5.2°.
    /// </summary>
    float _angleBetweenLines(WMPoint p1, WMPoint p2)
    {
        float val1 = Mathf.Atan2(0.0f, p1.x - p2.x);
        float val2 = Mathf.Atan2(p1.y - p2.y, p1.x - p2.x);
        return Mathf.Abs(val1) - Mathf.Abs(val2);
    }

    /// <summary>
    /// Completion callback of KR_015_EN: switches to the plain reel animation only if the voiced
    /// reel clip is still current.
    /// </summary>
    void _setCrabsIdleAnim(params object[] pArgs)
    {
        if(_clip == "MrKrabsCastReel_VO")
            _play("MrKrabsCastReel");
    }

    /// <summary>
    /// Plays the happy clip from the current state's normalized time, so the switch continues
    /// mid-cycle instead of restarting.
    /// </summary>
    void _setKrabsWin(params object[] pArgs)
    {
        float norm = animation.currentAnimatorStateInfo.normalizedTime;
        _play("MrKrabs_happy", 0, norm);
    }

    void _setKrabsLose(params object[] pArgs)
    {
        // The loss ending counts as complete once its voice clip ends.
        endAnimComplete = true;
    }

    /// <summary>
    /// Stores the phase and runs its entry actions; onUpdate and onAnimationEvent branch on
    /// _playState afterwards.
    /// </summary>
    void SetPlayState(Fishing pState)
    {
        _playState = pState;
        switch (_playState)
        {
            case Fishing.None:
            break;

            case Fishing.Fishing:             // controls on rod tip
            // Entering Fishing snaps both line sprites to the rod tip and starts the looping reel
            // sound.
            _straightLine.pos.toPoint(_rodTip.pos);
            _fishingLine.pos.toPoint(_rodTip.pos);
            RalnoTec.instance.sound.playClip("reel", 1, true, true);
            break;
            
            case Fishing.Casting:
            animCount = -1;                 // mr krab's cast animation
            // If KR_015_EN from an earlier cast is still playing, the voiced cast variant is used;
            // both start from time 0.
            if (RalnoTec.instance.sound.isPlaying ("KR_015_EN"))
            {
                _play ("MrKrabsCast_VO", 0, 0f);
            }
            else
            {
                _play("MrKrabsCast", 0, 0f);
            }
                break;

            case Fishing.Reeling:
                _play("MrKrabsCastReel");
                // Shows the straight line and aims and stretches it once from the current
                // positions; onUpdate keeps adjusting it while the reel tweens run, and the reel
                // loop stops here.
                _straightLine.renderable.alpha = 1;
                _straightLine.pos.toPoint(_rodTip.pos);
                _straightLine.renderable.rotationZ = _angleBetweenLines(_rodTip.pos, _adjustedMarkPt) * Mathf.Rad2Deg;
                _straightLine.renderable.scaleX = WMMath.distBetweenPoints(_rodTip.pos, _adjustedMarkPt) / (_initialLength / 2);
                animation.speed = 1 + (2 * _difficulty);
                RalnoTec.instance.sound.stopClip("reel");
            break;

            case Fishing.OceanDry:
                break;
        }
    }
    #region vars
    /// <summary>
    /// Current phase; it is None (0) until onInit sets Casting.
    /// </summary>
    ReelItIn.Fishing _playState;
    
	#endregion

}
