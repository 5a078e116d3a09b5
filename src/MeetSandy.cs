/*
 * Runs a rapid-tapping minigame to pry open a clam. Each tap raises the tap count and the pitch of
 * a stretch sound, and sets the clam to opening. If no tap comes for a second, it starts closing,
 * and then it takes one tap back every 0.2 s. Every few taps the open stage moves up or down among
 * clips play1 to play5. The clam wins once the count reaches the target. Random grunt lines play
 * back to back until the game ends.
 */
using UnityEngine;

public class MeetSandy : Game
{
	private Clam_State cState;
	
    /// <summary>
    /// Current open stage, kept within 1 to 5.
    /// </summary>
    private int _index=1;
	private int _tapsToWin;
	private int _tapCount;
	private int _maxCount;	
	private int animCount;
	
	private float _endTimer;
	private float _tapTime;
	
	private float sPitch;
	
	private bool _changeAnim;
	
	private string[] sbClips;
	private string currentClip;
	
	
	
	public MeetSandy()
	{					
		// Example: difficulty 0 needs 32 taps, 0.5 needs 26, and anything above 0.5 needs 30.
		_maxCount = _difficulty <= 0.5f ? 32 - (int)(_difficulty * 12) : 30;
		_tapsToWin = _maxCount;
		_tapTime = 1f;
		cState = Clam_State.CLOSING;
		sPitch = 1;
		animCount = -1;
		
		sbClips = new string[]{"SB_041_1_EN","SB_041_2_EN","SB_041_3_EN","SB_041_4_EN","SB_041_5_EN","SB_041_6_EN","SB_041_7_EN","SB_041_8_EN","SB_041_9_EN"};
		currentClip = "SB_041_1_EN";
	}
	
	public override void dispose ()
	{
		base.dispose ();
		sbClips = null;
	}
	
	public override void onInit()
	{
		base.onInit();
		
		Element bg = addElement<Element>(new Element("asset","013_background"));
		bg.renderable.scaleX *= 0.66748047f;
		bg.renderable.scaleY *= 0.375f;
		bg.sortingLayerName = "Background";
		
		Element shadow = addElement<Element>(new Element("asset","013_shadow","y",3.33f, "scaleX",2.5f,"scaleY",1.75f));
		shadow.sortingLayerName = "Midground 5";
					
		animation = new AnimatedElement("asset","013_MeetSandy","y",ConstantsApp.VIEW_H);
		animation.sortingLayerName = "Midground 3";
		_play("play" + _index);
		
		
		// Each grunt's completion queues the next through playNextGrunt.
		RalnoTec.instance.sound.playClip(currentClip).onComplete(playNextGrunt);
		
	}
	
	public override void onUpdate(float dt)
	{
        RalnoTec.instance.setObject( "object_game_info", new string[]{"game speed: " + Time.timeScale, "taps to win: " + (_tapsToWin - _tapCount)} );
		switch (_stateGame)
		{
		case StateGame.Play:
			// Stage step size 6 - (int)(3 * difficulty): 6 at 0, 5 at 0.5, 3 at 1. _changeAnim
			// latches so the stage moves once while the count sits on a multiple, and it is
			// released when the count reaches one past a multiple.
			if(_tapCount % (6 - (int)(_difficulty * 3f)) == 0 && _tapCount > 0 && !_changeAnim)
			{
				switch(cState)
				{
				case Clam_State.OPENING:
					if(_index < 5)
					{
						_index ++;
					}
					break;
				case Clam_State.CLOSING:
					if(_index > 1)
					{
						_index --;
					}
					break;
				}
				
				_play("play" + _index);
				_changeAnim = true;
			}
			else if(_tapCount % (6 - (int)(_difficulty * 3f)) == 1)
			{
				_changeAnim = false;
			}
			
			// The count is checked against the target before closing can take a tap away this
			// frame.
			if(_tapCount >= _tapsToWin)
			{
				RalnoTec.instance.setBool("bool_game_win", true);
				Finish ();
			}
			switch(cState)
			{
			case Clam_State.OPENING:
				// After a tap, one scaled second without taps switches to closing, with the first
				// loss 0.21 s later.
				_tapTime -= dt * Time.timeScale;
				if(_tapTime <= 0)
				{
					_tapTime = 0.21f;
					cState = Clam_State.CLOSING;
				}
				break;
			case Clam_State.CLOSING:
				// While closing, each 0.2 s takes one tap and one pitch step away, down to zero
				// taps.
				if(_tapCount > 0)
				{
					_tapTime -= dt* Time.timeScale;
					if(_tapTime <= 0)
					{
						_tapTime = 0.2f;
						_tapCount --;
	                    sPitch -= (1f / (float)_maxCount);
					}
				}
				break;
			}
			break;
		case StateGame.Finished:
			if (_endTimer > 0)
			{
				// The end countdown uses unscaled dt, unlike the play timers.
				_endTimer -= dt;
				if (_endTimer <= 0)
				{
					endAnimComplete = true;
				}
			}
			break;
		}
		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won)
	{
		RalnoTec.instance.sound.stopClip(currentClip);
		if (won)
		{
			_endTimer = 3;	
			_play("win",0,0);
			RalnoTec.instance.sound.playClip("fanfare_winnerv1");	
			RalnoTec.instance.sound.playClip("Rubber_Stretchv3_justpop");
		}
		else
		{
			_endTimer = 3.5f;
			_play("lose",0,0);
			
			RalnoTec.instance.sound.playClip("Rubber_Stretchv2");
		}
		
		RalnoTec.instance.sound.playClip("SB_148_whoawhoa_1_EN");
		
		animation.speed = 1;
		
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(isFinished() || !pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
			return;
		
		// A tap restarts the idle timer, so steady tapping keeps the clam opening.
		_tapTime = 1;
		// Pitch rises 1/_maxCount per tap; with 32 taps, a full run adds 1.0 to the starting pitch
		// of 1.
		sPitch += (1f / (float)_maxCount);
		cState = Clam_State.OPENING;
		_tapCount ++;
		
		RalnoTec.instance.sound.playClip("Rubber_Stretchv2",0.55f,true,false,false,sPitch);
		
	}
	
	private void playNextGrunt(params object[] pParams)
	{
		// Stops the chain once the game has finished or is being deleted.
		if(!isFinished() && !doDelete)
		{
			int rand = WMUtils.getRandom(0,8);
			// If the random pick matches the line just played, the next index is used instead,
			// wrapping past 8 to 0, so no line plays twice in a row.
			if(currentClip.Equals(sbClips[rand]))
			{
				if(rand + 1 > 8)
				{
					rand = 0;
				}
				else
				{
					rand++;
				}
				currentClip = sbClips[rand];
			}
			else{
				currentClip = sbClips[rand];
					}
			
			RalnoTec.instance.sound.playClip(currentClip, 0.8f).onComplete(playNextGrunt);
			
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
		case "lose":
			// Completions of "lose" alternate between 0 and 1: the first plays the snap sound, and
			// the second switches to the burp clip.
			animCount ++;
			if(animCount > 1)
			{
				animCount = 0;
			}
			switch(animCount)
			{
			case 0:
				RalnoTec.instance.sound.playClip("clam_snaps_shutv1_louder");
				break;
			case 1:
				_play("lose_burp",0,0);
				break;
			}
			break;
		case "lose_burp":
			RalnoTec.instance.sound.playClip("burpv1");
			break;
		}
	}
	private enum Clam_State
	{
		OPENING,
		CLOSING
	}
}
