/*
 * A tilt-controlled minigame in which the inherited `animation` element is steered by the
 * accelerometer until it touches `_pizza`, while `_squidward` bounces it away. onInit builds the
 * scrolling background pairs, places the actors and records the current device tilt as neutral. In
 * the Play state, onUpdate scrolls the backgrounds, turns tilt into velocity, clamps the player to
 * the view, moves the obstacles with sine modulators and resolves hits through the WMRect boxes.
 * onFinish tears down play for either outcome and builds the win or lose scene, which the Finished
 * state animates until endAnimComplete is raised. Screams run as a chain: _playNextScream plays a
 * clip, its completion calls _spaceOutScreams, and onUpdate's countdown fires the next one.
 */
using UnityEngine;

public class DeployParachute : Game
{
    /// <summary>
    /// Height of one background tile in world units. Set in onInit and used to stack and wrap each
    /// pair of layers.
    /// </summary>
    private float _bgHeight;
    
    private Element _bgPermanent;
    private Element _bg1;
    private Element _bg2;
    private Element _bg3;
    private Element _bg4;
    
    private AnimatedElement _squidward;
    private AnimatedElement _pizza;
    private AnimatedElement _shadow;
    
    /// <summary>
    /// Axis-aligned hit boxes. Their sizes are fixed in the constructor, and their centres are
    /// copied from the matching elements every Play frame.
    /// </summary>
    private WMRect _hitRectSB;
    private WMRect _hitRectSquid;
    private WMRect _hitRectPizza;
    
    private SineMod _sineModSquidX;
    private SineMod _sineModSquidY;
    private SineMod _sineModPizzaX;
    private SineMod _sineModPizzaY;
    
    /// <summary>
    /// Seconds to wait in the Finished state before endAnimComplete is set. onFinish sets it to 0
    /// on a loss, so that countdown is skipped and the "lose_pizza" animation event raises the flag
    /// instead.
    /// </summary>
    private float _timeToEnd = 3;
    /// <summary>
    /// Countdown to the next scream, ticked only during Play. It is parked at 100 so the next
    /// scream waits until a clip completes and _spaceOutScreams sets a short gap.
    /// </summary>
    private float _screamTimer;
    /// <summary>
    /// Scream variant whose clip plays on the next _playNextScream call. The value -1, set in
    /// onFinish, ends the chain.
    /// </summary>
    private int _nextScream = 1;
    
    /// <summary>
    /// Outcome recorded by onFinish. It selects what the Finished branch of onUpdate animates.
    /// </summary>
    private bool _didWin;

    public DeployParachute()
    {
        _sineModSquidX = new SineMod();
        _sineModSquidY = new SineMod();
        _sineModPizzaX = new SineMod();
        _sineModPizzaY = new SineMod();

        soundName = "SB_025_EN";

        _screamTimer = 100f;
		
        _sineModSquidX.doWave(0.01f, Mathf.PI, WMUtils.getRandom(-Mathf.PI * 0.2f, Mathf.PI * 0.2f));
        // The Y wave's second argument grows with _difficulty, unlike the X wave's.
        _sineModSquidY.doWave(0.04f, Mathf.PI * 0.5f + Mathf.PI * _difficulty, WMUtils.getRandom(-Mathf.PI * 0.2f, Mathf.PI * 0.2f));

        _sineModPizzaX.doWave(0.01f, Mathf.PI * 0.3f, WMUtils.getRandom(-Mathf.PI * 0.2f, Mathf.PI * 0.2f));
        _sineModPizzaY.doWave(0.02f, Mathf.PI * 0.25f + Mathf.PI * _difficulty, WMUtils.getRandom(-Mathf.PI * 0.2f, Mathf.PI * 0.2f));

        // Rects start at the origin and are centred on their elements at the end of onInit.
        _hitRectSB = new WMRect(0f, 0f, 2f, 2f);
        _hitRectSquid = new WMRect(0f, 0f, 0.5f, 3f);
        _hitRectPizza = new WMRect(0f, 0f, 1, 0.25f);
    }
    
    public override void dispose()
    {
        // Undoes the orientation lock taken in onInit before the base class disposes.
        _restoreOrientation();
        
        base.dispose();
        
        _bgPermanent = null;
        _bg1 = null;
        _bg2 = null;
        _bg3 = null;
        _bg4 = null;
        
        _squidward = null;
        _pizza = null;
        _shadow = null;
        
        _hitRectSB = null;
        _hitRectPizza = null;
        _hitRectSquid = null;
        
        _sineModPizzaX = null;
        _sineModPizzaY = null;
        
        _sineModSquidX = null;
        _sineModSquidY = null;
    }
    
