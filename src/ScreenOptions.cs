/*
 * Runs the settings panel and a parental multiplication check that guards purchase restore, both
 * drawn inside one MenuBox whose content is swapped in place. A switch takes two steps:
 * _doOptionsMenu or _doAgeGateMenu hides the current content with a callback that only records the
 * wanted view in _menuBoxFlagOptions. The next update() then clears the menu, rebuilds that
 * content and shows it. While the age gate is active, update() also polls the mobile keyboard
 * every frame and mirrors up to two typed characters into the menu. Button handlers play a sound
 * and dispatch flow events, toggle and save the mute settings, or start a store restore whose
 * outcome arrives through the public callbacks.
 */
using System;
using UnityEngine;
using Soomla.Store;

//-------------------------------------------------------------------------------------------------
// This screen has all the options you can tweak in the game, as well as the age gate screen.
//-------------------------------------------------------------------------------------------------
public class ScreenOptions : ScreenBase {
	// For doing flag style switching for building the tabs
	private enum MenuBoxFlagOptions { None, AgeGate, Options };
	private MenuBoxFlagOptions _menuBoxFlagOptions = MenuBoxFlagOptions.None;

	/// <summary>
	/// Records which content the menu holds now; update() polls the keyboard only in AgeGate.
	/// </summary>
	private enum ScreenOptionsState { AgeGate, Options };
	
	// Holds all the elements that setup this screen.
	private Element _tray;

	// This is our common solterex' talk wrapper.
	private MenuBox _menu;
	
	// Toggles for sound and music.
	private Element _soundOff;
	private Element _soundOn;
	private Element _musicOff;
	private Element _musicOn;
	
	// Our two states of our MenuBox.
    private ScreenOptionsState _screenOptionsState = ScreenOptionsState.Options;
	
	// For input parent prompt.
	private int _shakes;
    /// <summary>
    /// Shows the multiplication question; the two factors are kept in the fields below so
    /// _onEventAnswer can check the typed answer.
    /// </summary>
    private TextElement _mathEquation;
	private int _ageGateNum1;
	private int _ageGateNum2;
	/// <summary>
	/// The last keyboard text read by update(), which _onEventAnswer parses.
	/// </summary>
	private string _answerText = String.Empty;
	private bool _restoringTransactions = false;

	// Fading in/out.
	private Element _black;
	private LoadSpinner _loadSpinner;

	/// <summary>
	/// True while the tray is moved to y -2 for the keyboard. Each path that ends keyboard entry
	/// tests it and tweens the tray back to y 0.
	/// </summary>
	private bool _isFloatingHigh = false;
	
	
	public ScreenOptions( string pId, params object[] pParams ) : base( pId, pParams ) {
		sortingLayerName = "Foreground";
	}

//-------------------------------------------------------------------------------------------------
	override public void dispose() {
		// Broadcasts event_enable_input_menu before the references are released, the same as
		// ScreenLeaderboard.dispose.
		RalnoTec.instance.dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( "event_enable_input_menu" ) );

		_tray = null;
		_menu = null;
		_soundOn = null;
		_soundOff = null;
		_musicOn = null;
		_musicOff = null;
		_black = null;
		_loadSpinner = null;
		
		base.dispose();
	}

//-------------------------------------------------------------------------------------------------
	private ButtonBase createSquareButton( string id, float x, float y, WMEventDispatcher.EventDelegate e, float lineSpacing ) {
		ButtonBase button = _menu.addButton( MenuBox.BUTTON_TYPE.SquareButton, x, y, -0.01f );
		// The localized label becomes a child of the button, and the hit area is set to the
		// button's own size.
		button.addElement( LanguageManager.instance.getLocalizedElement( id, 0.0f, 0.0f, -0.02f ) ).textColor = ConstantsApp.buttonTextColor;
		button.setButtonScaleBase( 1.1f, 1.1f, 1.0f );
		button.setCustomHitSize( button.size.x, button.size.y );
		button.dispatcher.addEventListener( "solterexBtnClick", e );

		return button;
	}

