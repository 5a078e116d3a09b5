/*
 * A tappable door whose clips and sounds depend on a setting chosen once from the saved story
 * state: SettingDoor.ChumBucket for the three Story3 states and KrustyKrab for all others. A click
 * while Idle picks one of two tap animations at random. OnAnimationEvent follows the main
 * animation's complete callbacks and returns the door to Idle when the tap is done. SetSetting
 * must run before the first SetState, because SetState reads the setting to name its clips. The
 * hover and press overrides tween the render scale a little around 1.
 */
using System;
using UnityEngine;

public class Door : AnimatedButton
{
    private enum StateDoor : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    private enum SettingDoor : int
    {
        None = 0,
        KrustyKrab = 1,
        ChumBucket = 2,
    }

    private Door.StateDoor _state;

    /// <summary>
    /// Chosen once in the constructor; later changes to the saved story state do not reach it.
    /// </summary>
    private Door.SettingDoor _setting;

    /// <summary>
    /// Counts complete callbacks in the current state, starting from -1. Only the Tap 1 variants
    /// use it.
    /// </summary>
    private int _animationEvent = -1;

    public Door(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
    {
        base.setCustomHitSize(2f, 3f, 0f, 2f);
        base.mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnAnimationEvent));
        // Must come before SetState, which switches on _setting to pick the clip names.
        this.SetSetting();
        this.SetState(Door.StateDoor.Idle);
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
        case Door.StateDoor.Idle:
        {
            this.SetState(Door.StateDoor.Action);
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

    private void SetState(Door.StateDoor pState)
    {
        this._state = pState;
        this._animationEvent = -1;
        switch (this._state)
        {
        case Door.StateDoor.Idle:
        {
            // Only the two settings are matched. SetSetting always assigns one of them, so an idle
            // clip always starts.
            switch (this._setting)
            {
            case Door.SettingDoor.KrustyKrab:
            {
                base.mainAnimation.animate("Door Idle");
                break;
            }
            case Door.SettingDoor.ChumBucket:
            {
                base.mainAnimation.animate("Door Chum Idle");
                break;
            }
            }
            base.enable();
            break;
        }
        case Door.StateDoor.Action:
        {
            switch (this._setting)
            {
            case Door.SettingDoor.KrustyKrab:
            {
                // A nonzero random result picks Tap 2 with a zap sound. Zero picks Tap 1, which
                // plays no sound as it starts here but gets two clinks later from
                // OnAnimationEvent.
                if (WMUtils.getRandom(0, 1) != 0)
                {
                    base.mainAnimation.animate("Door Tap 2");
                    base._playClip("jellyzap01_short", 1f, true, false, false, 1f);
                }
                else
                {
                    base.mainAnimation.animate("Door Tap 1");
                }
                break;
            }
            case Door.SettingDoor.ChumBucket:
            {
                if (WMUtils.getRandom(0, 1) != 0)
                {
                    base.mainAnimation.animate("Door Tap 2_Chum");
                    base._playClip("jellyzap01_short", 1f, true, false, false, 1f);
                }
                else
                {
                    base.mainAnimation.animate("Door Tap 1_Chum");
                    // Unlike the KrustyKrab Tap 1, this variant also plays a clink as it starts,
                    // on top of the two from OnAnimationEvent.
                    base._playClip("clink_1", 1f, true, false, false, 1f);
                }
                break;
            }
            }
            break;
        }
        }
    }

    private void SetSetting()
    {
        StoryState storyState = SaveManager.instance.saveData.storyData.storyState;
        // Story3A, Story3B and Story3C give ChumBucket. Menu1 and every other state give
        // KrustyKrab, so both branches of the inner switch have the same result.
        switch (storyState)
        {
        case StoryState.Story3A:
        case StoryState.Story3B:
        case StoryState.Story3C:
        {
            this._setting = Door.SettingDoor.ChumBucket;
            break;
        }
        default:
        {
            switch (storyState)
            {
            case StoryState.Menu1:
            {
                this._setting = Door.SettingDoor.KrustyKrab;
                break;
            }
            default:
            {
                this._setting = Door.SettingDoor.KrustyKrab;
                break;
            }
            }
            break;
        }
        }
    }

    private void OnAnimationEvent()
    {
        string currentClip;
        if ((currentClip = base.mainAnimation.currentClip) != null)
        {
            // Both Tap 1 variants fall through to the counter below. The Tap 2 variants return to
            // Idle on their first complete callback, and any other clip returns with no action.
            if (!(currentClip == "Door Tap 1"))
            {
                if (!(currentClip == "Door Tap 1_Chum"))
                {
                    if (currentClip == "Door Tap 2" || currentClip == "Door Tap 2_Chum")
                    {
                        this.DoEvent();
                    }
                    return;
                }
            }
            // Tap 1 takes three complete callbacks: the first two (counter 0 and 1) each play a
            // clink, and the third (2) returns to Idle.
            this._animationEvent++;
            switch (this._animationEvent)
            {
            case 0:
            case 1:
            {
                base._playClip("clink_1", 1f, true, false, false, 1f);
                break;
            }
            case 2:
            {
                this.DoEvent();
                break;
            }
            }
        }
    }

    private void DoEvent()
    {
        this.SetState(Door.StateDoor.Idle);
    }
}