    public override void onInit()
    {
        _saveAndLockOrientation();
        
        // Must run before the first Play update, since _getAccelerometer relies on the matrix
        // built here.
        _calibrateAccelerometer();
        
        _bgPermanent = this.addElement<Element>(new Element("asset", "MG_001_all", "scaleX",0.667f, "scaleY",0.375f, "z",1));
        _bgPermanent.sortingLayerName = "Background";
        
        _bg1 = this.addElement<Element>(new Element("asset", "MG_001_play_flower", "scaleX",0.667f, "scaleY",0.375f, "z",1));
        _bg1.sortingLayerName = "Midground 5";
        Element child = _bg1.addElement<Element>(new Element("asset", "MG_001_play_vertical", "z",1));
        child.sortingLayerName = "Midground 5";

        // With scaleY 0.375 this gives 20 × 0.375 = 7.5 units. _bg2 and _bg4 are placed one tile
        // above their partners, so each pair covers two stacked tiles.
        _bgHeight = 20 * _bg1.renderable.scaleY;

        // A negative scaleX mirrors the second tile horizontally.
        _bg2 = this.addElement<Element>(new Element("asset", "MG_001_play_flower", "scaleX",-0.667f, "scaleY",0.375f, "z",1));
        _bg2.pos.y = _bgHeight;
        _bg2.sortingLayerName = "Midground 5";
        child = _bg2.addElement<Element>(new Element("asset", "MG_001_play_vertical", "z",1));
        child.sortingLayerName = "Midground 5";

        _bg3 = this.addElement<Element>(new Element("asset", "MG_001_play_flower_BG", "scaleX",0.667f, "scaleY",0.375f, "z",1));
        _bg3.sortingLayerName = "Default";

        _bg4 = this.addElement<Element>(new Element("asset", "MG_001_play_flower_BG", "scaleX",-0.667f, "scaleY",0.375f, "z",1));
        _bg4.pos.y = _bgHeight;
        _bg4.sortingLayerName = "Default";

        // The base class's `animation` element is the player. It starts at x 3.5, with `_pizza` at
        // −3.5 and `_squidward` between them at x 0.
        animation = new AnimatedElement("asset", "001_DeployParachute", "scale",0.5f, "x",3.5f, "y",0f);
        animation.sortingLayerName = "Midground 1";
        _play("play_spongebob");
        
        // Below difficulty 0.5 the squid sits at y −1.2 and stays still. Otherwise y is −1 +
        // difficulty, so 0.8 gives −0.2, and onUpdate moves it with its sine modulators.
        _squidward = this.addElement<AnimatedElement>(new AnimatedElement("asset", "001_DeployParachute", "scale",0.5f, "x",0f, "y",_difficulty < 0.5f ? -1.2f : -1 + _difficulty));
        _squidward.addCompleteDelegate(onAnimationEventSQ);
        _squidward.sortingLayerName = "Midground 3";
        _squidward.animate("play_squidward");
        _pizza = this.addElement<AnimatedElement>(new AnimatedElement("asset", "001_DeployParachute", "scale",0.5f, "x",-3.5f, "y",0f));
        _pizza.addCompleteDelegate(onAnimationEventSB);
        _pizza.sortingLayerName = "Midground 3";
        _pizza.animate("play_pizzabox");
        
        _hitRectSB.centerX = animation.pos.x;
        _hitRectSB.centerY = animation.pos.y;
        
        _hitRectSquid.centerX = _squidward.pos.x;
        _hitRectSquid.centerY = _squidward.pos.y;
        
        _hitRectPizza.centerX = _pizza.pos.x;
        _hitRectPizza.centerY = _pizza.pos.y;
        
        //wind sound
        RalnoTec.instance.sound.playClip("wind01", 0.6f, true, true);
        // Starts the scream chain. Later screams follow from clip completion and the countdown in
        // onUpdate.
        _playNextScream();
        
        base.onInit();
    }

