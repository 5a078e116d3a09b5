/// <summary>
/// A button that draws nothing itself; it forwards each visual state to the owning IPrimaryButton,
/// so taps on this part change the parent's look.
/// </summary>
public class SubButtonElement : ButtonBase {
	
	private IPrimaryButton _parent;
	
	/// <summary>
	/// parent may be null; every render method then does nothing.
	/// </summary>
	public SubButtonElement(IPrimaryButton parent, WMTweener tweener, params object[] parameters) : base(tweener, parameters) {
		_parent = parent;
	}
	
	public override void dispose () {
		// Clears the link so render calls after dispose no longer reach the parent.
		_parent = null;
		
		base.dispose ();
	}
	
	protected override void _init (WMDictionary<string, object> pDict) {
		base._init (pDict);
	}
	
	protected override void _renderUp () {
		if(_parent != null) _parent.renderUp();
	}
	
	protected override void _renderOver () {
		if(_parent != null) _parent.renderOver();
	}
	
	protected override void _renderOut () {
		if(_parent != null) _parent.renderOut();
	}
	
	protected override void _renderDown () {
		if(_parent != null) _parent.renderDown();
	}
	
	protected override void _renderReturnUp () {
		if(_parent != null) {
			_parent.renderReturnUp();
			// Forwards to the parent again through _renderUp, so the parent gets renderReturnUp
			// and then renderUp.
			_renderUp();
		}
	}
	
	protected override void _renderDisabled () {
		if(_parent != null) _parent.renderDisabled();
	}

}
