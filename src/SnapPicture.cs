using UnityEngine;

/*
Animation
- Spongebob bounds down the beach, photographer moves with him and snapping pictures occasionally

Gameplay
- Player must tap the screen multiple times to take a picture of Spongebob
*/

public class SnapPicture : Game
{
	// Here you can declare local variables for the game
	private int loseLoop		= 0;
	private int _tapsToWin		= 5;
	
	public SnapPicture()
	{
	}
	
	// This is called on game init, is ok to load sounds and images here
	public override void onInit()
	{
		animation = new AnimatedElement(new object[] {"asset", "RunFromWorm", "scale", 0.5f});
	}

	// This is the main game loop of the game, if you need to add a method to touch input you need add here.
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #038", "taps to win: "+_tapsToWin});

		base.onUpdate(dt);
	}
	
	// This method is called to finish this game and return to Workin' Cloud when the animation is done
	public override bool onFinish(bool won)
	{
		_play(won ? "Win" : "Lose");
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1.0f, true);
		_onGameCompleted(won);

		return won;
	}
	
	// This method is called on touch methods, normally on UP, so the touch don't go out of game area. :)
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			// Only touch-down events count, so each tap counts once regardless of release.
			if(pPhase.Equals(INPUT_PHASE.DOWN) == false)
			{
				return;
			}

			//Tap the touch to finish this code	
			if(--_tapsToWin <= 0)
			{
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish();
			}

			RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2", 1.0f, true);
		}
	}
	
	// This methos is called on any animation completed.
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "Win":			// call a finish from animation complete
			case "Lose":		// call a finish from animation complete
				// The result clip must complete four times before endAnimComplete is set.
				if(loseLoop++ > 2)
				{
					endAnimComplete = true;
				}
				break;

			default:
				break;
		}
	}
}
