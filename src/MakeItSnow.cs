/*
 * Runs a shake-the-device minigame. Each frame while playing, it low-pass filters the
 * accelerometer and counts a shake when the reading jumps away from the smoothed value. Each
 * counted shake shows and flips the snow, starts the sleigh-bell loop, and lowers the remaining
 * count. Once shaking stops, the sound and snow fade out. When the count hits zero it flags a win,
 * waits one second and calls Finish. onFinish then swaps in the win or lose animations.
 */
using UnityEngine;

public class MakeItSnow : Game
{
	/// <summary>
	/// Shakes still needed; it starts equal to _shakeToWinMAX, which stays fixed so the ratio
	/// passed to _play can be computed.
	/// </summary>
	private int _shakeToWin;
	private int _shakeToWinMAX;
	
	//Shaking 
	private Vector3 acceleration;
	private Vector3 deltaAcceleration;
	
	//Config Ele
	private Element _bg;
	private Element _snowGlobeWBG;
	private Element _snow;
	
	private float _toFlip;
	private float _timeToWin;
	private bool _doFlip;
	private float _endTimer = 3.0f;
	private float _delayShakeDetection;
	
	private WMSoundClip _jingleSound;
	
	private  bool _doFadeOut;
	
	/// <summary>
	/// Compared with the squared magnitude of the acceleration change, so a jump of about 1.41 g or
	/// more counts as a shake.
	/// </summary>
	private float shakeDetectionThreshold = 2.0f;
	/// <summary>
	/// Each frame the smoothed value moves this fraction (about 1/60) toward the raw reading, so it
	/// follows slow tilts but lags sudden jolts.
	/// </summary>
	private float lowPassFilterFactor = 0.016667f; // tweakable
	
	private Vector3 lowPassValue = Vector3.zero;

    /// <summary>
    /// Starts equal to its limit so no fade-out runs before the first shake; a shake resets it to
    /// 0.
    /// </summary>
    private float _timeToStopShakeSound = 0.1f;
    private float _TIMER_TO_STOP_SHAKE_SOUND = 0.1f;
	
	public MakeItSnow()
	{
		// Example: _difficulty 0.5 gives 10 + (int)5.0 = 15 shakes; 0 gives 10.
		_shakeToWinMAX = _shakeToWin = 10 + (int)(10.0f * _difficulty);
		
		// Seeding the filter with the current reading keeps the first frames from showing a large
		// false delta.
		lowPassValue = Input.acceleration;
		_toFlip = 0.2f;		
	}
	public override void dispose ()
	{
		base.dispose ();
		_bg = null;
		_snowGlobeWBG = null;
		_snow = null;
		
		_jingleSound = null;
		RalnoTec.instance.sound.stopClip("monster_laugh_1");
	}
	
	public override void onInit ()
	{	
		_bg = addElement<Element>(new Element("asset","MG_034_lose_win","scaleX",0.667f,"scaleY",0.375f));
		_bg.sortingLayerName = "Background";
		
		_snowGlobeWBG  = addElement<Element>(new Element("asset","BG_snow_globe","scaleX",0.667f,"scaleY",0.375f));
		_snowGlobeWBG.sortingLayerName = "Default";
		
		_snow  = addElement<Element>(new Element("asset","snow","scale",0.52f,"x",-0.2f,"y",-0.65f));
		_snow.sortingLayerName = "Midground 1";
		_snow.renderable.visible=false;
		
		animation =  new AnimatedElement("asset","034_MakeItSnow","scale",0.5f,"x",0f,"y",-0.03f);
		animation.sortingLayerName = "Midground 3";
		// Speed 0 keeps the clip from running on its own; each _play call passes the share of
		// shakes still needed as its last argument.
		animation.speed = 0;
		
		_play ("snow", 0, 1.0f);
		
		base.onInit ();
	}
	
