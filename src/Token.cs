/*
 * A collected-token button inside a SleeveToken, which the player cleans by rubbing. It reads a
 * GameInfo from the gameInfo entry and loads the token art. It goes Missing when no tokens are
 * collected or the art fails to load; otherwise it starts Dirty or Clean from wasTokenCleaned. A
 * click moves a dirty token to BeingCleaned; handleInput then flags rubbing while the pointer
 * moves over it, and update blends the tint from brown to gold until it turns Clean and records
 * that in GameInfo. Glow, shadow and a count tab are added or shown on request.
 */
using UnityEngine;
using System;

public class Token : ButtonBase, ISleeveElement, ISlidable
{
	//tokens
	private Element _token;
	/// <summary>
	/// Only a SleeveToken is accepted; any other Sleeve is ignored. The token takes the accepted
	/// sleeve's layer.
	/// </summary>
	public Sleeve sleeve { get { return _sleeve; } set {
		if (value is SleeveToken)
		{
			_sleeve = value as SleeveToken;
			root.layer = _sleeve.root.layer; 
		}
	} }
	private SleeveToken _sleeve;
	private GameInfo _gameInfo;
	private bool _isRubbing = false;
	private StateToken _state;
	private float _rubSpeed = 1;
	private float _rubValue = 0;
	/// <summary>
	/// Dirty and clean tints as 0–255 RGB; update interpolates between them.
	/// </summary>
	private int _dirtyR = 116;
	private int _dirtyG = 84;
	private int _dirtyB = 50;
	private int _cleanR = 243;
	private int _cleanG = 213;
	private int _cleanB = 0;
	private WMPoint _colorPoint;
	//shadows/glows
	private Element _shadow;
	private AnimatedElement _glow;
	private enum StateToken
	{
		None,
		Missing,
		Dirty,
		BeingCleaned,
		Clean
	}
	
	public Token(WMTweener pTweener, SleeveToken pSleeve, params object[] pParams) : base(pTweener, pParams)
	{
		sleeve = pSleeve;
		//
		setButtonScaleBase(0.4f, 0.4f, 1);
		setCustomHitSize(5, 5, 0, 0);
		_isRubbing = false;
		_colorPoint = new WMPoint();
		//
		if (_gameInfo.tokensCollected > 0)
		{
			try
			{
				// D3 pads the id to three digits, e.g. id 7 loads minigame007_token.
				_token = addElement(new Element( new object[]{"asset", "minigame"+_gameInfo.id.ToString("D3")+"_token", "y", 0f }));
			}
			catch (NullReferenceException)
			{
				Debug.Log("Token for game '" + _gameInfo.id + "' was not found.");
				SetState(StateToken.Missing);
			}
		}
		else
		{
			disable();
			SetState(StateToken.Missing);
		}
		//
		if (_gameInfo.wasTokenCleaned)
		{
			SetState(StateToken.Clean);
		}
		else
			SetState(StateToken.Dirty);
		//
		_glow = addElement(new AnimatedElement(new object[] { "id", "Glow", "asset", "ItemEffects", "z", 0.1f, "color", new Color(1,1, 100f/255f) }));
		_glow.setActive(false);
	}
	
	private void SetState(StateToken pState)
	{
		// Missing is terminal: once set, no later state is applied.
		if (!_state.Equals(StateToken.Missing))
		{
			_state = pState;
			switch (_state)
			{
				case StateToken.Dirty:
					_colorPoint.to(_dirtyR, _dirtyG, _dirtyB);
					_token.color = WMUtils.ConvertRGBToColor((int)_colorPoint.x, (int)_colorPoint.y, (int)_colorPoint.z);
				break;
				
				case StateToken.BeingCleaned:
				break;
				
				case StateToken.Clean:
					_colorPoint.to(_cleanR, _cleanG, _cleanB);
					_token.color = WMUtils.ConvertRGBToColor((int)_colorPoint.x, (int)_colorPoint.y, (int)_colorPoint.z);
					_gameInfo.wasTokenCleaned = true;
				break;
			}
		}
	}

	protected override void _init(WMDictionary<string, object> pDict) {
		base._init(pDict);
		//
		if (pDict.ContainsKey("gameInfo")) {
			_gameInfo = pDict["gameInfo"] as GameInfo;
		} else {
			throw new UnityException("(Token)[_init] Include gameInfo when creating a Token.");
		}
	}
	
	public override void dispose() {
		_colorPoint.dispose();
		_sleeve = null;
		_colorPoint = null;
		_shadow = null;
        _gameInfo = null;
        _token = null;
        base.dispose();
	}
	
