/*
 * A clickable character whose idle and tap clips follow the saved story state: the three Story3
 * states use the mop clips and every other state uses the plain ones. Outside Story3 the character
 * rests in a Wait state, frozen on the idle clip for a random time, then plays the idle clip once.
 * Each completion of that clip sends it back to Wait through _setIdle. A click while Idle plays
 * the tap clip, and its completion also goes through _setIdle to the right resting state. The
 * story state is read once in the constructor and reused by every state change.
 */
using System;
using UnityEngine;

public class Krabs : AnimatedButton
{
    private enum StateKrabs : int
    {
        None = 0,
        Idle = 1,
        Wait = 2,
        Action = 3,
    }

    /// <summary>
    /// Clicks act only in Idle, so a click during Wait or Action does nothing.
    /// </summary>
    private Krabs.StateKrabs _state;

    /// <summary>
    /// Read once by _getStoryState, which must run before _setIdle in the constructor.
    /// </summary>
    private StoryState _storyState;

    public Krabs(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
    {
        this._getStoryState();
        base.setCustomHitSize(3f, 3f, 0f, 1f);
        base.mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this._onAnimationEvent));
        this._setIdle();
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
        case Krabs.StateKrabs.Idle:
        {
            this._setState(Krabs.StateKrabs.Action);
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

    private void _setState(Krabs.StateKrabs pState)
    {
        this._state = pState;
        switch (this._state)
        {
        case Krabs.StateKrabs.Idle:
        {
            // Speed goes back to 1 here because Wait holds the animation at speed 0.
            base.mainAnimation.speed = 1f;
            StoryState storyState = this._storyState;
            switch (storyState)
            {
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
            {
                base.mainAnimation.animate("MrKrabs Mop idle");
                break;
            }
            default:
            {
                switch (storyState)
                {
                case StoryState.Menu1:
                {
                    base.mainAnimation.animate("MrKrabs Idle");
                    break;
                }
                default:
                {
                    base.mainAnimation.animate("MrKrabs Idle");
                    break;
                }
                }
                break;
            }
            }
            base.enable();
            break;
        }
        case Krabs.StateKrabs.Action:
        {
            base.mainAnimation.speed = 1f;
            StoryState storyState = this._storyState;
            switch (storyState)
            {
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
            {
                base.mainAnimation.animate("MrKrabs Mop Tap");
                break;
            }
            default:
            {
                switch (storyState)
                {
                case StoryState.Menu1:
                {
                    base.mainAnimation.animate("MrKrabs Tap");
                    base._playClip("sbmg_cashregisterv2", 1f, true, false, false, 1f);
                    break;
                }
                default:
                {
                    base.mainAnimation.animate("MrKrabs Tap");
                    base._playClip("sbmg_cashregisterv2", 1f, true, false, false, 1f);
                    break;
                }
                }
                break;
            }
            }
            break;
        }
        // Wait is animated only for Story1, Story2, Story4 and Story5. For any other story state,
        // this case only records the state.
        case Krabs.StateKrabs.Wait:
        {
            StoryState storyState = this._storyState;
            switch (storyState)
            {
            case StoryState.Story1:
            case StoryState.Story2:
            case StoryState.Story4:
            case StoryState.Story5:
            {
                // With speed 0, the idle clip is held still until the timer ends and Idle sets the
                // speed to 1.
                base.mainAnimation.speed = 0f;
                base.mainAnimation.animate("MrKrabs Idle", 0, 0f);
                // After a delay drawn by WMUtils.getRandom(1f, 2f), the timer calls
                // _onWaitComplete.
                this._tween.timer(WMUtils.getRandom(1f, 2f), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._onWaitComplete), new object[0]);
                break;
            }
            }
            break;
        }
        }
    }

    private void _onAnimationEvent()
    {
        string currentClip;
        if ((currentClip = base.mainAnimation.currentClip) != null)
        {
            // Completion of "MrKrabs Idle" goes to _setIdle, which outside Story3 re-enters Wait,
            // so the character alternates a frozen pause with one play of the idle clip.
            // Completion of "MrKrabs Mop idle" plays a sweep sound and stays in Idle. The two tap
            // clips end through _doEvent.
            if (!(currentClip == "MrKrabs Idle"))
            {
                if (!(currentClip == "MrKrabs Mop idle"))
                {
                    if (currentClip == "MrKrabs Mop Tap" || currentClip == "MrKrabs Tap")
                    {
                        this._doEvent();
                    }
                }
                else
                {
                    base._playClip("sbmg_sweep_krabsv1", 0.2f, true, false, false, 1f);
                }
            }
            else
            {
                this._setIdle();
            }
        }
    }

    private void _onWaitComplete(params object[] pParams)
    {
        // The guard leaves an Action in progress alone, so a timer ending does not cut a tap
        // short.
        if (!this._state.Equals(Krabs.StateKrabs.Action))
        {
            this._setState(Krabs.StateKrabs.Idle);
        }
    }

    private void _doEvent()
    {
        this._setIdle();
    }

    private void _getStoryState()
    {
        this._storyState = SaveManager.instance.saveData.storyData.storyState;
    }

    /// <summary>
    /// This single method decides the resting state: Idle for the Story3 states, and Wait for Menu1
    /// and the rest. The constructor, the idle clip's completion and the tap clip's completion all
    /// come through here.
    /// </summary>
    private void _setIdle()
    {
        StoryState storyState = this._storyState;
        switch (storyState)
        {
        case StoryState.Story3A:
        case StoryState.Story3B:
        case StoryState.Story3C:
        {
            this._setState(Krabs.StateKrabs.Idle);
            break;
        }
        default:
        {
            switch (storyState)
            {
            case StoryState.Menu1:
            {
                this._setState(Krabs.StateKrabs.Wait);
                break;
            }
            default:
            {
                this._setState(Krabs.StateKrabs.Wait);
                break;
            }
            }
            break;
        }
        }
    }
}
