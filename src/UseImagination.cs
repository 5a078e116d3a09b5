/// <summary>
/// Tap mini-game: each tap grows the imagined rainbow; enough taps before the clock runs out win.
/// </summary>
public class UseImagination : Game
{
	/// <summary>
	/// Taps still needed. Each accepted tap counts this down.
	/// </summary>
	private int _tapsToWin;
	private int loseLoop;

	public UseImagination() : base()
	{
		// 8 taps at difficulty 0, 16 at difficulty 1.
		_tapsToWin = 8 + (int)(8 * _difficulty);
	}

	public override void onInit()
	{
		animation = new AnimatedElement("asset", "UseImagination", "scale", 0.5f);
		animation.sortingLayerName = "Midground 1";
		_play("Play");
		base.onInit();
	}

	public override void onUpdate(float dt)
	{
		// Shows the remaining count, because _tapsToWin falls with each tap.
		RalnoTec.instance.setObject("object_game_info", new string[] { "game #126", "taps to win: " + _tapsToWin });
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		_play(won ? "Win" : "Lose");
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
		_onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only mouse presses during Play count, so taps during the Win or Lose clip are ignored.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN) || _stateGame != StateGame.Play)
		{
			return;
		}

		RalnoTec.instance.sound.playClip("boingv1", 1f, true, false, false, 1f);
		// The count drops before the test. At difficulty 0, the eighth tap takes it from 1 to 0
		// and wins.
		if (--_tapsToWin <= 0)
		{
			RalnoTec.instance.setBool("bool_game_win", true);
			Finish();
		}
	}

	public override void onAnimationEvent()
	{
		switch (_clip)
		{
			case "Win":
			case "Lose":
				// The test compares the old value, so the fourth Win or Lose event (loseLoop 3) is
				// the first to set endAnimComplete.
				if (loseLoop++ > 2)
				{
					endAnimComplete = true;
				}
				break;
		}
	}
}
