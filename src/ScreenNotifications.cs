//-------------------------------------------------------------------------------------------------
// This screen will hold all your notifications you will want.
//-------------------------------------------------------------------------------------------------
public class ScreenNotifications : ScreenBase {
	/// <summary>
	/// Exposes this screen's tweener so notification code can animate on this layer.
	/// </summary>
	public WMTweener tweener { get { return _tween; } }
	
	
	public ScreenNotifications( string pId, params object[] pParams ) : base( pId, pParams ) { }
}
