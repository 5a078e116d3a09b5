/*
 * Runs a tap game in which a seahorse pops up at one of fifteen preset spots and must be tapped
 * before a countdown runs out. Each appearance grows the sprite from scale 0.1 with a tween whose
 * completion (_setActive) arms taps and starts loseTimer. A hit shrinks it and SetSpawnTimer hides
 * it, after which onUpdate counts spawnTimer down and SpawnNewPos moves it to another spot. mState
 * and _active are the shared state: taps count only while _active is set, and tweens advance only
 * in onUpdate's Play branch. A missed countdown plays the fail animation and finishes the game as
 * a loss, and _onTransition then stages the end scene.
 */
using UnityEngine;
using System;

public class HideMystery : Game
{
    /// <summary>
    /// Phase of the hide cycle. It stays None, the enum default, until the first grow tween
    /// completes and _setActive sets Visible.
    /// </summary>
    private MysteryState mState;
    /// <summary>
    /// Counts completion events of the Lose_spongebob clip in onAnimationEvent.
    /// </summary>
    private int loopToWin;

    private Element _bg;
    private Element _seaHorse;
    private Element _shadowSB;

    //kitchenwares
    private Element _kitchenStuffA;
    private Element _kitchenStuffB;
    private Element _kitchenStuffC;
    private Element _kitchenStuffD;

    private AnimatedElement _seaHorseFail;
    private AnimatedElement _mrKrab;

    private WMRect _hitRect;

    /// <summary>
    /// Count of successful taps, used only in the game-info debug strings.
    /// </summary>
    private int _tapsToWin;
    /// <summary>
    /// Index into _locs of the seahorse's current spot.
    /// </summary>
    private int loc;

    /// <summary>
    /// Seconds scaled by Time.timeScale: spawnTimer is the time left before a hidden seahorse
    /// reappears, and loseTimer is the time left before an armed one counts as missed.
    /// </summary>
    private float spawnTimer;
    private float loseTimer;

    //positions: x , y , scale, rotation on z
    //positions available for the seahorse
    private Vector4[] _locs = new Vector4[] {
                                               new Vector4(4.25f, 1.85f, 0.45f, 0),
                                               new Vector4(-0.5f, -0.40f, 0.35f, 0),
                                               new Vector4(0.7f, -0.40f, 0.35f, 0),
                                               new Vector4(-3.8f, 2f, 0.35f, -270),
                                               new Vector4(-2.4f, ConstantsApp.VIEW_H - 1f, 0.45f, 0),
                                               new Vector4(-1f, ConstantsApp.VIEW_H - 1f, 0.45f, 0),
                                               new Vector4(0.2f, ConstantsApp.VIEW_H - 1f, 0.45f, 0),
                                               new Vector4(-3f, -ConstantsApp.VIEW_H + 0.5f, 0.45f, -180),
                                               new Vector4(-1.25f, -ConstantsApp.VIEW_H + 0.3f, 0.30f, -180),
                                               new Vector4(0.2f, -ConstantsApp.VIEW_H + 0.3f, 0.30f, -180),
                                               new Vector4(2.4f, -ConstantsApp.VIEW_H + 0.4f, 0.35f, -180),
                                               new Vector4(-ConstantsApp.VIEW_W + 0.45f, 0f, 0.4f, -270),
                                               new Vector4(-ConstantsApp.VIEW_W + 0.3f, -1.5f, 0.3f, -270),
                                               new Vector4(-ConstantsApp.VIEW_W + 0.5f, -3f, 0.45f, -270),
                                               new Vector4(ConstantsApp.VIEW_W - 0.3f, -1, 0.3f, -90)
    };

    /// <summary>
    /// True only between the end of a grow tween and the next hit or timeout, so each appearance
    /// can be hit or missed only once.
    /// </summary>
    private bool _active;
    /// <summary>
    /// Stays true until the first successful hit, and while it does every appearance gets the
    /// longer 3-second countdown.
    /// </summary>
    private bool _firstTap;

