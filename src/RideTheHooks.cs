/*
 * Runs a rubbing minigame. Mostly horizontal drags inside a small rect near the two characters
 * count down a move budget and push _patrick and _spongebob a little further apart on each stroke.
 * When the budget reaches zero, both slide out, fall and land, and landing sets their safe flags.
 * onUpdate watches those flags to raise the win and call Finish. onFinish then plays either the
 * win sequence, where the hooks swap to their pants sprites and drop away, or the loss chain
 * onFinish → _headOnUp → _completeHookFail. All tweens use the "def" id, and their durations are
 * scaled by Time.timeScale.
 */
using UnityEngine;
using System;

public class RideTheHooks : Game {

	/// <summary>
	/// Pointer world position from the previous frame; onUpdate copies cWorldPos here on each Play
	/// frame, so onEvent measures each drag sample against the last frame's sample.
	/// </summary>
	private Vector3 lastPos;
	private Vector3 cWorldPos;

    private AnimatedElement _spongebob;
    private AnimatedElement _patrick;
    private WMRect _hitRect;

	/// <summary>
	/// Only appears in the debug info line as the jumped count; nothing here changes it.
	/// </summary>
	private int _chars = 2;
	private float _endTimer = 3f;
    /// <summary>
    /// Strokes still needed, counted down in onEvent; _maxMoves keeps the starting value as a
    /// float.
    /// </summary>
    private int _totalMovesToWin;
    private float _maxMoves;
    private Element _bg;
    private Element _hookSB;
    private Element _hookSBPants;
    private Element _hookPAT;
    private Element _hookPATPants;
    /// <summary>
    /// Set only by the fall-done callbacks; onUpdate raises the win only when both are true.
    /// </summary>
    private bool _spongebobIsSafe;
    private bool _patrickIsSafe;
    /// <summary>
    /// Latched when the budget reaches zero so the fall sequence starts once, even though further
    /// strokes keep pushing _totalMovesToWin below zero.
    /// </summary>
    private bool _stopRubbing;

    public RideTheHooks() {
	}

	/// <summary>
	/// Stops the "def" tweens on the four hook elements and the head animation before the base
	/// teardown runs.
	/// </summary>
	public override void dispose() {
		World.tween.stop(_hookSB.pos,"def");
		World.tween.stop(_hookSBPants.pos,"def");
		World.tween.stop(_hookPAT.pos,"def");
		World.tween.stop(_hookPATPants.pos,"def");
        World.tween.stop(animation.pos, "def");

        base.dispose();
	}

	public override void onInit(){
        // Higher difficulty needs more strokes and a faster time scale needs fewer: difficulty 0.5
        // at timeScale 1 gives (100 + 75) / 1 = 175, while at timeScale 2 it gives 87.5, which is
        // truncated to 87.
        _totalMovesToWin = (int)((100 + 150 * _difficulty) / Time.timeScale);
        _maxMoves = _totalMovesToWin;

        _bg = addElement<Element> (((BackgroundLoader)RalnoTec.instance.getObject ("object_bg_loader")).GetBackground ("009_win_lose_bg"));
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";

        // The hook head starts 1.8 view heights down and is assigned to animation rather than
        // added through addElement.
        animation = new AnimatedElement("asset", "RideTheHooks_Hook", "y", -ConstantsApp.VIEW_H * 1.8f, "scale", 0.5f);
        animation.sortingLayerName = "Midground 2";
		_play ("idle");


        // Stroke zone is 2.2 by 1.7 units, with its vertical center at 0.6, the same y both
        // characters are placed at.
        _hitRect = new WMRect(0, 0, 2.2f, 1.7f);
        _hitRect.centerY = 0.6f;

        _spongebob = addElement<AnimatedElement> (new AnimatedElement ("asset", "RideTheHooks_Spongebob", "scale", 0.7f, "x", -1.2f, "y", 0.6f));
		_spongebob.sortingLayerName = "Midground 1";
		_spongebob.animate("idle_play");

        _patrick = addElement<AnimatedElement> (new AnimatedElement ("asset", "RideTheHooks_Patrick", "scale", 0.7f, "x", 0.8f, "y", 0.6f));
		_patrick.sortingLayerName = "Midground 1";
		_patrick.animate("idle_play");

        _hookSB = addElement<Element>(new Element("asset", "fishlures_1", "scale", 0.5f, "x", -3f));
        _hookSB.sortingLayerName = "Midground 3";

        // Pants variants sit one unit below their hooks and stay hidden until _completeHookSB or
        // _completeHookPAT swap them in on a win.
        _hookSBPants = addElement<Element>(new Element("asset", "fishlures_1_pants", "scale", 0.5f, "x", -3f, "y", -1f));
        _hookSBPants.sortingLayerName = "Midground 3";
        _hookSBPants.renderable.visible = false;

        _hookPAT = addElement<Element>(new Element("asset", "fishlures_2", "scale", 0.5f, "x", 3f));
        _hookPAT.sortingLayerName = "Midground 3";

        _hookPATPants = addElement<Element>(new Element("asset", "fishlures_2_pants", "scale", 0.5f,"x",3f, "y", -1f));
        _hookPATPants.sortingLayerName = "Midground 3";
        _hookPATPants.renderable.visible = false;

        // Both scratch clips start at init; _completeHookFail stops them by name on the loss path.
        RalnoTec.instance.sound.playClip("scratch_spongebob_1052", 1f, true, true, false, 1f);
        RalnoTec.instance.sound.playClip("scratch_patrick_1053", 1f, true, true, false, 1f);
    }

