/*
 * Drives a tappable animated character button whose clips and tap outcome depend on whether
 * playlists are unlocked and whether they were visited before. The constructor enters Idle, which
 * picks a looping clip and a random countdown. Each clip completion goes through OnAnimationEvent,
 * which either counts down toward a one-off idle variation or returns to Idle when a variation
 * ends. A tap in Idle enters Action. When unlocked, the end of the tap clip invokes the click
 * delegate and disables the button. doIdle is how the button becomes tappable again after that.
 */
using UnityEngine;
using System;

public class PlaylistsButton : AnimatedButton
{
	private enum StatePlaylists {
		None,
		Idle,
		Action,
		Disabled,
	}
	
	private StatePlaylists _state;
	
	private GameData _gameData;
	
	/// <summary>
	/// Invoked only from DoEvent, so it runs only on the unlocked tap path; dispose nulls it.
	/// </summary>
	private WMUtils.EmptyDelegate _clickDelegate;

	/// <summary>
	/// Completions of the looping idle clip left before a variation plays; reset on each entry to
	/// Idle.
	/// </summary>
	private int _randomBlinkCount;

	public PlaylistsButton(WMTweener pTweener, WMUtils.EmptyDelegate pClickDelegate, params object[] pParams)
		:base(pTweener, pParams)
	{
		_gameData = SaveManager.instance.saveData.gameData;
		
		_clickDelegate = pClickDelegate;
		
		setCustomHitSize(3.2f, 5.4f);
		
		mainAnimation.addCompleteDelegate(OnAnimationEvent);
		
		_setState(StatePlaylists.Idle);
	}
	
	public override void dispose()
	{
		_clickDelegate = null;
		
		_gameData = null;
		
		base.dispose();
	}

	public override void update(float dt)
	{
		base.update(dt);
	}
	
	public override void handleClick(WMEvent pEvent)
	{
		// Clicks during Action or after Disabled are dropped, so a second tap can't restart the
		// reaction.
		if(_state != StatePlaylists.Idle)
			return;
		
		_setState(StatePlaylists.Action);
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
		_tween.tween(_render, 0.15f, WMTweener.tweenDict(
			"scaleX", 1.01f,
			"scaleY", 1.01f,
			"alpha", 1.00f
		), true, "quadIn", 0f, "def");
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
		_tween.tween(_render, 0.15f, WMTweener.tweenDict(
			"scaleX", 0.99f,
			"scaleY", 0.99f,
			"alpha", 1.00f
		), true, "quadOut", 0f, "def");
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

	private void _setState(StatePlaylists pState)
	{
		_state = pState;
		
		switch(_state)
		{
			case StatePlaylists.Idle:
				if(_gameData.arePlaylistsUnlocked || _gameData.areAllStarsUnlocked)
				{
					// A zero visit count gets the glow clip, which OnAnimationEvent does not
					// handle, so it plays with no countdown or variations.
					if(_gameData.timesPlaylistsVisited == 0)
						mainAnimation.animate("Patrick Playlist Idle_Glow");
					else
					{
						mainAnimation.animate("Patrick Playlist Idle_Static");
						_randomBlinkCount = WMUtils.getRandom(40,96);
					}
					
					enable();
				}
				else
				{
					mainAnimation.animate("Patrick Static");
					_randomBlinkCount = WMUtils.getRandom(6,15);
					
					enable();
				}
			break;
			
			case StatePlaylists.Action:
				// Resets the random playback speed the idle loop may have left, so the reaction
				// plays at normal rate.
				mainAnimation.speed = 1;

				if(_gameData.arePlaylistsUnlocked || _gameData.areAllStarsUnlocked)
				{
					mainAnimation.animate("Patrick Playlist Tap");
					_playClip("PA_00"+(WMUtils.getRandom(3,6))+"_EN");
				}
				else
				{
					// The locked reaction clip is listed among the clips that return to Idle, so a
					// locked tap never reaches the click delegate.
					mainAnimation.animate("Patrick Static Idle 1");
					_playClip("PA_085_hahaha_"+(WMUtils.getRandom(1,3))+"_EN");
				}
			break;
			
			case StatePlaylists.Disabled:
				disable();
			break;

			default:
			break;
		}
	}
	
	private void OnAnimationEvent()
	{
		switch(mainAnimation.currentClip)
		{
			case "Patrick Playlist Idle_Static":
			{
				// Post-decrement compares the old value, so a count of 2 triggers on the fourth
				// completion (checks 2, 1, 0, -1).
				if(_randomBlinkCount-- < 0)
				{
					mainAnimation.speed = 1;
					// Each test draws a fresh number, so the thresholds do not split the range
					// into four equal shares.
					if(WMUtils.getRandom(0,39) <= 9)
					   mainAnimation.animate("Patrick Playlist Idle_blink");
					else if(WMUtils.getRandom(0,39) <= 19)
						mainAnimation.animate("Patrick Playlist Idle_Glow_look");
					else if(WMUtils.getRandom(0,39) <= 29)
						mainAnimation.animate("Patrick Playlist Idle_1");
					else
						mainAnimation.animate("Patrick Playlist Idle_wiggle");
				}
				else
					mainAnimation.speed = WMUtils.getRandom(0.4f,1f);
			}
			break;

			case "Patrick Playlist Tap":
				// A one-shot reaction: only its first end counts (the placeholder clip loops).
				if(_state != StatePlaylists.Action) break;
				DoEvent();
			break;
						
			case "Patrick Playlist Idle_blink":
			case "Patrick Playlist Idle_Glow_look":
			case "Patrick Playlist Idle_1":
			case "Patrick Playlist Idle_wiggle":
			case "Patrick Static Idle 1":
			case "Patrick Static_blink":
				// Re-entering Idle picks a fresh countdown and clip.
				_setState(StatePlaylists.Idle);
			break;

			case "Patrick Static":
				// Unlike the unlocked loop this uses <=, so a count of 2 triggers on the third
				// completion.
				if(_randomBlinkCount-- <= 0)
					mainAnimation.animate("Patrick Static_blink");

				// Also runs right after the blink starts, so the blink clip plays at the random
				// speed too.
				mainAnimation.speed = WMUtils.getRandom(0.4f,1f);
			break;
			
			default:
			break;
		}
	}
	
	private void DoEvent()
	{
		_clickDelegate();
		// After this only doIdle brings the button back to Idle.
		_setState(StatePlaylists.Disabled);
	}
	
	public void doIdle()
	{
		_setState(StatePlaylists.Idle);
	}
	
}
