/*
 * Builds a modal leaderboard panel from the saved high scores and closes it through the app's flow
 * events. _buildScreen places a title, three column headers and one row per stored score inside a
 * MenuBox. The menu's input stays off until the open animation's completion handler turns it on.
 * Escape presses made while the screen is open are passed to the menu, whose cancel handler,
 * _onEventX, requests the close flow and then blocks further input.
 */
using System;

//-------------------------------------------------------------------------------------------------
// This screen shows the leaderboard from game data.
//-------------------------------------------------------------------------------------------------
public class ScreenLeaderboard : ScreenBase {
	// Holds all the elements that setup this screen.
	private Element _tray;

	// This is our common solterex' talk wrapper.
	private MenuBox _menu;


	/// <summary>
	/// Placed on the Foreground sorting layer, the same layer ScreenOptions uses for its panel.
	/// </summary>
	public ScreenLeaderboard( string pId, params object[] pParams ) : base( pId, pParams ) {
		sortingLayerName = "Foreground";
	}
	
//=================================================================================================
// private methods
//=================================================================================================
	override public void dispose() {
		// Broadcasts event_enable_input_menu before the references are released, as
		// ScreenOptions.dispose also does.
		RalnoTec.instance.dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( "event_enable_input_menu" ) );

		_tray = null;
		_menu = null;

		base.dispose();
	}

//-------------------------------------------------------------------------------------------------
	override protected void _buildScreen() {
		_tray = addElement( new Element( "id", "Tray" ) );

		_menu = _tray.addElement( new MenuBox( "ScreenLeaderboard", MenuBox.MENU_TYPE.Leaderboard, 1.0f, "id", "MenuBox", "scale", 0.5f ) );
		// Menu input starts off and is only turned on in _onOpenComplete, so the menu ignores
		// presses made during the opening animation.
		_menu.inputEnabled = false;

		var scores = SaveManager.instance.saveData.gameData.highScores;

		// Title.
		_menu.addText( "leaderboard.title", 0.0f, -3.6f, -0.04f );

		// Headers.
		_menu.addText( "leaderboard.name", -2.25f, -2.2f, -0.04f );
		_menu.addText( "leaderboard.score", 1.35f, -2.2f, -0.04f );
		_menu.addText( "leaderboard.streak", 5.0f, -2.2f, -0.04f );

		// Scores.
		for ( int i = 0; i < scores.Count; i++ ) {
			// Each row sits 2 units further along y than the last, starting at -0.6: index 0 gives
			// -0.6, index 1 gives 1.4 and index 2 gives 3.4. Trophy names use the 1-based rank, so
			// index 0 loads Trophy1. Score and streak use the n0 format, which groups thousands by
			// the current culture, so 12345 shows as 12,345 under an English culture.
			HighScore score = scores[i];

			// Trophy.
			_menu.addElement( new Element( "asset", "Trophy" + ( i + 1 ), "x", -4.95f, "y", ( i * 2 ) - 0.6f, "z", -0.04f, "scale", 0.8f ) );

			// Name.
			_menu.addUnlocalizedText( score.name.ToUpper(), "TradeGothicFont", -2.25f, (i * 2) - 0.6f, -0.01f, 1000, 2.5f );

			// Score.
			_menu.addUnlocalizedText( String.Format( "{0:n0}", score.score ), "TradeGothicFont", 1.35f, (i * 2) - 0.6f, -0.01f, 1000, 2.4f );

			// Streak.
			_menu.addUnlocalizedText( String.Format( "{0:n0}", score.streak ), "TradeGothicFont", 5.0f, (i * 2) - 0.6f, -0.01f, 1000, 2.4f );
		}

		_menu.onCancelEvent( _onEventX );
	}

//-------------------------------------------------------------------------------------------------
	override protected void _openScreen() {
		_menu.setVisiblity( true ).onComplete( _onOpenComplete );
	}

//-------------------------------------------------------------------------------------------------
	override protected void _onOpenComplete( params object[] pParams ) {
		_menu.inputEnabled = true;
		base._onOpenComplete( pParams );
	}
		
//-------------------------------------------------------------------------------------------------
	override protected void _closeScreen() {
		_menu.setVisiblity( false ).onComplete( _onCloseComplete );
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventX() {
		// Cancels are ignored unless the screen is fully open, on top and still accepting input.
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false || _inputEnabled == false )
			return;

		RalnoTec.instance.dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( "flow_event", new object[] { "id", "flow_close_leaderboard" } ) );
		// Cleared right after dispatching, so a second cancel before the close finishes cannot
		// request the close flow again.
		_inputEnabled = false;
	}

//-------------------------------------------------------------------------------------------------
	override protected void _onEventInput( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer ) {
		if ( _isOnTop == false || _inputEnabled == false )
			return;

		switch ( _state ) {
			case SCREEN_STATE.OPEN:
				switch ( pInput ) {
					case INPUT_TYPE.INPUT_ESCAPE:
						// Only the DOWN phase of escape reaches the menu, whose cancel handler was
						// registered as _onEventX in _buildScreen.
						if ( pPhase.Equals( INPUT_PHASE.DOWN ) ) {
							_menu.handleInput( pInput, pPhase, pPointer );
						}

						break;
				}

				break;
		}
	}
}
