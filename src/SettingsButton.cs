/*
 * Drives an animated settings button that looks and acts differently when the saved story state is
 * Story4. That state is read once in the constructor. In Story4 it starts two sine modulators that
 * update applies to the position each frame. It also gets a larger hover and press scale and a
 * different idle clip. A click there opens the options at once. In any other state a click plays a
 * sound and a bounce clip, and the bounce's completion dispatches the options flow event. Both
 * paths end back in Idle.
 */
using UnityEngine;
using System;

public class SettingsButton : AnimatedButton
{
	private enum StateSettings {
		None,
		Idle,
		Action,
	}
	
	private StateSettings _state;
	
	/// <summary>
	/// Cached at construction; later save changes are not seen by this button.
	/// </summary>
	private StoryState _storyState;
	
	private SineMod _sineModX;
	private SineMod _sineModY;
	
	public SettingsButton(WMTweener pTweener, params object[] pParams)
		:base(pTweener, pParams)
	{
		// Must run before _setState, since Idle chooses its clip from _storyState, and it creates
		// the modulators update needs in Story4.
		_getStoryState();
		
		setCustomHitSize(2f, 2f);
		
		mainAnimation.addCompleteDelegate(_onAnimationEvent);
		
		_setState(StateSettings.Idle);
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
				// The modulators exist here because _getStoryState built them for Story4; the wave
				// is applied to the current position each frame.
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);
			break;
			
			default:
			break;
		}
		
		base.update(dt);
	}
	
	public override void handleClick(WMEvent pEvent)
	{
		// While the bounce plays the state is Action, so further clicks are ignored until _doEvent
		// restores Idle.
		if(_state != StateSettings.Idle)
			return;
		
		_setState(StateSettings.Action);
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
				_tween.tween(_render, 0.15f, WMTweener.tweenDict(
					"scaleX", 1.1f,
					"scaleY", 1.1f,
					"alpha", 1.00f
				), true, "quadIn", 0f, "def");
			break;
			
			default:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict(
					"scaleX", 1.01f,
					"scaleY", 1.01f,
					"alpha", 1.00f
				), true, "quadIn", 0f, "def");
			break;
		}
	}
	
	protected override void _renderOut()
	{
		_tween.tween(_render, 0.5f, WMTweener.tweenDict(
			"scaleX", 1f,
			"scaleY", 1f,
			"alpha", 1.00f
		), true, "elasticOut", 0f, "def");
	}
	
	protected override void _renderDown()
	{
		switch(_storyState)
		{
			case StoryState.Story4:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict(
					"scaleX", 0.9f,
					"scaleY", 0.9f,
					"alpha", 1.00f
				), true, "quadOut", 0f, "def");
			break;
			
			default:
				_tween.tween(_render, 0.15f, WMTweener.tweenDict(
					"scaleX", 0.99f,
					"scaleY", 0.99f,
					"alpha", 1.00f
				), true, "quadOut", 0f, "def");
			break;
		}
	}
	
	protected override void _renderReturnUp()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict(
			"scaleX", 1f,
			"scaleY", 1f,
			"alpha", 1.00f
		), true, "quadOut", 0f, "def");
		
		_renderUp();
	}
	
	protected override void _renderDisabled()
	{
	}

	private void _setState(StateSettings pState)
	{
		_state = pState;
		
		switch(_state)
		{
			case StateSettings.Idle:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("Settings Static VOID");
					break;
					
					default:
						mainAnimation.animate("Settings Static");
					break;
				}
				enable();
			break;
			
			case StateSettings.Action:
				switch(_storyState)
				{
					case StoryState.Story4:
						// No bounce here: _doEvent runs synchronously inside handleClick and sets
						// Idle again before this switch returns.
						_doEvent();
					break;
					
					default:
						RalnoTec.instance.sound.playClip("spongebob_wumboware_43_boing");
						mainAnimation.animate("Settings Bounce");
					break;
				}
			break;
			
			default:
			break;
		}
	}

	private void _getStoryState()
	{
		_storyState = SaveManager.instance.saveData.storyData.storyState;
		
		switch(_storyState)
		{
			case StoryState.Story4:
				_doFloat();
			break;
			
			default:
			break;
		}
	}
	
	private void _onAnimationEvent()
	{
		switch(mainAnimation.currentClip)
		{
			case "Settings Bounce":
				_doEvent();
			break;

			default:
			break;
		}
	}
	
	private void _doEvent()
	{
		// The options are opened only through this flow event; the button itself holds no
		// reference to them.
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event",
			"id", "flow_open_options"
		));
		
		// Re-enables the button and restarts its idle clip.
		_setState(StateSettings.Idle);
	}
	
	private void _doFloat()
	{
		// Reuses existing modulators and stops them before restarting, so calling this again
		// doesn't create a second pair.
		if(_sineModX == null)
			_sineModX = new SineMod();
		else
			_sineModX.stop();
		
		if(_sineModY == null)
			_sineModY = new SineMod();
		else
			_sineModY.stop();
			
		// Both axes get the same first two arguments and a separate random third argument between
		// 0 and 2π, so X and Y drift out of step.
		_sineModX.doWave(0.0005f, Mathf.PI*0.5f*0.1f, WMUtils.getRandom(0f, Mathf.PI*2f));
		_sineModY.doWave(0.0005f, Mathf.PI*0.5f*0.1f, WMUtils.getRandom(0f, Mathf.PI*2f));
	}

}
