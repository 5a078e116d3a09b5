/*
 * Makes a colored tappable square with an optional float. In Story4 two sine modifiers move it on
 * x and y in update. A tap while Idle fades it out and back in and plays one of twenty random
 * sounds. Completion of the fade-in returns it to Idle.
 */
using UnityEngine;

public class VoidSquare : AnimatedButton {

	private enum StateVoidSquare { None, Idle, Action }
	
	private StateVoidSquare			_state;
	private StoryState				_storyState;
	private SineMod					_sineModX;
	private SineMod					_sineModY;
	private string[]				_sounds;
	
	/// <summary>
	/// pColor is applied after the Idle state is set, through the color property of the base.
	/// </summary>
	public VoidSquare(WMTweener pTweener, Color pColor, params object[] pParams) : base(pTweener, pParams) {
		_getStoryState();
		
		// Set custom hit size
		setCustomHitSize(2f, 2f, 0f, 0f);
		
		// Go Idle
		_setState(StateVoidSquare.Idle);
		
		// Set color
		color = pColor;
		
		// Create a random sound effect array
		_sounds = new string[]{
			"cymbal_short", "detonator_charge_up_06_48k", "dinner_bell_01", "elmo_bounce_sfx_1", "elmo_bounce_sfx_2", "elmo_bounce_sfx_3",
			"elmo_rainbow_bridge_sfx", "gross_impact03", "hit_2", "hs_up", "partyhorn", "payoff_slapper", "poof_03", "pop_bubble",
			"rainbow_play", "safe_dial", "slidewhistledown", "slurp_loop", "splat_09", "wobble1"
		};
	}
	
	public override void dispose () {
		for(int i = 0; i < _sounds.Length; i ++) {
			_sounds[i] = null;
		}
		_sounds = null;
		_sineModX = null;
		_sineModY = null;
		
		base.dispose ();
	}
	
	public override void update (float dt) {
		switch(_storyState) {
			case StoryState.Story4:
				// Runs only for Story4, the one state in which _doFloat created the modifiers.
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);
				break;
		}
		
		base.update (dt);
	}
	
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			case StateVoidSquare.Idle:
				_setState(StateVoidSquare.Action);
				break;
		}
	}

	
	protected override void _init (WMDictionary<string, object> pDict) {
		base._init (pDict);
	}
	
	protected override void _renderUp () {
	}
	
	protected override void _renderOver () {
		// The hover and press tweens change only scale, so alpha is left to the fade in _doEvent.
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 1.01f, "scaleY", 1.01f), true, "quadIn");
	}
	
	protected override void _renderOut () {
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f), true, "elasticOut");
	}
	
	protected override void _renderDown () {
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 0.99f, "scaleY", 0.99f), true, "quadOut");
	}
	
	protected override void _renderReturnUp () {
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f), true, "quadOut");
		_renderUp();
	}
	
	protected override void _renderDisabled () {
	}
	
	private void _setState(StateVoidSquare pState) {
		_state = pState;
		switch(_state) {
			case StateVoidSquare.Idle:
				enable();
				break;
			case StateVoidSquare.Action:
				_doEvent();
				break;
		}
	}
	
	private void _getStoryState() {
		_storyState = SaveManager.instance.saveData.storyData.storyState;
		switch(_storyState) {
			case StoryState.Story4:
				_doFloat();
				break;
		}
	}
	
	private void _doEvent() {
		_tween.tween(_render, 0.3f, WMTweener.tweenDict("alpha", 0f), true, string.Empty, 0f, "alpha");
		// The fade-in is passed 0.5 as its delay argument, so the square stays hidden for a moment
		// before it returns. Its completion sets Idle.
		_tween.tween(_render, 0.3f, WMTweener.tweenDict("alpha", 1f), false, string.Empty, 0.5f, "alpha").onComplete(_onEventComplete);
		
		_playSound();
	}
	
	private void _onEventComplete(params object[] pParams) {
		_setState(StateVoidSquare.Idle);
	}
	
	private void _doFloat() {
		if(_sineModX == null) _sineModX = new SineMod();
		else _sineModX.stop();
		if(_sineModY == null) _sineModY = new SineMod();
		else _sineModY.stop();
		// 0.25 × π × 0.5 ≈ 0.393. The random value in 0 to 2π gives each axis and each square its
		// own start.
		_sineModX.doWave(0.0005f, 0.25f * Mathf.PI * 0.5f, WMUtils.getRandom(0f, Mathf.PI * 2));
		_sineModY.doWave(0.0005f, 0.25f * Mathf.PI * 0.5f, WMUtils.getRandom(0f, Mathf.PI * 2));
	}
	
	private void _playSound() {
		// Play a random sound
		_playClip(_sounds[WMUtils.getRandom(0, _sounds.Length - 1)]);
	}
	
}
