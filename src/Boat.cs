/*
 * A tappable boat that, when clicked while Idle, plays a tap animation, a register sound and a
 * separate money animation, then returns to idle when the tap clip completes. The constructor adds
 * the money child on its own sorting layer, hooks OnAnimationEvent to the main animation and
 * enters Idle. SetState switches the main clip and shows or hides the money child. The hover and
 * press overrides tween the render scale a little around 1.
 */
using System;
using UnityEngine;

public class Boat : AnimatedButton
{
    private enum StateBoat : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    private Boat.StateBoat _state;

    /// <summary>
    /// Child for the money animation. It is created in the constructor before the first SetState,
    /// which calls setActive on it, so it must exist by then.
    /// </summary>
    private AnimatedElement _money;

    public Boat(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
    {
        this._money = base.addElement<AnimatedElement>(new AnimatedElement(new object[]
        {
            "id",
            "Money",
            "asset",
            "Boat"
        }));
        this._money.sortingLayerName = "Midground 4";
        this._money.lockSortingLayer();
        base.setCustomHitSize(4f, 2f, 0f, -0.5f);
        base.mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnAnimationEvent));
        this.SetState(Boat.StateBoat.Idle);
    }

    public override void dispose()
    {
        this._money = null;
        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    /// <summary>
    /// Only Idle reacts. Clicks during the tap animation are ignored until DoEvent returns to Idle.
    /// </summary>
    public override void handleClick(WMEvent pEvent)
    {
        switch (this._state)
        {
        case Boat.StateBoat.Idle:
        {
            this.SetState(Boat.StateBoat.Action);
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

    private void SetState(Boat.StateBoat pState)
    {
        this._state = pState;
        switch (this._state)
        {
        case Boat.StateBoat.Idle:
        {
            base.mainAnimation.animate("Boat Front Idle");
            base.enable();
            // Hides the money child on every return to Idle, including the first entry from the
            // constructor.
            this._money.setActive(false);
            break;
        }
        case Boat.StateBoat.Action:
        {
            base._playClip("cash_register_open_01", 1f, true, false, false, 1f);
            base.mainAnimation.animate("Boat Tap");
            // The money child is shown and restarted on each tap. Its own completion is not
            // watched, so only the main "Boat Tap" clip decides when Action ends.
            this._money.setActive(true);
            this._money.animate("Boat_Plankton Money");
            break;
        }
        }
    }

    private void OnAnimationEvent()
    {
        string currentClip;
        if ((currentClip = base.mainAnimation.currentClip) != null)
        {
            // Only completion of "Boat Tap" ends Action; callbacks from the idle clip fall through
            // with no effect.
            if (currentClip == "Boat Tap")
            {
                this.DoEvent();
            }
        }
    }

    private void DoEvent()
    {
        this.SetState(Boat.StateBoat.Idle);
    }
}
