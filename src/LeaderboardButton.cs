/*
 * Button that dispatches a "flow_event" with id "flow_open_leaderboard". Outside Story4 a click
 * first plays the "Leaderboard Swing" clip, and the completion callback dispatches the event when
 * the swing ends. In Story4 the event is dispatched at once. Either way the button then returns to
 * Idle, and in Story4 it also floats on two SineMod waves.
 */
using System;
using UnityEngine;

public class LeaderboardButton : AnimatedButton
{
	private enum StateLeadboard 	{None, Idle, Action}
	private StateLeadboard _state;

	private StoryState _storyState;
	private SineMod _sineModX;
	private SineMod _sineModY;
	
	public LeaderboardButton(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
	{
		// Sets _storyState and, in Story4, creates the SineMods before any state change or update
		// reads them.
		_getStoryState();
		setCustomHitSize(1.75f, 2.35f, 0f, 0.75f);
		mainAnimation.addCompleteDelegate(_onAnimationEvent);
		_setState(StateLeadboard.Idle);
	}

	public override void dispose()
	{
		_sineModX = null;
		_sineModY = null;

		base.dispose();
	}

	public override void update(float dt)
	{
		switch(_storyState)
		{
			case StoryState.Story4:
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
			// Clicks during the swing are ignored, because the state stays Action until the swing
			// ends.
			case StateLeadboard.Idle:
				_setState(StateLeadboard.Action);
				break;
		}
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

	private void _setState(StateLeadboard pState)
	{
		_state = pState;
		switch(_state)
		{
			case StateLeadboard.Idle:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Leaderboard VOID");
						break;
					default:
						mainAnimation.animate("Leaderboard Static");
						break;
				}
				enable();
				break;
			case StateLeadboard.Action:
				switch(_storyState)
				{
					case StoryState.Story4:
						// In Story4 the swing is skipped and the event fires inside the click
						// itself.
						_doEvent();
						break;
					default:
						mainAnimation.animate("Leaderboard Swing");
						break;
				}
				break;
		}
	}
	
	private void _onAnimationEvent()
	{
		switch(mainAnimation.currentClip)
		{
			// Only the end of the swing acts; the ends of Idle clips fall through the switch.
			case "Leaderboard Swing":
				_doEvent();
			break;
		}
	}
	
	private void _doEvent()
	{
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", "id", "flow_open_leaderboard"));
		// Returning to Idle replays the static clip and re-enables the button for the next click.
		_setState(StateLeadboard.Idle);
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
		
		// Each axis starts its wave at a random phase between 0 and 2π; existing SineMods are
		// stopped and reused.
		_sineModX.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
		_sineModY.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
	}
}
