/*
 * Builds a layered, side-scrolling menu scene whose art and clickable props depend on the saved
 * story state. The layers then scroll at different rates as the world camera moves. _buildScreen
 * reads the story state first, creates the root and four midground containers, and picks
 * background, midground and foreground art by state. It then calls _addCharacters and _addProps,
 * which branch on the same state and attach to those layers. Prop clicks pass through
 * _onEventAnimatedProp, which gates them on screen state and the _isStory and _isFirstTime flags.
 * update recomputes each layer's horizontal offset every frame from the camera x.
 */
using UnityEngine;

public class ScreenScene : ScreenBase
{
    /// <summary>
    /// Root container added directly to the screen; every layer below is created as its child or
    /// grandchild.
    /// </summary>
    protected Element _main;
    protected Element _bg;
    /// <summary>
    /// The midground containers each get their own sorting layer at the end of _buildScreen and are
    /// scrolled by update.
    /// </summary>
    protected Element _mg1;
    protected Element _mg2;
    protected Element _mg3;
    protected Element _mg4;
    /// <summary>
    /// Main midground layer that holds most props; its renderable scaleX also feeds _limit in the
    /// constructor.
    /// </summary>
    protected Element _default;
    protected Element _fg;
    /// <summary>
    /// Layer at z -2 that update offsets by the full camera x rather than a fraction of it.
    /// </summary>
    protected Element _static;
    protected LeaderboardButton _leaderboard;
    protected SettingsButton _settings;
    protected StoryState _storyState;
    /// <summary>
    /// Computed once in the constructor as _menuWidth times _default's scaleX; with scaleX 1 it is
    /// 23.04.
    /// </summary>
    protected float _limit;
    /// <summary>
    /// While true, _onEventAnimatedProp drops every prop click.
    /// </summary>
    protected bool _isScrolling;
    protected WMCamera _worldCamera;
    /// <summary>
    /// Together with _isFirstTime, disables buttons at creation and blocks prop clicks;
    /// _isFirstTime alone also moves the settings button to the "Mechanic" layer.
    /// </summary>
    protected bool _isStory;
    protected bool _isFirstTime;

    private float _menuWidth = 23.04F;
    /// <summary>
    /// Parallax factors multiplied by the camera x in update; a smaller factor makes a layer shift
    /// less.
    /// </summary>
    private float _bgScrollRatio = .5f;
    private float _mg2ScrollRatio = .25f;
    private float _mg1ScrollRatio = .2f;

    /// <summary>
    /// Resets the shared world camera and keeps a reference to it for update.
    /// </summary>
    public ScreenScene(string pId, params object[] pParams) : base(pId, pParams)
    {
        ViewManager.instance.worldCamera.reset();
        _worldCamera = ViewManager.instance.worldCamera;
        // _default is read here, so it must already exist when this line runs; a scaleX of 1.5
        // would give 23.04 * 1.5 = 34.56.
        _limit = _menuWidth * _default.renderable.scaleX;
    }

    /// <summary>
    /// Clears the layer, button and camera references, then lets the base class finish disposal.
    /// </summary>
    public override void dispose()
    {
        _main = null;
        _fg = null;
        _mg1 = null;
        _mg2 = null;
        _mg3 = null;
        _mg4 = null;
        _default = null;
        _bg = null;
        _leaderboard = null;
        _settings = null;
        _worldCamera = null;
        _static = null;

        base.dispose();
    }

