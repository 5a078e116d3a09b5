/*
 * Runs a ketchup-drawing minigame in which the player drags over a fixed path of hidden target
 * dots. Each MOVE during a drag spawns a visible ketchup dot at the pointer and activates any
 * target whose 0.5 by 1 box contains it. When the last target is activated, the win flag is set
 * and _timeToWin starts a countdown that ends in Finish. After the finish, _onTransition deletes
 * the play scene, shows a flair background and the result animation, and schedules the voice line.
 * In the Finished state onUpdate flips the background's vertical scale every 0.15 seconds until
 * _endTimer runs out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AddLove : Game {
    /// <summary>
    /// Countdown to Finish, started only when every target dot has been hit; zero or less means no
    /// countdown is running.
    /// </summary>
    private float _timeToWin;

    /// <summary>
    /// Overwritten in onInit with the number of target dots, then decremented once per newly
    /// activated target.
    /// </summary>
    private int _points = 20;

    private float _endTimer;
    /// <summary>
    /// Next _endTimer value at which the background flips; it is lowered by 0.15 after each flip.
    /// </summary>
    private float _endStep;
    
    private int loseLoop;

    private bool _drawing;
    private bool won;

    private Vector3 _pointer;
    /// <summary>
    /// Target dots along the path, each with an active flag so that it counts only once.
    /// </summary>
    private KetchupBit[] _initialDots;
    /// <summary>
    /// Dots spawned under the pointer while drawing, kept so _onTransition can delete them.
    /// </summary>
    private IList<Element> _dots;

    private Element _bg;
    private Element _burger;
    private Element _hand;

    /// <summary>
    /// Advanced only in the Finished state of onUpdate, so its timers run only after the game has
    /// finished.
    /// </summary>
    private WMTweener _tweener;

    public AddLove() {
        _dots = new List<Element>();
    }

    override public void dispose() {

        _dots.Clear();
        _tweener.dispose();
        base.dispose();
        _initialDots = null;
        _dots = null;
        _bg = null;
        _burger = null;
        _hand = null;
    }

    override public void onInit() {
       
        base.onInit();

        // Created after base.onInit, so dispose depends on onInit having run.
        _tweener = new WMTweener();

        _bg = addElement<Element> (new Element ("asset", "079_background_play"));

        _bg.renderable.scaleX *= 0.66748047f;
        _bg.renderable.scaleY *= 0.375f;

        _bg.sortingLayerName = "Background";

        // The result animation is created hidden and made visible only in _onTransition.
        animation = new AnimatedElement ("asset", "079_AddLove", "scale", 0.5f);
        animation.sortingLayerName = "Midground 4";
        animation.renderable.visible = false;

        _burger = addElement<Element>(new Element("asset", "079_burger_heart", "scale", 0.5f));
        _burger.sortingLayerName = "Midground 3";

        _hand = addElement<Element>(new Element("asset","079_katchup_with_hand","scale", 0.5f,"x", 2f));
        _hand.sortingLayerName = "Midground 1";
        
        // X, Y and R are parallel arrays giving each target dot's position and rotation in
        // degrees, and all three must keep the same length.
        float[] X = new float[]{0.236f,-0.16f,-0.6f,-1.05f,-1.49f,-1.73f,-1.73f,-1.507f,-1.05f,-0.556f,-0.121f,0.22f,0.622f,1.143f,1.612f,1.912f,1.914f,1.626f,1.19f,0.713f};
        float[] Y = new float[]{0.937f,0.81f,0.48f,0.2f,-0.1f,-0.52f,-1.01f,-1.463f,-1.75f,-1.752f,-1.457f,-1.41f,-1.676f,-1.71f,-1.501f,-1.057f,-0.526f,-0.102f,0.245f,0.588f};
        float[] R = new float[] { 0f, 283.7f, 289.5f, 294.1f, 277.6f, 239.6f, 221.6f, 190.3f, 155.8f, 126f, 97f, 188.5f, 158.77f, 136.4f, 97f, 68.2f, 31.45f, 3.456f, 353.8f, 355.74f };
        
        _points = X.Length;
        _initialDots = new KetchupBit[_points];
        
        for(int i = 0; i < _points; ++i) {
            // Picks a random dot sprite per target and starts it invisible through alpha 0, so
            // hits are judged against unseen targets.
            _initialDots[i].element = addElement<Element>(new Element("asset","079_katchup_dot_"+ WMUtils.getRandom(0,3), "scale", 1f));
            _initialDots[i].element.sortingLayerName = "Midground 2";
            _initialDots[i].element.pos.x = X[i];
            _initialDots[i].element.pos.y = Y[i];
            // Stores the rotation as 360 minus the table value, so 283.7 becomes 76.3.
            _initialDots[i].element.renderable.rotationZ = 360 - R[i];
            _initialDots[i].element.renderable.alpha = 0;
            _initialDots[i].active = false;
        }
     
        // The background loop is stopped in _onTransition and again at the end of both ending
        // paths.
        RalnoTec.instance.sound.playClip("SB_112_EN", 1, true, true);

    }

    override public void onUpdate(float dt) {
        RalnoTec.instance.setObject("object_game_info", new string[] {"game #042", "drawing: " + _drawing,"to draw: "+ _points});

        switch (_stateGame) {
            case Game.StateGame.Play:
                // Time is scaled by Time.timeScale, and Finish fires on the frame the countdown
                // crosses zero.
                if (_timeToWin > 0) {
                    _timeToWin -= dt * Time.timeScale;
                    if (_timeToWin <= 0) {
                        Finish();
                    }
                }
                break;

            case Game.StateGame.Finished:
                _tweener.update(dt);
                if (_endTimer > 0) {
                    _endTimer -= dt * Time.timeScale;

                    // Only one flip per frame: with _endStep at 2.85 on a win, flips occur as the
                    // timer passes 2.85, 2.70, 2.55 and so on down to zero.
                    if (_endTimer <= _endStep) {
                        _bg.renderable.scaleY *= -1;
                        _endStep -= 0.15f;
                    }

                    // Reaching zero ends the sequence for both outcomes, independently of the
                    // animation events.
                    if (_endTimer <= 0) {
                        RalnoTec.instance.sound.stopClip("SB_112_EN");
                        endAnimComplete = true;
                    }
                }
                break;
        }

        base.onUpdate (dt);
    }

    override public bool onFinish(bool won) {
        return base.onFinish(won);
    }

    override protected void _onTransition(params object[] pParams) {
        // Stored in the field because _playSbLine reads it later from a tweener or sound callback.
        won = Convert.ToBoolean(pParams[0]);

        RalnoTec.instance.sound.stopClip("SB_112_EN");

        for(int i = 0; i < _initialDots.Length; ++i) {
            _initialDots[i].element.doDelete = true;
        }

        foreach(Element dot in _dots) {
            dot.doDelete = true;
        }

        _bg.doDelete = true;
        _burger.doDelete = true;
        _hand.doDelete = true;

        // The flair background is scaled to twice the play background's scale factors.
        _bg = addElement<Element> (new Element ("asset", won ? "flair_green" : "flair_blue","scaleX",1.3349609f,"scaleY",0.75f));
        _bg.sortingLayerName = "Background";

        animation.renderable.visible = true;
        animation.render ();

        // A win starts flipping after 1.15 seconds, and a loss after 0.15 seconds.
        if (won) {
            _endTimer = 4f;
            _endStep = 2.85f;
            _play("Win",0,0f);
            
            _tweener.timer(1f, 0f).onComplete(_playSbLine);
        } else {
            _endTimer = 4f;
            _endStep = 3.85f;
            _play("Lose",0,0f);

            // On a loss the voice line waits for this clip to complete and then a further tweener
            // delay through _startSbDelay.
            RalnoTec.instance.sound.playClip("KR_029_EN").onComplete(_startSbDelay);
        }

        RalnoTec.instance.sound.playClip(won ? "sbmg_addthelove_choirv1" : "spongebob_wumboware_glassbreaking", won ? 0.8f : 0.5f);

        base._onTransition (pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
        // Unlike the other minigames, this handler also processes input after the finish.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))return;

        _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

        if (pPhase.Equals(INPUT_PHASE.DOWN)) {
            this._drawing = true; 

            _hand.pos.to(_pointer.x, _pointer.y, 0);
            
        }else if(pPhase.Equals(INPUT_PHASE.MOVE)) {
            if (_drawing) {
                // Test box, 0.5 wide and 1 tall, re-centred on each target in turn.
                WMRect hitRect = new WMRect(0, 0, 0, 0);
                hitRect.width = 0.5f;
                hitRect.height = 1;

                for(int i = 0; i < _initialDots.Length; ++i) {
                    hitRect.x = _initialDots[i].element.pos.x - hitRect.width * 0.5f;
                    hitRect.y = _initialDots[i].element.pos.y - hitRect.height * 0.5f;

                    // The active check stops a target from counting twice as the pointer passes
                    // over it again.
                    if (hitRect.containsVector3(_pointer) && !_initialDots[i].active) {
                       _initialDots[i].active = true;

                       // The global win flag guards against starting the countdown more than once.
                       if (--_points <= 0 && !RalnoTec.instance.getBool("bool_game_win")) {
                            RalnoTec.instance.setBool("bool_game_win", true);

                            // Countdown length grows with difficulty: 0 gives 1 second and 0.5
                            // gives 2 seconds; the early return means this MOVE spawns no dot.
                            _timeToWin = 1f + (_difficulty * 2f);
                            return;
                       }else {
                            RalnoTec.instance.sound.playClip("game_food_splat_3",0.5f);
                       }
                    }
                }
                
                // A new dot is spawned on every MOVE while drawing, whether or not any target was
                // hit.
                Element bit = addElement<Element>(new Element("asset", "079_katchup_dot_" + WMUtils.getRandom(0, 3), "scale", 1f,"x",_pointer.x,"y",_pointer.y));
                bit.sortingLayerName = "Midground 2";

                _hand.pos.to(_pointer.x, _pointer.y, 0);
                _dots.Add(bit);
            }
            
        }else if (pPhase.Equals(INPUT_PHASE.UP)) {
            this._drawing = false;
        }
    }

    private void _startSbDelay(params object[] pParams) {
         _tweener.timer(0.5f, 0f).onComplete(_playSbLine);
    }

    private void _playSbLine(params object[] pParams) {
        if (won) {
            RalnoTec.instance.sound.playClip ("SB_150_thatsakeeper_EN", 1);
        } else {
            RalnoTec.instance.sound.playClip ("SB_135_eh_EN", 1);
        }
    }

    override public void onAnimationEvent() {
        switch (_clip) {
            case "Win":
                // The win clip marks the end complete on its fourth event, and the lose case
                // leaves completion to _endTimer.
                if(loseLoop++ >  2) {
                    RalnoTec.instance.sound.stopClip("SB_112_EN");
                    endAnimComplete = true;
                }
                break;
            case "Lose":
                
                break;
        }
    }
}
