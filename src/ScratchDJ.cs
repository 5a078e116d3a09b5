using UnityEngine;

/*
Animation
- Scratch Spinner image spins both directions

Gameplay
- On-screen, Squidward Quillbert loops a rap/beat style melody
- Player must drag the Scratch Spinner image left or right to "set the tempo"
- Lose - Squidward Quillbert plays a frustrated sounding melody
*/

public class ScratchDJ : Game
{
	// Here you can declare local variables for the game
	private int loseLoop		= 0;
	private int _movesToWin		= 150;
	
	public ScratchDJ()
	{
	}
	
	// This is called on game init, is ok to load sounds and images here
	public override void onInit()
	{
		animation = new AnimatedElement(new object[] {"asset", "ScratchDJ", "scale", 2.0f});
	}

	// This is the main game loop of the game, if you need to add a method to touch input you need add here.
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #077", "rubs to win: "+_movesToWin});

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
			// Only MOVE events with the pointer held down count as scratches. Hover moves,
			// releases and presses without movement are dropped.
			if((pPhase.Equals(INPUT_PHASE.MOVE) && pPointer.down == false) ||			// Mouse is only dragging,
				pPhase.Equals(INPUT_PHASE.UP) || 										// Up Event,
				(pPointer.down == true && pPhase.Equals(INPUT_PHASE.MOVE) == false))	// Down but notMove, no good...
			{
				return;
			}

			//Count the drag moves to finish this game
			if(--_movesToWin <= 0)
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
				// Post-increment with '>' means the result clip must complete four times before
				// the game reports it is done.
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
