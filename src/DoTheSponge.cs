/*
 * Runs a tile-tapping dance minigame. onInit builds the stage, picks a random tile from twelve
 * fixed positions and freezes the disco floor animation on that tile's frame. A tap inside the
 * current tile's hit box tweens the dancer onto it. When that tween completes, _doDance advances
 * the dance clip, counts down _tapsToWin and either picks a new tile or finishes the game. At
 * difficulty 0.5 or above, onUpdate also moves the tile on its own after _nextStep seconds while
 * no tween is running. onFinish then starts a win chain (spin, dunk, confetti, lip-flap voice) or
 * a lose chain (a door scene gated by a voice clip), and animation and sound callbacks drive each
 * step.
 */
using System;
using UnityEngine;

public class DoTheSponge : Game
{

    /// <summary>
    /// Counts "dance_06" animation events; the dunk starts on the fourth one, as handled in
    /// onAnimationEvent.
    /// </summary>
    private int spinLoop = 0;
    private WMRect _hitRect;

    private Element _bgBackwall, _bgPresents;
    private AnimatedElement _pearl, _dFloor, _confetti, _torch1, _torch2, _door;

    /// <summary>
    /// Successful tile hits still needed; each hit decrements it, and reaching 0 ends the game as a
    /// win in _doDance.
    /// </summary>
    private int _tapsToWin = 5;
    /// <summary>
    /// Number of the dance clip in use, starting at 1 for "dance_01". _doDance increments it once
    /// per hit, so with five hits it reaches 6 and plays "dance_06", the clip onAnimationEvent
    /// treats as the spin finale.
    /// </summary>
    private int whichDance = 1;
    /// <summary>
    /// False while the dancer is tweening to a tile and once the dunk has started. It pauses the
    /// automatic tile change in onUpdate and keeps the dunk from being queued twice.
    /// </summary>
    private bool danceFinished = true;

    /// <summary>
    /// Twelve tile positions in three rows of four, filled in onInit; loc indexes the current one.
    /// </summary>
    private DanceTile[] _locs;
    /// <summary>
    /// Frame of the "disco floor" clip that shows each tile, parallel to _locs; dividing it by 72
    /// gives the normalized start time.
    /// </summary>
    private int[] _framePos;

    private int loc;

    private float _nextStep;
    /// <summary>
    /// Time accumulated toward _nextStep; it is reset on each hit and on each automatic move.
    /// </summary>
    private float _timeToNextStep;
    /// <summary>
    /// Set by the first hit on a tile, so further taps score nothing until _doDance picks the next
    /// tile.
    /// </summary>
    private bool _squareTapped;

    private WMTweener _tweener;

    public DoTheSponge()
    {
        _tweener = new WMTweener();
        _hitRect = new WMRect(0f, 0f, 0f, 0f);
        // Seconds a tile stays before moving on by itself at difficulty 0.5 and above: 1.4 - 0.7 ×
        // difficulty, e.g. 1.05 at 0.5 and 0.7 at 1.
        _nextStep = 1.4f - _difficulty * 0.7f;
        _locs = new DanceTile[12];
        _framePos = new int[] { 0, 8, 15, 22, 29, 35, 40, 46, 52, 57, 61, 66 };
        // The start tile is random; onInit sets the floor frame to match it.
        loc = World.random.Next(_locs.Length);
    }

    public override void dispose()
    {
        _tweener.dispose();
        base.dispose();

        _hitRect = null;
        _tweener = null;

        _locs = null;
        _framePos = null;

        _pearl = null;
        _bgBackwall = _bgPresents = null;
        _dFloor = _confetti = null;

        _torch1 = _torch2 = null;
        _door = null;

        RalnoTec.instance.sound.stopClip("SB_084_EN");
    }

