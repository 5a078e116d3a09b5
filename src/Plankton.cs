/// <summary>
/// A character button: tapping it while idle plays a tap clip with a sound, and completion of that
/// clip returns it to the looping idle clip and enables it again.
/// </summary>
public class Plankton : AnimatedButton {
	
	private enum StatePlankton { None, Idle, Action }
	
	private StatePlankton _state;
	
	public Plankton(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// Set custom hit size
		setCustomHitSize(3f, 3f, 0f, 1f);
		
		// Completion events drive the return from Action to Idle, so removing this leaves the
		// button stuck in Action.
		mainAnimation.addCompleteDelegate(_onAnimationEvent);

		_setState(StatePlankton.Idle);
	}
	
	public override void dispose () {
		base.dispose ();
	}
	
	public override void update (float dt) {
		base.update (dt);
	}
	
	/// <summary>
	/// Only Idle reacts; clicks during the tap clip are ignored.
	/// </summary>
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			case StatePlankton.Idle:
				_setState(StatePlankton.Action);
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
	
	private void _setState(StatePlankton pState) {
		_state = pState;
		switch(_state) {
			case StatePlankton.Idle:
				mainAnimation.animate("Plankton Money Idle");
				// Idle is the only state that calls enable(), so the button can be used again only
				// after the tap clip completes.
				enable();
				break;
			case StatePlankton.Action:
				mainAnimation.animate("Plankton Money Tap");
				_playClip("sbmg_plankton_evilv1");
				break;
		}
	}
	
	private void _onAnimationEvent() {
		// Only the tap clip's completion changes state; completion of the idle clip matches no
		// case and is ignored.
		switch(mainAnimation.currentClip) {
			case "Plankton Money Tap":
				_doEvent();
				break;
		}
	}
	
	private void _doEvent() {
		_setState(StatePlankton.Idle);
	}
	
}
