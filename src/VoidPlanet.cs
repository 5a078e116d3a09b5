/*
 * Makes a tappable object with an optional float. In Story4 the constructor starts two sine
 * modifiers, and update moves the object on x and y every frame. A tap while Idle wobbles it with
 * rotation tweens and plays one of four random sounds. Completion of the last tween returns it to
 * Idle.
 */
using UnityEngine;

public class VoidPlanet : AnimatedButton {
	
	private enum StateVoidSquare { None, Idle, Action }
	
	private StateVoidSquare			_state;
	/// <summary>
	/// Read once in the constructor; update checks this cached value, so a later change of story
	/// state does not start or stop the float.
	/// </summary>
	private StoryState				_storyState;
	private SineMod					_sineModX;
	private SineMod					_sineModY;
	private string[]				_sounds;
	
	public VoidPlanet(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// Must run before the first update; the sine modifiers exist only if this set them up for
		// Story4.
		_getStoryState();
		
		// Set custom hit size
		setCustomHitSize(2f, 2f, 0f, 0f);
		
		// Go Idle
		_setState(StateVoidSquare.Idle);
		
		// Create a random sound effect array
		_sounds = new string[]{
			"spongebob_wumboware_1_closebutton", "jump-boing", "sbmg_plankton_onweight_boingv1", "spongebob_wumboware_43_boing"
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
				// Each frame the modifier takes the current coordinate and dt and returns the new
				// one, so the float is added on top of any other movement.
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);
				break;
		}
		
		base.update (dt);
	}
	
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			// Only Idle starts the wobble; clicks during it are ignored until _onEventComplete
			// sets Idle again.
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
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 1.01f, "scaleY", 1.01f, "alpha", 1f), true, "quadIn");
	}
	
	protected override void _renderOut () {
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f, "alpha", 1f), true, "elasticOut");
	}
	
	protected override void _renderDown () {
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 0.99f, "scaleY", 0.99f, "alpha", 1f), true, "quadOut");
	}
	
	protected override void _renderReturnUp () {
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX", 1f, "scaleY", 1f, "alpha", 1f), true, "quadOut");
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
		// The wobble alternates between +5° and -5° on the z rotation and ends back at 0°, all on
		// the "shake" tag.
		_tween.tween(_render, 0.1f, WMTweener.tweenDict("rotationZ", 5f), true, string.Empty, 0f, "shake");
		_tween.tween(_render, 0.1f, WMTweener.tweenDict("rotationZ", -5f), false, string.Empty, 0f, "shake");
		_tween.tween(_render, 0.1f, WMTweener.tweenDict("rotationZ", 5f), false, string.Empty, 0f, "shake");
		_tween.tween(_render, 0.1f, WMTweener.tweenDict("rotationZ", -5f), false, string.Empty, 0f, "shake");
		_tween.tween(_render, 0.1f, WMTweener.tweenDict("rotationZ", 5f), false, string.Empty, 0f, "shake");
		// Completion of the final tween, the one back to 0°, is what sets Idle and enables the
		// button again.
		_tween.tween(_render, 0.05f, WMTweener.tweenDict("rotationZ", 0f), false, string.Empty, 0f, "shake").onComplete(_onEventComplete);
		
		_playSound();
	}
	
	private void _onEventComplete(params object[] pParams) {
		_setState(StateVoidSquare.Idle);
	}
	
	private void _doFloat() {
		// Reuses existing modifiers after stopping them, so calling this twice does not keep an
		// old wave running.
		if(_sineModX == null) _sineModX = new SineMod();
		else _sineModX.stop();
		if(_sineModY == null) _sineModY = new SineMod();
		else _sineModY.stop();
		// 0.25 × π × 0.5 ≈ 0.393. The last argument is random in 0 to 2π, so each axis and each
		// instance starts from its own value.
		_sineModX.doWave(0.0005f, 0.25f * Mathf.PI * 0.5f, WMUtils.getRandom(0f, Mathf.PI * 2));
		_sineModY.doWave(0.0005f, 0.25f * Mathf.PI * 0.5f, WMUtils.getRandom(0f, Mathf.PI * 2));
	}
	
	private void _playSound() {
		// Play a random sound
		_playClip(_sounds[WMUtils.getRandom(0, _sounds.Length - 1)]);
	}
	
}
