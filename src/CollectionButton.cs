/*
 * Animated collection icon run by a small state machine. Idle picks a looping clip based on
 * whether the collection is unlocked and whether it has been visited. A click moves Idle to
 * Action, and OnAnimationEvent, the clip-completion callback, moves clips and states along as each
 * clip ends. When unlocked, the end of the Action clip fires the delegate and disables the button,
 * and doIdle brings it back. When locked, Action only plays a laugh clip and sound, then returns
 * to Idle without calling the delegate.
 */
using System;
using UnityEngine;

public class CollectionButton : AnimatedButton
{
	private enum StateCollection	{None, Idle, Action, Disabled}
	private StateCollection _state;

	private GameData _gameData;
	private WMUtils.EmptyDelegate _clickDelegate;
	/// <summary>
	/// Number of static loops left before an idle variation plays; it is set in Idle and
	/// decremented in OnAnimationEvent.
	/// </summary>
	private int _randomBlinkCount;

	public CollectionButton(WMTweener pTweener, WMUtils.EmptyDelegate pClickDelegate, params object[] pParams) : base(pTweener, pParams)
	{
		_gameData = SaveManager.instance.saveData.gameData;
		_clickDelegate = pClickDelegate;
		setCustomHitSize(2.5f, 4f, 0, 0);
		mainAnimation.addCompleteDelegate(OnAnimationEvent);
		_setState(StateCollection.Idle);
	}

	public override void dispose()
	{
		_gameData = null;
		_clickDelegate = null;

		base.dispose();
	}

	public override void update(float dt)
	{
		base.update(dt);
	}
	
	/// <summary>
	/// Only Idle reacts, so clicks during Action or after Disabled are ignored.
	/// </summary>
	public override void handleClick(WMEvent pEvent)
	{
		switch(_state)
		{
			case StateCollection.Idle:
				_setState(StateCollection.Action);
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
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1.01f,"scaleY",1.01f,"alpha",1f));
	}
	
	protected override void _renderOut()
	{
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "elasticOut");
	}
	
	protected override void _renderDown()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",0.99f,"scaleY",0.99f,"alpha",1f), true, "quadOut");
	}
	
	protected override void _renderReturnUp()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "quadOut");
		_renderUp();
	}
	
	protected override void _renderDisabled()
	{
	}

	private void _setState(StateCollection pState)
	{
		_state = pState;
		switch(_state)
		{
			case StateCollection.Idle:
				if(_gameData.isCollectionUnlocked)
				{
					// A collection that has never been visited shows the glow clip, which has no
					// case in OnAnimationEvent, so it gets no blink or wiggle variations.
					if(_gameData.timesCollectionVisited==0)
					{
						mainAnimation.animate("New SB Collection_static_GLOW_UBER");
					}
					else
					{
						mainAnimation.animate("New SB Collection_static");
						_randomBlinkCount = WMUtils.getRandom(32, 96);
					}
					enable();
				}
				else
				{
					mainAnimation.animate("New SB Static");
					_randomBlinkCount = WMUtils.getRandom(6, 15);
					enable();
				}
			break;

			case StateCollection.Action:
				mainAnimation.speed = 1;
				if(_gameData.isCollectionUnlocked)
				{
					mainAnimation.animate("New SB Collection_idle 1");
				}
				else
				{
					Int32 randomNumber = WMUtils.getRandom(1, 3);
					if(WMUtils.getRandom(0, 1) == 0)
					{
						mainAnimation.animate("New SB Static Idle 1");
						_playClip("SB_145_hihihihi_" + randomNumber + "_EN", 1.0f, true, false, false, 1.0f);
					}
					else
					{
						mainAnimation.animate("New SB Static_Idle 2");
						_playClip("SB_129_hahaha_" + randomNumber + "_EN", 1.0f, true, false, false, 1.0f);
					}
				}
			break;

			case StateCollection.Disabled:
				this.disable();
			break;
		}
	}

	private void OnAnimationEvent()
	{
		switch(mainAnimation.currentClip)
		{
			case "New SB Collection_static":
				//Collection Icon Idle Animations
				if(_randomBlinkCount--<0)
				{
					mainAnimation.speed = 1.0f;

					//Do some random idle animations!
					if(WMUtils.getRandom(0, 29) <= 9)
					{
						mainAnimation.animate("New SB Collection_idle blink");
					}
					else if(WMUtils.getRandom(0, 29) <= 19)
					{
						mainAnimation.animate("New SB Collection_idle wiggle");
					}
					else
					{
						mainAnimation.animate("New SB Collection_static_GLOW_look");
					}
				}
				else
				{
					// Between variations, each loop replays at a random speed from 0.4 to 1.0, so
					// the speed is reset to 1 before a variation or an Action clip plays.
					mainAnimation.speed = WMUtils.getRandom(0.4f, 1.0f);
				}
			break;

			case "New SB Collection_idle 1":
				// A one-shot reaction: only its first end counts (the placeholder clip loops).
				if(_state != StateCollection.Action) break;
				_playClip((WMUtils.getRandom(-2f, 2f) >= 0.0f) ? "SB_001_EN" : "SB_002_EN", 1.0f, true, false, false, 1.0f);
				// DoEvent sets the state to Disabled, which makes the guard above skip every later
				// end of this clip.
				this.DoEvent();
			break;

			case "New SB Collection_static_GLOW_look":
			case "New SB Collection_idle blink":
			case "New SB Collection_idle wiggle":
				// Returning to Idle restarts the static clip and draws a fresh countdown.
				_setState(StateCollection.Idle);
			break;

			case "New SB Static":
				if(_randomBlinkCount--<0)
				{
					mainAnimation.animate("New SB Static_blink");
				}

				// This speed is also applied when the blink has just started, so the blink plays
				// at the random speed too.
				mainAnimation.speed = WMUtils.getRandom(0.4f, 1.0f);
			break;

			case "New SB Static_blink":
			case "New SB Static Idle 1":
			case "New SB Static_Idle 2":
				_setState(StateCollection.Idle);
			break;
		}
	}

	private void DoEvent()
	{
		_clickDelegate();
		_setState(StateCollection.Disabled);
	}

	public void doIdle()
	{
		_setState(StateCollection.Idle);
	}
}