    protected override void _buildScreen()
    {
        // The story state must be stored before the switch below, and before _addCharacters and
        // _addProps, which switch on it too.
        _setStory(SaveManager.instance.saveData.storyData.storyState);

        // Root container with id "bg", separate from the _bg layer created inside the switch.
        _main = addElement(new Element(new object[]
        {
            "id", "bg"
        }));

        _main.Layer = 0;

        _mg1 = _main.addElement(new Element(new object[]
        {
            "id", "Midground 1",
        }));

        _mg2 = _main.addElement(new Element(new object[]
        {
            "id", "Midground 2",
        }));

        _mg3 = _main.addElement(new Element(new object[]
        {
            "id", "Midground 3",
        }));

        _mg4 = _main.addElement(new Element(new object[]
        {
            "id", "Midground 4",
        }));

        // Picks art by story state: Story1 and Story5 share the base art, Story2 swaps background
        // and foreground, and the three Story3 variants swap all three. Every case except Story4
        // also adds the corner shadows to _default.
        switch (_storyState)
        {
            case StoryState.Story1:
            case StoryState.Story5:
                // z values 1, 0 and -1 order background, midground and foreground along depth;
                // sorting layers are assigned after the switch.
                _bg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_background",
                    "z", 1,
                }));

                _default = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_midground",
                    "z", 0,
                }));

                _fg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_foreground",
                    "z", -1,
                }));

                _addShadows();
                break;

            case StoryState.Story2:
                _bg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_background_002",
                    "z", 1,
                }));

                _default = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_midground",
                    "z", 0,
                }));

                _fg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_foreground_002",
                    "z", -1,
                }));

                _addShadows();
                break;

            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
            _bg = _main.addElement(new Element(new object[]
            {
                "asset", "menu_background_003",
                "z", 1,
            }));

            _default = _main.addElement(new Element(new object[]
            {
                "asset", "menu_midground_003",
                "z", 0,
            }));

            _fg = _main.addElement(new Element(new object[]
            {
                "asset", "menu_foreground_003",
                "z", -1,
            }));

            _addShadows();
            break;

            // Story4 loads no art: _bg is an empty container backed by a stretched white sprite,
            // _default and _fg are empty containers, and no shadows are added.
            case StoryState.Story4:
                _bg = _main.addElement(new Element(new object[]
                {
                    "id", "bg",
                    "z",  1
                }));

                // The "white" asset is scaled to 1366 by 786 to form the backdrop behind the props
                // that _addProps adds to _bg.
                _bg.addElement(new Element(new object[]
                {
                    "asset", "white",
                    "scaleX",1366F,
                    "scaleY", 786F,
                    "z", 1F
                }));

                _default = _main.addElement(new Element(new object[]
                {
                    "id", "Midground 5",
                }));

                _fg = _main.addElement(new Element(new object[]
                {
                    "id", "Foreground",
                }));

                break;

            // Any state not listed above falls back to the base art with an explicit scale of 1.
            default:
                _bg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_background",
                    "z", 1,
                    "scale", 1
                }));
    
                _default = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_midground",
                    "z", 0,
                    "scale", 1
                }));
    
                _fg = _main.addElement(new Element(new object[]
                {
                    "asset", "menu_foreground",
                    "z", -1,
                    "scale", 1
                }));

                _addShadows();
                break;
        }

        // Created after the switch at z -2, one step in front of the foreground's -1.
        _static = _main.addElement(new Element(new object[]
        {
            "id", "static",
            "z", -2
        }));

        // These must run after the layers exist, since they add children to _mg1, _mg3, _mg4,
        // _default, _fg and _bg.
        _addCharacters();
        _addProps();

        // Layer names are assigned last. Children that locked their own layer, such as the
        // shadows, patty piles, barrels and the settings button on a first run, did so before
        // these assignments.
        _bg.sortingLayerName = "Background";
        _default.sortingLayerName = "Default";
        _mg4.sortingLayerName = "Midground 4";
        _mg3.sortingLayerName = "Midground 3";
        _mg2.sortingLayerName = "Midground 2";
        _mg1.sortingLayerName = "Midground 1";
        _fg.sortingLayerName = "Foreground";
    }

    /// <summary>
    /// Adds four copies of one corner shadow sprite to _default at x ±7.35 and y ±2. Negative
    /// scaleX flips the two left copies, and negative scaleY flips the two copies at y 2, so one
    /// asset covers all four corners. The 1.043 factor stretches each copy slightly in height.
    /// </summary>
    private void _addShadows()
    {
        Element container = _default.addElement(new Element(new object[]
        {
            "id", "shadow",
        }));

        Element shadow1 = container.addElement(new Element(new object[]
        {
            "asset", "shadow_corner",
            "x", -7.35F,
            "y", -2F,
            "scaleX", -1F,
            "scaleY", 1.043F,
        }));

        Element shadow2 = container.addElement(new Element(new object[]
        {
            "asset", "shadow_corner",
            "x", -7.35F,
            "y", 2F,
            "scaleX", -1F,
            "scaleY", -1.043F,
        }));

        Element shadow3 = container.addElement(new Element(new object[]
        {
            "asset", "shadow_corner",
            "x", 7.35F,
            "y", -2F,
            "scaleY", 1.043F,
        }));

        Element shadow4 = container.addElement(new Element(new object[]
        {
            "asset", "shadow_corner",
            "x", 7.35F,
            "y", 2F,
            "scaleY", -1.043F,
        }));

        // 150F / 255 is about 0.59, the 0–255 value 150 expressed on the 0–1 alpha range.
        shadow1.alpha = 150F / 255;
        shadow2.alpha = 150F / 255;
        shadow3.alpha = 150F / 255;
        shadow4.alpha = 150F / 255;

        // Set and locked here, before _buildScreen assigns "Default" to the parent _default.
        container.sortingLayerName = "Foreground";
        container.lockSortingLayer();
    }

    /// <summary>
    /// Opening and closing complete at once, with no animation.
    /// </summary>
    protected override void _openScreen()
    {
        _onOpenComplete();
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    /// <summary>
    /// Returns early when the state is unchanged; otherwise it stores the new state.
    /// </summary>
    private void _setStory(StoryState pState)
    {
        if (_storyState == pState)
        {
            return;
        }

        _storyState = pState;
    }

    /// <summary>
    /// Moves the world camera to (pX, pY) and sets its size to 3.8 / pScale: pScale 2 gives 1.9,
    /// pScale 1 gives 3.8. With a pDur of exactly 0, the values are set at once and pDelegate is
    /// never called. Otherwise they are tweened over pDur after pDelay with pEase, and a non-null
    /// pDelegate is called with pArgs when the tween completes.
    /// </summary>
    protected void _setCameraView(float pX, float pY, float pScale,
        float pDur = .3f, string pEase = "easeIn",
        WMTweenDef.TweenCompleteDelegate pDelegate = null, object[] pArgs = null,
        bool pOverwrite = true, float pDelay = 0)
    {
        if (pDur == 0)
        {
            ViewManager.instance.worldCamera.renderable.x = pX;
            ViewManager.instance.worldCamera.renderable.y = pY;
            ViewManager.instance.worldCamera.size = 3.8f / pScale;
        }
        else
        {
            var tParams = WMTweener.tweenDict(new object[]
            {
                "x", pX,
                "y", pY,
                "size", 3.8f / pScale
            });

            var tween = _tween.tween(ViewManager.instance.worldCamera.renderable, pDur, tParams, pOverwrite, pEase, pDelay);

            if (pDelegate != null)
            {
                tween.onComplete(pDelegate, pArgs);
            }
        }
    }

    /// <summary>
    /// Adds the settings button to _mg1 and the leaderboard button to _default; only the
    /// leaderboard's y depends on the story state.
    /// </summary>
    protected virtual void _addCharacters()
    {
        _settings = _mg1.addElement(new SettingsButton(_tween, new object[]
        {
            "id", "SettingsButton",
            "x", -3.63f,
            "y", -2.0f,
            "z", -.5f,
            "animation", "MenuItems_Settings",
            "offsetY", -.05f
        }));

        // On a first run the settings button is moved to "Mechanic" and locked there before
        // _buildScreen assigns _mg1 its layer.
        if(_isFirstTime)
        {
            _settings.sortingLayerName = "Mechanic";
            _settings.lockSortingLayer();
        }

        switch (_storyState)
        {
            // The Story3 variants place the leaderboard at y -0.5 instead of -0.7; every other
            // field is the same.
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
            _leaderboard = _default.addElement(new LeaderboardButton(_tween, new object[]
            {
                "id", "LeaderboardButton",
                "x", 3.02F,
                "y", -0.5F,
                "z", -1.1F,
                "animation", "MenuItems_Leaderboard",
                "offsetY", -1.38F
            }));
            break;

            default:
            _leaderboard = _default.addElement(new LeaderboardButton(_tween, new object[]
            {
                "id", "LeaderboardButton",
                "x", 3.02F,
                "y", -0.7F,
                "z", -1.1F,
                "animation", "MenuItems_Leaderboard",
                "offsetY", -1.38F
            }));
            break;
        }

        // Sets the leaderboard's scale base to 0.9 on both axes, then enables or disables it
        // according to the flags.
        _leaderboard.setButtonScaleBase(.9f, .9f);
        _checkIfShouldDisable(_leaderboard);
    }

    /// <summary>
    /// Adds the props for the current story state; states without a case here get none. Each
    /// AnimatedButton is wired the same way: its "solterexBtnClick" event goes to
    /// _onEventAnimatedProp, and _checkIfShouldDisable sets its enabled state. The three locals are
    /// reused, so each holds only the latest prop of its kind.
    /// </summary>
    protected virtual void _addProps()
    {
        AnimatedElement animatedElement = null;
        AnimatedButton animatedButton = null;
        Element element = null;

        switch (_storyState)
        {
            // Story1 and Story5 share one layout: the anchor in _fg, the menu in _mg4, the boat
            // front in _mg3, and the rest in _default.
            case StoryState.Story1:
            case StoryState.Story5:
                animatedButton = _fg.addElement(new Anchor(_tween, new object[]
                {
                    "id", "Anchor",
                    "animation", "Anchor",
                    "x", 8.4f,
                    "y", -2.96f,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Door(_tween, new object[]
                {
                    "id", "Door",
                    "animation", "Door",
                    "x", -4f,
                    "y", 2.23f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Window(_tween, new object[]
                {
                    "id", "Window",
                    "animation", "Window",
                    "x", -6.6F,
                    "y", -.4f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                // The picture set receives the click handler and the disable flag in its
                // constructor instead of being wired after creation.
                _default.addElement(new EmployeePictureSet(_tween, _onEventAnimatedProp, _isFirstTime || _isStory, new object[]
                {
                    "id", "PictureSet",
                    "x", 5.57f,
                    "z", -.3f
                }));

                animatedButton = _mg4.addElement(new Menu(_tween, new object[]
                {
                    "id", "Menu",
                    "animation", "Menu",
                    "x", -8.27f,
                    "y", -3.8f,
                    "z", -.4F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _mg3.addElement(new Boat(_tween, new object[]
                {
                    "id", "BoatFront",
                    "animation", "Boat",
                    "x", -8.17f,
                    "y", 1.75f,
                    "z", -.4F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                // Uses the boat's x and y; its z of -.35 lies between the boat front's -.4 and the
                // boat back's -.3.
                animatedButton = _default.addElement(new Squidward(_tween, new object[]
                {
                    "id", "Squidward",
                    "animation", "MenuItems_Squidward",
                    "x", -8.17f,
                    "y", 1.75f,
                    "z", -.35F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                // Non-interactive element 0.03 below the boat front, started on the fixed "Boat
                // Back Idle" clip.
                animatedElement = _default.addElement(new AnimatedElement(new object[]
                {
                    "id", "BoatBack",
                    "asset", "Boat",
                    "x", -8.17f,
                    "y", 1.72f,
                    "z", -.3f,
                }));

                animatedElement.animate("Boat Back Idle");

                animatedButton = _default.addElement(new PattyPile(_tween, new object[]
                {
                    "id", "PattyPile",
                    "animation", "Patty",
                    "x", 8.82f,
                    "y", 0.91f,
                    "z", -.4f,
                }));

                // Scale base 0.8, locked to "Midground 5" so it keeps that layer inside _default.
                animatedButton.setButtonScaleBase(.8f, .8f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                animatedButton.sortingLayerName = "Midground 5";
                animatedButton.lockSortingLayer();
                _checkIfShouldDisable(animatedButton);

                // A plain sprite rather than a button, so it gets no click wiring and is never
                // enabled or disabled.
                element = _default.addElement(new Element(new object[]
                {
                    "asset", "barrel1",
                    "x", 8.92f,
                    "y", 1.64f,
                }));

                element.sortingLayerName = "Midground 5";
                element.lockSortingLayer();
                break;

            // Story2 reuses the Story1 prop set at new positions, with two doors, at x -8.4 and
            // 6.15, both with id "Door".
            case StoryState.Story2:
                animatedButton = _fg.addElement(new Anchor(_tween, new object[]
                {
                    "id", "Anchor",
                    "animation", "Anchor",
                    "x", 8.4f,
                    "y", -2.96f,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Door(_tween, new object[]
                {
                    "id", "Door",
                    "animation", "Door",
                    "x", -8.4f,
                    "y", 2.23f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Door(_tween, new object[]
                {
                    "id", "Door",
                    "animation", "Door",
                    "x", 6.15f,
                    "y", 2.23f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Window(_tween, new object[]
                {
                    "id", "Window",
                    "animation", "Window",
                    "x", -3.6f,
                    "y", -.17f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                _default.addElement(new EmployeePictureSet(_tween, _onEventAnimatedProp, _isFirstTime || _isStory, new object[]
                {
                    "id", "PictureSet",
                    "x", 8f,
                    "z", -.3f
                }));

                animatedButton = _mg4.addElement(new Menu(_tween, new object[]
                {
                    "id", "Menu",
                    "animation", "Menu",
                    "x", -6.08f,
                    "y", -.4f,
                    "z", -.4F,
                }));

                animatedButton.setButtonScaleBase(.9f, .9f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _mg3.addElement(new Boat(_tween, new object[]
                {
                    "id", "BoatFront",
                    "animation", "Boat",
                    "x", -6.82f,
                    "y", 1.75f,
                    "z", -.4F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                // Unlike Story1, the boat back here is locked to "Midground 4", the same layer as
                // the patty pile below.
                animatedElement = _default.addElement(new AnimatedElement(new object[]
                {
                    "id", "BoatBack",
                    "asset", "Boat",
                    "x", -6.82f,
                    "y", 1.72f,
                    "z", -.4f,
                }));

                animatedElement.animate("Boat Back Idle");
                animatedElement.sortingLayerName = "Midground 4";
                animatedElement.lockSortingLayer();

                animatedButton = _default.addElement(new PattyPile(_tween, new object[]
                {
                    "id", "PattyPile",
                    "animation", "Patty",
                    "x", -9.87,
                    "y", 0.91f,
                    "z", -.4f,
                }));

                animatedButton.setButtonScaleBase(.8f, .8f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                animatedButton.sortingLayerName = "Midground 4";
                animatedButton.lockSortingLayer();
                _checkIfShouldDisable(animatedButton);

                element = _default.addElement(new Element(new object[]
                {
                    "asset", "barrel1",
                    "x", -9.81f,
                    "y", 1.64f,
                }));

                element.sortingLayerName = "Midground 5";
                element.lockSortingLayer();
                break;

            // The Story3 variants replace the first door with a static door sprite and a sign
            // whose asset name is "Kitchen_Chum_" followed by the current language.
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
                _default.addElement(new Element(new object[]
                {
                    "id", "Door1",
                    "asset", "Door_Chum",
                    "x", -8.36f,
                    "y", 0.55f,
                    "z", -.3F,
                    "scale", 0.9f
                }));

                var reward = "Kitchen_Chum_" + LanguageManager.instance.getLanguage();

                _default.addElement(new AnimatedElement(new object[]
                {
                    "id", "Door1Sign",
                    "asset", reward,
                    "x", -8.39f,
                    "y", -1.56f,
                    "z", -.3F,
                }));

                animatedButton = _default.addElement(new Door(_tween, new object[]
                {
                    "id", "Door",
                    "animation", "Door",
                    "x", 5f,
                    "y", 2.23f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _default.addElement(new Window(_tween, new object[]
                {
                    "id", "Window",
                    "animation", "Window",
                    "x", -3.82f,
                    "y", -.29f,
                    "z", -.3F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                _default.addElement(new EmployeePictureSet(_tween, _onEventAnimatedProp, _isFirstTime || _isStory, new object[]
                {
                    "id", "PictureSet",
                    "x", 8.4f,
                    "y", -.42f,
                    "z", -.3f,
                }));

                // The menu goes into _default here rather than _mg4.
                animatedButton = _default.addElement(new Menu(_tween, new object[]
                {
                    "id", "Menu",
                    "animation", "Menu",
                    "x", -5.96f,
                    "y", -.2f,
                    "z", -.4F,
                }));

                animatedButton.setButtonScaleBase(.9f, .9f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _mg3.addElement(new Boat(_tween, new object[]
                {
                    "id", "BoatFront",
                    "animation", "Boat",
                    "x", -6.82f,
                    "y", 1.75f,
                    "z", -.4F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedElement = _default.addElement(new AnimatedElement(new object[]
                {
                    "id", "BoatBack",
                    "asset", "Boat",
                    "x", -6.82f,
                    "y", 1.72f,
                    "z", -.4f,
                }));

                animatedElement.animate("Boat Back Idle");

                // The patty pile goes into _mg3 here; it and the barrel are both locked to
                // "Midground 4".
                animatedButton = _mg3.addElement(new PattyPile(_tween, new object[]
                {
                    "id", "PattyPile",
                    "animation", "Patty",
                    "x", 9.42f,
                    "y", 1.88f,
                    "z", -.4f,
                }));

                animatedButton.setButtonScaleBase(.8f, .8f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                animatedButton.sortingLayerName = "Midground 4";
                animatedButton.lockSortingLayer();
                _checkIfShouldDisable(animatedButton);

                element = _default.addElement(new Element(new object[]
                {
                    "asset", "barrel1",
                    "x", 9.48f,
                    "y", 2.54f,
                }));

                element.sortingLayerName = "Midground 4";
                element.lockSortingLayer();
                break;

            // Story4 fills _bg with two planet buttons, five square buttons, each tinted with its
            // own Color, and eight non-interactive particle elements. Because all of them sit on
            // _bg, they scroll at the background ratio.
            case StoryState.Story4:
                animatedButton = _bg.addElement(new VoidPlanet(_tween, new object[]
                {
                    "id", "Planet",
                    "asset", "voidplanet1",
                    "x", -6.79f,
                    "y", -1.54f,
                    "z", .1F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _bg.addElement(new VoidPlanet(_tween, new object[]
                {
                    "id", "Planet",
                    "asset", "voidplanet2",
                    "x", 7.71f,
                    "y", -1.81f,
                    "z", .1F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                // Each colour channel is written as a 0–255 value divided by 255.0f to fit Unity's
                // 0–1 range; the blue channel here is already 1.
                animatedButton = _bg.addElement(new VoidSquare(_tween, new Color(218/255.0f,193/255.0f, 1), new object[]
                {
                    "id", "Square",
                    "asset", "seq4square",
                    "x", -7.68f,
                    "y", 3.43f,
                    "z", .2F,
                }));

                // The squares get different scale bases: (-1, 1) here, then (-1, -1), none, (-0.5,
                // -0.5) and (1, -1) for the following squares.
                animatedButton.setButtonScaleBase(-1, 1);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _bg.addElement(new VoidSquare(_tween, new Color(247/255.0f,244/255.0f, 140/255.0f), new object[]
                {
                    "id", "Square",
                    "asset", "seq4square",
                    "x", -5.25f,
                    "y", -2.8f,
                    "z",.2F,
                }));

                animatedButton.setButtonScaleBase(-1, -1);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _bg.addElement(new VoidSquare(_tween, new Color(249/255.0f,173/255.0f, 159/255.0f), new object[]
                {
                    "id", "Square",
                    "asset", "seq4square",
                    "x", 5.7f,
                    "y", 2.6f,
                    "z", .2F,
                }));

                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _bg.addElement(new VoidSquare(_tween, new Color(197 / 255.0f, 236 / 255.0f, 156 / 255.0f), new object[]
                {
                    "id", "Square",
                    "asset", "seq4square",
                    "x", -2.4f,
                    "y", -1.5f,
                    "z", .2F,
                }));

                animatedButton.setButtonScaleBase(-0.5f,-0.5f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                animatedButton = _bg.addElement(new VoidSquare(_tween, new Color(171/255.0f, 156/255.0f, 213/255.0f), new object[]
                {
                    "id", "Square",
                    "asset", "seq4square",
                    "x", 7.5f,
                    "y", -3f,
                    "z", .2F,
                }));

                animatedButton.setButtonScaleBase(1f, -1f);
                animatedButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnimatedProp);
                _checkIfShouldDisable(animatedButton);

                 // Particles are plain elements with no click wiring; two of them reuse an asset
                 // rotated 90 degrees through "rotZ".
                 _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle1",
                    "x", -5.8f,
                    "y", -2.6f,
                    "z", 0,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle2",
                    "x", -7.92f,
                    "y", -0.74f,
                    "z", 0,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle3",
                    "x", -7.97f,
                    "y", -2.08f,
                    "z", 0,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle3",
                    "x", -5.81f,
                    "y", -0.54f,
                    "z", 0,
                    "rotZ", 90F,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle1",
                    "x", 6.47f,
                    "y", -1.96f,
                    "z", 0,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle1",
                    "x", 8.13f,
                    "y", -0.8f,
                    "z", 0,
                    "rotZ", 90F,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle2",
                    "x", 6.56f,
                    "y", -0.7f,
                    "z", 0,
                }));

                _bg.addElement(new VoidParticles(new object[]
                {
                    "id", "Particle",
                    "asset", "voidparticle3",
                    "x", 8.56f,
                    "y", -2.49f,
                    "z", 0,
                }));
                break;
        }
    }

    /// <summary>
    /// Offsets each layer by the camera x times its ratio. At camera x 4, _mg1 shifts 0.8; _mg2,
    /// _mg3, _mg4 and _default shift 1.0 because all use _mg2ScrollRatio; _bg shifts 2.0; and
    /// _static shifts 4. Offsets are set before base.update runs.
    /// </summary>
    public override void update(float dt)
    {
        _mg1.renderOffsetX = _worldCamera.renderable.x * _mg1ScrollRatio;
        _mg2.renderOffsetX = _worldCamera.renderable.x * _mg2ScrollRatio;
        _mg3.renderOffsetX = _worldCamera.renderable.x * _mg2ScrollRatio;
        _mg4.renderOffsetX = _worldCamera.renderable.x * _mg2ScrollRatio;
        _default.renderOffsetX = _worldCamera.renderable.x * _mg2ScrollRatio;
        _bg.renderOffsetX = _worldCamera.renderable.x * _bgScrollRatio;
        _static.renderOffsetX = _worldCamera.renderable.x;

        base.update(dt);
    }

    /// <summary>
    /// Stops the "WB_146_EN" clip and any tween on the camera renderable, so a camera move started
    /// by _setCameraView stops when the screen closes.
    /// </summary>
    protected override void _onCloseComplete(params object[] pParams)
    {
        RalnoTec.instance.sound.stopClip("WB_146_EN");
        _tween.stop(ViewManager.instance.worldCamera.renderable);
        base._onCloseComplete();
    }

    /// <summary>
    /// Shared handler for every prop's click event. A click is dropped unless the screen is OPEN
    /// and on top, not scrolling, and neither flag is set. It is also dropped unless the event's
    /// "button" entry is an AnimatedButton; that button's handleClick does the work with the same
    /// event.
    /// </summary>
    protected void _onEventAnimatedProp(WMEvent pEvent)
    {
        if (_state != SCREEN_STATE.OPEN ||
            !_isOnTop ||
            _isScrolling ||
            _isStory ||
            _isFirstTime)
        {
            return;
        }

        if (pEvent.data.ContainsKey("button") &&
           pEvent.data["button"] as AnimatedButton != null)
        {
            var animatedProp = pEvent.data ["button"] as AnimatedButton;
            animatedProp.handleClick (pEvent);
        }
    }

    /// <summary>
    /// Disables the button when either flag is set and enables it otherwise; it is called right
    /// after each button is created.
    /// </summary>
    protected void _checkIfShouldDisable(ButtonBase pButtonBase)
    {
        if (_isFirstTime || _isStory)
        {
            pButtonBase.disable();
        }
        else
        {
            pButtonBase.enable();
        }
    }
}
