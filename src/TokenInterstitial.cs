
/// <summary>
/// A collectible token that drifts and spins around the screen, bounces off bounds two units beyond
/// the view, and is collected with one click. It needs a gameInfo entry. With a GameInfo it builds
/// gold token art, falling back to the minigame010 asset, plus a hidden burst effect, and it
/// launches from below the screen with a random heading and spin. A click raises tokensCollected
/// once, shrinks the token and plays the burst.
/// </summary>
public class TokenInterstitial : ButtonBase
{
	//tokens
	private Element _token;
	//fx
	private AnimatedElement _effects;
	//members
	private GameInfo _gameInfo;
	//
	private bool _wasClicked = false;
	private float _angularVelocity;
	public TokenInterstitial(WMTweener pTweener, params object[] pParams) :base(pTweener, pParams)
	{
		setButtonScaleBase(0.4f, 0.4f, 1);
		setCustomHitSize(5f, 5f, 0, 0);
		//
		if (_gameInfo != null)
		{
			try
			{
				_token = addElement(new Element( new object[]{"asset", "minigame"+_gameInfo.id.ToString("D3")+"_token", "y", 0f }));
			}
			catch (System.NullReferenceException)
			{
				UnityEngine.Debug.Log ("Token for game '"+_gameInfo.id+"' was not found.");
				_token = addElement(new Element( new object[]{"asset", "minigame010_token", "y", 0f }));
			}
			_token.color = WMUtils.ConvertRGBToColor(243, 213, 0);
			//
			_effects = addElement(new AnimatedElement( new object[]{"asset", "ItemEffects", "color", new UnityEngine.Color(1f, 1f, 100f/255f) }));
			_effects.renderable.rotationZ = WMUtils.getRandom(0f, 360f);
			_effects.setActive(false);
			
			_pos.x = 0;
			_pos.y = -ConstantsApp.VIEW_H-2;
			
			var _xV = 5;
			float _yV = WMUtils.getRandom(10f, 170f);
			// Speed 5 along x, then turned by rotateTo with a random 10–170 value.
			_velocity.to(_xV, 0, 0);
			_velocity.rotateTo(_yV);
			
			_render.rotationZ = WMUtils.getRandom(0f, 360f);
			// Spins at 90 units per second of dt, in a randomly chosen direction.
			_angularVelocity = WMUtils.getRandom(0, 1) == 0 ? -90 : 90;
		}
	}

	protected override void _init(WMDictionary<string, object> pDict) {
		base._init(pDict);
		//
		if (pDict.ContainsKey("gameInfo")) {
			_gameInfo = pDict["gameInfo"] as GameInfo;
		} else {
			throw new UnityEngine.UnityException("(Card)[_init] Include gameInfo when creating a Card.");
		}
	}
	
	public override void dispose() {
		_token = null;
		_effects = null;
		_gameInfo = null;
		base.dispose();
	}
	
	public override void update(float dt)
	{
		updatePosFromVelocity(dt);
		_render.rotationZ += _angularVelocity * dt;
		
		// Past a bound, the position is clamped back onto it and that velocity axis reversed, so
		// the token bounces within ±(VIEW_W+2) by ±(VIEW_H+2).
		if (_pos.x > ConstantsApp.VIEW_W+2){
			_velocity.x *= -1;
			_pos.x = ConstantsApp.VIEW_W+2;
		}else if (_pos.x < -ConstantsApp.VIEW_W-2){
			_velocity.x *= -1;
			_pos.x = -ConstantsApp.VIEW_W-2;
		}
		
		if (_pos.y > ConstantsApp.VIEW_H+2){
			_velocity.y *= -1;
			_pos.y = (ConstantsApp.VIEW_H+2);
		}else if (_pos.y < -ConstantsApp.VIEW_H-2){
			_velocity.y *= -1;
			_pos.y = (-ConstantsApp.VIEW_H-2);
		}
		
		base.update(dt);
	}
	
	override protected void _click()
	{
		// _wasClicked makes collection count only once, even when more clicks arrive.
		if (!_wasClicked)
		{
			_wasClicked = true;
			base._click();
			_doCollect();
		}
	}
	
	private void _doCollect()
	{
		_gameInfo.tokensCollected++;
		_tween.tween(_token.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, 0.0f, "def");
		_effects.setActive(true);
		_effects.animate("Yellow Collect Burst 1",0,0);
	}
	
	protected override void _playSoundClick()
	{
	}
}
