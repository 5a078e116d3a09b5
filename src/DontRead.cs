
/// <summary>
/// Runs a game that is won by giving no input. onInit presets the result to a win, and any input
/// event records a loss and finishes at once. The completion of the Win or Lose clip marks the end
/// animation complete.
/// </summary>
public class DontRead : Game
{
	public DontRead() : base()
	{
	}

	public override void onInit()
	{
		this.addElement<Element>(new Element(new object[] { "asset", "OutsideBG", "z", 1 })).sortingLayerName = "Background";
		this.animation = new AnimatedElement(new object[]
		{
			"asset",
			"DontRead",
			"scale",
			0.5f,
			"x",
			6.6f,
			"y",
			3.75f
		});
		RalnoTec.instance.setBool("bool_game_win", true);
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[] { "game #018" });
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// On a win the score loses a share based on the seconds left divided by 8; for example,
		// 100 with 2 seconds left gives 75. A loss scores 0.
		this.score = ((!won) ? 0 : (this.score - (int)((float)this.score * RalnoTec.instance.getFloat("float_seconds_left") / 8f)));
		this._play(won ? "Win" : "Lose");
		RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking", 1f, true, false, false, 1f);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		RalnoTec.instance.setBool("bool_game_win", false);
		this.Finish();
		RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak", 1f, true, false, false, 1f);
	}

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null)
		{
			if (!(clip == "Win") && !(clip == "Lose"))
			{
				return;
			}
			this.endAnimComplete = true;
		}
	}
}
