/// <summary>
/// Runs an eat-the-pile tap game of 15 taps. The constructor picks the setting from the saved story
/// state. Init freezes the pile's shrink clip at its first frame. Each tap while Idle shows a
/// splotch at the next position in the table, counts the patty and sets the shrink clip's progress
/// to eaten/15. When the splotch clip completes, DoEvent saves the camera position and returns to
/// Idle. Idle either enables the pile again or, once all 15 are eaten, moves to Done, plays a burp
/// and shakes the camera.
/// </summary>
public class PattyPile : AnimatedButton {
	
	private enum StatePile { None, Init, Idle, Action, Done }
	private enum SettingPile { None, KrustyKrab, ChumBucket }
	
	private StatePile		_state;
	private SettingPile		_setting;
	
	/// <summary>
	/// Kept as a float so _currentPatty / _numberOfPatties gives a fraction (3 / 15f = 0.2) and not
	/// integer 0; it must match the 15 rows of _splotchPositions.
	/// </summary>
	private float			_numberOfPatties = 15f;
	private int				_currentPatty;
	
	/// <summary>
	/// _shakes counts shake steps; origX and origY hold the camera position saved in DoEvent, which
	/// the shake restores at its end.
	/// </summary>
	private int				_shakes;
	private float			origX;
	private float			origY;
	
	private AnimatedElement	_splotch;
	/// <summary>
	/// One {x, y} row per patty, read with the count taken before the increment, so Action reads
	/// rows 0 to 14.
	/// </summary>
	private float[,] 		_splotchPositions;
	
	public PattyPile(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// Init splotch
		_splotch = addElement<AnimatedElement>(new AnimatedElement(new object[]{"id", "Splotch", "asset", "Patty"}));
		_splotchPositions = new float[,]{
			{0.078f, -1.173f}, {0.228f, -0.806f}, {-0.133f, -0.794f}, {-0.265f, -0.89f}, {0.438f, -0.896f},
			{-0.458f, -0.505f}, {0.618f, -0.493f}, {-0.302f, -0.385f}, {0.474f, -0.421f}, {0.065f, -0.361f},
			{-0.609f, -0.096f}, {0.787f, -0.126f}, {-0.362f, -0.03f}, {0.462f, -0.03f}, {0.059f, 0.03f}
		};
		_splotch.sortingLayerName = "Midground 3";
		_splotch.lockSortingLayer();
		
		// Set custom hit size
		setCustomHitSize(2f, 2f, 0f, 0f);
		
		// Completion of the splotch clip is what moves the pile from Action back to Idle.
		_splotch.addCompleteDelegate(onAnimationEvent);
		
		
		// Set Setting
		SetSetting();

		// Go Start
		SetState(StatePile.Init);
	}
	
	public override void dispose () {
		_splotch = null;
		_splotchPositions = null;
		
		base.dispose ();
	}
	
	public override void update (float dt) {
		base.update (dt);
	}
	
	public override void handleClick (WMEvent pEvent) {
		switch(_state) {
			case StatePile.Idle:
				SetState(StatePile.Action);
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
	
	/// <summary>
	/// Init falls straight into Idle, and Idle can fall into Done. Action waits for the splotch
	/// clip to complete. Done has no case, so only the field changes and later clicks are ignored.
	/// </summary>
	private void SetState(StatePile pState) {
		_state = pState;
		switch(_state) {
			case StatePile.Init:
				_splotch.speed = 2f;
				switch(_setting) {
					case SettingPile.ChumBucket:
						mainAnimation.animate("Chumstick Pile Shrink", 0, 0f);
						break;
					case SettingPile.KrustyKrab:
						mainAnimation.animate("Patty Pile Shrink", 0, 0f);
						break;
				}
				// With speed 0 the clip never plays on its own; its frame is set only by the
				// progress argument of later animate calls.
				mainAnimation.speed = 0f;
				SetState(StatePile.Idle);
				break;
			case StatePile.Idle:
				_splotch.setActive(false);		// Hide Splotch
				// After the 15th tap _currentPatty is 15, which equals 15f, so the game ends here
				// and enable() is not called.
				if(_currentPatty == _numberOfPatties) {
					SetState(StatePile.Done);
					// _state is already Done here, so the sound and the shake cannot be started
					// again by a click.
					_playClip("burpv2");
					_shakeCamera();
				} else {
					enable();		// Player start playing
				}
				break;
			case StatePile.Action:
				// Splotch an effect
				_splotch.setActive(true);
				_splotch.animate("Patty Pile Splotch");
				
				// Set Splotch position
				_splotch.pos.to(_splotchPositions[_currentPatty, 0], _splotchPositions[_currentPatty, 1], 0f);
				
				// Add score
				_currentPatty ++;
				
				// Play Sound
				_playClip("spongebob_wumboware_41_chomp");
				
				// Set animation progress
				switch(_setting) {
					case SettingPile.ChumBucket:
						// Progress is the eaten share of the pile, e.g. after the 5th tap 5 / 15 ≈
						// 0.333.
						mainAnimation.animate("Chumstick Pile Shrink", 0, _currentPatty / _numberOfPatties);
						break;
					case SettingPile.KrustyKrab:
						mainAnimation.animate("Patty Pile Shrink", 0, _currentPatty / _numberOfPatties);
						break;
				}
				break;
		}
	}

	private void SetSetting() {
		// Story3A, 3B and 3C use the ChumBucket clips; every other story state uses the KrustyKrab
		// clips.
		switch(SaveManager.instance.saveData.storyData.storyState) {
			case StoryState.Story3A:
			case StoryState.Story3B:
			case StoryState.Story3C:
				_setting = SettingPile.ChumBucket;
				break;
			default:
				_setting = SettingPile.KrustyKrab;
				break;
		}
	}
	
	private void onAnimationEvent() {
		switch(_splotch.currentClip) {
			case "Patty Pile Splotch":
				DoEvent();
				break;
		}
	}
	
	private void _shakeCamera(params object[] pParams) {
		if(ViewManager.instance.worldCamera == null) ViewManager.instance.worldCamera.size *= 0.95f;
		// The check reads the count before incrementing it, so calls that see 0 to 8 each start a
		// tween (9 steps). The call that sees 9 restores the saved position and resets the count
		// for the next shake.
		if(_shakes ++ > 8) {
			ViewManager.instance.worldCamera.renderable.x = origX;
			ViewManager.instance.worldCamera.renderable.y = origY;
			_shakes = 0;
			return;
		}
		// Each 0.05 s step moves to a random point within ±0.2 of the current position on each
		// axis, and its completion calls this method again.
		_tween.tween(ViewManager.instance.worldCamera.renderable, 0.05f, WMTweener.tweenDict("x", WMUtils.getRandom(ViewManager.instance.worldCamera.renderable.x - 0.2f, ViewManager.instance.worldCamera.renderable.x + 0.2f), "y", WMUtils.getRandom(ViewManager.instance.worldCamera.renderable.y - 0.2f, ViewManager.instance.worldCamera.renderable.y + 0.2f)), false, "bump").onComplete(_shakeCamera);
	}
	
	private void DoEvent() {
		// The position is saved before the last Idle so that, on the 15th tap, the shake started
		// from Idle returns the camera to where it started.
		origX = ViewManager.instance.worldCamera.renderable.x;
		origY = ViewManager.instance.worldCamera.renderable.y;
		SetState(StatePile.Idle);
	}

}
