/*
 * Button that calls a delegate supplied by the caller when clicked in Idle. It goes through
 * Action, which calls the delegate and returns to Idle straight away, so the button stays usable
 * after each click. In Story4 it floats on two SineMod waves applied in update, uses larger hover
 * and press scales and plays the _VOID idle clip.
 */
using System;
using UnityEngine;

public class IAPButton : AnimatedButton
{
	private enum StateIAP	{None, Idle, Action}
	private StateIAP _state;
		
	private WMUtils.EmptyDelegate _clickDelegate;

	private StoryState _storyState;
	private SineMod _sineModX;
	private SineMod _sineModY;
	
	public IAPButton(WMTweener pTweener, WMUtils.EmptyDelegate pClickDelegate, params object[] pParams) : base(pTweener, pParams)
	{
		// Runs first so that _storyState is set, and in Story4 the SineMods exist, before
		// _setState and update use them.
		_getStoryState();
		_clickDelegate = pClickDelegate;
		setCustomHitSize(3f, 3f, 0f, 0f);
		// The registered completion callback has an empty body, so the end of a clip triggers
		// nothing.
		mainAnimation.addCompleteDelegate(_onAnimationEvent);
		_setState(StateIAP.Idle);
	}
	
	public override void dispose()
	{
		_sineModX = null;
		_sineModY = null;

		_clickDelegate = null;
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
			// Only Idle reacts, but Action returns to Idle within the same call, so each click
			// while enabled reaches the delegate.
			case StateIAP.Idle:
				_setState(StateIAP.Action);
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
	
	private void _setState(StateIAP pState)
	{
		_state = pState;
		switch(_state)
		{
			case StateIAP.Idle:
				switch(_storyState)
				{
					case StoryState.Story4:
						mainAnimation.animate("IAP Idle_VOID");
						break;
					default:
						mainAnimation.animate("IAP Idle");
						break;
				}
				enable();
				break;

			case StateIAP.Action:
				// Action never lasts: _doEvent calls the delegate and then sets Idle again, which
				// replays the idle clip and re-enables the button.
				_doEvent();
				break;
		}
	}
	
	private void _onAnimationEvent()
	{
		
	}
	
	private void _doEvent()
	{
		_clickDelegate();
		_setState(StateIAP.Idle);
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
		// Existing SineMods are stopped and restarted rather than replaced, and each axis gets a
		// random starting phase between 0 and 2π.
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
		
		_sineModX.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
		_sineModY.doWave(0.0005f, Mathf.PI*0.05f, WMUtils.getRandom(0f, Mathf.PI*2));
	}

	/// <summary>
	/// Lets the owner force the button back to Idle, which restarts the idle clip and enables the
	/// button.
	/// </summary>
	public void doIdle()
	{
		_setState(StateIAP.Idle);
	}
}
