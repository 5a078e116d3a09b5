/*
 * Runs a tilt-controlled pouring minigame. During Play, the device's x acceleration turns the food
 * stream within ±65 degrees; that angle sets the food cloud's x position, and while the cloud's
 * rect overlaps the bowl's rect _foodRemaining drains until it drops below zero and the game is
 * won. From difficulty 0.5, the bowl and _gary are tweened rightward at intervals, and meow clips
 * are scheduled through _nextSoundTimer and their completion callbacks. _onTransition receives the
 * result: a win starts the bubble transition, whose events step through winTrack to a win layout
 * and then to the win clip; a loss swaps in loss art and tweens the bowl animation away. Both
 * paths end by setting endAnimComplete.
 */
using UnityEngine;

public class FeedGary : Game 
{
	public int DAT = 1;
	/// <summary>
	/// Starts at -1 and cycles 0, 1, 0 …, shared by transition events and the New Win clip to stage
	/// the win sequence.
	/// </summary>
	private int winTrack = -1;
	
	private Element _bg;
	private Element _sandCover;
	private Element _awayLose;
	private AnimatedElement _gary;
	private AnimatedElement _foodStream;
	private AnimatedElement _foodCloud;
	private AnimatedElement _sb;
	
	private float _foodRemaining;
	private float _maxFood;
	private float _timeToMoveBowl;
	private float _nextSoundTimer;
	private float foodOffset = 2.2f;
	private bool _soundFloorPlaying;
	private bool _soundBowlPlaying;
	private bool _moving;
	private string _garySound;
	
	private WMRect _foodRect;
	private WMRect _bowlRect;
	
	private WMTweener _tweener;
	
	public FeedGary() 
	{
		// Uses _difficulty as it stands when the constructor runs, e.g. 0.5 gives 105.
		_foodRemaining = _maxFood = 80 + _difficulty * 50;
		_garySound = "GA_meow1_EN";
		// Large value keeps the countdown idle until the first meow's completion callback sets a
		// short delay.
		_nextSoundTimer = 100f;
		_tweener = new WMTweener();
	}
	
	public override void dispose()
	{
		_tweener.dispose();
		base.dispose();
		_bg = null;
		_sandCover = null;
		_awayLose = null;
		_gary = null;
		_foodStream = null;
		_foodCloud = null;
		_sb = null;
		_foodRect = null;
		_bowlRect = null;
	}
	
	public override void onInit() 
	{
		//background
		_bg = this.addElement<Element>(new Element(new object[] 
		{
			"asset", "020_MG_020_play_win", 
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"x", 0f,
			"y", 0f
		}));
		_bg.sortingLayerName = "Background";
		
		_sandCover = this.addElement<Element>(new Element(new object[] 
		{
			"asset", "020_SandOverlay", 
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"x", 0f,
			"y", 3.04f
		}));
		_sandCover.sortingLayerName = "Midground 4";
		
		_sb = this.addElement<AnimatedElement>(new AnimatedElement(new object[] 
		{
			"asset", "020_FeedGary", 
			"scale", 0.4f,
			"x", 3.5f,
			"y", 0f
		}));
		// _sb is frozen with speed 0; its normalizedTime drives the stream height in onUpdate.
		_sb.animate("Newer Pour", 0, 0.5f);
		_sb.sortingLayerName = "Default";
		_sb.speed = 0;
		
		_gary = this.addElement<AnimatedElement>(new AnimatedElement(new object[] 
		{
			"asset", "020_FeedGary", 
			"scale", 0.7f,
			"x", (_difficulty >= 0.5f)? -ConstantsApp.VIEW_W : WMUtils.getRandom(-ConstantsApp.VIEW_W, 0.8f),
			"y", 2.5f
		}));
		_gary.animate("New Gary Play Static");
		_gary.sortingLayerName = "Midground 2";
		
		_foodStream = this.addElement<AnimatedElement>(new AnimatedElement(new object[] 
		{
			"asset", "020_FeedGary", 
			"x", 3.2f,
			"y", 0.6f,
			"scale", 0.7f,
			"rotZ", WMUtils.getRandom(0f, 15f)
		}));
		_foodStream.animate("New Food Stream");
		_foodStream.sortingLayerName = "Midground 5";
		
		//animation is the bowl/gary foodcatcher thing
		animation = new AnimatedElement(new object[] 
		{
			"asset", "020_FeedGary", 
			"x", (_difficulty >= 0.5f)? -ConstantsApp.VIEW_W + 1.55f : _gary.pos.x + 1.7f,
			"y", 2.3f,
			"z", -0.25
		});
		animation.sortingLayerName = "Midground 3";
		animation.sortingOrder = 5;
		// The bowl animation is held still so _play can set its frame as a fill gauge.
		animation.speed = 0;
		
		_bowlRect = new WMRect(0,0,0,0);
		_bowlRect.width = 1;
		_bowlRect.height = 1;
		// The 1 by 1 bowl rect follows the bowl; its centerX is refreshed every frame.
		_bowlRect.centerX = animation.pos.x;
		_bowlRect.centerY = animation.pos.y;
		
		_foodCloud = this.addElement<AnimatedElement>(new AnimatedElement(new object[] 
		{
			"asset", "020_FeedGary", 
			"x", -2.22f,
			"scaleX", 0.7f,
			"scaleY", 0.9f,
			"y", 2.35f,
			"z", -0.5f
		}));
		_foodCloud.animate("New Pour Cloud");
		_foodCloud.sortingLayerName = "Midground 4";
		
		_foodRect = new WMRect(0,0,0,0);
		_foodRect.width = 1.8f;
		_foodRect.height = 0.7f;
		// Only the height is fixed here; centerX follows the cloud each frame.
		_foodRect.centerY = _foodCloud.pos.y;
		
		int i = WMUtils.getRandom(1, 3);
		_garySound = "GA_meow" + i + "_EN";
		
		RalnoTec.instance.sound.playClip
		(
			_garySound, 
			1, true, false, false, 1
		).onComplete(_timeNextSound);
		
		transitionAnim = new AnimatedElement(
		new object[] 
		{
			"asset", "Story Transition", 
			"y", 0f,
			"z", 0f,
			"scale", 1.1f
		});
		transitionAnim.sortingLayerName = "Foreground";
		_playTransition("Bubble Transition");
		// Frozen until a win sets speed 1 in _onTransition.
		transitionAnim.speed = 0;
		
		base.onInit();
	}
	
