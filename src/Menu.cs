/*
 * A clickable menu prop with three looks chosen from the saved story state, each with its own hit
 * size and base scale: SettingMenu.ChumBucket for the Story3 states, Hybrid for Story2 and
 * KrustyKrab otherwise. KrustyKrab keeps the main animation frozen on a rope clip, plays it once
 * per click and waits for its complete callback. Hybrid and ChumBucket add a child element instead
 * and animate it with two chained tweens whose completion returns to Idle. The constructor must
 * run _setSetting, then _addMainElement, then _setState, because each step reads what the one
 * before it set.
 */
using System;
using UnityEngine;

public class Menu : AnimatedButton
{
    private enum StateMenu : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    private enum SettingMenu : int
    {
        None = 0,
        KrustyKrab = 1,
        Hybrid = 2,
        ChumBucket = 3,
    }

    private Menu.StateMenu _state;

    /// <summary>
    /// Fixed in the constructor. It decides both the child element and how Idle and Action animate.
    /// </summary>
    private Menu.SettingMenu _setting;

    /// <summary>
    /// Child image for Hybrid and ChumBucket. It stays null for KrustyKrab, whose code never
    /// touches it.
    /// </summary>
    private Element _mainElement;

    private bool _completeListenerAdded;

    /// <summary>
    /// Resting scale of the child image: 1 by default and for ChumBucket, 1.2 for Hybrid. The click
    /// animation scales up from it.
    /// </summary>
    private float _origScale = 1f;

    public Menu(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
    {
        this._setSetting();
        this._addMainElement();
        this._setState(Menu.StateMenu.Idle);
    }

    public override void dispose()
    {
        this._mainElement = null;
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
        case Menu.StateMenu.Idle:
        {
            this._setState(Menu.StateMenu.Action);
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

    private void _setState(Menu.StateMenu pState)
    {
        this._state = pState;
        switch (this._state)
        {
        case Menu.StateMenu.Idle:
        {
            switch (this._setting)
            {
            case Menu.SettingMenu.KrustyKrab:
            {
                // Restarting the rope clip at speed 0 holds it still until Action sets the speed
                // to 1.
                base.mainAnimation.animate("Menu_Ropes", 0, 0f);
                base.mainAnimation.speed = 0f;
                // Adds the listener only on the first entry to Idle, so later returns to Idle do
                // not register another delegate.
                if (!this._completeListenerAdded)
                {
                    this._completeListenerAdded = true;
                    base.mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this._onAnimationEvent));
                }
                break;
            }
            case Menu.SettingMenu.Hybrid:
            case Menu.SettingMenu.ChumBucket:
            {
                // These settings never animate the main animation; they set its doDelete flag and
                // work through _mainElement instead.
                base.mainAnimation.doDelete = true;
                break;
            }
            }
            base.enable();
            break;
        }
        case Menu.StateMenu.Action:
        {
            switch (this._setting)
            {
            case Menu.SettingMenu.KrustyKrab:
            {
                // The rope clip restarts at speed 1. Its completion reaches _onAnimationEvent,
                // which returns to Idle and freezes it again.
                base.mainAnimation.animate("Menu_Ropes", 0, 0f);
                base.mainAnimation.speed = 1f;
                break;
            }
            case Menu.SettingMenu.Hybrid:
            case Menu.SettingMenu.ChumBucket:
            {
                // Raised to "Midground 2" during the animation and reset to "Default" in
                // _doTweensComplete.
                this._mainElement.sortingLayerName = "Midground 2";
                // Worked numbers: for Hybrid (_origScale 1.2), the first tween grows to 2.142857 ×
                // 1.2 ≈ 2.57 and z -1 over 0.2 s. The second starts 0.2 s later and returns to 1.2
                // and z 0. For ChumBucket the peak is about 2.14.
                this._tween.tween(this._mainElement.renderable, 0.2f, WMTweener.tweenDict(new object[]
                {
                    "scaleX",
                    2.142857f * this._origScale,
                    "scaleY",
                    2.142857f * this._origScale,
                    "z",
                    -1f
                }), true, string.Empty, 0f, "def");
                this._tween.tween(this._mainElement.renderable, 0.2f, WMTweener.tweenDict(new object[]
                {
                    "scaleX",
                    this._origScale,
                    "scaleY",
                    this._origScale,
                    "z",
                    0f
                }), false, string.Empty, 0.2f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doTweensComplete), new object[0]);
                base._playClip("spongebob_wumboware_boing", 1f, true, false, false, 1f);
                break;
            }
            }
            break;
        }
        }
    }

