/*
 * Balancing minigame. The "play" clip's normalized time stands for the lean, with 0 fully left and
 * 1 fully right. onUpdate drives it by setting the animation speed to _tiltVelocity, which
 * integrates the device's x acceleration plus a random drift whose sign flips every _swapLimit
 * seconds. Reaching either end enters AlmostFalling, where the player has a short grace period to
 * push velocity back before the game finishes as a loss. bool_game_win is set true in onInit and
 * only a fall sets it false. After Finish, _onTransition runs either the win scene with _krabs or
 * the fall scene, and _timeToEnd counts down to endAnimComplete.
 */
using System;
using UnityEngine;

public class DontFall : Game
{
    private enum Direction
    {
        None,
        Left,
        Right
    }

    private enum VOState
    {
        Talking,
        Quiet
    }

    private enum FallState
    {
        None,
        Tilting,
        AlmostFalling,
        Fell
    }
    /// <summary>
    /// Cleared on the lose transition; only then can the growl in the Finished state play.
    /// </summary>
    private bool didWin = true;
    private bool _didGrowl;

    private Element _bg;
    private AnimatedElement _krabs;
    private AnimatedElement _pictures;

    /// <summary>
    /// Interval in seconds between flips of the random drift.
    /// </summary>
    private float _swapLimit;
    private float _swapTimer;
    /// <summary>
    /// Minimum gap between creak sounds; _soundTimer starts at 0.2 so the first check comes sooner.
    /// </summary>
    private float _soundLimit;
    private float _soundTimer;

    /// <summary>
    /// Last lean position read from the clip. It starts centered and is reused as the start time
    /// when Tilting resumes.
    /// </summary>
    private float _normalizedTime = 0.5f;
    /// <summary>
    /// Grace period in AlmostFalling. SetFallState(Tilting) resets it to 0.4 before play starts, so
    /// this initial value is replaced.
    /// </summary>
    private float _timeTillFall = 0.75f;
    /// <summary>
    /// Signed lean speed, used directly as the animation speed; a negative value plays the clip
    /// backward toward the left edge.
    /// </summary>
    private float _tiltVelocity;
    private float _prevVelocity;
    private float _randomVelocity;
    private float _randomRange;
    private float difScaler;

    private float _timeToEnd;

    private WMTweener _tweener;

    private Direction _direction;
    private FallState _state;

    /// <summary>
    /// Armed when the lean slows down, so a creak plays at a turnaround rather than continuously.
    /// </summary>
    private bool _shouldCreak = true;

    public DontFall()
    {
        // Harder rounds react more strongly: difScaler runs from 0.425 to 0.925, and the drift
        // magnitude _randomRange from 0.05 to 0.25.
        difScaler = 0.425f + 0.5f * _difficulty;
        // The drift flips 5 to 12 times over the remaining time. For example, 10 s left at
        // difficulty 1 gives 10 / 12 ≈ 0.83 s per flip.
        _swapLimit = RalnoTec.instance.getFloat("float_seconds_left") / (5f + 7f * _difficulty);
        _swapTimer = _swapLimit;
        _soundLimit = 2f;
        _soundTimer = 0.2f;

        _randomRange = 0.05f + 0.2f * _difficulty;

        _getNewRandomVelocity();
        _tweener = new WMTweener();
    }

    public override void dispose()
    {
        _tweener.dispose();
        RalnoTec.instance.sound.stopClip("KR_014_EN");

        _bg = null;
        _krabs = null;
        _pictures = null;
        base.dispose();
    }

