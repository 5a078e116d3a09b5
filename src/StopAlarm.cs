/*
 * A game of hitting a bouncing alarm clock: it moves at random speeds inside the view, and a hit
 * rectangle follows it so taps can be tested. Each hit cuts the remaining taps, makes the clock
 * briefly frantic (faster), may flip its direction and lowers the foghorn loop's last play
 * parameter in proportion to the taps left. The final hit tweens the clock upward, and the tween's
 * completion calls Finish. _onTransition then stops the loops and plays the win or lose animation
 * and voice.
 */
using System;
using UnityEngine;

public class StopAlarm : Game {
    
    private int _tapsToWin, _maxTaps;
    private bool _done;
    private AnimatedElement _alarm;
    private Element _bg;
    private Element _barrel;

    private float _franticTimer;
    private float _speedUp;
    private bool frantic;

    Vector3 _dir;

    WMRect _hitRect;
    WMTweener _tweener;

    Vector3 tWorldPoint;
    public StopAlarm() {
    }

    public override void dispose() {
        _tweener.dispose();
        base.dispose();
        _alarm = null;
        _bg = null;
        _barrel = null;
        _hitRect = null;
    }
    
    public override void onInit() {
        base.onInit();
        _tweener = new WMTweener();
        // Taps needed: 3 at difficulty 0, 4 at 0.5 (int of 1.5 is 1), 6 at 1.
        _maxTaps = _tapsToWin = 3+(int)(_difficulty*3);
        _bg = this.addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("StopTheAlarm"));
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "spongebob_bed", "y", ConstantsApp.VIEW_H/1.3f, "scale", 0.5f);
        animation.sortingLayerName = "Midground 3";
        _barrel = this.addElement<Element>(new Element("asset", "barrel","x",-4f,"y",ConstantsApp.VIEW_H/1.3f));
        _barrel.sortingLayerName = "Midground 2";
        
        _alarm = this.addElement<AnimatedElement>(new AnimatedElement("asset", "alarm_clock", "x", _barrel.pos.x, "y", 0.2f, "scale", 0.4f));
        _alarm.sortingLayerName = "Midground 1";
        _alarm.animate("wake_up_1");
        RalnoTec.instance.sound.playClip("SB_091_EN_ALL", 1.2f, true, false);
        RalnoTec.instance.sound.playClip("bubbles",0.4f,false,true);
        RalnoTec.instance.sound.playClip("foghorn_huge",0.6f,true,true);
        
        _dir = new Vector3(1, 1, 1);

        // The base extra speed is 0 to 5, and a frantic burst lasts 1 s at difficulty 0 down to
        // 0.6 s at 1.
        _speedUp = _difficulty*5;
        _franticTimer = 1-_difficulty*.4f;

        // The hit area grows with difficulty, from 1 wide and 1.5 tall up to 2 wide and 3 tall,
        // centered horizontally on the clock with its bottom at the clock's y.
        _hitRect = new WMRect(0,0,0,0);
        _hitRect.width = 1+_difficulty;
        _hitRect.height = 1.5f+_difficulty*1.5f;
        _hitRect.centerX = _alarm.pos.x;
        _hitRect.bottom = _alarm.pos.y;
    }

    public override void onUpdate(float dt) {
        RalnoTec.instance.setObject("object_game_info", new string[] {"game #052"});
                
        switch (_stateGame) {
            case StateGame.Play:

                _tweener.update(dt);

                if(!_done) {

                    // At a side edge the direction flips and the clock is pushed one step back
                    // inward, so it does not stay past the edge and flip again each frame.
                    if(_alarm.pos.x >= ConstantsApp.VIEW_W-.5f || _alarm.pos.x <= -ConstantsApp.VIEW_W+.5f) {
                        _dir.x *= -1;
                        _alarm.pos.x += dt*Time.timeScale*(5+_difficulty*4)*_dir.x;
                    }

                    // Vertically the clock is clamped between -VIEW_H+3 and VIEW_H-0.5, reversing
                    // at each limit.
                    if(_alarm.pos.y > ConstantsApp.VIEW_H-.5f) {
                        _dir.y *= -1;
                        _alarm.pos.y = ConstantsApp.VIEW_H-.5f;
                    } else if(_alarm.pos.y < -ConstantsApp.VIEW_H+3) {
                        _dir.y *= -1;
                        _alarm.pos.y = -ConstantsApp.VIEW_H+3;
                    }
                    
                    
                    if(frantic) {
                        _franticTimer -= dt;
                        // Once the burst time runs out, the timer and the speed bonus reset to
                        // their base values; the assignment makes this run once.
                        while(_franticTimer <= 0) {
                            _franticTimer = 1-_difficulty*.4f;
                            frantic = false;
                            _speedUp = _difficulty*5;   
                        }                        
                    }
                    
                    _alarm.pos.y += dt*Time.timeScale*(World.random.Next(1,5)+_speedUp)*_dir.y;
                    _alarm.pos.x += dt*Time.timeScale*(World.random.Next(1,5)+_speedUp)*_dir.x;
                    
                    // The hit rectangle must follow the clock every frame, or taps would be tested
                    // against its old spot.
                    _hitRect.centerX = _alarm.pos.x;
                    _hitRect.bottom = _alarm.pos.y;
                }
                
                // Mirrors the sprite to face its horizontal direction while keeping the 0.4 scale.
                _alarm.renderable.scaleX = -_dir.x*.4f;             
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish (bool won)
    {
        return base.onFinish(won);
    }
    
    protected override void _onTransition(params object[] pParams) {
        // The first parameter carries the win flag.
        bool win = Convert.ToBoolean(pParams[0]);
        _play(win ? "win" : "lose");
        RalnoTec.instance.sound.stopClip("SB_091_EN_ALL");
        RalnoTec.instance.sound.stopClip("bubbles");
        RalnoTec.instance.sound.stopClip("foghorn_huge");

        if(win)
            animation.speed = 0.75f;
        
        RalnoTec.instance.sound.playClip(win ? "big_crash_2" : "foghorn_huge", 1, true, false);
        RalnoTec.instance.sound.playClip(win ? "SB_093_EN" : "SB_092_EN", 1, true, false);
        
        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {

        if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
            return;
        
        switch (_stateGame) {
            case StateGame.Play:
                tWorldPoint = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
                
                if (_hitRect.containsVector3(tWorldPoint)) {
                    RalnoTec.instance.sound.playClip("big_crash_1", 1, true, false);
                    frantic = true;
                    _speedUp = 4+10*_difficulty;
                    _tapsToWin--;
                    RalnoTec.instance.sound.stopClip("foghorn_huge");
                    // The last argument falls as taps run out, e.g. 2/3 after the first of three
                    // hits.
                    RalnoTec.instance.sound.playClip("foghorn_huge",0.6f,true,true,false,(float)_tapsToWin/(float)_maxTaps);
                    if (_tapsToWin <= 0) {
                        RalnoTec.instance.setBool("bool_game_win", true);
                        _alarm.animate("idle4_FINAL");
                        // The clock rises to y 10 over 1 to 0.5 seconds depending on difficulty;
                        // _done stops the bouncing so the tween owns the position until clockFall
                        // finishes the game.
                        _tweener.tween(_alarm.pos, 1-_difficulty*.5f, WMTweener.tweenDict("y", 10f)).onComplete(clockFall);
                        _done = true;
                    } else {
                        int val = World.random.Next(-1, 1) <= 0 ? 1 : -1;
                        int val2 = World.random.Next(-1, 1) >= 0 ? 1 : -1;
                        _dir.x *= val;
                        _dir.y *= val2;
                        // wake_up_2 plays when the taps left equal 2+int(difficulty*2), e.g. after
                        // the first hit at difficulty 0 (3 to 2), and wake_up_3 plays with one tap
                        // left.
                        if(_tapsToWin == 2+(int)(_difficulty*2)) 
                            _alarm.animate("wake_up_2");
                        else if(_tapsToWin == 1)
                            _alarm.animate("wake_up_3");
                    }
                }
                break;
        }
    }
	     
    private void clockFall(params object[] pParams) {
        Finish();
    }

    public override void onAnimationEvent() {
        switch (_clip) {
            case "win":
            case "win_alt":
            case "lose":
            // Any result clip completes the end animation on its first event.
            endAnimComplete = true;
            break;
        }
    }
}
