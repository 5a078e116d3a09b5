/// <summary>
/// A character button that swaps a static clip for an animated one on tap. Completion of that clip
/// (or of the yawn clip) brings it back to the static Idle clip and enables it again.
/// </summary>
public class Squidward : AnimatedButton {
	
	private enum StateSquidward { None, Idle, Action }
	
	private StateSquidward _state;
	
	public Squidward(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// Set custom hit size
		setCustomHitSize(3f, 3f, 0f, 1f);
		
		// Without this completion handler the button would never leave Action.
		mainAnimation.addCompleteDelegate(OnAnimationEvent);
		
		SetState(StateSquidward.Idle);
	}
	
	public override void dispose () {
		base.dispose ();
	}
	
	public override void update (float dt) {
		base.update (dt);
	}
	
	/// <summary>
	/// Only Idle reacts; clicks while the Action clip plays are ignored.
	/// </summary>
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			case StateSquidward.Idle:
				SetState(StateSquidward.Action);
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
	
	private void SetState(StateSquidward pState) {
		_state = pState;
		switch(_state) {
			case StateSquidward.Idle:
				mainAnimation.animate("Squidward Static_000");
				enable();
				break;
			case StateSquidward.Action:
				// The Action clip is the one named Idle_000, while the Idle state shows
				// Static_000.
				mainAnimation.animate("Squidward Idle_000");
				break;
		}
	}
	
	private void OnAnimationEvent() {
		// Yawn_000 is never started in this class, but its completion also returns the button to
		// Idle.
		switch(mainAnimation.currentClip) {
			case "Squidward Yawn_000":
			case "Squidward Idle_000":
				DoEvent();
				break;
		}
	}
	
	private void DoEvent() {
		SetState(StateSquidward.Idle);
	}

}