//-------------------------------------------------------------------------------------------------
	private ButtonBase createCircleButton( string assetOn, string assetOff, float x, float y, WMEventDispatcher.EventDelegate e, ref Element on, ref Element off ) {
		ButtonBase button = _menu.addButton( MenuBox.BUTTON_TYPE.CircleButton, x, y, -0.01f );
		
		// on and off are returned by ref so the caller can keep them in the toggle fields. The off
		// icon, at z -0.02 and scale 0.9, is layered with the on icon, and its visibility alone
		// shows the mute state.
		on = button.addElement( new Element( "asset", assetOn, "z", -0.01f ) );
		off = button.addElement( new Element( "asset", assetOff, "z", -0.02f, "scale", 0.9f ) );
		button.setButtonScaleBase( 1.2f, 1.2f, 1.0f );
		button.setCustomHitSize( button.size.x, button.size.y );
		button.dispatcher.addEventListener( "solterexBtnClick", e );
		
		return button;
	}
	
//-------------------------------------------------------------------------------------------------
	override protected void _buildScreen() {
		_tray = addElement( new Element( "id", "Tray" ) );

		_menu = _tray.addElement( new MenuBox( "ScreenOptions", MenuBox.MENU_TYPE.Slanted, 1.0f, "id", "MenuBox", "scale", 0.5f ) );
		// Stays off until _onOpenComplete, so the menu does not handle presses made while the
		// screen is opening.
		_menu.inputEnabled = false;

		_createOptionsContent();

		// Dividing by the screen's own scale cancels that scale out, so the cover always ends up
		// at 1366 by 768. Alpha 0 keeps it hidden.
		_black = addElement( new Element( "asset", "black", "scaleX", 1366.0f / renderable.scaleX, "scaleY", 768.0f / renderable.scaleY, "z", -0.3f ) );
		_black.renderable.alpha = 0.0f;

		// The spinner is drawn on the Transition sorting layer at z -0.4, 0.1 further along
		// negative z than the black cover.
		_loadSpinner = new LoadSpinner( _tween, "id", "LoadSpinner", "z", -0.4f );
		_loadSpinner.sortingLayerName = "Transition";
		addElement( _loadSpinner );
	}

//-------------------------------------------------------------------------------------------------
	private void _doOptionsMenu() {
		_menu.disableButtons();
		// hideContent ends by calling _onDoOptionsMenu, which only sets a flag. The rebuild waits
		// for update(), so content is never torn down from inside the hide callback.
		_menu.hideContent( _onDoOptionsMenu );
	}

//-------------------------------------------------------------------------------------------------
	private void _doAgeGateMenu() {
		_menu.disableButtons();
		_menu.hideContent( _onDoAgeGateMenu );
	}

//-------------------------------------------------------------------------------------------------
	private void _onDoOptionsMenu( params object[] pParams ) {
		// Picked up in update() after base.update has run.
		_menuBoxFlagOptions = MenuBoxFlagOptions.Options;
	}

//-------------------------------------------------------------------------------------------------
	private void _onDoAgeGateMenu( params object[] pParams ) {
		_menuBoxFlagOptions = MenuBoxFlagOptions.AgeGate;
	}

//-------------------------------------------------------------------------------------------------
	private void _createOptionsContent() {
		// Registered again on every build, because the age gate content installs its own cancel
		// handler.
		_menu.onCancelEvent( _onEventX );

		_menu.addText( "settings.title", 0.0f, -3.75f, -0.01f );
	
		createCircleButton( "SoundIcon", "Off_IconRED", -1.75f, -1.5f, _onEventSound, ref _soundOn, ref _soundOff );
		createCircleButton( "MusicIcon", "Off_IconRED", 1.75f, -1.5f, _onEventMusic, ref _musicOn, ref _musicOff );

        // Each off icon is shown when its setting is muted. The same local variable is reused for
        // the music flag below.
        var isSfxMuted = SaveManager.instance.saveData.gameData.isSfxMuted;
		_soundOff.renderable.visible = isSfxMuted;

        isSfxMuted = SaveManager.instance.saveData.gameData.isMusicMuted;
		_musicOff.renderable.visible = isSfxMuted;
		// Four square buttons are laid out in a 2 by 2 grid at x ±2.7 and y 1.0 and 2.5.
		createSquareButton( "settings.restore", -2.7f, 1.0f, _onEventRestore, -0.05f );
		createSquareButton( "settings.eula", 2.7f, 1.0f, _onEventEULA, 0.0f );
		createSquareButton( "settings.credits", -2.7f, 2.5f, _onEventCredits, 0.0f );
		createSquareButton( "settings.privacyPolicy", 2.7f, 2.5f, _onEventPrivacyPolicy, -0.05f );

		// Only show in the debug inspector, or in the UNITY IDE.
        if ( ConstantsDebug.CheckIfOptionDebugSwitch() == true ) {
			// Uses literal, unlocalized text, built from its own TextElement instead of through
			// createSquareButton.
			TextButton debugButton = new TextButton( _tween, new TextElement( "asset", "TitleGothicFontNoStroke", "text", "DEBUG MENU", "scale", 1.6f, "anchor", TextAnchor.MiddleCenter, "z", -0.01f ), "asset", "SquareButton", "x", 0.0f, "y", 4.0f, "z", -0.01f );
			
			_menu.addElement( debugButton );
			debugButton.setButtonScaleBase( 1.0f, 1.0f, 1.0f );
			debugButton.setCustomHitSize( debugButton.size.x, debugButton.size.y );
			debugButton.dispatcher.addEventListener( "solterexBtnClick", _onEventDebugMenu );
		}

		_menu.sortingLayerName = "Foreground";
		
		// Leaving the AgeGate state here stops update() from polling the keyboard.
		_screenOptionsState = ScreenOptionsState.Options;
        _menu.doOkEventOnEscape = false;
	}

