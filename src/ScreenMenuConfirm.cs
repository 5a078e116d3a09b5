/*
 * Shows a small yes/no panel that confirms leaving for the menu and turns the choice into flow
 * events. The tray starts shrunk to a tenth of its size on X and Y and is scaled up on open. The
 * yes button dispatches flow_quit_game and the no button dispatches flow_close_confirm, each only
 * while the screen is OPEN. Escape is polled directly from the input system and routed through the
 * no handler. The close animation's completion hands control back to the base screen through
 * _onCloseComplete.
 */
using UnityEngine;

public class ScreenMenuConfirm : ScreenBase {
	// Holds all the elements that setup this screen.
	private Element _tray;
	private ButtonBase _yesButton;
	private ButtonBase _noButton;

	public ScreenMenuConfirm( string pId, params object[] pParams ) : base( pId, pParams ) { }
	
//=================================================================================================
// private methods
//=================================================================================================
	override public void dispose() {
		_tray = null;
		_yesButton = null;
		_noButton = null;
		
		base.dispose();
	}

//-------------------------------------------------------------------------------------------------
	override protected void _buildScreen() {
		// X and Y at 0.1 are the collapsed size that _openScreen grows from; Z is set once to
		// 1.25, the final size the open tween gives X and Y.
		_tray = addElement( new Element( "id", "tray", "scaleX", 0.1f, "scaleY", 0.1f, "scaleZ", 1.25f ) );

		_tray.addElement( new Element( "asset", "Prefabs/UI/pause/UINarrowPanel", "scale", 0.85f ) );
		_tray.addElement( new Element( "asset", "Prefabs/UI/fonts/headers/ReturnToMenu", "z", -0.25f ) );

		// The yes and no buttons sit 1.75 units either side of centre at the same height. Each
		// gets an icon and a rotated background sprite drawn with order -1.
		_yesButton = _tray.addElement( new ButtonBase( _tween, "asset", "Prefabs/UI/XD_buttons/UIButtonSmallGL", "x", -1.75f, "y", 0.7f, "z", -1.0f ) );
		_yesButton.addElement( new Element( "asset", "Prefabs/UI/sprites/functions/Sprite", "sprite", "Check", "z", -0.25f ) );
		// rotZ 45 with scaleX -1 mirrors this background, while the no button's background uses
		// rotZ 315 and is not mirrored.
		_yesButton.addElement( new Element( "asset", "Prefabs/UI/sprites/misc/Sprite", "sprite", "ButtonBG", "z", -0.25f, "rotZ", 45.0f, "order", -1, "scaleX", -1 ) );
		_yesButton.dispatcher.addEventListener( "solterexBtnClick", _onButtonYesClick );
		_yesButton.setButtonScaleBase( 1.0f, 1.0f, 1.0f );
		
		_noButton = _tray.addElement( new ButtonBase( _tween, "asset", "Prefabs/UI/XD_buttons/UIButtonSmallGR", "x", 1.75f, "y", 0.7f, "z", -1.0f ) );
		_noButton.addElement( new Element( "asset", "Prefabs/UI/sprites/functions/Sprite", "sprite", "X", "z", -0.25f ) );
		_noButton.addElement( new Element( "asset", "Prefabs/UI/sprites/misc/Sprite", "sprite", "ButtonBG", "z", -0.25f, "rotZ", 315.0f, "order", -1 ) );
		_noButton.dispatcher.addEventListener( "solterexBtnClick", _onButtonNoClick );
		_noButton.setButtonScaleBase( 1.0f, 1.0f, 1.0f );
	}

//-------------------------------------------------------------------------------------------------
	override protected void _openScreen() {
		// Tween to make our tray expand in scale to focus on prefabs for the confirm menu.
		_tween.tween( _tray.renderable, 0.15f, WMTweener.tweenDict( "scaleX", 1.375f, "scaleY", 1.375f ), true, "easeOut" );
		// The other tween targets 1.375 and this one targets 1.25, the resting size, so only this
		// one carries the callback to _onOpenComplete.
		_tween.tween( _tray.renderable, 0.15f, WMTweener.tweenDict( "scaleX", 1.25f, "scaleY", 1.25f ), false, "easeIn" ).onComplete( _onOpenComplete );
	}

//-------------------------------------------------------------------------------------------------
	override protected void _closeScreen() {
		// Closing uses a shared bounce helper on the tray, and the tween it returns reports to
		// _onCloseComplete.
		WMTweenUtils.easeBounceOut( _tray, _tween, false ).onComplete( _onCloseComplete );
	}

//=================================================================================================
// event handlers.
//=================================================================================================
	protected void _onButtonNoClick( WMEvent pEvent ) {
		switch ( _state ) {
			case ScreenBase.SCREEN_STATE.OPEN:
				// Clicks made outside the OPEN state, for example during an animation, fall
				// through the switch and do nothing.
				_dispatchFlowEvent( "flow_close_confirm" );				
				break;
		}
	}

//-------------------------------------------------------------------------------------------------
	protected void _onButtonYesClick( WMEvent pEvent ) {
		switch ( _state ) {
			case ScreenBase.SCREEN_STATE.OPEN:
				_dispatchFlowEvent( "flow_quit_game" );
				break;
		}
	}

//-------------------------------------------------------------------------------------------------
	override protected void _onEventInput( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer ) {
		// Escape closes.
		if ( RalnoTec.instance.input.getInputFresh( INPUT_TYPE.INPUT_ESCAPE ) && _isOnTop ) {
			// The pInput and pPhase arguments are not read here; getInputFresh decides. Passing
			// null is harmless because _onButtonNoClick never reads its event, so escape and the
			// no button behave the same.
			_onButtonNoClick( null );
		}
	}
}