	public override void onUpdate(float dt) 
	{
		switch(_stateGame)
		{
			case StateGame.Play:
				
				RalnoTec.instance.setObject("object_game_info", new string[] 
				{
					"game speed: " + Time.timeScale,
					"rotation: " + _foodStream.renderable.rotationZ,
					"rotation: " + Input.acceleration.x,
					"food remaining: " + _foodRemaining
				});
				
				_timeToMoveBowl += Time.timeScale * dt;
				// Threshold shrinks with difficulty, e.g. 1.4 scaled seconds at 0.5 and 0.8 at 1;
				// never fires below difficulty 0.5.
				if(_timeToMoveBowl >= 2f - _difficulty * 1.2f && _difficulty >= 0.5f && !_moving)
				{
					if(Mathf.Abs(_foodCloud.pos.x - _gary.pos.x) <= 1.2f)
					{
						// The HIT variant plays when the cloud is within 1.2 of _gary.
						_gary.animate("New Gary Move_HIT", 0, 0);
					}
					else
					{
						_gary.animate("New Gary Move", 0, 0);
					}
					_gary.speed = 2.5f;
					// Both move by 1.5 - difficulty*0.5, e.g. 1.25 at 0.5; only _gary's tween
					// calls _stopMoving, which re-arms the timer.
					_tweener.tween
					(
						animation.pos, 
						0.4f * Time.timeScale,
						WMTweener.tweenDict("x", animation.pos.x + (1.5f - _difficulty*0.5f), "y"),
						true
					);
					_tweener.tween
					(
						_gary.pos, 
						0.33f * Time.timeScale, 
						WMTweener.tweenDict("x", _gary.pos.x + (1.5f - _difficulty*0.5f), "y"),
						true
					).onComplete(_stopMoving);
					_moving = true;
				}
				
				// Food Stream!
				_foodStream.renderable.rotationZ += (-65f*Input.acceleration.x*dt*Time.timeScale);
				// keep rotation within one turn
				_foodStream.renderable.rotationZ %= 360;
				// clamp between -65 and 65
				_foodStream.renderable.rotationZ = Mathf.Clamp
				(
					_foodStream.renderable.rotationZ, 
					-65,
					65
				);
				
				// sanitation
				if(_foodStream.renderable.rotationZ > 65)
				{
					_foodStream.renderable.rotationZ = 65;
				}
				else if(_foodStream.renderable.rotationZ < -65)
				{
					_foodStream.renderable.rotationZ = -65;
				}
				
				//SB MOVEMENT!
				_foodStream.pos.y = 0.6f - _sb.currentAnimatorStateInfo.normalizedTime * 1.8f;
				
				
				// foodOffset changes only when the angle is outside ±1 degree; at -65 it becomes
				// 1.0, at 65 about 3.44.
				if(Mathf.Abs(-_foodStream.renderable.rotationZ / 1f) > 1f)
				{
					foodOffset = 2.2f - 1.2f * (-_foodStream.renderable.rotationZ - 1)/64;
				}
				// E.g. angle -30 gives foodOffset 1.656 and cloud x about 0.15; angle -65 gives
				// 2.2.
				_foodCloud.pos.x = ((-_foodStream.renderable.rotationZ)/(65f))*foodOffset*8.7f - 6.5f;
				
				_foodRect.centerX = _foodCloud.pos.x;
				_bowlRect.centerX = animation.pos.x;
				
				if(_foodRect.intersects(_bowlRect))
				{
					// Drain rate is 20 + difficulty*30 per scaled second, e.g. 35 at 0.5, so 105
					// units last about 3 seconds of overlap.
					_foodRemaining -= dt*Time.timeScale*(20 + _difficulty*30);
					// The two flags switch the looping pour clip only when the cloud moves between
					// bowl and floor, each clearing the other.
					if(!_soundBowlPlaying)
					{
						RalnoTec.instance.sound.stopClip("sand_pour_loop_03_floor");
						RalnoTec.instance.sound.playClip
						(
							"sand_pour_loop_03_bowl",
							1, true, true, false, 1
						);
						_soundBowlPlaying = true;
						_soundFloorPlaying = false;
					}
				}
				else
				{
					if(!_soundFloorPlaying)
					{
						RalnoTec.instance.sound.stopClip("sand_pour_loop_03_bowl");
						RalnoTec.instance.sound.playClip
						(
							"sand_pour_loop_03_floor",
							1, true, true, false, 1
						);
						_soundBowlPlaying = false;
						_soundFloorPlaying = true;
					}
				}
				
				
				// Idle pose changes only when _gary is not moving and no meow is playing, so those
				// clips are not cut short.
				if(Mathf.Abs(_foodCloud.pos.x - _gary.pos.x) <= 1.2f && !_moving && !RalnoTec.instance.sound.isPlaying(_garySound))
				{
					_gary.animate("New Gary Play Static_HIT");
				}
				else if(Mathf.Abs(_foodCloud.pos.x - _gary.pos.x) >= 1.2f && !_moving && !RalnoTec.instance.sound.isPlaying(_garySound))
				{
					_gary.animate("New Gary Play Static");
				}
				
				//check state, update
				if(_foodRemaining < 0)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					this.Finish();
				}
				else
				{
					// Shows fill progress as normalized time, e.g. 52.5 of 105 left gives 0.5.
					_play("New Gary Play Bowl", 0, (_maxFood - Mathf.Clamp(_foodRemaining, 0 , _maxFood)) / _maxFood);
					
					if(!RalnoTec.instance.sound.isPlaying(_garySound))
					{  
						// Counts down only while no meow plays; after firing, 10 holds it until
						// the completion callback sets 0.8 to 1.5.
						_nextSoundTimer -= dt * Time.timeScale;
						if(_nextSoundTimer  <= 0)
						{
							int i = WMUtils.getRandom(1, 3);
							_garySound = "GA_meow" + i + "_EN";
							_gary.animate("New Gary Play Meow");
							
							RalnoTec.instance.sound.playClip
							(
								_garySound, 
								1, true, false, false, 1
							).onComplete(_timeNextSound);
							
							_nextSoundTimer = 10;
						}
					}
				}
				break;
		}
		// Runs in every state, so the loss exit tween still advances after Play ends.
		_tweener.update(dt);
		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won) 
	{
		if(!won)
		{
			_doTransition = true;
		}
		return base.onFinish(won);
	}
	
	protected override void _onTransition(params object[] pParams) 
	{
		// The first parameter carries the game result.
		bool won = System.Convert.ToBoolean(pParams[0]);
		
		RalnoTec.instance.sound.stopClip("sand_pour_loop_03_floor");
		RalnoTec.instance.sound.stopClip("sand_pour_loop_03_bowl");
		RalnoTec.instance.sound.stopClip(_garySound);
		// Stops bowl-move tweens so a late _stopMoving cannot interfere.
		_tweener.stopAllTweens();
		
		if(won)
		{
			transitionAnim.speed = 1f;
		}
		else
		{
			// Removes the pouring scene and clears its references before the loss art is added.
			_sandCover.doDelete = true;
			_foodStream.doDelete = true;
			_foodCloud.doDelete = true;
			_sb.doDelete = true;
			_sandCover = null;
			_foodStream = null;
			_foodCloud = null;
			_sb = null;
			
			_gary.doDelete = true;
			_gary = null;
			_bg.doDelete = true;
			_bg = null;
			//background
			_bg = this.addElement<Element>(new Element(new object[] 
			{
				"asset", "020_MG_020_lose", 
				"scaleX", 0.667f,
				"scaleY", 0.375f,
				"x", 0f,
				"y", 0f
			}));
			_bg.sortingLayerName = "Background";
			
			_awayLose = this.addElement<Element>(new Element(new object[] 
			{
				"asset", "020_Away", 
				"scale", 1f,
				"x", -4f,
				"y", -1.5f
			}));
			_awayLose.sortingLayerName = "Midground 5";
			
			_play("Gary Lose_FACE_FRONT");
			animation.speed = 1f;
			animation.renderable.x = -1.78f;
			// Shrinks the bowl animation to half size and moves it over 3 s; its completion sets
			// endAnimComplete.
			_tweener.tween
			(
				animation.renderable,
				3f,
				WMTweener.tweenDict("scaleX", animation.renderable.scaleX * 0.5f, "scaleY", animation.renderable.scaleY * 0.5f, "x", 0.34f, "y", 0.5f),
				true,
				"easeOut"
			).onComplete(_onGaryLeaveComplete);
			RalnoTec.instance.sound.playClip("sadviolin", 0.5f, true, false, false, 1f);
		}
		base._onTransition(pParams);
		_onGameCompleted(won);
	}
	
	private void _playWin(params object[] pParams)
	{
		_play("New Win");
	}
	
	private void _onGaryLeaveComplete(params object[] pParams)
	{
		endAnimComplete = true;
	}
	
	private void _stopMoving(params object[] pParams)
	{
		// The state check keeps a tween finishing after the game ends from restoring play poses.
		if(_stateGame.Equals(StateGame.Play))
		{
			_timeToMoveBowl = 0;
			_moving = false;
			
			_gary.animate("New Gary Play Static");
			_gary.speed = 1;
		}
	}
	
	private void _timeNextSound(params object[] pParams)
	{
		// Skips rescheduling once the game has finished or is being deleted.
		if(!isFinished() && !doDelete)
		{
			_nextSoundTimer = WMUtils.getRandom(0.8f, 1.5f);
			_gary.animate("New Gary Play Static");
		}
	}
	
	// stops the current meow.
	private void _silenceOtherGarySounds()
	{
		RalnoTec.instance.sound.stopClip(_garySound);
		_nextSoundTimer = 0.5f;
	}
	
	// bowl move
	private void moveTransition(params object[] pParams) 
	{
		// Builds the win layout: removes pour elements, places bowl and _gary, mirrors the bowl by
		// negating scaleX, and freezes both.
		_sandCover.doDelete = true;
		_foodStream.doDelete = true;
		_foodCloud.doDelete = true;
		_sb.doDelete = true;
		_sandCover = null;
		_foodStream = null;
		_foodCloud = null;
		_sb = null;
		
		animation.pos.x = 1.8f;
		animation.pos.y = 1f;
		
		_gary.pos.x = -1.5f;
		_gary.pos.y = 2.6f;
		
		animation.renderable.scaleX = animation.renderable.scaleY = 0.5f;
		_gary.renderable.scaleX = _gary.renderable.scaleY = 0.8f;
		animation.renderable.scaleX *= -1;
		
		_play("New Win_VO");
		animation.speed = 0f;
		
		_gary.animate("New Gary Play Bowl");
		_gary.speed = 0f;
	}
	
	
	public override void onTransitionAnimationEvent() 
	{
		switch(transitionAnim.currentClip)
		{
			case "Bubble Transition":
				winTrack++;
				// First transition event (winTrack 0) schedules moveTransition after 0.1 s; the
				// second (1) removes the transition and plays the voice clip, which then starts
				// New Win.
				if(winTrack > 1) 
					winTrack = 0;
				
				switch(winTrack)
				{
					case 0:
						_tweener.timer(0.1f, 0).onComplete(moveTransition);
						RalnoTec.instance.sound.playClip("fanfare_winnerv2", 0.4f, true, false, false, 1f);
						break;
					case 1:
						transitionAnim.doDelete = true;
						animation.speed = 1f;
						RalnoTec.instance.sound.playClip
						(
							"SB_050_EN",
							1, true, false, false, 1
						).onComplete(_playWin);
						break;
				}
				break;
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "Gary Lose_FACE_FRONT":
				float f = animation.currentAnimatorStateInfo.normalizedTime;
				// Continues as Gary Lose from the same normalized time, so progress carries over.
				_play("Gary Lose", 0, f);
				break;
			case "New Win":
				// After the transition leaves winTrack at 1, the first New Win end gives 0 (burp)
				// and the second gives 1, ending the animation.
				winTrack++;
				if(winTrack > 1) winTrack = 0;
				switch(winTrack)
				{
					case 0:
						RalnoTec.instance.sound.playClip
						(
							"burpv1",
							1, true, false, false, 1
						);
						break;
					case 1:
						endAnimComplete = true;
						break;
				}
				break;
		}
	}
}