    private void _playNextScream(params object[] pParams)
    {
        if(_nextScream == -1)
            return;
        
        // Picks a candidate for the following scream. A collision with the current one is bumped
        // up by one. Trace: with _nextScream 1 and a roll of 1, toPlay becomes 2, screaming_1
        // plays, and 2 is queued. With _nextScream 3 and a roll of 3, toPlay becomes 4 and
        // SB_025_EN plays instead.
        int toPlay = WMUtils.getRandom(1, 3);
        if(toPlay == _nextScream)
        {
            ++toPlay;
            
            if(toPlay == 4)
            {
                toPlay = 4;
                soundName = "SB_025_EN";
            }
            else
            {
                soundName = "SB_143_screaming_" + _nextScream + "_EN";
            }
        }
        else
        {
            soundName = "SB_143_screaming_" + _nextScream + "_EN";
        }

        _nextScream = toPlay;
        // soundName also tells onFinish which clip to stop. Completion hands control to
        // _spaceOutScreams.
        RalnoTec.instance.sound.playClip(soundName, 0.65f, true, false).onComplete(_spaceOutScreams);
    }

    private void _spaceOutScreams(params object[] pParams)
    {
        // Gap of 0.3–1.5 s before onUpdate calls _playNextScream again.
        _screamTimer = WMUtils.getRandom(0.3f, 1.5f);
    }
    
    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", "game #001");//helps to track where we are            

