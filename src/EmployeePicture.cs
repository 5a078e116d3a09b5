/*
 * One clickable picture inside an EmployeePictureSet. A click makes the picture grow toward the
 * viewer and shrink back, then returns it to idle. While it animates, the shared set is marked
 * active, so other pictures in the set ignore clicks until it ends. The constructor starts the
 * image at scale 0.2, reads the setting from the saved story state and enters Idle. In Action, two
 * chained tweens run, and the completion of the second one drives the return to Idle.
 */
using System;
using UnityEngine;

public class EmployeePicture : AnimatedButton
{
    private enum StateSet : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    private enum SettingSet : int
    {
        None = 0,
        KrustyKrab = 1,
        ChumBucket = 2,
    }

    private EmployeePicture.StateSet _state;

    private EmployeePicture.SettingSet _setting;

    /// <summary>
    /// The owning set, shared by all its pictures. Its isIdle flag lets one picture's animation
    /// block clicks on all the others.
    /// </summary>
    private EmployeePictureSet _set;

    public EmployeePicture(WMTweener pTweener, EmployeePictureSet pSet, params object[] pParams) : base(pTweener, pParams)
    {
        // Stored first, because _setState, called later in this constructor, calls setIdle on it.
        this._set = pSet;
        base.setCustomHitSize(1f, 1f, 0f, 0f);
        // Starting scale; the second tween in Action returns to this same 0.2.
        base.mainAnimation.renderable.scaleX = (base.mainAnimation.renderable.scaleY = 0.2f);
        this._setSetting();
        this._setState(EmployeePicture.StateSet.Idle);
    }

    public override void dispose()
    {
        this._set = null;
        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    public override void handleClick(WMEvent pEvent)
    {
        // A click starts the animation only if both the set and this picture are idle.
        if (this._set.isIdle)
        {
            EmployeePicture.StateSet state = this._state;
            if (state != EmployeePicture.StateSet.Idle)
            {
                return;
            }
            this._setState(EmployeePicture.StateSet.Action);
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

    private void _setState(EmployeePicture.StateSet pState)
    {
        this._state = pState;
        switch (this._state)
        {
        case EmployeePicture.StateSet.Idle:
        {
            // Marking the set idle opens clicks again for every picture in it. This also runs once
            // during construction.
            this._set.setIdle();
            base.enable();
            break;
        }
        case EmployeePicture.StateSet.Action:
        {
            this._set.setActive();
            switch (this._setting)
            {
            case EmployeePicture.SettingSet.KrustyKrab:
            case EmployeePicture.SettingSet.ChumBucket:
            {
                // The first tween grows the image from 0.2 to 0.75 and moves it to z -1 over 0.2
                // s. The second starts after a 0.2 s delay and brings it back to 0.2 and z 0, so
                // the whole animation takes 0.4 s.
                this._tween.tween(base.mainAnimation.renderable, 0.2f, WMTweener.tweenDict(new object[]
                {
                    "scaleX",
                    0.75f,
                    "scaleY",
                    0.75f,
                    "z",
                    -1f
                }), true, string.Empty, 0f, "def");
                // Only this delayed tween carries the completion callback, so _doTweensComplete
                // runs once the full 0.4 s is over.
                this._tween.tween(base.mainAnimation.renderable, 0.2f, WMTweener.tweenDict(new object[]
                {
                    "scaleX",
                    0.2f,
                    "scaleY",
                    0.2f,
                    "z",
                    0f
                }), false, string.Empty, 0.2f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doTweensComplete), new object[0]);
                // Moved to "Midground 5" for the length of the animation; _doTweensComplete sets
                // it back to "Default".
                base.sortingLayerName = "Midground 5";
                base._playClip("spongebob_wumboware_boing", 1f, true, false, false, 1f);
                break;
            }
            }
            break;
        }
        }
    }

    private void _doTweensComplete(params object[] pParams)
    {
        // The layer is restored before _doEvent marks the set idle and clicks open again.
        base.sortingLayerName = "Default";
        this._doEvent();
    }

    private void _setSetting()
    {
        // Story3A, Story3B and Story3C give ChumBucket, and anything else gives KrustyKrab. Both
        // settings get the same animation in _setState.
        StoryState storyState = SaveManager.instance.saveData.storyData.storyState;
        switch (storyState)
        {
        case StoryState.Story3A:
        case StoryState.Story3B:
        case StoryState.Story3C:
        {
            this._setting = EmployeePicture.SettingSet.ChumBucket;
            break;
        }
        default:
        {
            switch (storyState)
            {
            case StoryState.Menu1:
            {
                this._setting = EmployeePicture.SettingSet.KrustyKrab;
                break;
            }
            default:
            {
                this._setting = EmployeePicture.SettingSet.KrustyKrab;
                break;
            }
            }
            break;
        }
        }
    }

    private void _doEvent()
    {
        this._setState(EmployeePicture.StateSet.Idle);
    }
}