	public 	void interpretTheta(float pTheta)
	{
	}
	
	public override void update(float dt)
	{
		switch(_state)
		{
			case StateToken.Dirty:
			break;
			
			case StateToken.BeingCleaned:
				if (_isRubbing)
				{
					// Progress keeps what was rubbed before a pause; at speed 1, one second of
					// rubbing in total cleans the token.
					_rubValue += dt * _rubSpeed;
					if (_rubValue >= 1)
					{
						_rubValue = 1;
						SetState(StateToken.Clean);
					}
					else
					{
						// Linear blend from dirty to clean, e.g. at 0.5: R 116+0.5·127=179.5, G
						// 148.5, B 25, cast to 179, 148, 25.
						var _dR = _dirtyR + _rubValue * (_cleanR - _dirtyR);
						var _dG = _dirtyG + _rubValue * (_cleanG - _dirtyG);
						var _dB = _dirtyB + _rubValue * (_cleanB - _dirtyB);
						_colorPoint.to(_dR, _dG, _dB);
						_token.color = WMUtils.ConvertRGBToColor((int)_colorPoint.x, (int)_colorPoint.y, (int)_colorPoint.z);
					}
				}
			break;
			
			case StateToken.Clean:
			break;
		}
		UpdateShadowPosition();
		base.update(dt);
	}
	
	override protected void _click()
	{
		// A dirty token's first click starts cleaning; the base click still runs in every state.
		if (!IsBeingCleaned() && !IsClean())
		{
			SetState(StateToken.BeingCleaned);
		}
		base._click();
	}
	
	/// <summary>
	/// Empty override silences the default click sound.
	/// </summary>
	protected override void _playSoundClick()
	{
	}

	public bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		switch(_state)
		{
			case StateToken.Dirty:
			break;
			case StateToken.BeingCleaned:
				// Rubbing counts only while the pointer is held, over the token and moving; any
				// other input stops it and is left unconsumed.
				if (pPointer.down && containsInput && pPointer.phase.Equals(INPUT_PHASE.MOVE))
				{
					if (!_isRubbing)
						_isRubbing = true;
					return true;
				}
				else
					_isRubbing = false;
			break;
			case StateToken.Clean:
			break;
		}
		return false;
	}

	public	bool IsClean(){return _state.Equals(StateToken.Clean);}
	public	bool IsDirty(){return _state.Equals(StateToken.Dirty);}
	public	bool IsBeingCleaned(){return _state.Equals(StateToken.BeingCleaned);}
	
	public void HideGlow()
	{
		if (_glow != null) _tween.tween(_glow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, 0, "def").onComplete(DoHideGlowComplete);
	}
	
	public void ShowGlow()
	{
		if (_glow != null)
		{
			_glow.setActive(true);
			_glow.animate("Token Round Glow");
			_tween.tween(_glow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 1f, "scaleY", 1f}), true, string.Empty, 0, "def");
		}
	}
	
	private void DoHideGlowComplete(params object[] parameters)
	{
		_glow.setActive(false);
	}

	public void HideShadow()
	{
		if (_shadow != null) _tween.tween(_shadow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"alpha", 0}), true, string.Empty, 0, "def");
	}
	
	public void ShowShadow()
	{
		if (_shadow != null) _tween.tween(_shadow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"alpha", 0.75f}), true, string.Empty, 0, "def");
	}
	
	public void AddShadow()
	{
		// Added once, to the sleeve rather than the token, and only when at least one token was
		// collected; UpdateShadowPosition then copies the token's x each frame.
		if (_sleeve != null && _shadow == null && _gameInfo.tokensCollected > 0)
		{
			_shadow = sleeve.addElement(new Element(new object[]{ "asset", "UI_Shadow", "y", 0.7f, "z", 0.1f, "scale", 0.5f}));
			_shadow.renderable.alpha = 0.75f;
		}
	}
	
	public void AddNumber()
	{
		var number = sleeve.addElement(new Element(new object[] { "asset", "UI_NumberTab", "y", 1f, "z", -0.1f, "scale", 0.5f}));
		// The tab shows tokensCollected as text on the sleeve.
		number.addElement(new TextElement(new object[] { "asset", "TikiIslandFont", "text", _gameInfo.tokensCollected, "scale", 0.75f, "y", 0.05f, "z", -0.1f, "anchor", TextAnchor.MiddleCenter}));
	}
	
	private void UpdateShadowPosition()
	{
		if (_shadow != null) _shadow.pos.x = pos.x;
	}
}