    /// <summary>
    /// Called when the delayed shrink tween ends. It restores the layer, then returns to Idle so
    /// clicks work again.
    /// </summary>
    private void _doTweensComplete(params object[] pParams)
    {
        this._mainElement.sortingLayerName = "Default";
        this._doEvent();
    }

    private void _setSetting()
    {
        StoryState storyState = SaveManager.instance.saveData.storyData.storyState;
        // Story3A, Story3B and Story3C give ChumBucket at scale 1, and Story2 gives Hybrid at 1.2.
        // Menu1 and all other states give KrustyKrab, with the default scale of 1 and a hit area
        // set with its own offsets.
        switch (storyState)
        {
        case StoryState.Story3A:
        case StoryState.Story3B:
        case StoryState.Story3C:
        {
            this._setting = Menu.SettingMenu.ChumBucket;
            this._origScale = 1f;
            base.setCustomHitSize(2f, 3f, 0f, 0f);
            break;
        }
        default:
        {
            switch (storyState)
            {
            case StoryState.Story2:
            {
                this._setting = Menu.SettingMenu.Hybrid;
                this._origScale = 1.2f;
                base.setCustomHitSize(2f, 1.5f, 0f, 0f);
                break;
            }
            default:
            {
                switch (storyState)
                {
                case StoryState.Menu1:
                {
                    this._setting = Menu.SettingMenu.KrustyKrab;
                    break;
                }
                default:
                {
                    this._setting = Menu.SettingMenu.KrustyKrab;
                    break;
                }
                }
                base.setCustomHitSize(2f, 1.5f, -0.18f, -2.15f);
                break;
            }
            }
            break;
        }
        }
    }

    private void _doEvent()
    {
        this._setState(Menu.StateMenu.Idle);
    }

    private void _addMainElement()
    {
        // _origScale is already set by _setSetting at this point, and the code below reads it.
        switch (this._setting)
        {
        case Menu.SettingMenu.KrustyKrab:
        {
            break;
        }
        case Menu.SettingMenu.Hybrid:
        {
            this._mainElement = new Element(new object[]
            {
                "asset",
                "mmMenu"
            });
            base.addElement<Element>(this._mainElement);
            break;
        }
        case Menu.SettingMenu.ChumBucket:
        {
            // The ChumBucket asset name ends with the value of getLanguage(), so each language
            // value needs a matching asset.
            string str = "Chummy_Menu_" + LanguageManager.instance.getLanguage();
            this._mainElement = new Element(new object[]
            {
                "asset",
                str
            });
            base.addElement<Element>(this._mainElement);
            break;
        }
        }
        // _mainElement is null for KrustyKrab, which has no child, so only the other two looks get
        // the base scale.
        if (this._mainElement != null)
        {
            this._mainElement.renderable.scaleY = this._origScale;
            this._mainElement.renderable.scaleX = this._origScale;
        }
    }

    private void _onAnimationEvent()
    {
        string currentClip;
        if ((currentClip = base.mainAnimation.currentClip) != null)
        {
            // Only the rope clip's completion ends Action. The listener is added only under
            // KrustyKrab, so the other looks never reach this.
            if (currentClip == "Menu_Ropes")
            {
                this._doEvent();
            }
        }
    }
}
