/*
 * Button that, during _init, loads up to four state sprites from Resources using the paths stored
 * under the assetUp, assetDown, assetOver and assetDisabled keys, and unloads them in dispose. Its
 * render hooks draw nothing, and both out and return-up call _renderUp.
 */
using System;
using UnityEngine;


public class PauseButton : ButtonBase
{
	private Sprite _spriteUp;
	private Sprite _spriteDown;
	private Sprite _spriteOver;
	private Sprite _spriteDisabled;

	public PauseButton(WMTweener pTween, params object[] pParams) : base(pTween, pParams)
	{
	}

	protected override void _init(WMDictionary<string, object> pDict)
	{
		// Base initialisation runs first; a missing key leaves that sprite null, and dispose skips
		// null sprites.
		base._init(pDict);

		if(pDict.ContainsKey("assetUp"))
		{
			string evenUp = Convert.ToString(pDict["assetUp"]);
			_spriteUp = Resources.Load<Sprite>(evenUp);
		}
		if(pDict.ContainsKey("assetDown"))
		{
			string evenUp = Convert.ToString(pDict["assetDown"]);
			_spriteDown = Resources.Load<Sprite>(evenUp);
		}
		if(pDict.ContainsKey("assetOver"))
		{
			string evenUp = Convert.ToString(pDict["assetOver"]);
			_spriteOver = Resources.Load<Sprite>(evenUp);
		}
		if(pDict.ContainsKey("assetDisabled"))
		{
			string evenUp = Convert.ToString(pDict["assetDisabled"]);
			_spriteDisabled = Resources.Load<Sprite>(evenUp);
		}
	}

	public override void dispose()
	{
		if(_spriteUp != null)
		{
			Resources.UnloadAsset(_spriteUp);
		}
		if(_spriteOver != null)
		{
			Resources.UnloadAsset(_spriteOver);
		}
		if(_spriteDown != null)
		{
			Resources.UnloadAsset(_spriteDown);
		}
		if(_spriteDisabled != null)
		{
			Resources.UnloadAsset(_spriteDisabled);
		}

		// References are cleared after unloading so this button does not use the unloaded assets
		// again.
		_spriteUp = null;
		_spriteDown = null;
		_spriteOver = null;
		_spriteDisabled = null;

		base.dispose();
	}

	protected override void _renderUp()
	{

	}
	
	protected override void _renderOver()
	{
	}
	
	protected override void _renderOut()
	{
		_renderUp();
	}
	
	protected override void _renderDown()
	{
	}
	
	protected override void _renderReturnUp()
	{
		_renderUp();
	}

	protected override void _renderDisabled()
	{
	}
}
