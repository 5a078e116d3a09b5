/*
 * Runs a falling-bubble tapping minigame. Good and sour note bubbles start stacked above the view
 * and fall at speeds held in pos.z. Tapping a good bubble pops it, and each pop moves Patrick to a
 * smarter-looking stage. Tapping any bubble whose type is Bad loses. A good bubble that falls too
 * far turns sour, and once it drops further it counts as a miss, with too many misses also losing.
 * After Finish, Patrick's clip-complete callback walks through win or lose clips, and the last
 * clip sets endAnimComplete.
 */
using System;
using UnityEngine;

public class MatchTune : Game
{
	/// <summary>
	/// Cycles 1 to 3 to pick each bubble's note graphic.
	/// </summary>
	private int _notes=1;
	private int _goodBubbles;
	private int _badBubbles;
	
	private int _bubbleCheck;
	/// <summary>
	/// Good bubbles that turned sour and fell off the bottom unpopped.
	/// </summary>
	private int _missedNotes;
	/// <summary>
	/// Current Patrick stage, from 4 at the start down to 1 as bubbles are popped.
	/// </summary>
	private int _patNum;
	private float _endTimer;
	private bool _won;
	
	private BubbleNote[] _bubbles;
	
	private AnimatedElement _drool;
	private AnimatedElement _patrick;
	
	private  Element _bg;
	
	private string _patVoice;
	
	private WMRect _hitRect;
	private SineMod _noteRot;
	
	public MatchTune()
	{
		_bubbleCheck = 0;
		// Example: _difficulty 0.5 gives 2 sour bubbles and 8 good ones, for 10 in all at every
		// difficulty.
		_badBubbles = (int)(4.0f * _difficulty);
		_goodBubbles = 10 - _badBubbles; 
		
		_missedNotes = 0;
		
		_bubbles = new BubbleNote[_goodBubbles + _badBubbles];
		// Used here only to size the array; it is recounted from zero while onInit builds the good
		// bubbles.
		_goodBubbles = 0;
		_patNum = 4;
		
		_hitRect = new WMRect(0, 0, 1.5f, 1.5f);
		_noteRot = new SineMod();
		
		_patVoice = "PA_094_hihihi_1_EN";
	}
	
	public override void dispose ()
	{
		base.dispose ();
		for (int i = 0; i < _bubbles.Length; i++)
		{
			_bubbles[i].mark = null;
		}
		_bubbles = null;
		_hitRect = null;
		_drool = null;
		_noteRot = null;
		_bg = null;
		_patrick  = null;
	}
	
