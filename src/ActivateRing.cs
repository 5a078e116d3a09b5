/*
 * Runs a crank-winding minigame in which the player must drag circles around a crank to wind it a
 * set number of times. Mouse input is converted to world space and fed to a CircleGesture on every
 * event, while a drag counts only if it began inside _hitRect. During the drag the crank animation
 * follows the gesture's angle, and each detected full circle raises _windCount until it reaches
 * _maxWinds, which sets the win flag and calls Finish. After the finish, _onTransition plays the
 * win or lose clip and onAnimationEvent counts clip events before marking the end animation
 * complete.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ActivateRing : Game {
    /// <summary>
    /// Shared event counter for both end clips, incremented on every matching animation event.
    /// </summary>
    private int loseLoop;

    private int _windCount;
    /// <summary>
    /// Number of detected circles needed to win, fixed once in the constructor from the difficulty.
    /// </summary>
    private int _maxWinds;
    
    private Element _bg;
    private AnimatedElement _crank;

    /// <summary>
    /// Area where a press must land for the following drag to wind the crank.
    /// </summary>
    private WMRect _hitRect;
    private CircleGesture _circleG;
    /// <summary>
    /// True only between a DOWN inside _hitRect and the next UP, so drags that start elsewhere
    /// never wind the crank.
    /// </summary>
    private bool _drawing;
    private bool isCircle;

    private Vector3 _pointer;

    /// <summary>
    /// Reads _difficulty as it stands when the constructor runs: exactly 0 gives 3 winds, exactly
    /// 0.5 gives 6, and any other value gives 7.
    /// </summary>
    public ActivateRing() {
        if (_difficulty == 0) {
            _maxWinds = 3;
        }else if (_difficulty == 0.5f) {
            _maxWinds = 6;
        }else {
            _maxWinds = 7;
        }

         _hitRect = new WMRect (0, 0, 4, 4);
         _hitRect.centerX = 2.55f;
         _hitRect.centerY = -0.7f;
    }

    override public void dispose() {
        if (_circleG != null) {
            _circleG.Dispose();
        }
        _circleG = null;
         _hitRect = null;

        _bg = null;
        _crank = null;

        base.dispose();
    }

    override public void onInit() {
        _bg = addElement<Element> (new Element ("asset", "051_background_all","scaleX",0.66748047f,"scaleY",0.375f));
        _bg.sortingLayerName = "Background";

        // The arm animation is assigned to the inherited animation field rather than added with
        // addElement, and the crank below is placed relative to its position.
        animation = new AnimatedElement ("asset", "051_bff_ring_arm", "x", -2f);
        animation.sortingLayerName = "Midground 4";

        // Crank sits 3.6 right of and 1.0 above the arm, and speed 0 keeps it from playing on its
        // own so that onEvent drives its frames.
        _crank = addElement<AnimatedElement>(new AnimatedElement("asset", "051_crank","x",animation.pos.x + 3.6f, "y", animation.pos.y + 1.0f));
        _crank.sortingLayerName = "Midground 3";
        _crank.speed = 0;
        // The gesture is built around a point one unit right of the crank, so it depends on _crank
        // already having its position.
        _circleG = new CircleGesture(new WMPoint(_crank.pos.x + 1f, _crank.pos.y),0.1f,359,100);
        base.onInit();
    }

    override public void onUpdate(float dt) {
        RalnoTec.instance.setObject("object_game_info", new string[] {"game #051", "cranks to win: "+ _windCount});
        base.onUpdate (dt);
         
    }

    override public bool onFinish(bool won) {
        if (won) {
            _doTransition = true;
        }
        return base.onFinish(won);
    }

    override protected void _onTransition(params object[] pParams) {
        bool won = Convert.ToBoolean(pParams[0]);
        animation.speed = 1;

        _play(won ? "open_win" : "open_lose");
        _crank.speed = 0;

        RalnoTec.instance.sound.playClip (won ? "crowd_cheerv1" : "chrowdboosv1",0.1f);
        RalnoTec.instance.sound.playClip (won ? "SB_090_EN" : "SB_089_EN",1.2f);
		RalnoTec.instance.sound.playClip (won ? "PA_064_EN" : "PA_063_EN",0.9f);
        if (won) {
            AnimatedElement win = addElement<AnimatedElement>(new AnimatedElement("asset", "051_bff_ring_arm", "scale",0.6f));
            win.sortingLayerName = "Midground 2";
            win.animate("win_particles");
            win.pos.to(1f, -1f, 0);
            win.speed = 1.5f;
        }

        base._onTransition (pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
        // Ignores non-mouse input and any input once the game has finished.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished())return;

        _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
       
        // The gesture is fed every mouse event, DOWN and UP included, so it sees the whole stroke
        // even before _drawing is set.
        isCircle = _circleG.isCircleGesture(pInput,pPhase,pPointer);

        if (pPhase.Equals(INPUT_PHASE.DOWN)) {
            if(_hitRect.containsVector3(_pointer)) {
                _drawing = true;
            }
        }else if(pPhase.Equals(INPUT_PHASE.MOVE) && _drawing) {

            // Maps the accumulated angle onto the value passed to animate, choosing a formula from
            // the turning direction and the angle's sign: an angle of 90 gives 0.25, and an angle
            // of -90 gives 1 - 0.25 = 0.75.
            if(_circleG.Direction > 0) {
                if(_circleG.TotalAngle < 0) {
                    _crank.animate("crank_PLay_copy",0,1f - Mathf.Abs(_circleG.TotalAngle/360));
                }else {
                    _crank.animate("crank_PLay_copy",0,_circleG.TotalAngle/360);
                }
            }else {
                if(_circleG.TotalAngle > 0) {
                    _crank.animate("crank_PLay_copy",0,_circleG.TotalAngle/360);
                }else {
                    _crank.animate("crank_PLay_copy",0,1f - Mathf.Abs(_circleG.TotalAngle/360));
                }
            }

            if(isCircle) {
                _windCount++;
                // Integer division, so winds 1, 2, 3 pass 0, 1, 1 as the final argument.
                RalnoTec.instance.sound.playClip("dinner_bell_01",1f,true,false,false,_windCount/2);

                if(_windCount >= _maxWinds) {
                    RalnoTec.instance.setBool("bool_game_win",true);

                    Finish();
                }
            }
        }else if (pPhase.Equals(INPUT_PHASE.UP)) {
            _drawing = false;
        }
    }

    override public void onAnimationEvent() {
        switch (_clip) {
            case "open_win":
                // Post-increment means the win clip completes on its third event and the lose clip
                // on its fourth.
                if(loseLoop++ > 1) {
                    endAnimComplete = true;
                }
                break;
            case "open_lose":
                if(loseLoop++ >2) {
                    endAnimComplete = true;
                }
                break;
        }
    }
   
}
