/// <summary>
/// A ButtonBase that adds no behavior of its own.
/// </summary>
public class TextFieldButton : ButtonBase {
	
	public TextFieldButton(WMTweener pTween, params object[] pParams) : base(pTween, pParams) {

	}
	
	protected override void _init (WMDictionary<string, object> pDict) {
		base._init(pDict);
	}

	public override void dispose () {
		base.dispose ();
	}
	
}