	public override void onInit ()
	{
		base.onInit();
		_bg = addElement<Element>(new Element("asset","015_BG_play_lose","scaleX",0.70f,"scaleY",0.4f,"z",1));
		_bg.sortingLayerName = "Background";
		
        
		animation =  new AnimatedElement("asset","015_MatchTune","scale",.75f,"x",ConstantsApp.VIEW_W - 2.0f,"y",ConstantsApp.VIEW_H - .6f);
		animation.sortingLayerName = "Midground 2";
		
		_play("SQ Play");
		
		_patrick = addElement<AnimatedElement>(new AnimatedElement("asset","015_Patrick","x",-4f,"y",3.5f));
		_patrick.addCompleteDelegate(_onAnimationPatrickEvent);
		_patrick.sortingLayerName = "Midground 2";
		_patrick.animate ("Pat_"+_patNum);
		
		// BubbleNote is a struct, so fields are set through the array element itself.
		for(int i=0; i < _bubbles.Length; i++)
		{
			if(_notes > 3)
			{
				_notes = 1;
			}
			
			// Sour bubbles take the odd indices until the sour count runs out. With 2 sour,
			// indices 1 and 3 are sour and the rest are good.
			if(_badBubbles > 0 && i % 2 == 1)
			{
				_bubbles[i].mark = addElement<Element>(new Element("asset","bubblenote" + _notes + "_sour","scale",.5f));
				_bubbles[i].mark.sortingLayerName = "Midground 1";
				
				WMUtils.getRandom(-ConstantsApp.VIEW_W + 1, 0);
				_bubbles[i].mark.pos.x = WMUtils.getRandom(-2.5f,ConstantsApp.VIEW_W - 3);
				// Each bubble starts 1.5 units higher than the one before, so they enter the view
				// in index order.
				_bubbles[i].mark.pos.y = ConstantsApp.VIEW_H + 1.5f*i;
				// pos.z is used as fall speed in UpdateBubbles, not as depth. At difficulty 0.5,
				// sour bubbles fall at 2.25 and good ones at 3.75, times 1.1 units per scaled
				// second.
				_bubbles[i].mark.pos.z = 1.5f+1.5f*_difficulty;
				_bubbles[i].wasBad = true;
			       _bubbles[i].type = BubbleType.Bad;
				
				_badBubbles--;
			}
			else
			{
				_bubbles[i].mark = addElement<Element>(new Element("asset","bubblenote" + _notes,"scale",.5f));
				_bubbles[i].mark.sortingLayerName = "Midground 1";

				_bubbles[i].mark.pos.x = WMUtils.getRandom(-2.5f,ConstantsApp.VIEW_W - 3);
				_bubbles[i].mark.pos.y = ConstantsApp.VIEW_H + 1.5f*i;
				_bubbles[i].mark.pos.z =  2+3.5f*_difficulty;
				_bubbles[i].wasBad = false;
                _bubbles[i].type = BubbleType.Good;
				_goodBubbles++;
			}
			
			_notes++;
			
			if(_bubbleCheck <= _bubbles.Length - 3)
			{
				_bubbleCheck ++;
			}
			else
			{
				_bubbleCheck = _bubbles.Length - 3;
			}
			
			_bubbles[i].wasHit = false;
		}
		_noteRot.doWave (0.005f,Mathf.PI * 0.5f,0.1f * Mathf.PI);
		
		RalnoTec.instance.sound.playClip(_patVoice, 0.8f);
		
	}
	
	public override void onUpdate (float dt)
	{
		
		switch (_stateGame)
		{
			case StateGame.Play:
				UpdateBubbles(dt);
				
				// Miss limit 5 - (int)(4 * difficulty): 5 at difficulty 0, 3 at 0.5, 1 at 1.
				if(_missedNotes >= 5 - (int)(_difficulty * 4f))
				{
					RalnoTec.instance.setBool("bool_game_win", false);
					Finish ();
				}
				// Win when every good bubble is accounted for; otherwise Patrick's stage clip is
				// requested again each frame.
				if(_goodBubbles <= 0)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish ();
				}
				else if(_goodBubbles > 0)
				{
					_patrick.animate ("Pat_" + _patNum);
				}
				break;
			case StateGame.Finished:
				// Bubbles keep falling after the game ends.
				UpdateBubbles(dt);
				break;
		}
		
