/*
 * Daily-reward button that slides on and off screen by tweening pos.y between a resting height and
 * a height 5 units away. show asks the save data whether the daily can be used; if it can, show
 * picks Idle or Alarm, slides the button in and schedules an alarm ring. Each "event_show_daily"
 * dispatch calls show again. A click in Idle or Alarm dispatches the open-daily flow event, marks
 * the daily as seen and hides the button. In Story4 the button floats on two SineMod waves, uses
 * larger hover and press scales and plays the _VOID clips.
 */
using System;
using UnityEngine;

public class DailyButton : AnimatedButton
{
	private enum StateDaily		{None, Idle, Bronze, Silver, Gold, Alarm}
	private StateDaily _state;

	private GameData _gameData;
	private Single _onY;
	/// <summary>
	/// Off-screen height: 5 units above the resting height in Story4, 5 units below it otherwise.
	/// </summary>
	private Single _offY;
		
	/// <summary>
	/// Counts rings over the button's lifetime; nothing in this class resets it, so with _maxRings
	/// at 1, at most one ring plays.
	/// </summary>
	private Int32 _ringCount;
	private Int32 _maxRings = 1;

	private StoryState _storyState;
	
	private SineMod _sineModX;
	private SineMod _sineModY;
	
	public DailyButton(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
	{
		// Runs first so that _storyState is set and, in Story4, the SineMods that update reads
		// have been created.
		_getStoryState();
		_gameData = SaveManager.instance.saveData.gameData;
		setCustomHitSize(2f, 2f, 0f, 0f);

		// The placed position becomes the resting height; the button then starts off screen, and
		// show decides whether it slides in.
		_onY = pos.y;
		switch(_storyState)
		{
			case StoryState.Story4:
				_offY = _onY + 5f;
				break;
			default:
				_offY = _onY - 5f;
				break;
		}
		pos.y = _offY;

		show();
	}

	public override void dispose()
	{
		_sineModX = null;
		_sineModY = null;
		_gameData = null;

		base.dispose();
	}

	public override void update(float dt)
	{
		switch(_storyState)
		{
			case StoryState.Story4:
				// The SineMods exist only in Story4, which is the only case that uses them.
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);
				break;
		}
		
		base.update(dt);
	}
	
	public override void handleClick(WMEvent pEvent)
	{
		switch(_state)
		{
			case StateDaily.Idle:
			case StateDaily.Alarm:
				_doEvent();
				break;
		}
	}

	public void doEventShow(WMEvent pEvent)
	{
		show();
	}
	
	public override void show()
	{
		// If the daily can't be used, nothing moves and the state stays as it was, so the button
		// remains off screen.
		if(_checkDailyState()==true)
		{
			_tween.tween(pos, 0.3f, WMTweener.tweenDict("y", _onY), true, "quad");
			// The first ring is scheduled 1.5 s after the slide starts, and _ring does nothing
			// unless the state is still Alarm by then.
			_tween.timer(1.5f).onComplete(_ring);
		}
	}

	private void _ring(params object[] pParams)
	{
		// Each ring schedules the next one 1.5 s later until _maxRings is reached; leaving Alarm
		// ends the chain at the next timer.
		if(_state.Equals(StateDaily.Alarm) && _ringCount<_maxRings)
		{
			_ringCount ++;
			_playClip("spongebob_wumboware_36_alarmclockring", 0.75f, true, false);
			if(_ringCount<_maxRings)
			{
				_tween.timer(1.5f).onComplete(_ring);
			}
		}
	}
	
	public override void hide()
	{
		// Disables the button before sliding it out, and stops any alarm ring that is still
		// playing.
		disable();
		_tween.tween(pos, 0.3f, WMTweener.tweenDict("y", _offY), true, "quad");
		RalnoTec.instance.sound.stopClip("spongebob_wumboware_36_alarmclockring");
	}
	
	protected override void _init(WMDictionary<string, object> pDict)
	{
		base._init(pDict);
	}
	
