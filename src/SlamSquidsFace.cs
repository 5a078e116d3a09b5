using UnityEngine;

/**
 Animation
Squidward Quillbert head is hidden on the middle of the screen.
Slam SpongeBob by swiping left
Squidwards head occasionally shows up on-screen with the following animations:
- Snoring for up to 2 seconds before returning to the hidden state
- Kissing the camera for up to 1 second, which triggers the transition to the game win animation
        
Full screen win animation
*/

public class SlamSquidsFace : Game
{
	private int _numberHeads	= 6;
	private int _swipesToWin	= 0;
	private int _randomWinFace	= 0;
	private bool _slamReady		= true;
	
	private int _shakes			= 0;
	
	private Element _bg;
	private AnimatedElement _squidward;
	private AnimatedElement _slamEffect;

	private float _endTimer = 3.0f;
	private float _flipTimer;
	private float _flipLimit = 0.25f;
	private bool _flipReady;
	
	private float _headTimer;
	private float _headLimit;
	private bool _headReady;
	
	private string[] _headAssets;	// Array(Index) of Squidward's faces
	private int _headIndex;
		
	public SlamSquidsFace()
	{
		// Cast truncates. Difficulty 0.5 gives 6+2 = 8 heads, and difficulty 1 gives 10.
		_numberHeads += (int)(_difficulty*4.0f); // More Heads if more difficult

		_flipTimer		= _flipLimit;
		// Seconds the winning head stays up. This is 1.0 on easy and 0.75 at difficulty 1.
		_headLimit		= 1.0f-(_difficulty*0.25f); // Timer limit if more difficult
		_headTimer		= _headLimit;

		_randomWinFace	= WMUtils.getRandom(2, 7);	// Win head index will be between 2 and 6 (max)
	}

	/*
	* Dispose objects / clean memory
	*/
	public override void dispose()
	{
		base.dispose();
		
		_headAssets = null;
		
		_bg				= null;
		_squidward		= null;
		_slamEffect			= null;
	}
	
	/*
	* We need to init all objects to use in this game
	*/
	public override void onInit()
	{
		RalnoTec.instance.setBool("bool_game_win", false);

		_bg				= addElement(new Element(new object[] {"asset", "040_MG_040_play", "scaleX", 0.68f, "scaleY", 0.375f, "x", 0f, "y", 0f}));
		_bg.sortingLayerName = "Background";

		_squidward		= addElement(new AnimatedElement(new object[] {"asset", "040_SlamSquidsFace", "x", ConstantsApp.VIEW_W-7.8f , "y", 1.68f}));
		_squidward.sortingLayerName = "Midground 3";

		_slamEffect		= addElement(new AnimatedElement(new object[] {"asset", "Mini_Effects", "x", ConstantsApp.VIEW_W-7.8f , "rotZ", 90f}));
		_slamEffect.sortingLayerName = "Midground 2";
		_slamEffect.animate("slam_effect");
		_slamEffect.speed = 0.75f;

		animation		= new AnimatedElement(new object[] {"asset", "040_SlamSquidsFace", "x", ConstantsApp.VIEW_W-1.6f, "y", 0.89f});
		animation.sortingLayerName = "Midground 1";

		_headIndex		= 0;

		_headAssets		= new string[_numberHeads];
		// Index 0 is the start head and the last index is the winning head. The rest cycle through
		// heads 2–6, with multiples of 6 reusing the start head. With 8 heads:
		// START,2,3,4,5,6,START,HANDSOME.
		for(int i=0; i<_numberHeads; i++)
		{
			if(i == 0)
			{
				_headAssets[i] = "SquidwardHead1_START";
			}else if(i == _numberHeads-1){
				_headAssets[i] = "SquidwardHANDSOME";
			}else if(i%6 == 0){
				_headAssets[i] = "SquidwardHead1_START";
			}else{
				_headAssets[i] = "SquidwardHead"+(i%6+1);
			}
		}

		_squidward.animate(_headAssets[_headIndex]);


		base.onInit();
	}
	
	/*
	* Main game loop
	*/
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #034", "HeadReady: "+_headReady});
		
		switch(_stateGame)
		{
			case Game.StateGame.Play:						// Game Playing...
				// The win comes from leaving the winning head alone until _headTimer runs out.
				// Another slam clears _headReady first.
				if(_headReady)
				{
					_headTimer -= dt;
					
					if(_headTimer <= 0)
					{
						_headReady = false;
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}
				}
				break;

			case Game.StateGame.Finished:                // Game Complete, doing finish animation
				if(_endTimer > 0)
				{
					_endTimer -= dt;
					if(_endTimer <= 0)
					{
						_flipReady = false;
						endAnimComplete = true;
					}
				}
				
				if(_flipReady == true)
				{
					_flipTimer -= dt;
					// A loop rather than an if, so a long frame flips the background once per
					// elapsed 0.25 s period and keeps the timer positive.
					while(_flipTimer <= 0)
					{
						_flipTimer += _flipLimit;
						_bg.renderable.scaleY *= -1;
					}
				}
				break;
		}
		
