/// <summary>
/// A kitchen-window button whose clips depend on the story setting, chosen once in the constructor.
/// Idle plays the setting's idle clip and enables the window. A tap while Idle plays a Squidward
/// clip: always in the ChumBucket setting, and at random in KrustyKrabSquidward. Completion of that
/// clip returns the window to Idle.
/// </summary>
public class Window : AnimatedButton {
	
	private enum StateWindow { None, Idle, Action }
	private enum SettingWindow { None, KrustyKrab, KrustyKrabSquidward, ChumBucket }
	
	private StateWindow		_state;
	private SettingWindow	_setting;
	
	public Window(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// Set custom hit size
		setCustomHitSize(2f, 2f, 0f, 0f);
		
		mainAnimation.addCompleteDelegate(OnAnimationEvent);
		
		// Set Setting
		SetSetting();

		SetState(StateWindow.Idle);
	}
	
	public override void dispose () {
		base.dispose ();
	}
	
	public override void update (float dt) {
		base.update (dt);
	}
	
	/// <summary>
	/// Only Idle reacts; clicks while a Squidward clip plays are ignored.
	/// </summary>
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			case StateWindow.Idle:
				SetState(StateWindow.Action);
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
	
	private void SetState(StateWindow pState) {
		_state = pState;
		switch(_state) {
			case StateWindow.Idle:
				switch(_setting) {
					case SettingWindow.ChumBucket:
						mainAnimation.animate("Kitchen Window Chum Idle");
						break;
					case SettingWindow.KrustyKrab:
					case SettingWindow.KrustyKrabSquidward:
						mainAnimation.animate("Kitchen Window Idle");
						break;
				}
				enable();
				break;
			case StateWindow.Action:
				switch(_setting) {
					case SettingWindow.ChumBucket:
						mainAnimation.animate("Kitchen Window Chum Squidward");
						break;
					case SettingWindow.KrustyKrab:
						// No clip is started for this setting, so no completion event arrives to
						// return the window to Idle.
						break;
					case SettingWindow.KrustyKrabSquidward:
						// With a 0..1 range the clip plays on about half the taps; on the other
						// half no clip starts and the window goes back to Idle.
						if(WMUtils.getRandom(0, 1) == 0) {
							mainAnimation.animate("Kitchen Window Squidward");
						} else {
							// Assigns the field directly, so the idle clip is not restarted and
							// enable() is not called again.
							_state = StateWindow.Idle;
						}
						break;
				}
				break;
		}
	}
	
	private void SetSetting() {
		// Story1 and Story5 give the plain Krusty Krab window. Story3A, 3B and 3C give the Chum
		// Bucket window. Every other state gives the Krusty Krab window with Squidward.
		switch(SaveManager.instance.saveData.storyData.storyState) {
			case StoryState.Story1:
			case StoryState.Story5:
				_setting = SettingWindow.KrustyKrab;
				break;
			case StoryState.Story3A:
			case StoryState.Story3B:
			case StoryState.Story3C:
				_setting = SettingWindow.ChumBucket;
				break;
			default:
				_setting = SettingWindow.KrustyKrabSquidward;
				break;
		}
	}
	
	private void OnAnimationEvent() {
		switch(mainAnimation.currentClip) {
			case "Kitchen Window Chum Squidward":
			case "Kitchen Window Squidward":
			// Patty1 is not started in this class, but its completion also returns the window to
			// Idle.
			case "Kitchen Window Patty1":
				DoEvent();
				break;
		}
	}
	
	private void DoEvent() {
		SetState(StateWindow.Idle);
	}

}
