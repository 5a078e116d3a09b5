using UnityEngine;

/// <summary>
/// Tilt mini-game: tilting turns the world either way; turning it far enough wins, and the clock
/// running out loses.
/// </summary>
public class TurnWorld : Game
{
	private float _turned;
	private float _turnToWin;
	private int loseLoop;

	public TurnWorld() : base()
	{
		// Half a turn at difficulty 0, a full turn at difficulty 1.
		_turnToWin = 180f + 180f * _difficulty;
	}

	public override void onInit()
	{
		_saveAndLockOrientation();
		animation = new AnimatedElement("asset", "TurnWorld", "scale", 0.5f);
		animation.sortingLayerName = "Midground 1";
		_play("Play");
		base.onInit();
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[] { "game #125", "turned: " + (int)_turned });

		switch (_stateGame)
		{
			case StateGame.Play:
				// A full sideways tilt turns the world 90 degrees a second.
				float turn = Input.acceleration.x * 90f * dt * Time.timeScale;
				animation.renderable.rotationZ += turn;
				_turned += Mathf.Abs(turn);
				if (_turned >= _turnToWin)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
				break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		_play(won ? "Win" : "Lose");
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
		_onGameCompleted(won);
		return won;
	}

	public override void onAnimationEvent()
	{
		switch (_clip)
		{
			case "Win":
			case "Lose":
				if (loseLoop++ > 2)
				{
					endAnimComplete = true;
				}
				break;
		}
	}
}