    public override void onInit()
    {
        RalnoTec.instance.setBool("bool_game_win", true);

        _bg = this.addElement(new Element(new object[]{
            "asset", "011_MG_011_all",
            "scaleX", 0.68f, "scaleY", 0.375f,
            "x", 0f, "y", 0f
        }));
        _bg.sortingLayerName = "Background";

        _pictures = this.addElement(new AnimatedElement(new object[]{
            "asset", "011_DontFall",
            "x", 0.95f,
            "y", 0.25f
        }));
        _pictures.animate("Background");
        _pictures.sortingLayerName = "Default";

        animation = new AnimatedElement(new object[]
		{
			"asset", "011_DontFall",
			"scale", 0.85f,
			"y", 0.9f
		});
        animation.sortingLayerName = "Midground 1";

        // Entering Tilting here sets the 0.4 s grace period and starts "play" at the centered time
        // 0.5.
        SetFallState(FallState.Tilting);
        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] {
            "game #011"
        });

        switch (_stateGame)
        {
            case StateGame.Play:

                if (_state.Equals(FallState.AlmostFalling) || _state.Equals(FallState.Tilting))
                {
                    _prevVelocity = _tiltVelocity;
                    // Velocity integrates acceleration, so the lean keeps its momentum. A steady
                    // tilt of 0.2 with drift 0.05 at difScaler 0.925 adds about 0.23 per second.
                    _tiltVelocity += (UnityEngine.Input.acceleration.x + _randomVelocity) * dt * Time.timeScale * difScaler;

                    if (_state.Equals(FallState.Tilting))
                    {
                        animation.speed = _tiltVelocity;

                        // Velocity rising while still negative, or falling while still positive,
                        // means the lean is slowing, which re-arms the creak.
                        if (_prevVelocity < _tiltVelocity && _tiltVelocity < 0f)
                        {
                            _shouldCreak = true;
                        }
                        else if (_prevVelocity > _tiltVelocity && _tiltVelocity > 0f)
                        {
                            _shouldCreak = true;
                        }

                        _swapTimer -= UnityEngine.Time.timeScale * dt;
                        // A loop, so a frame longer than _swapLimit still uses up every elapsed
                        // interval.
                        while (_swapTimer <= 0f)
                        {
                            _swapTimer += _swapLimit;

                            _getNewRandomVelocity();
                        }

                        _normalizedTime = animation.currentAnimatorStateInfo.normalizedTime;

                        _soundTimer -= dt * Time.timeScale;
                        if (_soundTimer <= 0f)
                        {
                            // Plays the left or right creak depending on which half the lean is
                            // in, at most once per arming and once per _soundLimit seconds.
                            if (_normalizedTime < 0.51f && _shouldCreak)
                            {
                                RalnoTec.instance.sound.playClip("creak_left", 1f, true, false, false);
                                _shouldCreak = false;
                            }
                            else if (_normalizedTime >= 0.51f && _shouldCreak)
                            {
                                RalnoTec.instance.sound.playClip("creak_right", 1f, true, false, false);
                                _shouldCreak = false;
                            }

                            _soundTimer = _soundLimit;
                        }

                        // At either end of the clip the lean is at its limit, and AlmostFalling
                        // plays the wobble clip for that side.
                        if (_normalizedTime <= 0f)
                        {
                            _shouldCreak = false;
                            SetDirection(Direction.Left);
                            SetFallState(FallState.AlmostFalling);
                        }
                        else if (_normalizedTime >= 1f)
                        {
                            _shouldCreak = false;
                            SetDirection(Direction.Right);
                            SetFallState(FallState.AlmostFalling);
                        }
                    }
                    else if (_state.Equals(FallState.AlmostFalling))
                    {
                        // Velocity is still integrated here, so pushing back the other way before
                        // the timer runs out returns to Tilting; otherwise the round is lost.
                        _timeTillFall -= dt;
                        if (_timeTillFall > 0f)
                        {
                            if ((_tiltVelocity > 0f && _direction.Equals(Direction.Left))
                                || (_tiltVelocity < 0f && _direction.Equals(Direction.Right)))
                            {
                                SetFallState(FallState.Tilting);
                            }
                        }
                        else
                        {
                            RalnoTec.instance.setBool("bool_game_win", false);
                            Finish();
                        }
                    }
                }
                break;

            case StateGame.Finished:
                _tweener.update(dt);

                // Counts down the end scene: 4.2 s after a win, 3 s after a fall.
                if (_timeToEnd > 0f)
                {
                    _timeToEnd -= dt;

                    if (_timeToEnd <= 0f)
                    {
                        endAnimComplete = true;
                    }

                    else if(_timeToEnd >= 2f && (didWin == false) && !_didGrowl)
                    {
                        // With 3 s set on a loss, this runs while at least 2 s remain, and
                        // _didGrowl keeps it to a single growl.
                        _didGrowl = true;
                        RalnoTec.instance.sound.playClip("PA_088_grrr_EN", 1f, true, false, false);
                    }
                }
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        if (won)
        {
            // Only a win requests the transition here; on a loss _doTransition is left unchanged.
            _doTransition = true;
        }
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the result.
        bool won = System.Convert.ToBoolean(pParams[0]);
        if (won)
        {
            _timeToEnd = 4.2f;

            _krabs = this.addElement(new AnimatedElement(new object[]{
                "asset", "011_DontFall",
                "scale", 1.18f,
                "x", 0.45f,
                "y", 2.65f
            }));
            _krabs.sortingLayerName = "Midground 2";

            // Repositions the main character for the win scene; after 1.1 s,
            // _doEndGameInteractions starts the voice line for _krabs.
            animation.pos.x = -2.15f;
            animation.pos.y = 1f;
            animation.renderable.scaleX = animation.renderable.scaleY = 0.85f;
            _play("Win_Patrick");
            animation.speed = 1.25f;
            _tweener.timer(1.1f, 0).onComplete(_doEndGameInteractions);

            _krabs.animate("Win_Krabs");
        }
        else
        {
            // Fell uses the last _direction to pick the fall side.
            SetFallState(FallState.Fell);
            didWin = false;

            RalnoTec.instance.sound.playClip("chrowdboosv1", 0.6f, true, false, false);
            _timeToEnd = 3f;
        }
        base._onTransition(pParams);
    }

    public override void onAnimationEvent()
    {
    }

    private void _doEndGameInteractions(params object[] pParams)
    {
        // When the voice line ends, changeAnims returns _krabs to its plain "Win_Krabs" clip.
        RalnoTec.instance.sound.playClip("KR_014_EN", 1f, true, false, false).onComplete(changeAnims);

        _krabs.animate("Win_Krabs_VO");
        _krabs.speed = 1.2f;
    }

    /// <summary>
    /// Sets the drift to plus or minus _randomRange, with the sign taken from WMUtils.getRandom(0,
    /// 1).
    /// </summary>
    private void _getNewRandomVelocity()
    {
        int randomPos = WMUtils.getRandom(0, 1) == 0 ? -1 : 1;

        _randomVelocity = randomPos * _randomRange;
    }

    /// <summary>
    /// Returns early once _doDelete is set, so _krabs is not animated on a game marked for
    /// deletion.
    /// </summary>
    private void changeAnims(params object[] pParams)
    {
        if (_doDelete)
        {
            return;
        }

        _krabs.animate("Win_Krabs");
    }

    /// <summary>
    /// Only records the side; the switch has no per-side work.
    /// </summary>
    private void SetDirection(Direction pDirection)
	{
		_direction = pDirection;
		switch (_direction)
		{
			case Direction.Left:
				break;
			case Direction.None:
				break;
			case Direction.Right:
				break;
		}
	}

	/// <summary>
	/// Entering a state sets its clip. AlmostFalling plays the wobble clip for the side with a
	/// random whoa line (variants 4–5 on the left, 1–3 on the right). Fell places the character,
	/// mirrors it for the right side, and plays the fall clips and sounds. Tilting resets the grace
	/// period and resumes "play" at the last lean position.
	/// </summary>
	private void SetFallState(FallState pState)
	{
		_state = pState;
		UnityEngine.Debug.Log(pState);
		switch (_state)
		{
			case FallState.AlmostFalling:
				switch (_direction)
				{
					case Direction.Left:
						_play("play_left");
                        int talkLeft = WMUtils.getRandom(4, 5);
                        RalnoTec.instance.sound.playClip("PA_096_whoawhoa_" + talkLeft + "_EN", 0.8f, true, false, false);
                        break;
					case Direction.Right:
						_play("play_right");
                        int talkRight = WMUtils.getRandom(1, 3);
                        RalnoTec.instance.sound.playClip("PA_096_whoawhoa_" + talkRight + "_EN", 0.8f, true, false, false);
                        break;
				}
				animation.speed = 1;
				break;

			case FallState.Fell:
				switch (_direction)
				{
					case Direction.Left:
						animation.pos.x = -1.65f;
                        _play("LoseFRONT", 0, 0f);
                        break;
					case Direction.Right:
						animation.pos.x = 1.65f;
						// Mirrors the sprite horizontally for the right-side fall.
						animation.renderable.scaleX *= -1f;
						_play("LoseBACK", 0, 0f);
                        break;
				}
				animation.speed = 1;
				animation.pos.y = 1.4f;

				RalnoTec.instance.sound.playClip("011_pat_fall", 1f, true, false, false);
                RalnoTec.instance.sound.playClip("sfx_bubbles 2", 1f, true, false, false);

                _pictures.animate("Background_fall");
                break;

            case FallState.Tilting:
				_timeTillFall = 0.4f;
                // Resumes at the last read lean so the pose does not jump; speed follows the
                // current velocity.
                _play("play", 0, _normalizedTime);
                animation.speed = _tiltVelocity;
				break;
		}
	}
}
