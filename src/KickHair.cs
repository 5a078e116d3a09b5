/*
 * Counts swipes: each accepted swipe, on release, plays one kick cycle of the Play clip, and after
 * enough of them the round finishes as a win. The clip stays paused at speed 0 between swipes, and
 * onAnimationEvent decides at the end of each cycle whether to finish or pause again.
 */
using System;

public class KickHair : Game
{
	int _tapsToWin = 5;
    int loseLoop;

	Element _bg;

	
	
	public KickHair ():base()
	{
		
	}
	
	public override void onInit ()
	{
		// More swipes are needed at higher difficulty; 0.6 gives 3 + (int)2.4 = 5.
		_tapsToWin = 3 + (int)(4 * _difficulty);
		
		_bg = addElement<Element>(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("KickHair"));
		_bg.renderable.scaleX *= 0.5f;
		_bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";
		
		animation = new AnimatedElement (
			"asset", "075_KickHair",
            "scale", 0.5f,
            "x", 0f,
            "y", 1.1f
			);
		animation.sortingLayerName = "Midground 3";
		animation.speed = 0f;
		_play ("Play");
		
		base.onInit ();
	}
	
	public override void onUpdate (float dt)
	{
		RalnoTec.instance.setObject ("object_game_info", new String[] {
			"game #039",
			"swipes to win: " + _tapsToWin
		});
		
		base.onUpdate (dt);
	}
	
	public override bool onFinish (bool won)
	{
		// Resumes clip playback, which may still be paused from the last cycle, so the result clip
		// runs.
		animation.speed = 1f;
		if (!won) {
			_bg.doDelete = true;
			_bg = addElement<Element>(new Element(
				"asset", "flair_blue",
				"scaleX", 1.3349609f,
				"scaleY", 0.75f
				));
			_bg.sortingLayerName = "Background";
		}
			
		_play (won ? "Win" : "Lose");
			
		RalnoTec.instance.sound.playClip ((won ? "crowd_cheerv1" : "chrowdboosv1"), 1.0f, true,false,false,1.0f);
			
		_onGameCompleted (won);
			
		return won;
	}
		
		public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals (INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals (INPUT_PHASE.UP)) 
		{
			return;
		}
		
		// A swipe made while a kick cycle is still playing is ignored and does not count.
		if (this.animation.speed>0) {
			return;
		}
		
		
		// The last needed swipe sets the win flag, and the Play cycle it starts calls Finish at
		// its end.
		if (--_tapsToWin<=0) {
			animation.speed = 1f;
			RalnoTec.instance.setBool("bool_game_win",true);
		}
		else {
			animation.speed = 1f;
		}
		
		
		RalnoTec.instance.sound.playClip ("spongebob_wumboware_nosesqueak2", 1.0f, true,false,false,1.0f);
	}
	

	public override void onAnimationEvent ()
	{
		switch (_clip)
		{
		case "Play":
			// The counter starts at -1 and is incremented before the switch; it is set back to -1
			// when a round ends.
			_animationEventCounter++;
			
			// Events 0 and 1 play the two hit sounds.
			switch (_animationEventCounter)
			{
			case 0:
				RalnoTec.instance.sound.playClip ("hit", 1.0f, true,false,false,1.0f);
				break;
			case 1:
				RalnoTec.instance.sound.playClip ("hit_2", 1.0f, true,false,false,1.0f);
				break;
			// The third and later events end the cycle: finish if the win flag is set, otherwise
			// pause and wait for the next swipe.
			default:
				if (RalnoTec.instance.getBool ("bool_game_win"))
				{
					Finish ();
				} else
				{
					animation.speed = 0;
					_animationEventCounter = -1;
				}
				break;
			}
			break;
		case "Win":
			_play ("Win_loop");
			break;
		case "Win_loop":
		case "Lose":
			// The check sees 0 to 3, so the end is flagged on the fourth loop event.
			if (this.loseLoop++ > 2)
			{
				this.endAnimComplete = true;
			}
			break;
		}
	}
}
