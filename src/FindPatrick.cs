/*
 * Runs a tilt game in which the accelerometer moves a marker across the screen, and the player
 * wins by keeping it horizontally level with a fixed target long enough. Each Play frame onUpdate
 * moves and clamps the marker. Within 0.5 units in x it pulls the marker toward the target and
 * counts _catching down; otherwise it tweens the marker back to the origin and resets the count.
 * onFinish hides the marker and bills, enlarges the target and plays the result clip, and
 * onAnimationEvent ends the game after the second clip event.
 */
using System;
using UnityEngine;

public class FindPatrick : Game {

    //Elements
    private int loseLoop;
    private Element _mark;
    private AnimatedElement[] _money;

    //Variables
    private int _catching = 25;
    private int _caught = 2;
    private bool _found;

    public FindPatrick()
    {
    }

    public override void onInit()
    {
        addElement(new Element ( new object[] {
            "asset", "BG_ReelItIn",
            "scale", 0.5f
        })).sortingLayerName = "Background";

        animation = new AnimatedElement (new object[] {
            "asset", "081_FindPatrick_static",
            "x", -4,
            "y", 1.4f
        });
        animation.sortingLayerName = "Midground 2";

        _mark = addElement(new Element ( new object[] {
            "asset", "fishlures_5",
            "scale", 0.5f,
            "x", 0.45f,
            "y", 1
        }));
        _mark.sortingLayerName = "Midground 1";

        _money = new AnimatedElement[_caught];
        for (int i = 0; i < _caught; i ++)
        {
            _money[i] = addElement(new AnimatedElement ( new object[] {
                "asset", "ReelItIn",
                "scale", 0.5f
            }));
            _money[i].sortingLayerName = "Midground 1";
            _money[i].animate("Bill_Float");
            // Bills sit at x = 1, 2, … with a random row offset.
            _money[i].pos.x = i+1;
            _money[i].pos.y = World.random.Next(3)+1;
        }
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #081",
            "to catch: " + _caught,
            "catching: " + _catching
        });
        switch(_stateGame){
            case StateGame.Play:
                Debug.DrawLine(Vector3.zero, new Vector3(_mark.pos.x, _mark.pos.y), Color.red);
                // Tilt is scaled by 10 and dt, then the marker is clamped to ±VIEW_W and ±VIEW_H.
                _mark.pos.x += Input.acceleration.x*10*dt;
                _mark.pos.y += Input.acceleration.y*10*dt;

                if (_mark.pos.y > ConstantsApp.VIEW_H)
                {
                    _mark.pos.y = ConstantsApp.VIEW_H;
                }
                else if (_mark.pos.y < -ConstantsApp.VIEW_H)
                {
                    _mark.pos.y = -ConstantsApp.VIEW_H;
                }

                if (_mark.pos.x > ConstantsApp.VIEW_W)
                {
                    _mark.pos.x = ConstantsApp.VIEW_W;
                }
                else if(_mark.pos.x < -ConstantsApp.VIEW_W)
                {
                    _mark.pos.x = -ConstantsApp.VIEW_W;
                }

                _found = false;
                // Only horizontal distance is tested. The post-decrement check passes once
                // _catching is already below zero, so from 25 it takes 27 consecutive in-range
                // frames (25 down to -1) to win, and a single frame out of range resets the count.
                if (Math.Abs(_mark.pos.x - animation.pos.x) <= 0.5f)
                {
                    World.tween.tween(_mark.pos, 0.5f, WMTweener.tweenDict("x", animation.pos.x, "y", animation.pos.y), true, "ease");
                    if (_catching-- < 0)
                    {
                        RalnoTec.instance.setBool("bool_game_win",true);
                        Finish();
                    }    
                    _found = true;
                }
                if (!_found)
                {
                    World.tween.tween(_mark.pos, 0.5f, WMTweener.tweenDict("x", 0, "y", 0), true, "ease");
                    _catching = 25;
                }
                break;
            case StateGame.None:
                break;
        }

        base.onUpdate(dt);
    }
    /// <summary>
    /// Handles the result itself without calling base.onFinish and reports it through
    /// _onGameCompleted.
    /// </summary>
    public override bool onFinish(bool won)
    {
        _mark.renderable.visible = false;
        for (int i = 0; i < _money.Length; i ++)
        {
            _money[i].renderable.visible = false;
        }

        animation.pos.x = 0;
        animation.pos.y = 0;
        animation.renderable.scaleX *= 2;
        animation.renderable.scaleY *= 2;

        _play(won ? "Win" : "Lose");

        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1, true,false, false, 1f);

        _onGameCompleted(won);
        return won;
    }

    public override void onAnimationEvent()
    {
        switch(_clip)
        {
        case "Win":
        case "Lose":
            // Win and Lose share one counter, so the second event of either ends the game.
            loseLoop++;
            if (loseLoop > 1)
            {
                endAnimComplete = true;
            }
            break;
        }
    }
}