//-------------------------------------------------------------------------------------------------
	private void _createAgeGateContent() {
        // Ok button.
        _ageGateNum1 = WMUtils.getRandom(2, 9);
        // New factors are drawn on every build; for example, 3 and 7 give the text 3 x 7 = ? and
        // an expected answer of 21.
        _ageGateNum2 = WMUtils.getRandom(2, 9);
        _menu.addOkButton( _onEventAnswer, 2.5f, 1.2f, "ui.submit", true );
        _menu.addCancelButton( 2.5f, 2.7f, "ui.cancel", false );
        // Cancel now leads to _onEventAgeGateCancel, which returns to the options content.
        _menu.onCancelEvent( _onEventAgeGateCancel );
        _menu.addInputButton( -3.2f, 1.9f, "ui.inputField" );
        // Tapping the input field calls _onEventInputField, which opens the mobile keyboard.
        _menu.onInputEvent( _onEventInputField );
		_menu.inputEnabled = false;

        _mathEquation = _menu.addMathEquation( _ageGateNum1 + " x " + _ageGateNum2 + " = ?", "TitleGothicFontNoStroke", 0.0f, -0.6f, -0.03f, 1000, 6.0f );
        _mathEquation.textColor = Color.black;

        // Parents only.
        _menu.addText( "soomla.parentsOnly", 0.0f, -3.0f, -0.1f );

        // Age gate.
        var ageGateText = _menu.addText( "soomla.ageGate", 0.0f, -2.0f, -0.1f );
        ageGateText.textColor = Color.black;

        _menu.sortingLayerName = "Foreground";

        // update() polls the keyboard for as long as this state holds.
        _screenOptionsState = ScreenOptionsState.AgeGate;
        _menu.doOkEventOnEscape = false;
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventDebugMenu( WMEvent pEvent ) {
		// Closes options first and then opens the debug screen, both through flow events.
		if ( _isOnTop && _state.Equals( SCREEN_STATE.OPEN ) ) {
			Main.dispatchFlowEvent( "flow_close_options" );
			Main.dispatchFlowEvent( "flow_open_debug" );
		}
	}

//-------------------------------------------------------------------------------------------------
	override protected void _openScreen() {
		_menu.setVisiblity( true ).onComplete( _onOpenComplete );
	}
	
//-------------------------------------------------------------------------------------------------
	override protected void _onOpenComplete( params object[] pParams ) {
		_menu.inputEnabled = true;
        WMUpsightLogger.logSettingsMenu();
		base._onOpenComplete( pParams );
	}
	
//-------------------------------------------------------------------------------------------------
	override protected void _closeScreen() {
		_menu.setVisiblity( false ).onComplete( _onCloseComplete );
	}

//=================================================================================================
// event handlers.
//=================================================================================================
	override public void update( float dt ) {
        switch ( _screenOptionsState ) {
            case ScreenOptionsState.AgeGate:
                // The keyboard wrapper is ticked before its state is read in this frame.
                WMMobileKeyboardInput.instance.update(dt);
                if (WMMobileKeyboardInput.instance.isOpen()) {
                    _answerText = WMMobileKeyboardInput.instance.getRealTimeInput();
                    // The display is held to two characters and padded with underscores, so 4
                    // shows as 4_ and empty input as __. Longer input such as 123 is cut to 12 in
                    // the keyboard itself, and the cut text appears on a later frame.
                    if (_answerText.Length <= 2) {
                        _menu.ageGateText.setText(_answerText.PadRight(2, '_'));
                    } else {
                        WMMobileKeyboardInput.instance.setText(_answerText.Substring(0, 2));
                    }
                } else if (WMMobileKeyboardInput.instance.isDone() || WMMobileKeyboardInput.instance.isAccepted() || WMMobileKeyboardInput.instance.isActive() == false) {
                    _answerText = WMMobileKeyboardInput.instance.getFinalInput();
                    UnityEngine.Debug.Log(_answerText);
                    if (_answerText.Length <= 2) {
                        _menu.ageGateText.setText(_answerText.PadRight(2, '_'));
                    } else {
                        WMMobileKeyboardInput.instance.setText(_answerText.Substring(0, 2));
                    }

                    // Moves the tray back to y 0 once, the first time the keyboard is found out of
                    // the open state.
                    if ( _isFloatingHigh ) {
                        _isFloatingHigh = false;
                        _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f ), true );
                    }
                }
                
                break;
        }

		// Pending rebuilds are handled after base.update.
		base.update( dt );

		switch ( _menuBoxFlagOptions ) {
		case MenuBoxFlagOptions.AgeGate:
			// Clears, rebuilds and shows the content, then resets the flag so each request
			// produces one rebuild.
			_menu.removeContent();
			
			_createAgeGateContent();
			_menu.showContent();
			
			_menuBoxFlagOptions = MenuBoxFlagOptions.None;
			break;
		case MenuBoxFlagOptions.Options:
			_menu.removeContent();
			
			_createOptionsContent();
			_menu.showContent();
			
			_menuBoxFlagOptions = MenuBoxFlagOptions.None;
			break;
		default:
			break;
		}
	}

