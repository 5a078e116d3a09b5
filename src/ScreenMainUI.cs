/*
 * Base screen for the in-game HUD that builds a root tray holding a left and a right side tray and
 * swings both into view. Each side tray starts one unit past its horizontal edge of the view,
 * turned edge-on by 90 degrees on Y in opposite directions. Opening tweens both rotations to 0
 * with a bounce, and closing turns them back. The trays are protected fields, so subclasses can
 * attach content to them.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------------
// This screen encapsulates common elements and logic for the in game ui.
//-------------------------------------------------------------------------------------------------
public class ScreenMainUI : ScreenBase {
	// Holds all the elements that setup this screen.
	protected Element _tray;
	protected Element _leftTray;
	protected Element _rightTray;

	
	public ScreenMainUI( string pId, params object[] pParams ) : base( pId, pParams ) { }

	
//=================================================================================================
// private methods
//=================================================================================================
	override protected void _buildScreen() {
		_tray = addElement( new Element( "id", "Tray" ) );
		// An x of -VIEW_W - 1 puts this tray one unit beyond the view width on the left, and the
		// right tray mirrors it at VIEW_W + 1.
		_leftTray = _tray.addElement( new Element( "id", "LeftTray", "x", -ConstantsApp.VIEW_W - 1.0f, "rotY", 90.0f ) );
		_rightTray = _tray.addElement( new Element( "id", "RightTray", "x", ConstantsApp.VIEW_W + 1.0f, "rotY", -90.0f ) );
	}

//-------------------------------------------------------------------------------------------------
	override protected void _addEventListeners() {
		// Both listener overrides only defer to the base class.
		base._addEventListeners();
	}

//-------------------------------------------------------------------------------------------------
	override protected void _removeEventListeners() {
		base._removeEventListeners();
	}

//-------------------------------------------------------------------------------------------------
	override public void dispose() {
		_tray = null;
		_leftTray = null;
		_rightTray = null;
		
		base.dispose();
	}
	
//-------------------------------------------------------------------------------------------------
	override protected void _openScreen() {
		_tween.tween( _leftTray.renderable, 0.5f, WMTweener.tweenDict( "rotationY", 0.0f ), true, "bounceOut" );
		// Both tweens last 0.5 seconds, so only the right tray's tween is given the
		// _onOpenComplete callback.
		_tween.tween( _rightTray.renderable, 0.5f, WMTweener.tweenDict( "rotationY", 0.0f ), true, "bounceOut" ).onComplete( _onOpenComplete );
	}
	
//-------------------------------------------------------------------------------------------------
	override protected void _closeScreen() {
		_tween.tween( _leftTray.renderable, 0.2f, WMTweener.tweenDict( "rotationY", 90.0f ), true, "quad" );
		// Closing is quicker, 0.2 seconds with quad easing, and again only the right tray's tween
		// triggers _onCloseComplete.
		_tween.tween( _rightTray.renderable, 0.2f, WMTweener.tweenDict( "rotationY", -90.0f ), true, "quad" ).onComplete( _onCloseComplete );
	}
}
