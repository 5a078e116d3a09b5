using System;
using UnityEngine;

/// <summary>
/// Base of every microgame. World adds it hidden, then calls setActive(true) and onInit() and pushes
/// secondsLeft each frame. The game runs Init (one frame) then Play; it ends through Finish(), which
/// a game calls itself or the base calls when secondsLeft runs out. World moves on once isFinished()
/// and endAnimComplete are both true.
/// </summary>
public class Game : Element
{
	public enum StateGame
	{
		None,
		Init,
		Play,
		Finished
	}

	protected StateGame _stateGame = StateGame.None;
	protected float _difficulty;					/* Session difficulty (0, 0.5 or 1), set before subclass constructors run */
	protected bool _isTilt;						/* The current game is played by tilting */
	protected bool _doTransition;					/* The game plays its own transition in _onTransition */
	protected string _clip;						/* Last clip started with _play */
	protected int _animationEventCounter = -1;		/* Events of the current clip; _play resets it to -1 */

	public bool endAnimComplete;					/* Set by the game when its end animation is done */
	public int score;

	private float _secondsLeft = float.MaxValue;	/* A game World does not time never times out */
	private float _secondsLeftAtFinish;
	private bool _completed;
	private bool[] _savedAutorotate;

	private AnimatedElement _animation;
	private AnimatedElement _transitionAnim;
	private Element _transitionText;

	public Game() : base()
	{
		_root.name = GetType().Name;
		_difficulty = SaveManager.instance.saveData.gameData.session.difficulty;
		GameInfo info = RalnoTec.instance.getObject("object_current_game") as GameInfo;
		_isTilt = info != null && info.mechanicString.StartsWith("Tilt");
	}

	public override void dispose()
	{
		_restoreOrientation();
		base.dispose();
		_animation = null;
		_transitionAnim = null;
		_transitionText = null;
	}

	public float secondsLeft
	{
		get { return _secondsLeft; }
		set { _secondsLeft = value; }
	}

	/// <summary>
	/// The main animation: setting it adds it as a child and sends its animation events to
	/// onAnimationEvent.
	/// </summary>
	public AnimatedElement animation
	{
		get { return _animation; }
		set
		{
			_animation = value;
			if (value != null)
			{
				addElement<AnimatedElement>(value);
				value.addCompleteDelegate(onAnimationEvent);
			}
		}
	}

	public AnimatedElement transitionAnim
	{
		get { return _transitionAnim; }
		set
		{
			_transitionAnim = value;
			if (value != null)
			{
				addElement<AnimatedElement>(value);
				value.addCompleteDelegate(onTransitionAnimationEvent);
			}
		}
	}

	public Element transitionText
	{
		get { return _transitionText; }
		set
		{
			_transitionText = value;
			if (value != null)
			{
				addElement<Element>(value);
			}
		}
	}

	public override void setActive(bool pActive)
	{
		base.setActive(pActive);
		if (pActive && _stateGame == StateGame.None)
		{
			_stateGame = StateGame.Init;
		}
	}

	public virtual void onInit()
	{
		_stateGame = StateGame.Init;
	}

	/// <summary>
	/// Nothing runs before the game is started. After the game's onUpdate the children update, Init
	/// turns to Play, and a game still playing when secondsLeft reaches 0 is finished.
	/// </summary>
	public override void update(float dt)
	{
		if (_stateGame == StateGame.None)
		{
			return;
		}

		onUpdate(dt);
		base.update(dt);

		if (_stateGame == StateGame.Init)
		{
			_stateGame = StateGame.Play;
		}
		else if (_stateGame == StateGame.Play && _secondsLeft <= 0f)
		{
			Finish();
		}

		// A game that never reported its result reports it once its end animation is done.
		if (_stateGame == StateGame.Finished && endAnimComplete && !_completed)
		{
			_onGameCompleted(RalnoTec.instance.getBool("bool_game_win"));
		}
	}

	public virtual void onUpdate(float dt)
	{
	}