//-------------------------------------------------------------------------------------------------
	override protected void _onEventInput( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer ) {
		if ( _isOnTop == false )
			return;

		switch ( _state ) {
			case SCREEN_STATE.OPEN:
				switch ( pInput ) {
					case INPUT_TYPE.INPUT_ESCAPE:
						if ( pPhase.Equals( INPUT_PHASE.DOWN ) ) {
							if ( _menu != null ) {
								// If the menu consumes escape, the screen stays open; otherwise
								// escape falls through to _onEventX.
								if ( _menu.handleInput( pInput, pPhase, pPointer ) == true )
									return;
							}

							_onEventX();
						}
						
						break;
				}
				
				break;
		}
	}
	
//-------------------------------------------------------------------------------------------------
	private void _onEventX() {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

        RalnoTec.instance.sound.playClip("valtenex_wumboware_1_closebutton", 1.0f, true);

		// Plays the close sound first, then asks the flow to close options.
		Main.dispatchFlowEvent( "flow_close_options" );
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventCredits( WMEvent pEvent ) {
		// Like the other button handlers, this ignores presses unless the screen is OPEN and on
		// top.
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

		RalnoTec.instance.sound.playClip( "SingleCardFlick", 1.0f, true );

		Main.dispatchFlowEvent( "flow_open_credits" );
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventEULA( WMEvent pEvent ) {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

		RalnoTec.instance.sound.playClip( "SingleCardFlick", 1.0f, true );

		var url = string.Empty;
		// The file name comes from the current language; for example, a language value of en gives
		// eula_en.htm, which is passed to the policies flow under the key url.
		url = "eula_" + LanguageManager.instance.getLanguage() + ".htm";

		Main.dispatchFlowEvent( "flow_open_policies", "url", url );
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventPrivacyPolicy( WMEvent pEvent ) {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

		RalnoTec.instance.sound.playClip( "SingleCardFlick", 1.0f, true );

		var url = string.Empty;
		url = "pp_" + LanguageManager.instance.getLanguage() + ".htm";

		Main.dispatchFlowEvent( "flow_open_policies", "url", url );
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventRestore( WMEvent pEvent ) {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

        RalnoTec.instance.sound.playClip("SingleCardFlick", 1.0f, true);

		// Do restore
		if ( SoomlaManager.instance.isBillingSupported == true ) {
			// With billing available, restore and inventory refresh start at once. The
			// notification from _fadeInBlackAndSpinner is the only feedback until a store callback
			// arrives.
			_fadeInBlackAndSpinner();
				SoomlaStore.RestoreTransactions();
				SoomlaStore.RefreshInventory();
		} else {
			// Without billing support, only a notification is shown and no store call is made.
			UnityEngine.Debug.Log( "[ScreenOptions](_onEventRestore) Billing not supported." );
			NotificationManager.instance.showNotification( "soomla.billing", 7.0f );
		}
    }

//-------------------------------------------------------------------------------------------------
	private void _onEventMusic( WMEvent pEvent ) {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

        RalnoTec.instance.sound.playClip("valtenex_wumboware_1_closebutton", 1.0f, true);

		// val is the new muted state, the opposite of the saved one; saved false gives true, which
		// mutes music and shows the off icon.
		var val = SaveManager.instance.saveData.gameData.isMusicMuted == false;

		RalnoTec.instance.sound.setMuteMusic( val );
		_musicOff.renderable.visible = val;

		// Saves after the change.
		SaveManager.instance.save();
	}

//-------------------------------------------------------------------------------------------------
	private void _onEventSound( WMEvent pEvent ) {
		if ( _state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false )
			return;

        RalnoTec.instance.sound.playClip("valtenex_wumboware_1_closebutton", 1.0f, true);

		// Mirrors the music toggle: saved false gives true, which mutes effects and shows the off
		// icon.
		var val = SaveManager.instance.saveData.gameData.isSfxMuted == false;

		RalnoTec.instance.sound.setMuteSfx( val );
		_soundOff.renderable.visible = val;

		SaveManager.instance.save();
	}

//-------------------------------------------------------------------------------------------------
	public void onRestoreTransactionsFinished(bool wasSuccessful) {
		UnityEngine.Debug.Log( "[ScreenOptions](onRestoreTransactionsFinishsed) | " + wasSuccessful );

        // Only a successful restore is reported to the user here; a failed one is only logged
        // above.
        if (wasSuccessful)
        {
            _fadeOutBlackAndSpinner();
            NotificationManager.instance.showNotification("soomla.restore.true", 8.0f);
        }
	}

//-------------------------------------------------------------------------------------------------
	public void onMarketItemsRefreshFinished(System.Collections.Generic.List<MarketItem> marketItems)
	{
		UnityEngine.Debug.Log( "[ScreenOptions](onMarketItemsRefreshFinished) | " + marketItems );
	}

//-------------------------------------------------------------------------------------------------
	public void onUnexpectedErrorInStore(string message)
	{
		UnityEngine.Debug.Log( "[ScreenOptions](onUnexpectedErrorInStore) | " + message );
		// A store error shows the restore failure notification.
		_fadeOutBlackAndSpinner();
		NotificationManager.instance.showNotification( "soomla.restore.false", 8.0f );
	}

//-------------------------------------------------------------------------------------------------
	public void onRestoreTransactionTimeout( params object[] pParams ) {
		// Special callback for Restore on Android just like the iOS OnRestoreTransactionsFinsihed.
		if ( _restoringTransactions ) {
			// Acts only while _restoringTransactions is true.
			_fadeOutBlackAndSpinner();
			NotificationManager.instance.showNotification( "soomla.restore.false", 8.0f );
		}
	}

//-------------------------------------------------------------------------------------------------
	private void _fadeInBlackAndSpinner() {
		// Shows a notification; the black cover and spinner built in _buildScreen are not touched
		// here.
		NotificationManager.instance.showNotification( "soomla.restore.android", 8.0f );
	}

//-------------------------------------------------------------------------------------------------
	private void _fadeOutBlackAndSpinner() {
		// Only writes a log line.
		UnityEngine.Debug.Log( "[ScreenOptions](_fadeOutBlackAndSpinner) | This shouldn't be called on Android." );
	}

//-------------------------------------------------------------------------------------------------
    private void _onEventAnswer()
    {
        if (_state != ScreenBase.SCREEN_STATE.OPEN || _isOnTop == false)
            return;

        int userResult = 0;
        // A failed parse leaves userResult at 0, and the isParsed check below still rejects the
        // answer.
        bool isParsed = int.TryParse(_answerText, out userResult);

        UnityEngine.Debug.Log("ANSWER: " + userResult);
        // The answer needs both the right value and a successful parse. With 3 x 7, the text 21
        // passes, while empty text or 2l fails.
        if (userResult == _ageGateNum1 * _ageGateNum2 && isParsed == true)
        {
            _menu.ageGateText.setText(string.Empty);

            // Depending on the state which might not be close
            // we want to force the MobileKeyboard to close.
            if ( WMMobileKeyboardInput.instance.isOpen() ) {
                // Closes the keyboard and resets its text to __ before leaving the age gate.
                WMMobileKeyboardInput.instance.close();
                WMMobileKeyboardInput.instance.setText( "__" );
                _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f ), true );
            }

            if ( _isFloatingHigh ) {
                _isFloatingHigh = false;
                _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f ), true );
            }

			_fadeInBlackAndSpinner();
            // The store restore starts only after a correct answer, and the menu then switches
            // back to the options content.
            SoomlaStore.RestoreTransactions();
            SoomlaStore.RefreshInventory();

            _showAgeGatePrompt( false );
        }
        else if (userResult != _ageGateNum1 * _ageGateNum2 || isParsed == false)
        {
            // A wrong answer brings a new question, shakes the camera and clears the shown answer,
            // while staying on the age gate.
            _resetMathEquation();
            _shakeCamera();
            _menu.ageGateText.setText(string.Empty);

            if ( WMMobileKeyboardInput.instance.isOpen() ) {
                WMMobileKeyboardInput.instance.close();
                WMMobileKeyboardInput.instance.setText( "__" );
            }

            if ( _isFloatingHigh ) {
                _isFloatingHigh = false;
                _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f ), true );
            }
        }
    }