        switch(_stateGame)
        {
            case StateGame.Play:
            {
                //bg    
                
                _bg1.pos.y -= dt * Time.timeScale * 16;
                if(_bg1.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                    _bg1.pos.y += _bgHeight * 2;
                
                _bg2.pos.y -= dt * Time.timeScale * 16;
                if(_bg2.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                    _bg2.pos.y += _bgHeight * 2;
                
                _bg3.pos.y -= dt * Time.timeScale * 6;
                if(_bg3.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                    _bg3.pos.y += _bgHeight * 2;
                
                _bg4.pos.y -= dt * Time.timeScale * 6;
                if(_bg4.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                    _bg4.pos.y += _bgHeight * 2;
                
                //main guy
                
                adjustedOrientation = _getAccelerometer(Input.acceleration);
                
                animation.velocity.x += adjustedOrientation.x * 12 * dt;
                animation.velocity.y -= adjustedOrientation.y * 12 * dt;
                
                animation.updatePosFromVelocity(dt);
                
                if(_screamTimer > 0)
                {
                    _screamTimer -= dt;
                    
                    if(_screamTimer <= 0)
                    {
                        _playNextScream();
                        
                        // Parks the countdown again. The next gap is set only when the new clip
                        // completes.
                        _screamTimer = 100;
                    }
                
                
                }
                
                // The squid moves only at difficulty 0.5 and above, matching the placement branch
                // in onInit.
                if(_difficulty >= 0.5f)
                {
                    _squidward.pos.x = _sineModSquidX.applyWave(_squidward.pos.x, dt);
                    _squidward.pos.y = _sineModSquidY.applyWave(_squidward.pos.y, dt);
                }
                
                _pizza.pos.x = _sineModPizzaX.applyWave(_pizza.pos.x, dt);
                _pizza.pos.y = _sineModPizzaY.applyWave(_pizza.pos.y, dt);
                
                // Horizontal limits are ±(VIEW_W + 0.2), just outside the view. Vertically the
                // bottom limit is 0.2 inside the view and the top limit 0.2 outside it. Hitting a
                // limit zeroes velocity on that axis only.
                if(animation.pos.x < -ConstantsApp.VIEW_W - 0.2f)//negative x - on the left side
                {
                    animation.pos.x = -ConstantsApp.VIEW_W - 0.2f;
                    animation.velocity.x = 0;
                }
                else 
                    if(animation.pos.x > ConstantsApp.VIEW_W + 0.2f)
                {
                    animation.pos.x = ConstantsApp.VIEW_W + 0.2f;
                    animation.velocity.x = 0;
                }
                
                if(animation.pos.y < -ConstantsApp.VIEW_H + 0.2f)//negative y - bottom side
                {
                    animation.pos.y = -ConstantsApp.VIEW_H + 0.2f;
                    animation.velocity.y = 0;
                }
                else 
                    if(animation.pos.y > ConstantsApp.VIEW_H + 0.2f)
                {
                    animation.pos.y = ConstantsApp.VIEW_H + 0.2f;
                    animation.velocity.y = 0;
                }
                
                // Boxes are re-centred after all movement, so the collision tests below use this
                // frame's positions.
                _hitRectSB.centerX = animation.pos.x;
                _hitRectSB.centerY = animation.pos.y;
                
                _hitRectSquid.centerX = _squidward.pos.x;
                _hitRectSquid.centerY = _squidward.pos.y;
                
                _hitRectPizza.centerX = _pizza.pos.x;
                _hitRectPizza.centerY = _pizza.pos.y;
                
                // Squid hits take precedence, and the pizza is tested only in frames with no squid
                // overlap. The player is pushed out along the axis of smaller overlap. For
                // example, width 0.1 and height 0.4 push it 0.1 sideways, away from the squid,
                // with speed 3 + 3·difficulty, which is 4.5 at difficulty 0.5.
                if(_hitRectSB.intersects(_hitRectSquid))
                {
                    WMRect isectRect = _hitRectSB.intersection(_hitRectSquid);
                    
                    RalnoTec.instance.sound.playClip("boingv1", 1f, true, false);
                    
                    if(isectRect.width < isectRect.height)
                    {
                        if(animation.pos.x < _squidward.pos.x)
                        {
                            animation.pos.x -= isectRect.width;
                            animation.velocity.x = -3 - 3 * _difficulty;    
                        }
                        else
                        {
                            animation.pos.x += isectRect.width;
                            animation.velocity.x = 3 + 3 * _difficulty;
                        }
                    }
                    else
                    {
                        if(animation.pos.y < _squidward.pos.y)
                        {
                            animation.pos.y -= isectRect.height;
                            animation.velocity.y = -3 - 3 * _difficulty;
                        }
                        else
                        {
                            animation.pos.y += isectRect.height;
                            animation.velocity.y = 3 + 3 * _difficulty;
                        }
                    }
                }
                else
                    if(_hitRectSB.intersects(_hitRectPizza))
                {
                    // Touching the pizza is the only win path here. The win flag is stored before
                    // Finish() ends play.
                    RalnoTec.instance.sound.playClip("payoff_boxing_glove_boing", 1f, true, false);
                    //end game, win 
                    RalnoTec.instance.setBool("bool_game_win", true);
                    Finish();
                }
                
            }
            break;
        
            case StateGame.Finished:
            {
                // After a win only _bg3/_bg4 remain, since onFinish deleted _bg1/_bg2, and they
                // keep drifting at a slower 4 units/s.
                if(_didWin)
                {
                    _bg3.pos.y -= dt * Time.timeScale * 4;
                    if(_bg3.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                        _bg3.pos.y += _bgHeight * 2;
                    
                    _bg4.pos.y -= dt * Time.timeScale * 4;
                    if(_bg4.pos.y <= -ConstantsApp.VIEW_H - _bgHeight * 0.5f)
                        _bg4.pos.y += _bgHeight * 2;
                }
                
                if(_timeToEnd > 0)
                {
                    _timeToEnd -= dt;
                    
                    if(_timeToEnd <= 0)
                    {
                        _timeToEnd = 0;
                        
                        //so that "Next Game" button is displayed ONLY when the end animation has loaded;
                        endAnimComplete = true;
                    }
                }
                  

                if(_didWin)
                {
                    // On a win the pizza modulators, re-armed in onFinish, now sway the player
                    // instead of the deleted pizza.
                    animation.pos.x = _sineModPizzaX.applyWave(animation.pos.x, dt);
                    animation.pos.y = _sineModPizzaY.applyWave(animation.pos.y, dt);
                }
            }
            break;
        }
        
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        _didWin = won;
        
        // Makes any further _playNextScream call return immediately.
        _nextScream = -1;
        
        RalnoTec.instance.sound.stopClip("wind01");
        
        RalnoTec.instance.sound.stopClip(soundName);

        
        // All four modulators stop. The win branch then restarts the pizza pair with new settings
        // for the player's sway.
        _sineModSquidX.stop();
        _sineModSquidY.stop();
        _sineModPizzaX.stop();
        _sineModPizzaY.stop();
        
        _bg1.doDelete = true;
        _bg2.doDelete = true;
        
        // On a win the obstacles are deleted and nulled. This is safe for onUpdate because only
        // the Play branch touches them.
        if(won)
        {
            _pizza.doDelete = true;
            _pizza = null;

            _squidward.doDelete = true;
            _squidward = null;

            // When the laugh finishes, _stopFlapping freezes the player's animation.
            RalnoTec.instance.sound.playClip("SB_hahahahahaha_1_EN", 1f, true, false).onComplete(_stopFlapping);
                        
            _sineModPizzaX.doWave(0.05f, Mathf.PI * 0.5f, 0);
            _sineModPizzaY.doWave(0.01f, Mathf.PI, 0);
            
            _play("win");
        }
        else        
        {
            // Skips the Finished-state countdown, so endAnimComplete comes from the "lose_pizza"
            // event instead.
            _timeToEnd = 0;
            
            // _bg1 is reused for the lose backdrop. The tile it held was already flagged for
            // deletion above.
            _bg1 = this.addElement<Element>(new Element("asset", "MG_001_lose", "scaleX",0.667f, "scaleY",0.375f, "z",1));
            _bg1.sortingLayerName = "Default";
            
            _bg3.doDelete = true;
            _bg4.doDelete = true;
            
            animation.pos.y = 2;
            animation.pos.x = 3.5f;
            RalnoTec.instance.sound.playClip("cartoon_dropv1", 1f, true, false);
            _play("lose_pizza");
            animation.speed = 0.75f;
            // The shadow is spawned at the player's new position (3.5, 2) and runs at the same
            // 0.75 speed, so the two stay in step.
            _shadow = this.addElement<AnimatedElement>(new AnimatedElement("asset", "001_DeployParachute", "scale",0.5f, "x",3.5f, "y",2f));
            _shadow.sortingLayerName = "Midground 2";
            _shadow.animate("NEW_lose_pizza_shadow");
            _shadow.speed = 0.75f;

            _pizza.pos.to(-4.2f, 2, 0);
            // Negating scaleX flips the pizza element to face the other way at its new spot.
            _pizza.renderable.scaleX *= -1;
            _pizza.animate("lose_SB");
            _pizza.speed = 1f;
            _squidward.pos.to(0.5f, 0, 0);
            _squidward.animate("lose_SQ");
            // Speed 0 holds the squid on lose_SQ until onAnimationEventSB resumes it.
            _squidward.speed = 0;
        }
        
        _onGameCompleted(won);
        return won;
    }
    
    /// <summary>
    /// Touch input is ignored; steering comes only from the accelerometer in onUpdate.
    /// </summary>
    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
    }
    
    private void _stopFlapping(params object[] pParams)
    {
        animation.speed = 0;
    }
    
    public override void onAnimationEvent()
    {
        // On loss, "lose_pizza" raises endAnimComplete. On a win, "win" hands over to "win_loop".
        switch(_clip)
        {
            case "lose_pizza":
                //plays ~2 secs before the game actually ended
                endAnimComplete = true;
                break;
            
            case "win":
                _play("win_loop");
                break;
        }
    }
    
    /// <summary>
    /// Registered on `_pizza`. After "lose_SB" finishes, the squid is moved to y 2 and resumed, and
    /// the voice and drop sounds play together.
    /// </summary>
    private void onAnimationEventSB()
    {
        switch(_pizza.currentClip)
        {
            case "lose_SB":
                _squidward.pos.to(0.5f, 2, 0);
                _squidward.speed = 1;
                RalnoTec.instance.sound.playClip("SB_026_EN", 1f, true, false);
                RalnoTec.instance.sound.playClip("cartoon_dropv1", 1f, true, false);
                break;
        }
    }
    
    private void onAnimationEventSQ()
    {
        // The "lose_SQ" case takes no action.
        switch(_squidward.currentClip)
        {
            case "lose_SQ":
                break;
        }
    }
    
    /// <summary>
    /// The tilt at start-up becomes neutral. The rotation maps (0,0,−1), the reading of a device
    /// lying flat face-up, onto that initial reading, and its inverse is kept. So the initial
    /// reading maps back to roughly (0,0,−1) and later readings come out relative to the starting
    /// pose.
    /// </summary>
    private void _calibrateAccelerometer()
    {
        initialOrientation = Input.acceleration;
        
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), initialOrientation);
        
        Matrix4x4 matrix = Matrix4x4.TRS (Vector3.zero, rotateQuaternion, new Vector3(1,1,1));

        _calibrationMatrix = matrix.inverse;
    }
    
    private Vector3 _getAccelerometer(Vector3 acc)
    {
        // Rotation only, so the reading's length is unchanged and only its direction is expressed
        // in the calibrated frame.
        Vector3 accRelative = _calibrationMatrix.MultiplyVector(acc);
        return accRelative;
    }
    
    //game vars
    private string soundName;

    /// <summary>
    /// Inverse of the start-pose rotation, built once in _calibrateAccelerometer.
    /// </summary>
    private Matrix4x4 _calibrationMatrix;
    
    /// <summary>
    /// initialOrientation is used only during calibration. adjustedOrientation is overwritten every
    /// Play frame.
    /// </summary>
    private Vector3 initialOrientation;
    private Vector3 adjustedOrientation;
}
