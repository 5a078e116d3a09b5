/*
 * Runs a game in which two markers fall from above the view, and each must be hit by a swipe
 * before it drops below the bottom. While playing, onUpdate moves the markers down and finishes
 * the game when one falls out. onEvent hit-tests the start point of each released swipe and
 * records a win when no markers are left. onFinish puts in the result clip, and its completions
 * are counted before the end animation is marked complete.
 */
using System;
using UnityEngine;

public class DontTouchHooks : Game
{
	public override void onInit()
	{
		this.addElement<Element>(new Element(new object[] { "asset", "BG_ScareFishChild", "scale", 0.5f })).sortingLayerName = "Background";
		this.animation = new AnimatedElement(new object[]
		{
			"asset",
			"RideTheHooks_Hook",
			"scale",
			0.5f
		});
		this._play("idle");
		this._spongebob = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"RideTheHooks_Spongebob",
			"scale",
			0.7f,
			"x",
			2f
		}));
		this._spongebob.sortingLayerName = "Midground 2";
		this._spongebob.animate("idle_play");
		this._patrick = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
		{
			"asset",
			"RideTheHooks_Patrick",
			"scale",
			0.7f,
			"x",
			-2f
		}));
		this._patrick.sortingLayerName = "Midground 2";
		this._patrick.animate("idle_play");
		// _chars sets how many markers there are. They are spaced two units apart starting at x =
		// -1, so the two markers sit at -1 and 1, and the first is mirrored.
		this._marks = new Element[this._chars];
		for (int i = 0; i < this._marks.Length; i++)
		{
			this._marks[i] = this.addElement<Element>(new Element(new object[]
			{
				"asset",
				"MiniGameMarker",
				"scale",
				0.3f,
				"y",
				ConstantsApp.VIEW_H,
				"x",
				-1f + (float)i * 2f
			}));
			this._marks[i].sortingLayerName = "Midground 1";
		}
		this._marks[0].renderable.scaleX = -this._marks[0].renderable.scaleX;
	}

	private Element[] _marks;
	private AnimatedElement _spongebob;
	private AnimatedElement _patrick;
	private int _chars = 2;

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]
		{
			"game #009",
			"jumped: " + this._chars
		});
		if (this._stateGame == Game.StateGame.Play)
		{
			for (int i = 0; i < this._marks.Length; i++)
			{
				// Markers fall 1.1 units per second, scaled by the time scale.
				this._marks[i].pos.y -= dt * Time.timeScale * 1.1f;
				if (this._marks[i].pos.y < -ConstantsApp.VIEW_H)
				{
					this.Finish();
				}
			}
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// The result clips come from a different asset, so a new main clip replaces the hook
		// animation.
		this.animation = new AnimatedElement(new object[]
		{
			"asset",
			"DontTouchHooks",
			"scale",
			0.5f
		});
		this._play((!won) ? "Lose" : "Win");
		RalnoTec.instance.sound.playClip((!won) ? "chrowdboosv1" : "crowd_cheerv1", 1f, true, false, false, 1f);
		this._onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP))
		{
			return;
		}
		// The hit test places the swipe's start point, in world space at the root's depth, against
		// a 0.5 by 1 rectangle centred on each marker.
		Vector3 origin = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, this._rootTransform.position.z);
		WMRect hitRect = new WMRect(0f, 0f, 0f, 0f);
		hitRect.width = 0.5f;
		hitRect.height = 1f;
		for (int i = 0; i < this._marks.Length; i++)
		{
			hitRect.x = this._marks[i].pos.x - hitRect.width * 0.5f;
			hitRect.y = this._marks[i].pos.y - hitRect.height * 0.5f;
			if (hitRect.containsVector3(origin))
			{
				this._marks[i].renderable.visible = false;
				// A marker that is hit is hidden and moved two view widths to the left, out of
				// reach of swipes inside the view.
				this._marks[i].pos.x = -ConstantsApp.VIEW_W * 2f;
				this._chars--;
				if (this._chars <= 0)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					this.Finish();
					break;
				}
				RalnoTec.instance.sound.playClip("Rubber_Stretchv2", 1f, true, false, false, 1f);
			}
		}
	}

	private int loseLoop;

	public override void onAnimationEvent()
	{
		string clip = this._clip;
		if (clip != null)
		{
			if (!(clip == "Win") && !(clip == "Lose"))
			{
				return;
			}
			// Because the counter is post-incremented, the end animation is marked complete on the
			// fourth completion of Win or Lose.
			if (this.loseLoop++ > 2)
			{
				this.endAnimComplete = true;
			}
		}
	}
}