//-------------------------------------------------------------------------------------------------
    private void _onEventAgeGateCancel()
    {
        if ( WMMobileKeyboardInput.instance.isOpen() ) {
            // Closes the keyboard and resets its text, the same as the answer paths.
            WMMobileKeyboardInput.instance.close();
            WMMobileKeyboardInput.instance.setText( "__" );
        }

        if ( _isFloatingHigh ) {
            _isFloatingHigh = false;
            _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f ), true );
        }

        _menu.ageGateText.setText(string.Empty);
        // Returns to the options content through the hide-then-rebuild path.
        _showAgeGatePrompt(false);
    }

//-------------------------------------------------------------------------------------------------
    private void _onEventInputField()
    {
        // Opens the keyboard only when it is inactive, so repeated taps do not reopen it. The tray
        // moves to y -2, and _isFloatingHigh records this for the paths that move it back.
        if ( WMMobileKeyboardInput.instance.isActive() == false ) {
            WMMobileKeyboardInput.instance.open( string.Empty, UnityEngine.TouchScreenKeyboardType.Default, false, false, false, false, "Enter input.");
            _tween.tween( _tray.pos, 0.22f, WMTweener.tweenDict( "y", 0.00f - 2.0f ), true );

            _isFloatingHigh = true;
        }
    }