	public virtual void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
	}

	public virtual void onAnimationEvent()
	{
	}

	public virtual void onTransitionAnimationEvent()
	{
	}

	public bool isFinished()
	{
		return _stateGame == StateGame.Finished;
	}

	/// <summary>
	/// Ends the game once: the result is the "bool_game_win" flag as it is now (games preset to a
	/// win survive the clock; the others lose). Later calls do nothing.
	/// </summary>
	public void Finish()
	{
		if (_stateGame == StateGame.Finished)
		{
			return;
		}

		_stateGame = StateGame.Finished;
		_secondsLeftAtFinish = _secondsLeft;
		onFinish(RalnoTec.instance.getBool("bool_game_win"));
	}

	public virtual bool onFinish(bool won)
	{
		_onTransition(won);
		return won;
	}

	/// <summary>
	/// pParams[0] is the win flag. Games play their end here and call this base, which reports the
	/// result.
	/// </summary>
	protected virtual void _onTransition(params object[] pParams)
	{
		_onGameCompleted(Convert.ToBoolean(pParams[0]));
	}

	/// <summary>
	/// Reports the result once: a win scores INT_BASE_SCORE plus up to as much again for the time
	/// left when the game finished (and the streak bonus on that); marks the GameInfo played/won,
	/// plays the sound set's win or lose phase, and dispatches event_game_end with "didWin".
	/// </summary>
	protected void _onGameCompleted(bool won)
	{
		if (_completed)
		{
			return;
		}
		_completed = true;

		SessionData session = SaveManager.instance.saveData.gameData.session;
		if (won)
		{
			float total = RalnoTec.instance.getFloat("float_current_game_seconds");
			float timeBonus = total > 0f ? Mathf.Clamp01((_secondsLeftAtFinish - 0.5f) / total) : 0f;
			score += ConstantsApp.INT_BASE_SCORE + (int)(ConstantsApp.INT_BASE_SCORE * timeBonus);
			session.scoreStreakBonus = (int)(score * session.streakMultiplier);
		}

		GameInfo info = RalnoTec.instance.getObject("object_current_game") as GameInfo;
		if (info != null)
		{
			info.wasPlayed = true;
			if (won)
			{
				info.wasWon = true;
			}
			World.gameSoundHandler.PlayPhase(won ? GameSoundHandler.GameSoundPhase.Win : GameSoundHandler.GameSoundPhase.Lose, info);
		}

		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(ConstantsApp.EVENT_GAME_END, "didWin", won));
	}

	/// <summary>
	/// Plays a clip on animation and remembers it in _clip for onAnimationEvent.
	/// </summary>
	protected void _play(string pClip)
	{
		_clip = pClip;
		_animationEventCounter = -1;
		_animation.animate(pClip);
	}

	protected void _play(string pClip, int pLayer, float pNormalizedTime)
	{
		_clip = pClip;
		_animationEventCounter = -1;
		_animation.animate(pClip, pLayer, pNormalizedTime);
	}

	protected void _playTransition(string pClip)
	{
		_transitionAnim.animate(pClip);
	}

	/// <summary>
	/// True when a world point lies on the pause button (ScreenPauseButton: centred at 0.85 VIEW_W,
	/// -0.75 VIEW_H; a 1.2-unit square is taken as its touch area).
	/// </summary>
	protected bool _isContainedByPause(Vector3 pPoint)
	{
		return Mathf.Abs(pPoint.x - ConstantsApp.VIEW_W * 0.85f) <= 0.6f && Mathf.Abs(pPoint.y + ConstantsApp.VIEW_H * 0.75f) <= 0.6f;
	}

	/// <summary>
	/// Tilt games lock the screen orientation while they run; dispose restores it.
	/// </summary>
	protected void _saveAndLockOrientation()
	{
		if (_savedAutorotate == null)
		{
			_savedAutorotate = new bool[] { Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown, Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight };
		}
		Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = false;
	}

	protected void _restoreOrientation()
	{
		if (_savedAutorotate == null)
		{
			return;
		}
		Screen.autorotateToPortrait = _savedAutorotate[0];
		Screen.autorotateToPortraitUpsideDown = _savedAutorotate[1];
		Screen.autorotateToLandscapeLeft = _savedAutorotate[2];
		Screen.autorotateToLandscapeRight = _savedAutorotate[3];
		_savedAutorotate = null;
	}

	public static UnityEngine.Object Instantiate(UnityEngine.Object pObject)
	{
		return UnityEngine.Object.Instantiate(pObject);
	}
}
