/*
 * Runs a minigame that counts upward-release swipe gestures, sets the win flag after five and
 * finishes. On finish it plays a win or lose clip with a crowd sound. After a few animation events
 * of that clip, it reports that the end animation is complete.
 */
using System;

public class GetSeaMonster : Game
{
	/// <summary>
	/// Remaining swipes; it is decremented on each qualifying gesture and shown as game info every
	/// frame.
	/// </summary>
	private int _tapsToWin = 5;

	/// <summary>
	/// Counts animation events of the Win or Lose clip.
	/// </summary>
	private int loseLoop;

	public GetSeaMonster()
	{
	}

	public override void onInit()
	{
		this.animation = new AnimatedElement(new object[]
		{
			"asset",
			"GetSeaMonster",
			"scale",
			0.5f
		});
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #065",
			"swipes to win: " + this._tapsToWin
		});
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		this._play((!won) ? "Lose" : "Win");
		RalnoTec.instance.sound.playClip((!won) ? "chrowdboosv1" : "crowd_cheerv1", 1f, true, false, false, 1f);
		base._onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// A gesture counts only for mouse input, in the release phase, and when the pointer
		// registered a swipe.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP))
		{
			return;
		}
		if (--this._tapsToWin <= 0)
		{
			RalnoTec.instance.setBool("bool_game_win", true);
			base.Finish();
		}
		RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2", 1f, true, false, false, 1f);
	}

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null && (clip == "Win" || clip == "Lose"))
		{
			// The post-increment returns for values 0, 1 and 2, so endAnimComplete is set on the
			// fourth event of the Win or Lose clip.
			if (this.loseLoop++ <= 2)
			{
				return;
			}
			this.endAnimComplete = true;
			return;
		}
	}
}
