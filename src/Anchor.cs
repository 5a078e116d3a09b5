/*
 * A tappable anchor that plays a pull animation with a sound when clicked while Idle. It goes back
 * to its idle clip once the main animation's complete callbacks say the pull is over. The
 * constructor registers _onAnimationEvent on the main animation and then enters Idle. _setState
 * starts the clip for each state and resets the per-state callback counter, and handleClick is the
 * only way into Action. The hover and press overrides tween the render object's scale a little
 * around 1.
 */
using System;
using UnityEngine;

public class Anchor : AnimatedButton
{
    private enum StateAnchor : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    /// <summary>
    /// handleClick reads this, so only a click in Idle starts a pull and clicks during a pull are
    /// ignored.
    /// </summary>
    private Anchor.StateAnchor _state;

    /// <summary>
    /// Counts complete callbacks in the current state. It starts at -1 so the first callback makes
    /// it 0.
    /// </summary>
    private int _animationEvent = -1;

    public Anchor(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
    {
        base.setCustomHitSize(2f, 2f, 0f, -1f);
        // The delegate is registered before the first _setState, so it is in place when the idle
        // clip starts.
        base.mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this._onAnimationEvent));
        this._setState(Anchor.StateAnchor.Idle);
    }

    public override void dispose()
    {
        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    public override void handleClick(WMEvent pEvent)
    {
        switch (this._state)
        {
        case Anchor.StateAnchor.Idle:
        {
            this._setState(Anchor.StateAnchor.Action);
            break;
        }
        }
    }

    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
    }

    protected override void _renderUp()
    {
    }

    protected override void _renderOver()
    {
        // Hover grows the render object to 1.01 over 0.15 s. _renderOut and _renderReturnUp bring
        // it back to 1, and _renderDown shrinks it to 0.99.
        this._tween.tween(this._render, 0.15f, WMTweener.tweenDict(new object[]
        {
            "scaleX",
            1.01f,
            "scaleY",
            1.01f,
            "alpha",
            1f
        }), true, "quadIn", 0f, "def");
    }

    protected override void _renderOut()
    {
        this._tween.tween(this._render, 0.5f, WMTweener.tweenDict(new object[]
        {
            "scaleX",
            1f,
            "scaleY",
            1f,
            "alpha",
            1f
        }), true, "elasticOut", 0f, "def");
    }

    protected override void _renderDown()
    {
        this._tween.tween(this._render, 0.15f, WMTweener.tweenDict(new object[]
        {
            "scaleX",
            0.99f,
            "scaleY",
            0.99f,
            "alpha",
            1f
        }), true, "quadOut", 0f, "def");
    }

    protected override void _renderReturnUp()
    {
        this._tween.tween(this._render, 0.15f, WMTweener.tweenDict(new object[]
        {
            "scaleX",
            1f,
            "scaleY",
            1f,
            "alpha",
            1f
        }), true, "quadOut", 0f, "def");
        this._renderUp();
    }

    protected override void _renderDisabled()
    {
    }

    private void _setState(Anchor.StateAnchor pState)
    {
        this._state = pState;
        // Resetting here makes each entry into a state count its callbacks from the start again.
        this._animationEvent = -1;
        switch (this._state)
        {
        case Anchor.StateAnchor.Idle:
        {
            base.mainAnimation.animate("Anchor Idle");
            base.enable();
            break;
        }
        case Anchor.StateAnchor.Action:
        {
            base._playClip("spongebob_wumboware_boing", 1f, true, false, false, 1f);
            // The clip name is built from a random number. _onAnimationEvent only recognises
            // "Anchor Pull 1" and "Anchor Pull 2", so only those two results lead back to Idle.
            base.mainAnimation.animate("Anchor Pull " + WMUtils.getRandom(1, 2));
            break;
        }
        }
    }

    private void _onAnimationEvent()
    {
        string currentClip;
        if ((currentClip = base.mainAnimation.currentClip) != null)
        {
            // "Anchor Pull 1" returns to Idle on its first complete callback. "Anchor Pull 2"
            // needs three: the first (counter 0) plays one extra clip, the second (1) another, and
            // the third (2) goes back to Idle. Callbacks for other clips, such as the idle one, do
            // nothing.
            if (!(currentClip == "Anchor Pull 1"))
            {
                if (currentClip == "Anchor Pull 2")
                {
                    this._animationEvent++;
                    switch (this._animationEvent)
                    {
                    case 0:
                        base._playClip("sbmg_plankton_evilv1", 1f, true, false, false, 1f);
                        break;
                    case 1:
                        base._playClip("sbmg_plankton_onweight_boingv1", 1f, true, false, false, 1f);
                        break;
                    case 2:
                        this._doEvent();
                        break;
                    }
                }
            }
            else
            {
                this._doEvent();
            }
        }
    }

    private void _doEvent()
    {
        // This is the single exit from Action, shared by both pull variants.
        this._setState(Anchor.StateAnchor.Idle);
    }
}