    public override void onInit()
    {
        _bgBackwall = this.addElement(new Element(new object[]{
            "asset", "046_play_background",
            "scaleX", 0.667f, "scaleY", 0.375f, "z", 0f
        }));
        _bgBackwall.sortingLayerName = "Background";

        _bgPresents = this.addElement(new Element(new object[]{
            "asset", "046_play_foreground",
            "scaleX", 0.667f, "scaleY", 0.375f, "z", 0f
        }));
        _bgPresents.sortingLayerName = "Midground 5";

        animation = new AnimatedElement(new object[]{
            "asset", "046_spongebob_game",
            "x", ConstantsApp.VIEW_W / 6f,
            "y", 0.5f,
            "scale", 1f
        });
        animation.sortingLayerName = "Midground 3";

        // Starts on the voice variant of the first dance; stopFlapping swaps to the plain variant
        // when SB_083_EN ends.
        _play("dance_0" + whichDance + "_vo");

        _pearl = this.addElement(new AnimatedElement(new object[]{
            "asset", "046_pearl",
            "x", -ConstantsApp.VIEW_W / 6f,
            "scale", 1f
        }));
        _pearl.sortingLayerName = "Midground 2";
        _pearl.animate("dance_look at SB");

        _dFloor = this.addElement(new AnimatedElement(new object[]{
            "asset", "046_spongebob_game",
            "y", 2.25f,
            "scale", 1f
        }));
        _dFloor.sortingLayerName = "Default";
        // Speed 0 holds the floor on one frame, so the frame chosen from _framePos alone shows
        // which tile is current.
        _dFloor.speed = 0f;

        // Rows of four: indices 0–3 sit at y 0.77, 4–7 at y 1.67 and 8–11 at y 2.66, with x
        // stepping by column. For example, i = 9 gives x = -2.2 + 1 × 2.2 = 0 at y 2.66.
        for (int i = 0; i < _locs.Length; i++)
        {
            if (i >= 8)
            {
                _locs[i].location = new Vector3(-2.2f + i % 4 * 2.2f, 2.66f, 0.48f);
                _locs[i].assetTile = (i % 2 == 0) ? "t_06" : "t_04";
            }
            else if (i >= 4)
            {
                _locs[i].location = new Vector3(-2f + i % 4 * 2.1f, 1.67f, 0.47f);
                _locs[i].assetTile = (i % 2 == 0) ? "t_05" : "t_04";
            }
            else
            {
                _locs[i].location = new Vector3(-2.23f + i % 4 * 2f, 0.77f, 0.46f);
                _locs[i].assetTile = (i % 2 == 0) ? "t_01" : "t_06";
            }
        }

        // For example, loc 3 gives 22 / 72 ≈ 0.306 as the normalized time of the frozen floor
        // frame.
        _dFloor.animate("disco floor", 0, _framePos[loc] / 72f);

        // When this voice line ends, stopFlapping moves the dance to its non-voice clip at the
        // same position.
        RalnoTec.instance.sound.playClip("SB_083_EN", 1f, true, false, false).onComplete(stopFlapping);

        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #047",
            "taps to win: " + _tapsToWin
        });

        switch (_stateGame)
        {
            case StateGame.Play:

                _tweener.update(dt);

                if (animation.pos.y > 0)
                {
                    animation.sortingLayerName = "Midground 1";
                }
                else
                {
                    animation.sortingLayerName = "Midground 3";
                }

                // The automatic tile change only runs from difficulty 0.5 up and only while no
                // dance tween is in progress, so an untapped tile moves on after _nextStep
                // seconds.
                if (_timeToNextStep <= _nextStep && danceFinished && _difficulty >= 0.5f)
                {
                    _timeToNextStep += dt;
                    if (_timeToNextStep >= _nextStep)
                    {
                        _timeToNextStep = 0f;
                        int prevLoc = loc;
                        loc = World.random.Next(_locs.Length);
                        // The same tile never comes twice in a row: a duplicate pick moves one
                        // index on, wrapping 11 back to 0.
                        if (loc == prevLoc)
                        {
                            loc++;
                            if (loc == _locs.Length)
                                loc = 0;
                        }
                        _dFloor.animate("disco floor", 0, _framePos[loc] / 72f);
                    }
                }
                break;

            case StateGame.Finished:
                _tweener.update(dt);
                break;
        }
        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // On a win, "dance_06" keeps the spin going, and its animation events later start the
        // dunk.
        _play(won ? "dance_06" : "lose");
        // Losing freezes the dancer, shifts both characters 40 units along x and clears pending
        // tweens. It then swaps the stage for the lose background, two torches and a door held at
        // the start of its "open" clip by speed 0.
        if (!won)
        {
            animation.speed = 0;
            animation.pos.x += 40f;
            _pearl.pos.x += 40f;
            _tweener.stopAllTweens();

            _bgBackwall.doDelete = _bgPresents.doDelete = _dFloor.doDelete = true;

            _bgBackwall = this.addElement(new Element(new object[]{
                "asset", "046_lose",
                "scaleX", 0.667f, "scaleY", 0.375f
            }));
            _bgBackwall.sortingLayerName = "Background";

            _torch1 = this.addElement(new AnimatedElement(new object[]{
                "asset", "046_torch",
                "x", -1.048f, "y", -0.62f
            }));
            _torch1.sortingLayerName = "Midground 5";

            _torch2 = this.addElement(new AnimatedElement(new object[]{
                "asset", "046_torch",
                "x", 6.162f, "y", 0.01f
            }));
            _torch2.sortingLayerName = "Midground 5";

            _door = this.addElement(new AnimatedElement(new object[]{
                "asset", "046_door",
                "y", 0.25f
            }));
            _door.addCompleteDelegate(onAnimationDoorEvent);
            _door.animate("open");
            _door.speed = 0f;
            _door.sortingLayerName = "Midground 4";
        }
        else
        {
            RalnoTec.instance.sound.playClip("spin", 1f, true, false, false);
        }
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.7f, true, false, false);
        if (!won)
        {
            // Picks one of two voice lines with roughly equal odds; when it completes, _openDoor
            // lets the door animation run.
            RalnoTec.instance.sound.playClip(UnityEngine.Random.Range(-1f, 1f) < 0f ? "nobaddancingfast" : "nobaddancingslow", 1f, true, false, false).onComplete(_openDoor);
        }

        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && pPhase.Equals(INPUT_PHASE.DOWN))
        {
            switch (_stateGame)
            {
                case StateGame.Play:
                    // Projects the pointer onto the plane of the game root so it can be compared
                    // with tile positions in world units.
                    Vector3 tWorldPoint = ViewManager.instance.worldCamera.screenToWorldPoint(
                        (float)pPointer.currentPos.x,
                        (float)pPointer.currentPos.y,
                        _rootTransform.position.z
                    );

                    // The hit box is 2 wide and 0.75 high, centered on the current tile. For a
                    // tile at (0, 2.66) it spans x -1..1 and y 2.285..3.035.
                    _hitRect.width = 2f;
                    _hitRect.height = .75f;
                    _hitRect.centerX = _locs[loc].location.x;
                    _hitRect.centerY = _locs[loc].location.y;

                    UnityEngine.Debug.Log("_hitRect.centerX " + _hitRect.centerX + " tWorldPointx " + tWorldPoint.x);
                    UnityEngine.Debug.Log("_hitRect.centerY " + _hitRect.centerY + " tWorldPointy " + tWorldPoint.y);

                    // _squareTapped limits each tile to one scoring hit.
                    if (!_squareTapped && _hitRect.containsVector3(tWorldPoint))
                    {
                        _tapsToWin--;
                        _squareTapped = true;
                        // On the first hit (5 down to 4), _pearl switches to its "dance_look at
                        // player" clip.
                        if (_tapsToWin == 4)
                        {
                            _pearl.animate("dance_look at player");
                        }
                        // Clearing danceFinished and the step timer stops the tile from moving
                        // away while the dancer travels.
                        danceFinished = false;
                        _timeToNextStep = 0f;
                        if (RalnoTec.instance.sound.isPlaying("SB_083_EN"))
                            _play("dance_03_vo");
                        else
                            _play("dance_03");
                        // Tween time shrinks with difficulty, from 0.4 s at 0 to 0.2 s at 1. The
                        // dancer lands 1 unit below the tile center, and _doDance runs on
                        // completion.
                        _tweener.tween(
                            animation.pos, 0.4f - 0.2f * _difficulty,
                            WMTweener.tweenDict(new object[] { "x", _locs[loc].location.x, "y", _locs[loc].location.y - 1f }),
                            true).onComplete(_doDance);
                        RalnoTec.instance.sound.playClip("elmo_bounce_sfx_2", 1f, true, false, false, 1f);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Runs when the dancer reaches a tapped tile. It advances to the next dance clip, then either
    /// declares the win or picks a new tile and re-enables tapping.
    /// </summary>
    private void _doDance(params object[] pParams)
    {
        whichDance++;
        // The voice variant is used only while the intro line SB_083_EN is still playing, matching
        // the switch in stopFlapping.
        if (RalnoTec.instance.sound.isPlaying("SB_083_EN"))
            _play("dance_0" + whichDance + "_vo");
        else
            _play("dance_0" + whichDance);
        danceFinished = true;

        // bool_game_win is set before Finish so the result is recorded as a win.
        if (_tapsToWin <= 0)
        {
            RalnoTec.instance.setBool("bool_game_win", true);
            Finish();
        }
        else
        {
            int prevLoc = loc;
            loc = World.random.Next(_locs.Length);
            if (loc == prevLoc)
            {
                loc++;
                if (loc == _locs.Length)
                    loc = 0;
            }
            _dFloor.animate("disco floor", 0, _framePos[loc] / 72f);
            // Only now can the new tile be scored.
            _squareTapped = false;
        }
    }

    /// <summary>
    /// Win finale after the dunk tween. It removes _pearl and the floor, replays "win" from the
    /// start at the origin, swaps in the win background and stops the spin sound. It then adds a
    /// confetti element with two more confetti elements attached to it at x -4 and 4.
    /// </summary>
    private void _getDunked(params object[] pParams)
    {
        _pearl.doDelete = _dFloor.doDelete = true;
        animation.pos.x = animation.pos.y = 0;
        _play("win", 0, 0f);
        animation.speed = 1f;
        _bgBackwall.doDelete = _bgPresents.doDelete = true;

        _bgBackwall = this.addElement(new Element(new object[]{
            "asset", "046_win",
            "scaleX", 0.667f, "scaleY", 0.375f
        }));
        _bgBackwall.sortingLayerName = "Background";
        RalnoTec.instance.sound.stopClip("spin");

        _confetti = this.addElement(new AnimatedElement(new object[]{
            "asset", "046_spongebob_game",
            "x", 0.5f,
            "y", -2f,
            "z", -0.1f
        }));
        _confetti.animate("confetti");
        _confetti.speed = 0.5f;
        _confetti.sortingLayerName = "Foreground";
        AnimatedElement _confetti2 = _confetti.addElement(new AnimatedElement(new object[]{
            "asset", "046_spongebob_game",
            "x", -4f,
            "z", -0.1f
            
        }));
        _confetti2.animate("confetti");
        _confetti2.speed = 0.5f;
        _confetti2 = null;
        _confetti2 = _confetti.addElement(new AnimatedElement(new object[]{
            "asset", "046_spongebob_game",
            "x", 4f,
            "z", -0.1f
        }));
        _confetti2.animate("confetti");
        _confetti2.speed = 0.5f;
        _confetti2 = null;
    }

    /// <summary>
    /// Completion callback for both voice clips. If the lip-flap loop is playing, it switches to
    /// "win_loop" at normal speed. During a dance, it replaces the voice clip with the plain clip
    /// of the same dance at the current normalized time, so the motion continues without a jump.
    /// </summary>
    private void stopFlapping(params object[] pParams)
    {
        if (_clip.Equals("win_loop_Lip Flap"))
        {
            _play("win_loop");
            animation.speed = 1f;
        }
        else if (_clip.Contains("dance"))
        {
            float animTime = animation.currentAnimatorStateInfo.normalizedTime;
            _play("dance_0" + whichDance, 0, animTime);
        }
    }

    /// <summary>
    /// Called when the lose voice line ends; the door was held at speed 0 in onFinish.
    /// </summary>
    private void _openDoor(params object[] pParams)
    {
        _door.speed = 3f;
    }

    /// <summary>
    /// After the door's "open" clip completes, plays the door sound, restarts the dancer and places
    /// both characters at y = VIEW_H / 1.4, mirrored in x, with _pearl playing "lose".
    /// </summary>
    private void onAnimationDoorEvent()
    {
        switch (_door.currentClip)
        {
            case "open":
                RalnoTec.instance.sound.playClip("sbmg_dothesponge_doorv1", 1f, true, false, false);
                animation.speed = 1f;
                animation.pos.x = ConstantsApp.VIEW_W / 6f;
                animation.pos.y = ConstantsApp.VIEW_H / 1.4f;

                _pearl.animate("lose");
                _pearl.pos.x = -ConstantsApp.VIEW_W / 6f;
                _pearl.pos.y = ConstantsApp.VIEW_H / 1.4f;
                break;
        }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "dance_01":
            case "dance_02":
            case "dance_03":
            case "dance_04":
            case "dance_05":
                break;

            case "dance_06":
                // Because of the post-increment, the fourth "dance_06" event (spinLoop 3) is the
                // first to pass. Setting danceFinished to false then blocks a second dunk, since
                // only _doDance sets it true again.
                if (spinLoop++ > 2 && danceFinished)
                {
                    // Drops the dancer to y -8 over 0.4 s, then runs _getDunked.
                    _tweener.tween(animation.pos, 0.4f, WMTweener.tweenDict(new object[] { "y", -8f }), true).onComplete(_getDunked);
                    danceFinished = false;
                    RalnoTec.instance.sound.playClip("arrow_hit_wood_05", 1f, true, false, false);
                }
                break;

            // After the one-shot "win" clip, loops a lip-flap clip at speed 1.5 until SB_084_EN
            // ends and stopFlapping switches to "win_loop".
            case "win":
                _play("win_loop_Lip Flap");
                animation.speed = 1.5f;
                RalnoTec.instance.sound.playClip("SB_084_EN", 1f, true, false, false).onComplete(stopFlapping);
                break;

            case "win_loop":
                // Ending "win_loop" tells the base game the end animation is done.
                endAnimComplete = true;
                break;

            case "lose":
                _animationEventCounter++;
                // After the increment, a value of 0 plays the slide sound and 1 marks the end
                // animation complete.
                switch (_animationEventCounter)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("sbmg_dothesponge_buttslidev1", 0.7f, true, false, false);
                        break;

                    case 1:
                        endAnimComplete = true;
                        break;
                }
                break;
        }
    }
}