	public override void onUpdate (float dt)
	{
		RalnoTec.instance.setObject( "object_game_info" , new string[]{ "game #034" , "taps to win: " + _shakeToWin } );
		switch (_stateGame)
		{
		case StateGame.Play:
			
			// While snow is showing, its horizontal scale is mirrored every 0.2 s.
			if(_doFlip && _toFlip > 0)
			{
				_toFlip -= dt;
				if(_toFlip <= 0)
				{
					_toFlip = 0;
					_snow.renderable.scaleX *= -1;
					_toFlip = 0.2f;
				}
			}
			
			if(!RalnoTec.instance.getBool("bool_game_win"))
			{
				// Cooldown so one physical shake spanning several frames is counted once; shakes
				// are ignored until it reaches exactly 0.
				if(_delayShakeDetection > 0)
				{
					_delayShakeDetection -= dt;
					if(_delayShakeDetection <= 0)
					{
						_delayShakeDetection = 0;
					}
				}
				
                // Counts up to 0.1 s after the last shake; if no new shake resets it, the fade-out
                // starts.
                if (_timeToStopShakeSound < _TIMER_TO_STOP_SHAKE_SOUND)
                {
                    _timeToStopShakeSound += dt * Time.timeScale;
                    if (_timeToStopShakeSound >= _TIMER_TO_STOP_SHAKE_SOUND)
                    {
                        _timeToStopShakeSound = _TIMER_TO_STOP_SHAKE_SOUND;
                        _doFadeOut = true;
                    }
                }

                // Fade-out: the bell volume drops 2 per second (from 1 to 0 in 0.5 s) and the snow
                // alpha drops 2.5 per second (0.4 s). A new shake clears _doFadeOut and restores
                // both.
                if (_doFadeOut)
                {
                    if (_jingleSound.volume > 0)
                    {
                        _jingleSound.volume -= 2.0f * dt;
                        if (_jingleSound.volume <= 0)
                        {
                            _jingleSound.volume = 0;
                            RalnoTec.instance.sound.stopClip( "sleighbells_shake_04" );
                        }
                    }
					
					
					
					if(_snow.renderable.alpha > 0)
					{
						_snow.renderable.alpha -= (float)(2.5 * dt);
						if(_snow.renderable.alpha <= 0)
						{
							_doFlip = false;
							_snow.renderable.alpha = 0;
							_snow.renderable.visible = false;
						}
					}
					
					// The clip reference is dropped, and fading ends, only after both the sound
					// and the snow reach zero.
					if(_snow.renderable.alpha == 0 && _jingleSound.volume == 0)
					{
						_jingleSound = null;
						_doFadeOut = false;
					}
				}
					
				// deltaAcceleration is the raw reading minus the smoothed one.
				acceleration  = Input.acceleration;
				
				// Smooth shaking:
				
				// Low pass filter, filter out high frequency noise.

				lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
				
				//deltaAcceleration represents how much the device movement changed between the last two times.
				deltaAcceleration = acceleration - lowPassValue;
				
				if(deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
				{
					if(_delayShakeDetection == 0)
					{
						_snow.renderable.visible = true;
						_snow.render();
						_snow.renderable.alpha = 1;
						
						_doFlip = true;
						
						_jingleSound = RalnoTec.instance.sound.playClip("sleighbells_shake_04",1,true,false,false);
						_doFadeOut = false;
						_delayShakeDetection = 0.2f;
						
						
						// Pre-decrement: with 15 needed, the fifteenth shake takes the count to 0
						// and sets the win flag.
						if(--_shakeToWin <= 0)
						{
       						RalnoTec.instance.setBool("bool_game_win", true);
							_timeToWin = 1;
						}
                        _timeToStopShakeSound = 0;
						// Example: 12 of 15 left passes 0.8; this falls toward 0 as shakes land.
						_play ("snow", 0, (float)_shakeToWin  / (float)_shakeToWinMAX);
					}
				}
			}
			// Finish is delayed by one scaled second after the win, so the last shake's effects
			// can play.
			if(_timeToWin > 0)
			{
				_timeToWin -= dt * Time.timeScale;
				if(_timeToWin <= 0)
				{
					_timeToWin = 0;
					Finish ();
				}
			}
			break;
		case StateGame.Finished:
			
			// After Finish, endAnimComplete is set after three scaled seconds.
			if (_endTimer > 0)
			{
				_endTimer -= dt * Time.timeScale;
				if (_endTimer <= 0)
				{
					endAnimComplete = true;
				}
			}
			break;
		}
		
		
		base.onUpdate (dt);
		
	}
	public override bool onFinish (bool won)
	{
		
		// The play-time globe, snow and animation are marked for deletion before the win or lose
		// versions are built.
		_snowGlobeWBG.doDelete = true;
		_snow.doDelete=true;
		animation.doDelete=true;
		
		RalnoTec.instance.sound.stopClip("sleighbells_shake_04");
				
		if (won)
		{
			animation = new AnimatedElement("asset","034_MakeItSnow","scale",0.7f,"x",2f,"y",0.23f);
			animation.sortingLayerName = "Midground 3";
			_play("MonsterWin");
			
			AnimatedElement angel = addElement<AnimatedElement>(new AnimatedElement("asset","034_MakeItSnow","scale",1,"x",-3.5f,"y",2.75f));
			angel.sortingLayerName = "Midground 1";
			angel.animate ("Flap_PatWin");
			angel.renderable.scaleX *= -1;
			
			RalnoTec.instance.sound.playClip("monster_laugh_1",0.9f,true,true,false);
		}
		else
		{
			animation = new AnimatedElement("asset","034_MakeItSnow","scale",0.6f,"x",-3.43f,"y",1.2f);
			animation.sortingLayerName = "Midground 3";
			_play("Flap_PatLose");
			RalnoTec.instance.sound.playClip("monster_yell_2");
		}
		
		// Both outcomes chain _playLoseAnim to the end of the voice clip; only the losing branch
		// has a follow-up clip.
		RalnoTec.instance.sound.playClip (won ? "PA_052_EN" : "PA_053_EN").onComplete(_playLoseAnim);
		
		_onGameCompleted(won);
		return won;
	}
	
	private void _playLoseAnim(params object[] pArgs)
	{
		// Only the lose path plays Flap_PatLose, so PatLose follows only on a loss.
		if (_clip == "Flap_PatLose")
		{
			_play("PatLose");
		}
	}
	

}