		base.onUpdate(dt);
	}
	
	/*
	* onFinish, game complete, this game will dispose the object with this method!
	*/
	public override bool onFinish(bool won)
	{
		// If the winning head was showing when the game ended, the result is forced to a win.
		if(_headReady)
		{
			won = RalnoTec.instance.setBool("bool_game_win", true);
		}
		
		// The play-phase head and background are removed. A result background is added below under
		// the same _bg field.
		_squidward.doDelete = true; 
		_squidward = null;
		_bg.doDelete = true;

		if(won == true)
		{
			animation.pos.x = (-ConstantsApp.VIEW_W)+4.5f;
			animation.pos.y = ConstantsApp.VIEW_H-2.0f;

			_bg				= addElement(new Element(new object[] {"asset", "flair_green", "scaleX", 1.3349609f, "scaleY", 0.75f}));
			
			if(WMUtils.getRandom(-1, 1) <= 0)
			{
				RalnoTec.instance.sound.playClip("SB_073_EN", 1.0f, true); 
			}else{
				RalnoTec.instance.sound.playClip("SB_074_EN", 1.0f, true); 
			}
		}else{
			_bg				= addElement(new Element(new object[] {"asset", "flair_blue", "scaleX", 1.3349609f, "scaleY", 0.75f}));
			
			animation.pos.x = -0.7f;
			animation.pos.y = 1.3f;
			
			RalnoTec.instance.sound.playClip("scream_fem02", 1.0f, true);
		}

		_flipReady = true;
		_play(won ? "Win" : "Lose");

		_onGameCompleted(won);

		return won;
	}
	
	/*
	* This method is called on touch methods, normally on UP, so the touch don't go out of game area. :)
	*/
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
		{
			return;
		}

		if(isFinished())
		{
			return;
		}

		switch(_stateGame)
		{
			case Game.StateGame.Play:
				// _slamReady is cleared by a slam and only restored on a touch UP, so one held
				// swipe slams once.
				if(_slamReady && pPointer.down && pPointer.swipe == POINTER_SWIPE.LEFT)
				{
					_slamReady = false;
					_swipesToWin++;
					_play("Spongebob_SLAM", 0, 0f);

					// Play slamEffect
					_slamEffect.animate("slam_effect", 0, 0f);

					_shakeCamera();

					int _oldIndex = _headIndex;

					_headReady = false;
					
					// Random index excludes the last slot. A repeat of the previous head is bumped
					// one forward, wrapping to 0, which can land on the winning head.
					_headIndex = WMUtils.getRandom(1, _headAssets.Length-1);
					
					if(_headIndex == _oldIndex)
					{
						_headIndex ++;
						if(_headIndex == _headAssets.Length)
						{
							_headIndex = 0;
						}
					}

					if(_headIndex == _headAssets.Length-1)
					{
						_headTimer = _headLimit;
						_headReady = true;
					}
					
					// The winning head cannot appear on the first swipe. On swipe number
					// _randomWinFace it is forced on and its timer armed.
					if(_headReady == true && _swipesToWin < 2)
					{
						_headIndex = WMUtils.getRandom(1, 4);
						_headReady = false;
					}else if(_swipesToWin == _randomWinFace){
						_headIndex = _headAssets.Length-1;
						_headTimer = _headLimit;
						_headReady = true;
					}

					_squidward.animate(_headAssets[_headIndex]);
					RalnoTec.instance.sound.playClip("SBMGCA_doorslam", 1.0f, true);
				}

				//Touch UP, ready for other slam
				if(pPhase.Equals(INPUT_PHASE.UP))
				{
					_slamReady = true;
				}
				break;
		}

	}


	private void _shakeCamera(params object[] pParams)
	{
		if(isFinished() == false)
		{
			if(ViewManager.instance.worldCamera == null)
			{
				ViewManager.instance.worldCamera.size *= 0.95f;
			}

			// Each tween completion calls this again, so the camera jitters about ten times at
			// 0.05 s each before resetting.
			if(_shakes++ > 8)
			{
				ViewManager.instance.worldCamera.reset();
				_shakes = 0;
				return;
			}

			World.tween.tween(ViewManager.instance.worldCamera.renderable,
				0.05f,
				WMTweener.tweenDict(new object[] {"x", WMUtils.getRandom(-0.1f, 0.1f), "y", WMUtils.getRandom(-0.1f, 0.1f)}),
				false, "bump", 0, WMTweener.TWEEN_METHOD.def).onComplete(_shakeCamera);
		}else{
			ViewManager.instance.worldCamera.reset();
		}
	}
	
	// This methos is called on any animation completed.
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			//Events from assets
			default:
				break;
		}
	}
}
