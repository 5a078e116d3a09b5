/*
 * Runs a drawing mini-game: the player presses on a balloon and drags along the dotted line that
 * leads away from it, hitting every checkpoint on that line to release the balloon. onInit builds
 * one or two balloons, each with its own checkpoint array and a matching hit-flag array. onEvent
 * marks checkpoints, leaves trail dots and, when a line is done, tweens its balloon off to the
 * left. The tween's completion calls checkWin, which finishes the game only once every checkpoint
 * on every line is hit, and onFinish then swaps in the win or lose animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VDayHearts : Game
{
    private enum LineState
    {
        None,
        First,
        Second,
        Third
    }

    /// <summary>
    /// Starts as the balloon count: one, or two from difficulty 0.5 up. After onInit it is reset to
    /// 0 and reused as the count of unhit checkpoints on the line being drawn.
    /// </summary>
    private int _points = 1;
    /// <summary>
    /// Unhit checkpoints across all lines; reaching 0 is the win condition that checkWin tests.
    /// </summary>
    private int _allPoints;
    private int loseLoop = 0;
    /// <summary>
    /// Index of the last balloon pressed, used to pick the line in _lineSpots and _spotsActive; -1
    /// until a press first hits a balloon.
    /// </summary>
    private int _grabbed = -1;
    private int _turnsToWin;



    // Game Stuff
    private bool _drawing;
    /// <summary>
    /// Which balloon's line is being drawn. None blocks drawing, and it is set back to None when a
    /// line is finished.
    /// </summary>
    private LineState lState;

    private Element bg;
    private AnimatedElement _patrick;
    private Element _dottedLines;
    private AnimatedElement[] _balloons;
    private IList<Element> _dots;
    /// <summary>
    /// One rectangle is reused for every hit test: resized to 2 by 2 around a balloon on press, and
    /// to 0.5 by 0.5 around a checkpoint on drag.
    /// </summary>
    private WMRect _hitRect;
    /// <summary>
    /// Drives the balloon fly-away tweens; it is advanced only while the game is in the Play state.
    /// </summary>
    private WMTweener _tweener;

    /// <summary>
    /// One array of checkpoint positions per balloon, in world units, indexed the same as
    /// _balloons.
    /// </summary>
    private Vector3[][] _lineSpots;

    /// <summary>
    /// Parallel to _lineSpots: _spotsActive[i][j] becomes true once checkpoint j of line i is hit,
    /// so each checkpoint is counted only once.
    /// </summary>
    private bool[][] _spotsActive;

    private Vector3 _pointer;

    public VDayHearts()
    {
        _hitRect = new WMRect(0, 0, 5, 5);
        _tweener = new WMTweener();
        _dots = new List<Element>();
    }

    public override void dispose()
    {
        // Clearing _dots empties the list without flagging its elements for deletion; the ambience
        // clip stopped here is the one onInit starts.
        base.dispose();
        _dots.Clear();
        bg = null;
        _dots = null;
        _patrick = null;
        _hitRect = null;
        RalnoTec.instance.sound.stopClip("sea_ambience");
    }

    public override void onInit()
    {
        base.onInit();


        // Difficulty 0.5 or higher adds a second balloon, so _points becomes 2.
        if (_difficulty >= .5f)
        {
            _points++;
        }

        // _turnsToWin keeps the balloon count for the info readout and is never decremented.
        _turnsToWin = _points;
        _balloons = new AnimatedElement[_points];
        _lineSpots = new Vector3[_points][];
        _spotsActive = new bool[_points][];

        bg = addElement<Element>(new Element((object)"asset", "BG_Vday3", "z", 1));
        bg.sortingLayerName = "Background";

        animation = new AnimatedElement((object)"asset", "play", "x", -(ConstantsApp.VIEW_W - 1.5f), "y", 2f);
        _play("play_fish");

        float[] x = new float[_points];
        float[] y = new float[_points];

        // Difficulty 0 uses one 13-checkpoint line; exactly 0.5 or 1 uses two lines of 8 and 15
        // checkpoints. x and y hold the balloon start positions in the same order as _lineSpots.
        if (_difficulty == 0)
        {
            x = new float[] {3.4f};
            y = new float[] {-1.6f};
            _dottedLines = addElement<Element>(new Element((object)"asset", "easiest", "x", -0.15f, "y", 0.12f, "scaleX", 1.5f, "rotZ", -20));
            //FIRST CHECKED POINTS
            _lineSpots[0] = new Vector3[]
            {
                new Vector3(3.36f, -1.14f),
                new Vector3(2.68f, -0.89f),
                new Vector3(2.05f, -0.64f),
                new Vector3(1.48f, -0.44f),
                new Vector3(0.85f, -0.24f),
                new Vector3(0.31f, -0.02f),
                new Vector3(-0.31f, 0.2f),
                new Vector3(-0.9f, 0.41f),
                new Vector3(-1.5f, 0.63f),
                new Vector3(-2.04f, 0.79f),
                new Vector3(-2.5f, 0.99f),
                new Vector3(-3, 1.2f),
                new Vector3(-3.7f, 1.41f)
            };
            // Each hit-flag array must match its checkpoint array in length, since the drag loop
            // indexes both with the same i.
            _spotsActive[0] = new bool[13];
            // _allPoints starts at 13 here; in the two-line branch it starts at 8 + 15 = 23.
            _allPoints = _lineSpots[0].Length;
        }
        else if (_difficulty == 0.5f || _difficulty == 1)
        {
            x = new float[] {-2f, 1.7f};
            y = new float[] {-2f, -0.8f};
            _dottedLines = addElement<Element>(new Element((object)"asset", "easy", "x", -1f, "y", 0.5f));

            //FIRST CHECK POINTS
            _lineSpots[0] = new Vector3[]
            {
                new Vector3(-2.02f, -1.44f),
                new Vector3(-1.85f, -0.9f),
                new Vector3(-1.9f, -0.4f),
                new Vector3(-2.02f, 0.1f),
                new Vector3(-2.26f, 0.6f),
                new Vector3(-2.72f, 1.1f),
                new Vector3(-3.17f, 1.33f),
                new Vector3(-3.72f, 1.53f)
            };
            _spotsActive[0] = new bool[8];
            //SECOND CHECK POINTS
            _lineSpots[1] = new Vector3[]
            {
                new Vector3(1.63f, -0.24f),
                new Vector3(1.48f, 0.24f),
                new Vector3(1.24f, 0.69f),
                new Vector3(1f, 1.05f),
                new Vector3(0.76f, 1.41f),
                new Vector3(0.36f, 1.81f),
                new Vector3(-0.08f, 2.13f),
                new Vector3(-0.53f, 2.28f),
                new Vector3(-0.95f, 2.4f),
                new Vector3(-1.4f, 2.4f),
                new Vector3(-1.92f, 2.36f),
                new Vector3(-2.36f, 2.32f),
                new Vector3(-2.91f, 2.14f),
                new Vector3(-3.31f, 1.92f),
                new Vector3(-3.81f, 1.57f)
            };
            _spotsActive[1] = new bool[15];
            _allPoints = _lineSpots[0].Length + _lineSpots[1].Length;
        }

        _dottedLines.sortingLayerName = "Midground 3";

        // bLoop cycles 1, 2, 3, so balloon i plays play_balloon_0(i+1) for the first three
        // balloons. The release clip in onEvent builds the same number from _grabbed + 1.
        int bLoop = 1;
        for (int i = 0; i < _balloons.Length; i++)
        {
            _balloons[i] = addElement<AnimatedElement>(new AnimatedElement((object)"asset", "play"));
            _balloons[i].sortingLayerName = "Midground 2";
            _balloons[i].animate("play_balloon_0" + bLoop);
            _balloons[i].pos.x = x[i];
            _balloons[i].pos.y = y[i];
            bLoop++;
            if (bLoop > 3)
                bLoop = 1;
        }
        // From here on, _points means unhit checkpoints on the grabbed line; onEvent sets it on
        // each balloon press.
        _points = 0;

        RalnoTec.instance.sound.playClip("sea_ambience", .6f, true, true);
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new[]
        {
            "game #036",
            "turns to win: " + _turnsToWin
        });

        switch (_stateGame)
        {
            case StateGame.Play:
                // Tweens advance only during Play, so a fly-away tween, and the checkWin call at
                // its end, completes only while the game is still playing.
                _tweener.update(dt);
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // Balloons and the dotted line are removed in both outcomes. The dotted line may already
        // be flagged if the last line was completed.
        for (int i = 0; i < _balloons.Length; i++)
        {
            _balloons[i].doDelete = true;
        }

        if (_dottedLines != null)
            _dottedLines.doDelete = true;

        bg.renderable.scaleX = 0.7f;
        bg.renderable.scaleY = 0.7f;
        if (won)
        {
            // On a win, the main animation is replaced by the heart balloon sequence, and a second
            // win element plays the patrick clip.
            animation.doDelete = true;
            animation = new AnimatedElement((object) "asset", "win", "x", 0f, "y", 1.8f);
            _play("heart_balloon_initial");

            _patrick = addElement<AnimatedElement>(new AnimatedElement((object) "asset", "win", "x", 1.8f, "y", 1f));
            _patrick.animate("patrick");
        }
        else
        {
            // Only the loss path deletes trail dots here; the drag handler clears them each time a
            // line is completed.
            for (int i = 0; i < _dots.Count; i++)
            {
                _dots[i].doDelete = true;
            }

            _dots.Clear();
            animation.doDelete = true;
            animation = new AnimatedElement((object) "asset", "lose", "x", -2.3f, "y", 0.8f);
            _play("fish_2");

            RalnoTec.instance.sound.playClip("PA_031_EN", 2f);
        }

        if (won)
            RalnoTec.instance.sound.playClip("PA_032_EN");
        else
            RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking");

        _onGameCompleted(won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Only mouse-type input is handled; every other input type is ignored.
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
            return;

        switch (_stateGame)
        {
            case StateGame.Play:
                {
                    _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
                    // DOWN tests the balloons in order and grabs the first whose 2 by 2 box,
                    // centered on the balloon's current position, contains the pointer. _drawing
                    // is set even when no balloon is hit, and lState then keeps its previous
                    // value.
                    if (pPhase.Equals(INPUT_PHASE.DOWN))
                    {
                        for (int i = 0; i < _balloons.Length; i++)
                        {
                            _hitRect.width = 2;
                            _hitRect.height = 2;
                            _hitRect.x = _balloons[i].pos.x - _hitRect.width*.5f;
                            _hitRect.y = _balloons[i].pos.y - _hitRect.height*.5f;
                            Debug.Log("HIT RECT: " + _hitRect.x + ", " + _hitRect.y);
                            if (_hitRect.containsVector3(_pointer))
                            {
                                // Indexes 0, 1 and 2 map to First, Second and Third; any higher
                                // index maps to None, which blocks drawing for that balloon.
                                switch (i)
                                {
                                    case 0:
                                        lState = LineState.First;
                                        break;
                                    case 1:
                                        lState = LineState.Second;
                                        break;
                                    case 2:
                                        lState = LineState.Third;
                                        break;
                                    default:
                                        lState = LineState.None;
                                        break;
                                }
                                _grabbed = i;
                                // Regrabbing sets this count to the spots on the line not yet
                                // hit, so the release needs only the remaining unhit spots.
                                _points = 0;
                                // For example, pressing the 15-checkpoint balloon again after 4 of
                                // its checkpoints were hit sets _points to 11.
                                foreach (bool hit in _spotsActive[_grabbed])
                                    if (!hit) _points++;
                                break;
                            }
                        }
                        _drawing = true;
                    }
                    else if (pPhase.Equals(INPUT_PHASE.MOVE) && _drawing && !lState.Equals(LineState.None))
                    {
                        // On a drag, each unhit checkpoint whose 0.5 by 0.5 box contains the
                        // pointer counts once, lowering both the line's count and the total.
                        _hitRect.width = .5f;
                        _hitRect.height = .5f;
                        for (int i = 0; i < _lineSpots[_grabbed].Length; i++)
                        {
                            _hitRect.centerX = _lineSpots[_grabbed][i].x;
                            _hitRect.centerY = _lineSpots[_grabbed][i].y;
                            if (_hitRect.containsVector3(_pointer) && !_spotsActive[_grabbed][i])
                            {
                                _spotsActive[_grabbed][i] = true;
                                _points--;
                                _allPoints--;
                                // The line is complete when its own count reaches 0. The balloon
                                // switches to its _000 release clip and is tweened to x = -4.25
                                // over one second, with checkWin called when the tween ends.
                                if (_points <= 0)
                                {
                                    // id wraps 4 back to 1, matching the 1, 2, 3 cycle used when
                                    // the balloons were created.
                                    int id = _grabbed + 1;
                                    if (id > 3)
                                        id = 1;
                                    _balloons[_grabbed].animate("play_balloon_0" + id + "_000");
                                    _tweener.tween(_balloons[_grabbed].pos, 1f, WMTweener.tweenDict(new object[] { "x", -4.25f }), true).onComplete(checkWin);
                                    RalnoTec.instance.sound.playClip("nickjrholidayplatformer_sfx_wind1");
                                    for (int x = 0; x < _dots.Count; x++)
                                    {
                                        _dots[x].doDelete = true;
                                    }
                                    _dots.Clear();
                                    // Setting lState to None stops this drag from adding dots
                                    // until a balloon is pressed again.
                                    lState = LineState.None;
                                    // When the total also reaches 0, the win flag is set and the
                                    // dotted line is removed at once, but Finish waits for the
                                    // fly-away tween through checkWin.
                                    if (_allPoints <= 0)
                                    {
                                        RalnoTec.instance.setBool("bool_game_win", true);
                                        _dottedLines.doDelete = true;
                                    }
                                    // Returning here skips adding a dot for the move that
                                    // completed the line.
                                    return;
                                }
                            }
                        }
                        // Every other qualifying move, hit or not, leaves a half-scale StringDot
                        // at the pointer. The dots stay after release and are removed only when a
                        // line completes or the game is lost.
                        Element dot = addElement<Element>(new Element((object)"asset", "StringDot", "scale", .5f, "x", _pointer.x, "y", _pointer.y));
                        dot.sortingLayerName = "Midground 2";
                        _dots.Add(dot);
                    }
                    else if (pPhase.Equals(INPUT_PHASE.UP))
                    {
                        // Releasing only clears _drawing; the grabbed line and its hit flags are
                        // kept, so progress on a partly drawn line is not lost.
                        _drawing = false;
                    }
                }
                break;
        }
    }

    private void checkWin(params object[] pParams)
    {
        // With two balloons, the first fly-away tween ends while the other line still has unhit
        // checkpoints, so only the tween after the last completed line finishes the game.
        if (_allPoints <= 0)
        {
            Finish();
        }
    }

    public override void onAnimationEvent()
    {
        // A win chains heart_balloon_initial into heart_balloon and then marks the end animation
        // complete; a loss chains fish_2 into fish_3.
        switch (_clip)
        {
            case "heart_balloon_initial":
                _play("heart_balloon");
                break;
            case "heart_balloon":
                endAnimComplete = true;
                break;
            case "fish_2":
                _play("fish_3");
                break;
            case "fish_3":
                // loseLoop is compared before it is incremented, so the end is marked on the third
                // fish_3 event (values 0, 1, then 2 > 1).
                if (loseLoop++ > 1)
                {
                    endAnimComplete = true;
                }
                break;
        }
    }
}