//-------------------------------------------------------------------------------------------------
    private void _shakeCamera( params object[] pParams ) {
        if ( ViewManager.instance.uiCamera == null ) {
            ViewManager.instance.uiCamera.size = ViewManager.instance.uiCamera.size * 0.95f;
        }

        // Post-increment trace: calls that see _shakes from 0 to 5 each run one step, so six steps
        // play. The seventh call sees 6, resets the world camera and sets the count back to 0.
        if ( _shakes++ > 5 ) {
            ViewManager.instance.worldCamera.reset();
            _shakes = 0;
            return;
        }

        // Each step moves the UI camera to a random x and y offset between -0.1 and 0.1 over 0.05
        // seconds, then calls this method again when it completes.
        _tween.tween(ViewManager.instance.uiCamera.renderable, 0.05f, WMTweener.tweenDict("x", WMUtils.getRandom(-0.1f, 0.1f), "y", WMUtils.getRandom(-0.1f, 0.1f)), false, "bump").onComplete(_shakeCamera);
    }

//-------------------------------------------------------------------------------------------------
    private void _showAgeGatePrompt( bool show = true ) {
		// true switches to the age gate content and false back to options; both go through the
		// hide-then-rebuild path.
		if ( show == true ) {
			_doAgeGateMenu();
		} else {
			_doOptionsMenu();
		}
    }

//-------------------------------------------------------------------------------------------------
    private void _resetMathEquation() {
        // Acts only while the age gate equation exists. The new factors replace the ones
        // _onEventAnswer checks against.
        if (_menu.ageGateEquation != null) {
            _ageGateNum1 = WMUtils.getRandom(2, 9);
            _ageGateNum2 = WMUtils.getRandom(2, 9);
            _menu.ageGateEquation.setText(_ageGateNum1 + " x " + _ageGateNum2 + " = ?");
        }
    }
}