    private WMTweener _tweener;

    public HideMystery()
    {
        spawnTimer = WMUtils.getRandom(.5f, 1f);
        loc = WMUtils.getRandom(0, _locs.Length - 1);
        // The hit area's size comes from here, and onEvent re-centres it on the seahorse before
        // each test.
        _hitRect = new WMRect(0, 0, 2, 3);
        _firstTap = true;
        _tweener = new WMTweener();
    }

    public override void dispose()
    {
        _tweener.dispose();

        base.dispose();
        _seaHorse = null;
        _bg = null;

        _kitchenStuffA = null;
        _kitchenStuffB = null;
        _kitchenStuffC = null;
        _kitchenStuffD = null;

        _seaHorseFail = null;
        _mrKrab = null;

        _locs = null;
        _hitRect = null;
        _shadowSB = null;
    }

    public override void onInit()
    {//init game visual elements
        // The round starts as a win, and only the timeout path in onUpdate sets bool_game_win to
        // false.
        RalnoTec.instance.setBool("bool_game_win", true);

        _bg = addElement(new Element("asset", "073_background_play", "scaleX", 0.66748047f, "scaleY", 0.375f)) as Element;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "073_HideMystery", "x", 2f, "y", 1.5f);
        animation.sortingLayerName = "Midground 1";
        _play("Game_Spongebob");

        _shadowSB = addElement(new Element("asset", "073_shadow", "x", 2f, "y", 2.55f)) as Element;

        _seaHorse = addElement(new Element("asset", "073_seahorse_game", "scale", _locs[loc].z, "x", _locs[loc].x, "y", _locs[loc].y, "rotZ", _locs[loc].w)) as Element;
        _seaHorse.sortingLayerName = "Midground 5";

        // The sprite starts tiny and tweens to the spot's scale. The tween's completion calls
        // _setActive, which arms taps.
        _seaHorse.renderable.scaleX = _seaHorse.renderable.scaleY = 0.1f;
        _tweener.tween(_seaHorse.renderable, 0.1f * Time.timeScale, WMTweener.tweenDict("scaleX", _locs[loc].z, "scaleY", _locs[loc].z), true, "easeIn", 0, "def").onComplete(_setActive);

        _kitchenStuffA = addElement(new Element("asset", "073_kkitchen_stuff_03", "scale", 1f, "x", 0f, "y", 0.75f)) as Element;
        _kitchenStuffA.sortingLayerName = "Midground 4";
        _kitchenStuffB = addElement(new Element("asset", "073_kkitchen_stuff_04", "scale", 1f, "x", -5.5f, "y", 2.5f)) as Element;
        _kitchenStuffB.sortingLayerName = "Foreground";
        _kitchenStuffC = addElement(new Element("asset", "073_kkitchen_stuff_05", "scale", 1f, "x", 5.15f, "y", -0.75f)) as Element;
        _kitchenStuffC.sortingLayerName = "Default";
        _kitchenStuffD = addElement(new Element("asset", "073_kkitchen_stuff_06", "scale", 1f, "x", 5.15f, "y", 2.85f)) as Element;
        _kitchenStuffD.sortingLayerName = "Foreground";

        // Stays hidden until _onFailGame runs. Its complete delegate finishes the game once the
        // fail clip has played.
        _seaHorseFail = addElement(new AnimatedElement("asset", "073_HideMystery", "x", 1.75f, "y", 0.5f, "scale", 0.8f)) as AnimatedElement;
        _seaHorseFail.sortingLayerName = "Midground 2";
        _seaHorseFail.renderable.visible = false;
        _seaHorseFail.addCompleteDelegate(OnAnimationEventSeaHorse);

        // Shown only in _onTransition, for the end scene.
        _mrKrab = addElement(new AnimatedElement("asset", "073_HideMystery", "x", -2.5f, "y", 1f)) as AnimatedElement;
        _mrKrab.sortingLayerName = "Midground 2";
        _mrKrab.renderable.visible = false;