	public override void onUpdate(float dt){

		// Publishes a debug label pair every frame, the second one showing _chars.
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #009", "jumped: "+_chars});

		switch(_stateGame){
		case StateGame.Play:
            // Both flags are set only at the end of the fall tweens, so the win is raised after
            // both characters have landed.
            if (_patrickIsSafe && _spongebobIsSafe) {
                RalnoTec.instance.setBool("bool_game_win", true);
                Finish();
            }
            // Keeps this frame's pointer position for the stroke direction test in onEvent.
            lastPos = cWorldPos;
			break;
		case StateGame.Finished:
			// After finishing, counts 3 seconds of dt, then clamps the timer to 0 and raises
			// endAnimComplete once.
			if(_endTimer>0){
				_endTimer-=dt;
				if(_endTimer<=0){
					_endTimer=0;
					endAnimComplete = true;
				}
			}
			break;
		}
		
		base.onUpdate(dt);
	}

    /// <summary>
    /// Win-path callback after the hook's 1-unit dip: hides the hook and shows its pants version at
    /// the pants' own position. It then drops that sprite 11 units over 1.1 s scaled by timeScale.
    /// </summary>
    void _completeHookSB(params object[] pParams) {
        _hookSB.renderable.visible = false;
        _hookSBPants.renderable.visible = true;
        World.tween.tween(_hookSBPants.pos, 1.1f * Time.timeScale, WMTweener.tweenDict("y", _hookSBPants.pos.y - 11f), true, string.Empty, 0f, "def");
    }

    void _completeHookPAT(params object[] pParams)
    {
        _hookPAT.renderable.visible = false;
        _hookPATPants.renderable.visible = true;
        World.tween.tween(_hookPATPants.pos, 1.1f * Time.timeScale, WMTweener.tweenDict("y", _hookPATPants.pos.y - 11f), true, string.Empty, 0f, "def");
    }

    /// <summary>
    /// Last link of the loss chain: replaces the background with the DontTouchHooks element,
    /// silences both scratch loops, plays the male_mmh_02 clip and shake_2, then calls Finish.
    /// </summary>
    void _completeHookFail(params object[] pParams) {

        _bg.doDelete = true;

        _bg = addElement<Element> (new Element ("asset", "DontTouchHooks", "scale", 0.5f));

        RalnoTec.instance.sound.stopClip("scratch_spongebob_1052");
        RalnoTec.instance.sound.stopClip("scratch_patrick_1053");

        RalnoTec.instance.sound.playClip("male_mmh_02", 1f, true, false, false, 1f);

        _play ("shake_2");
        Finish ();
    }

    /// <summary>
    /// Second step of the loss chain, run when the head's upward tween ends. It drops the head,
    /// both hooks and both characters 12 units over 0.5 s after a 0.1 s delay; only the head's
    /// tween carries a callback, so _completeHookFail runs once.
    /// </summary>
    void _headOnUp(params object[] pParams) {
        World.tween.tween(animation.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("y", animation.pos.y - 12f), true, string.Empty, 0.1f, "def").onComplete(_completeHookFail);
        World.tween.tween(_hookSB.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("y", _hookSB.pos.y - 12f), true, string.Empty, 0.1f, "def");
        World.tween.tween(_hookPAT.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("y", _hookPAT.pos.y - 12f), true, string.Empty, 0.1f, "def");
        World.tween.tween(_patrick.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("y", _patrick.pos.y - 12f), true, string.Empty, 0.1f, "def");
        World.tween.tween(_spongebob.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("y", _spongebob.pos.y - 12f), true, string.Empty, 0.1f, "def");
    }

    /// <summary>
    /// On a loss, everything rises 1 unit after a 0.5 s delay, and the head's tween chains into
    /// _headOnUp. On a win, the head sinks 12 units and each hook dips 1 unit before handing off to
    /// its pants-swap callback, while the characters play their rip animation. Either way, won
    /// picks the crowd clip and the result is passed to _onGameCompleted and returned.
    /// </summary>
    public override bool onFinish(bool won){
		// Cuts any boing started by a shake_2 animation event.
		RalnoTec.instance.sound.stopClip("jump-boing");

        if (!won)
        {
            _play("shake_1");
            World.tween.tween(animation.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("y", animation.pos.y + 1), true, string.Empty, 0.5f, "def").onComplete(_headOnUp);
            World.tween.tween(_hookSB.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("y", _hookSB.pos.y + 1), true, string.Empty, 0.5f, "def");
            World.tween.tween(_hookPAT.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("y", _hookPAT.pos.y + 1), true, string.Empty, 0.5f, "def");
            World.tween.tween(_patrick.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("y", _patrick.pos.y + 1), true, string.Empty, 0.5f, "def");
            World.tween.tween(_spongebob.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("y", _spongebob.pos.y + 1), true, string.Empty, 0.5f, "def");
        }
        else {

            _play("shake_1");
            World.tween.tween(animation.pos, 1.2f * Time.timeScale, WMTweener.tweenDict("y", animation.pos.y -12), true, string.Empty, 0.5f, "def");
            World.tween.tween(_hookSB.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _hookSB.pos.y - 1), true, string.Empty, 0.5f, "def").onComplete(_completeHookSB);
            World.tween.tween(_hookPAT.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _hookPAT.pos.y - 1), true, string.Empty, 0.5f, "def").onComplete(_completeHookPAT);