		base.onUpdate (dt);
	}
	
	private void UpdateBubbles(float dt)
	{
		for(int i = 0; i < _bubbles.Length; i++)
		{
			_bubbles[i].mark.pos.y -= dt * Time.timeScale * 1.1f * _bubbles[i].mark.pos.z;
			// Past this line, an unpopped good bubble is replaced in place by a smaller sour
			// version. rand maps the index to note 1 to 3 (index 4 gives 2), and its faster z of 4
			// plus difficulty makes it drop away quickly.
			if(_bubbles[i].mark.pos.y < -ConstantsApp.VIEW_H / 1.3f && !_bubbles[i].wasHit)
			{
				if(_bubbles[i].type.Equals(BubbleType.Good))
				{
					
					int rand = 0;
					
					if(i < 3)
					{
						rand = i + 1;
					}
					else if(i < 6)
					{
						rand = i - 2;
					}
					else if(i < 9)
					{
						rand = i - 5;
					}
					else if(i < 12)
					{
						rand = i - 8;
					}
					WMPoint pWp = _bubbles[i].mark.pos;
					_bubbles[i].mark.doDelete = true;
					_bubbles[i].mark = addElement<Element>(new Element("asset","bubblenote" + rand + "_sour","scale",.35f));
					_bubbles[i].mark.sortingLayerName = "Midground 1";
					_bubbles[i].mark.pos.toPoint(pWp);
					_bubbles[i].mark.pos.z = 4+1*_difficulty;
					_bubbles[i].type = BubbleType.Bad;
					RalnoTec.instance.sound.playClip("spongebob_wumboware_fart");
				}
				
				// wasBad is false only for bubbles created good, so this counts only turned-sour
				// bubbles. Setting wasHit makes each miss count once. At difficulty 0 a miss also
				// lowers the good count, so the game can still end in a win.
				if(_bubbles[i].mark.pos.y < -ConstantsApp.VIEW_H - 1f && !_bubbles[i].wasHit && !_bubbles[i].wasBad && _bubbles[i].type.Equals(BubbleType.Bad))
				{
                     
					_missedNotes++;
					
					_bubbles[i].wasHit = true;
					if(_difficulty == 0)
					{
						_goodBubbles --;
					}
				}
			}
		}
	}
	
	public override bool onFinish (bool won)
	{		
	
		if(!won)
		{
			// Only a loss requests the transition. _won is kept for Patrick's clip-complete
			// callback.
			_doTransition = true;
		}
		_won = won;
		return base.onFinish (won);
	}
	
	protected override void _onTransition (params object[] pParams)
	{
		// The first parameter is the outcome.
		bool pWon = Convert.ToBoolean(pParams[0]);
		
		
		if(pWon)
		{
			RalnoTec.instance.sound.playClip("crowd_cheerv1",0.5f);
		}
		else
		{
			// On a loss every bubble is hidden and marked hit, so UpdateBubbles no longer turns
			// them sour or counts misses.
			for(int i = 0; i < _bubbles.Length; i++)
			{
				_bubbles[i].mark.renderable.visible = false;
				_bubbles[i].wasHit = true;
			}
		}
		
		_endTimer = 3.5f; 
		
		base._onTransition (pParams);
	}
	
	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
			return;
		
		Vector3 point = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		for(int i=0; i < _bubbles.Length; i++)
		{
			// The 1.5 by 1.5 hit box is centered on each bubble in index order; the first match
			// decides the tap.
			_hitRect.centerX = _bubbles[i].mark.pos.x;
			_hitRect.centerY = _bubbles[i].mark.pos.y;
			if(_hitRect.containsVector3(point) && !_bubbles[i].wasHit && _bubbles[i].type.Equals(BubbleType.Good))
			{
				WMPoint pWp = _bubbles[i].mark.pos;
				
				_bubbles[i].mark.doDelete = true;
				// The popped bubble is swapped for an animated pop at the same point. It keeps
				// type Good and wasHit true, so it can't be tapped again or count as a miss.
				_bubbles[i].mark = addElement<AnimatedElement>(new AnimatedElement("asset","015_MatchTune","scale",.35f));
				_bubbles[i].mark.sortingLayerName = "Midground 1";
				
				_bubbles[i].mark.pos.toPoint(pWp);
				
				_bubbles[i].mark.pos.z = 3;
				_bubbles[i].wasHit = true;
                ((AnimatedElement)_bubbles[i].mark).animate("Bubble Pop");
				
				RalnoTec.instance.sound.playClip("Clarinet_0"+ WMUtils.getRandom(1,8));
				
				_goodBubbles --;
				
				// Stage thresholds depend on difficulty. At difficulty 0, with 10 good bubbles,
				// popping down to 7 left gives stage 3, 4 left gives stage 2, and 1 left gives
				// stage 1 with a new laughing voice.
				if((_goodBubbles == 7 && _difficulty == 0) || (_goodBubbles == 6 && _difficulty == 0.5f) || (_goodBubbles == 4 && _difficulty == 1))
				{
                    _patNum = 3;
				}
				else if((_goodBubbles == 4 && _difficulty == 0) || (_goodBubbles == 4 && _difficulty == 0.5f) || (_goodBubbles == 2 && _difficulty == 1))
				{
                    _patNum = 2;
				}
				else if((_goodBubbles == 1 && _difficulty == 0) || (_goodBubbles == 2 && _difficulty == 0.5f) || (_goodBubbles == 1 && _difficulty == 1))
				{
					RalnoTec.instance.sound.stopClip(_patVoice);
					_patVoice = ("PA_086_hahahahaha_" + WMUtils.getRandom(1,3) + "_EN");
					RalnoTec.instance.sound.playClip(_patVoice, 0.8f);
					
                    _patNum = 1;
				}
					
				return;
				
			}
			else if(_hitRect.containsVector3(point) && _bubbles[i].type.Equals(BubbleType.Bad))
			{
				RalnoTec.instance.setBool("bool_game_win", false);
				Finish ();
				
				RalnoTec.instance.sound.playClip("spongebob_wumboware_fart");
				return;
			}
	        
		}
	}
	
	public override void onAnimationEvent()
	{
		switch (_clip)
		{
		case "New SQ Win":
		case "New SQ Lose":
			endAnimComplete = true;
			RalnoTec.instance.sound.stopClip("snore_loop");
			break;
		}	
	}
	
	/// <summary>
	/// Runs when a Patrick clip ends. During play, nothing changes here; after the game ends, a win
	/// at stage 1 goes to the win clips, and any other ending steps up one stage per completion to
	/// Pat_6. Stages 2 to 5 pass the current normalized time so the next clip continues from the
	/// same point.
	/// </summary>
	void _onAnimationPatrickEvent()
	{
		switch(_patrick.currentClip)
		{
		case "Pat_1":
			if(isFinished())
			{
				if(_won)
				{
					_patrick.animate ("Pat_Win_start");
				}
				else
					_patrick.animate ("Pat_2",0 , _patrick.currentAnimatorStateInfo.normalizedTime);
			}
			break;
		case "Pat_2":
			if(isFinished())
			{
					_patrick.animate ("Pat_3",0,_patrick.currentAnimatorStateInfo.normalizedTime);
			}
			break;
		case "Pat_3":
			if(isFinished())
			{
					_patrick.animate ("Pat_4",0,_patrick.currentAnimatorStateInfo.normalizedTime);
			}
			break;
		case "Pat_4":
			if(isFinished())
			{
					_patrick.animate ("Pat_5",0, _patrick.currentAnimatorStateInfo.normalizedTime);
			}
			break;
		case "Pat_5":
			if(isFinished())
			{
					_patrick.animate ("Pat_6",0,0.5f);
			}
			break;
		// The final lose stage starts the drool overlay and a "duh" voice, then plays the clip
		// whose end sets endAnimComplete.
		case "Pat_6":
			if(isFinished())
			{
				RalnoTec.instance.sound.stopClip(_patVoice);
				_patrick.animate ("Pat_Lose_loop");
				_drool = addElement<AnimatedElement>(new AnimatedElement("asset","015_Patrick","y",3.8f));
				_drool.sortingLayerName = "Foreground";
				_drool.animate("drool ocean");
				_patVoice = ("PA_089_duh_" + WMUtils.getRandom(2,4) + "_EN");
				RalnoTec.instance.sound.playClip(_patVoice);
				
				_play ("New SQ Lose");
			}
			
			
			break;
			
		// The win clips chain: start, then loop with snoring, then Squidward's win clip.
		case "Pat_Win_start":
			RalnoTec.instance.sound.stopClip(_patVoice);
			RalnoTec.instance.sound.playClip("snore_loop");
			_patrick.animate("Pat_Win_loop");
			break;
		case "Pat_Win_loop":
			_play ("New SQ Win");
			break;
		}
	}
	
	/// <summary>
	/// wasBad stores the type a bubble was created with; type changes when a good bubble turns
	/// sour.
	/// </summary>
	private struct BubbleNote
	{
		public Element mark;
		public bool wasHit;
		public bool wasBad;
		public BubbleType type;
	}
	
	private enum BubbleType
	{
		None,
		Bad,
		Good
	}
}