        base.onInit();
    }

    /// <summary>
    /// Advances the fail sequence. When game_win_lose_seahorse_000 completes, it moves to
    /// game_win_lose_seahorse and calls Finish, so a miss ends the game only after that first clip.
    /// </summary>
    public void OnAnimationEventSeaHorse()
    {
        switch (_seaHorseFail.currentClip)
        {
            case "game_win_lose_seahorse_000":
                _seaHorseFail.animate("game_win_lose_seahorse");
                Finish();
                break;
        }
    }

    public override void onUpdate(float dt)
    {
        // Publishes debug text every frame.
        RalnoTec.instance.setObject("object_game_info", new string[]{
                "game #017",
                "taps to win: "+_tapsToWin
            });

        switch (_stateGame)
        {
            case StateGame.Play:
                // The tweener advances only here, so grow and shrink tweens pause outside the Play
                // state.
                _tweener.update(dt);
                switch (mState)
                {
                    case MysteryState.None:
                        break;
                    case MysteryState.Visible:
                        if (_active)
                        {
                            // Example: on the first appearance loseTimer is 3, so at timeScale 1
                            // the seahorse counts as missed after 3 seconds without a hit.
                            loseTimer -= dt * Time.timeScale;
                            if (loseTimer < 0)
                            {
                                // Clearing _active makes the tap handler ignore this seahorse and
                                // keeps this branch from running twice.
                                _active = false;
                                RalnoTec.instance.setBool("bool_game_win", false);

                                // Shrinks the seahorse, then calls _onFailGame. The position nudge
                                // below runs alongside the shrink.
                                _tweener.tween(_seaHorse.renderable, 0.1f * Time.timeScale, WMTweener.tweenDict("scaleX", 0.1f, "scaleY", 0.1f), true, "easeOut", 0, "def").onComplete(_onFailGame);

                                // The nudge direction follows the spot's rotation: -90 moves +x,
                                // -180 moves -y, -270 moves -x and 0 moves +y, each by 0.5. Exact
                                // float compares match because rotationZ is set from the w values
                                // in _locs.
                                if (_seaHorse.renderable.rotationZ == -90)
                                    _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("x", _seaHorse.pos.x + 0.5f), true, "bounceOut", 0, "def");
                                else if (_seaHorse.renderable.rotationZ == -180)
                                    _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _seaHorse.pos.y - 0.5f), true, "bounceOut", 0, "def");
                                else if (_seaHorse.renderable.rotationZ == -270)
                                    _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("x", _seaHorse.pos.x - 0.5f), true, "bounceOut", 0, "def");
                                else if (_seaHorse.renderable.rotationZ == 0)
                                    _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _seaHorse.pos.y + 0.5f), true, "bounceOut", 0, "def");
                            }
                        }
                        break;
                    case MysteryState.Hiding:
                        spawnTimer -= dt * Time.timeScale;
                        // When the timer runs out, SpawnNewPos switches mState to Spawning, so
                        // this fires only once per hide.
                        if (spawnTimer < 0)
                        {
                            SpawnNewPos();
                        }
                        break;
                    // Spawning waits for the grow tween, whose completion sets Visible.
                    case MysteryState.Spawning:
                        break;
                }
                break;
            case StateGame.Finished:
                break;
        }
        base.onUpdate(dt);
    }

    /// <summary>
    /// Tween-completion handler for a missed seahorse.
    /// </summary>
    private void _onFailGame(params object[] pArgs)
    {
        // Skips the work if the tween completes after the game has already finished.
        if (_stateGame == StateGame.Finished)
            return;

        // Swaps the seahorse for the fail animation. Completion of its _000 clip triggers
        // OnAnimationEventSeaHorse, which calls Finish.
        _seaHorse.doDelete = true;
        _seaHorseFail.renderable.visible = true;
        _seaHorseFail.render();
        _seaHorseFail.animate("game_win_lose_seahorse_000");

        _play("Game_Spongebob_Keep Quite", 0, 0.32f);
    }

    public override bool onFinish(bool won)
    {//game is over
        // Requests the end-scene transition for both a win and a loss.
        _doTransition = true;
        RalnoTec.instance.sound.stopClip("horse_snort_3");
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {//handle game end logics
        // pParams[0] carries the win flag.
        bool won = Convert.ToBoolean(pParams[0]);

        _bg.doDelete = true;
        _bg = addElement(new Element("asset", "073_background_end", "scaleX", 0.66748047f, "scaleY", 0.375f)) as Element;
        _bg.sortingLayerName = "Background";

        _seaHorse.doDelete = true;
        _shadowSB.doDelete = true;
        _play(won ? "NEW_win_sheepishly" : "Lose_spongebob");

        // A loss adds a random horse_0 sound and the door prop.
        if (!won)
        {
            RalnoTec.instance.sound.playClip("horse_0" + WMUtils.getRandom(1, 8), 1, true, false, false, 1);

            Element door = addElement(new Element("asset", "073_door", "x", -2.25f, "y", 0.15f)) as Element;
            door.sortingLayerName = "Midground 3";
        }

        // A win always uses KR_027_EN, while a loss picks one of two lines at random. When the
        // line ends, _stopMrKrabsFlap switches _mrKrab off its _VO clip.
        RalnoTec.instance.sound.playClip(won ? "KR_027_EN" : (WMUtils.getRandom(0, 1) == 0 ? "KR_029_EN" : "KR_028_EN"), 1, true, false, false, 1).onComplete(_stopMrKrabsFlap);

        _mrKrab.renderable.visible = true;
        _mrKrab.render();
        _mrKrab.animate(won ? "win_Krab_VO" : "lose_Krab_VO");

        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {//handle tap event
        // Only mouse-down input counts as a tap.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
            return;

        if (isFinished())
            return;

        // Ignores taps once the seahorse has been removed after a miss.
        if (_seaHorse == null || _seaHorse.doDelete)
            return;

        // Converts the pointer to world space at the game root's depth so it can be compared with
        // the seahorse position.
        Vector3 vec = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

        _hitRect.centerX = _seaHorse.pos.x;
        _hitRect.centerY = _seaHorse.pos.y;

        // Because _active is required, taps during the grow or shrink tweens, or after a timeout,
        // do not count.
        if (_hitRect.containsVector3(vec) && _active)
        {
            _active = false;
            _tapsToWin++;
            if (_firstTap)
            {
                _firstTap = false;
            }
            RalnoTec.instance.sound.playClip("horse_0" + WMUtils.getRandom(1, 8), 1, true, false, false, 1);

            _play("Game_Spongebob");

            // Shrinks the seahorse, and SetSpawnTimer then hides it. It gets the same
            // rotation-based nudge as the timeout path.
            _tweener.tween(_seaHorse.renderable, 0.1f * Time.timeScale, WMTweener.tweenDict("scaleX", 0.1f, "scaleY", 0.1f), true, "easeOut", 0, "def").onComplete(SetSpawnTimer);

            if (_seaHorse.renderable.rotationZ == -90)
                _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("x", _seaHorse.pos.x + 0.5f), true, "bounceOut", 0, "def");
            else if (_seaHorse.renderable.rotationZ == -180)
                _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _seaHorse.pos.y - 0.5f), true, "bounceOut", 0, "def");
            else if (_seaHorse.renderable.rotationZ == -270)
                _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("x", _seaHorse.pos.x - 0.5f), true, "bounceOut", 0, "def");
            else if (_seaHorse.renderable.rotationZ == 0)
                _tweener.tween(_seaHorse.pos, 0.1f * Time.timeScale, WMTweener.tweenDict("y", _seaHorse.pos.y + 0.5f), true, "bounceOut", 0, "def");

        }
    }

    /// <summary>
    /// Runs when the voice line ends. It replaces the _VO clip with its plain counterpart at the
    /// same normalized time, so the motion carries on from the same point.
    /// </summary>
    private void _stopMrKrabsFlap(params object[] pParams) {
        float timeF = _mrKrab.currentAnimatorStateInfo.normalizedTime;
        if(_mrKrab.currentClip.Equals("win_Krab_VO")) {
            _mrKrab.animate("win_Krab", 0, timeF);
        } else if(_mrKrab.currentClip.Equals("lose_Krab_VO")) {
            _mrKrab.animate("lose_Krab", 0, timeF);
        }
    }

    /// <summary>
    /// Completion of every grow tween lands here. After the first hit, the countdown shrinks with
    /// difficulty: _difficulty 0.5 gives 1.5 - 0.35 = 1.15 s, and _difficulty 1 gives 0.8 s.
    /// </summary>
    private void _setActive(params object[] pParams)
    {
        _active = true;
        mState = MysteryState.Visible;

        if (_firstTap)
            loseTimer = 3;
        else
            loseTimer = 1.5f - _difficulty * .7f;

        _play("Game_Spongebob_Shoo");
    }

    /// <summary>
    /// Runs on completion of the shrink tween after a hit. At _difficulty 0.5 or above the hide
    /// lasts 0.3 to 1.5 s, otherwise 0.5 to 1 s. Hiding the renderable keeps the shrunken sprite
    /// off screen until SpawnNewPos.
    /// </summary>
    private void SetSpawnTimer(params object[] pParams)
    {
        mState = MysteryState.Hiding;
        spawnTimer = _difficulty >= .5f ? WMUtils.getRandom(.3f, 1.5f) : WMUtils.getRandom(.5f, 1);
        _seaHorse.renderable.visible = false;
    }

    private void SpawnNewPos(params object[] pParams)
    {
            mState = MysteryState.Spawning;
            spawnTimer = WMUtils.getRandom(.5f, 1f);
            int oldLoc = loc;

            // Random.Next(n) returns 0 to n-1. If it repeats the current spot, the index steps to
            // the next one with wraparound, so the seahorse always moves. Example: oldLoc 14, a
            // draw of 14 becomes 15, which equals Length, so it wraps to 0.
            loc = World.random.Next(_locs.Length);
            if (loc == oldLoc)
            {
                loc++;
                if (loc == _locs.Length) {
                    loc = 0;
                }
            }

            _seaHorse.pos.x = _locs[loc].x;
            _seaHorse.pos.y = _locs[loc].y;
            _seaHorse.renderable.rotationZ = _locs[loc].w;
            // Resets scale to 0.1 so the grow tween starts small, and its completion re-arms taps
            // through _setActive.
            _seaHorse.renderable.scaleX = _seaHorse.renderable.scaleY = 0.1f;

            _seaHorse.renderable.visible = true;
            _tweener.tween(_seaHorse.renderable, 0.1f * Time.timeScale, WMTweener.tweenDict("scaleX", _locs[loc].z, "scaleY", _locs[loc].z), true, "easeIn", 0, "def").onComplete(_setActive);
    
    }

    /// <summary>
    /// The win clip ends the end animation on its first event. Lose_spongebob ends it on its third,
    /// since the post-increment compares 0, 1 and then 2 against 1.
    /// </summary>
    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "NEW_win_sheepishly":
                endAnimComplete = true;
                break;
            case "Lose_spongebob":
				if ((loopToWin++)>1) {
					endAnimComplete = true;
				}
                break;
        }
    }
    /// <summary>
    /// None lasts until the first arming. Visible covers the armed period and the shrink that
    /// follows, Hiding covers the spawnTimer countdown, and Spawning covers the grow tween.
    /// </summary>
    private enum MysteryState
    {
        None,
        Visible,
        Hiding,
        Spawning
    }
}