            _patrick.animate("no_pants_rip");
            _spongebob.animate("no_pants_rip");

            RalnoTec.instance.sound.playClip("scratch_spongebob_1052", 1f, true, false, false, 1f);
            RalnoTec.instance.sound.playClip("scratch_patrick_1053", 1f, true, false, false, 1f);
        }

        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);

        _onGameCompleted (won);
        return won;
    }

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer){

        // && binds tighter than ||, so this returns for non-mouse input, UP, a MOVE without the
        // pointer down, a down pointer in any non-MOVE phase, or once finished. A drag (MOVE with
        // the pointer down) gets through, as do other non-UP phases while the pointer is not down.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || (pPhase.Equals(INPUT_PHASE.MOVE) && !pPointer.down) || pPhase.Equals(INPUT_PHASE.UP) || (pPointer.down && !pPhase.Equals(INPUT_PHASE.MOVE) || isFinished()))
        {
            return;
        }

        cWorldPos = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

        // A stroke counts only inside the zone and only when it is mostly horizontal since the
        // last frame: dx 0.5 with dy 0.08 passes (0.5 >= 0.4), while dy 0.12 fails (0.5 < 0.6).
        if (_hitRect.containsVector3(cWorldPos) && Mathf.Abs(lastPos.x - cWorldPos.x) >= Mathf.Abs(lastPos.y - cWorldPos.y) * 5f)
        {
            _totalMovesToWin--;

            // (_maxMoves / 2) / _maxMoves is always 0.5, so on the final stroke the two slide 0.5
            // units further apart before falling.
            if(_totalMovesToWin <= 0 && !_stopRubbing) {
                _patrick.animate("fall");
                World.tween.tween(_patrick.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("x", _patrick.pos.x + (_maxMoves / 2) / _maxMoves), true, string.Empty, 0f, "def").onComplete(_patrickFall);
                _spongebob.animate("fall");
                World.tween.tween(_spongebob.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("x", _spongebob.pos.x - (_maxMoves / 2) / _maxMoves), true, string.Empty, 0f, "def").onComplete(_spongebobFall);
                _stopRubbing = true;
            }
            else if (_totalMovesToWin > 0)
            {
                // Each ordinary stroke moves them 0.04 units further apart, since (_maxMoves *
                // 0.04) / _maxMoves is 0.04; over a 175-move budget that adds up to about 7 units.
                _patrick.animate("idle_slide_Surprise");
                World.tween.tween(_patrick.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("x", _patrick.pos.x + (_maxMoves * 0.04f) / _maxMoves), true, string.Empty, 0f, "def");
                _spongebob.animate("idle_slide_Surprise");
                World.tween.tween(_spongebob.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("x", _spongebob.pos.x - (_maxMoves * 0.04f) / _maxMoves), true, string.Empty, 0f, "def");
                _play ("shake_2");
            }
        }
    }

    /// <summary>
    /// Fall chain: after the sideways slide, each character moves 2 units along y over 0.4 s, then
    /// its Done callback plays land and marks it safe.
    /// </summary>
    void _patrickFall(params object[] pParams) {
        World.tween.tween(_patrick.pos, 0.4f * Time.timeScale, WMTweener.tweenDict("y", _patrick.pos.y + 2), true, string.Empty, 0f, "def").onComplete(_patrickFallDone);
    }

    void _spongebobFall(params object[] pParams)
    {
        World.tween.tween(_spongebob.pos, 0.4f * Time.timeScale, WMTweener.tweenDict("y", _spongebob.pos.y + 2), true, string.Empty, 0f, "def").onComplete(_spongebobFallDone);
    }

    void _patrickFallDone(params object[] pParams) {
        _patrick.animate("land");
        _patrickIsSafe = true;
    }

    void _spongebobFallDone(params object[] pParams)
    {
        _spongebob.animate("land");
        _spongebobIsSafe = true;
    }

    /// <summary>
    /// Sounds are tied to animation events of the current _clip: shake_1 gets the swoosh and
    /// shake_2 the boing, and other clips play nothing.
    /// </summary>
    public override void onAnimationEvent() {
        switch (_clip)
          {
            case "shake_1":
                RalnoTec.instance.sound.playClip("short_swoosh 2", 1f, true, false, false, 1f);
                break;
            case "shake_2":
                RalnoTec.instance.sound.playClip("jump-boing", 1f, true, false, false, 1f);
                break;
        }
    }
}
