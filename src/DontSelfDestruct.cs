
/// <summary>
/// Runs a game that is won by not touching the screen. The result starts as a win while a charge-up
/// sound loops, and any input records a loss and finishes. onFinish stops the loops and then sets
/// up either a win sequence or a lose sequence with a swapped background and two overlay clips.
/// Completions of the main clip step through the ending, and a completion count decides when the
/// end animation is complete.
/// </summary>
public class DontSelfDestruct : Game
{
	public override void dispose()
	{
		base.dispose();
		RalnoTec.instance.sound.stopClip("penguin_launch");
	}

	public override void onInit()
	{
		base.onInit();
		// The background comes from a shared loader and is drawn at half scale. The lose path
		// repeats these steps for its own background.
		this._bg = this.addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("DontSelfDestruct_game"));
		this._bg.renderable.scaleX *= 0.5f;
		this._bg.renderable.scaleY *= 0.5f;
		this._bg.sortingLayerName = "Background";
		this.animation = new AnimatedElement(new object[] { "asset", "082_DontSelfDestruct", "scale", 0.5f });
		this.animation.sortingLayerName = "Midground 3";
		this.animation.pos.y = -1f;
		this._play("play");
		this._winLoseAnim = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"082_DontSelfDestruct",
			"scale",
			1f,
			"x",
			0f,
			"y",
			0f
		}));
		this._winLoseAnim.sortingLayerName = "Midground 4";
		this._winLoseAnim.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this.OnAnimationEventWinLose));
		// Both overlays start hidden and become visible only in onFinish.
		this._winLoseAnim.renderable.visible = false;
		this._loseBGAnim = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"082_DontSelfDestruct",
			"scale",
			1.33f,
			"x",
			0f,
			"y",
			0f
		}));
		this._loseBGAnim.sortingLayerName = "Midground 5";
		this._loseBGAnim.renderable.visible = false;
		RalnoTec.instance.setBool("bool_game_win", true);
		RalnoTec.instance.sound.playClip("PA_071_EN", 1f, true, true, false, 1f);
		RalnoTec.instance.sound.playClip("detonator_charge_up_06_48k", 0.6f, true, true, false, 1f);
	}

	public void OnAnimationEventWinLose()
	{
		string currentClip = this._winLoseAnim.currentClip;
		if (currentClip == null)
		{
			return;
		}
		if (!(currentClip == "lose_explosion_CLOUD"))
		{
			return;
		}
		// Once the lose cloud finishes, both overlays are hidden again. A completed win_BG leaves
		// them visible.
		this._winLoseAnim.renderable.visible = false;
		this._loseBGAnim.renderable.visible = false;
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[] { "game #082" });
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		RalnoTec.instance.sound.stopClip("PA_071_EN");
		RalnoTec.instance.sound.stopClip("detonator_charge_up_06_48k");
		if (!won)
		{
			// On a loss the old background is deleted and replaced, the cloud overlay moves to
			// Midground 1 and the explosion background is shown.
			this._bg.doDelete = true;
			this._bg = this.addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("DontSelfDestruct_lose"));
			this._bg.renderable.scaleX *= 0.5f;
			this._bg.renderable.scaleY *= 0.5f;
			this._bg.sortingLayerName = "Background";
			this._winLoseAnim.sortingLayerName = "Midground 1";
			this.animation.pos.y = 0f;
			this._loseBGAnim.renderable.visible = true;
			this._loseBGAnim.render();
			this._loseBGAnim.animate("lose_explosion_BG_1");
			RalnoTec.instance.sound.playClip("PA_073_EN", 1f, true, false, false, 1f);
		}
		else
		{
			this.animation.pos.y = 2f;
			// One of two voice clips is picked by the sign of a random value between -1 and 1.
			RalnoTec.instance.sound.playClip((WMUtils.getRandom(-1f, 1f) > 0f) ? "PA_074_EN" : "PA_075_EN", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("SB_118_EN", 1f, true, false, false, 1f);
		}
		this._winLoseAnim.renderable.visible = true;
		this._winLoseAnim.render();
		this._winLoseAnim.animate((!won) ? "lose_explosion_CLOUD" : "win_BG");
		this._play((!won) ? "lose" : "win_Initial");
		RalnoTec.instance.sound.playClip((!won) ? "spongebob_wumboware_glassbreaking" : "crowdcheerv1", 0.2f, true, false, false, 1f);
		this._onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		RalnoTec.instance.setBool("bool_game_win", false);
		this.Finish();
		RalnoTec.instance.sound.playClip("penguin_launch", 1f, true, false, false, 1f);
	}

	private int loseLoop;

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null)
		{
			// win_Initial leads into win_Finish. Both endings share the post-incremented loseLoop:
			// win_Finish must complete 5 times, or lose 7 times, before the end animation is
			// marked complete.
			if (!(clip == "win_Initial"))
			{
				if (!(clip == "win_Finish"))
				{
					if (!(clip == "lose"))
					{
						return;
					}
					if (this.loseLoop++ > 5)
					{
						this.endAnimComplete = true;
					}
				}
				else if (this.loseLoop++ > 3)
				{
					this.endAnimComplete = true;
				}
			}
			else
			{
				this._play("win_Finish");
			}
		}
	}

	private Element _bg;

	private AnimatedElement _winLoseAnim;

	private AnimatedElement _loseBGAnim;
}