	protected override void _renderUp()
	{

	}
	
	protected override void _renderOver()
	{
		switch(_storyState)
		{
			case StoryState.Story4:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1.1f,"scaleY",1.1f,"alpha",1f));
				break;
			default:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1.01f,"scaleY",1.01f,"alpha",1f));
				break;
		}
	}
	
	protected override void _renderOut()
	{
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "elasticOut");
	}
	
	protected override void _renderDown()
	{
		switch(_storyState)
		{
			case StoryState.Story4:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",0.9f,"scaleY",0.9f,"alpha",1f), true, "quadOut");
				break;
			default:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",0.99f,"scaleY",0.99f,"alpha",1f), true, "quadOut");
				break;
		}
	}
	
	protected override void _renderReturnUp()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "quadOut");
		_renderUp();
	}
	
	protected override void _renderDisabled()
	{
	}

//	>---------------------------------------->
//	General
//	<----------------------------------------<
	
	protected override void _addEventListeners()
	{
		base._addEventListeners();
		// Each "event_show_daily" runs show again, which rechecks the daily state.
		RalnoTec.instance.dispatcher.addEventListener("event_show_daily", doEventShow);
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		RalnoTec.instance.dispatcher.removeEventListener("event_show_daily", doEventShow);
	}
	
	private void _setState(StateDaily pState)
	{
		_state = pState;
		switch(_state)
		{
			case StateDaily.Idle:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Daily Return Static_VOID");
						break;
					default:
						mainAnimation.animate("Daily Return Static");
						break;
				}
				enable();
				break;
			
			// Bronze, Silver and Gold show coin clips and disable the button; handleClick ignores
			// these states as well.
			case StateDaily.Bronze:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Daily Return Static_Coin1_Void");
						break;
					default:
						mainAnimation.animate("Daily Return Static_Coin1");
						break;
				}
				disable();
				break;
			
			case StateDaily.Silver:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Daily Return Static_Coin2_Void");
						break;
					default:
						mainAnimation.animate("Daily Return Static_Coin2");
						break;
				}
				disable();
				break;
			
			case StateDaily.Gold:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Daily Return Static_Coin3_Void");
						break;
					default:
						mainAnimation.animate("Daily Return Static_Coin3");
						break;
				}
				disable();
				break;

			case StateDaily.Alarm:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Daily Return Alarm_VOID");
						break;
					default:
						mainAnimation.animate("Daily Return Alarm");
						break;
				}
				enable();
				break;
		}
	}
	
	private void _doEvent()
	{
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", "id", "flow_open_daily"));
		// Marking the daily as seen makes the next successful check choose Idle instead of Alarm.
		_gameData.didSeeDaily = true;
		hide();
	}

	private Boolean _checkDailyState()
	{
		SaveManager.instance.saveData.gameData.checkDaily();

		// Returns true only when the daily can be used, and only then sets the state: Alarm for an
		// unseen daily, Idle for a seen one.
		if(_gameData.canUseDaily == true)
		{
			if(_gameData.didSeeDaily==true)
			{
				_setState(StateDaily.Idle);
			}
			else
			{
				_setState(StateDaily.Alarm);
			}
			return true;
		}
		return false;
	}

	private void _getStoryState()
	{
		_storyState = SaveManager.instance.saveData.storyData.storyState;
		
		switch(_storyState)
		{
			case StoryState.Story4:
				_doFloat();
				break;
		}
	}

	private void _doFloat()
	{
		// Existing SineMods are reused and stopped before their waves restart.
		if(_sineModX==null)
		{
			_sineModX = new SineMod();
		}
		else
		{
			_sineModX.stop();
		}
		if(_sineModY==null)
		{
			_sineModY = new SineMod();
		}
		else
		{
			_sineModY.stop();
		}
		
		// Each axis gets a random phase between 0 and 2π, so X and Y start at different points in
		// their waves.
		_sineModX.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
		_sineModY.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
	}
}
