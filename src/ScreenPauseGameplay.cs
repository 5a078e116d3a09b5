/*
 * Builds and runs the in-game pause menu: a slanted MenuBox holding a title, sound and music mute
 * toggles and an end button, over a background with black alpha 0.9. Opening shows the menu box,
 * and its input is turned on only once that animation completes. Resume, from the menu's cancel or
 * from a press outside the box, disables input and asks the flow to close the menu. Gameplay
 * resumes only once the close animation finishes. The end button instead resets sounds,
 * transitions to the game-over screen and logs the mission as abandoned.
 */
using System;

public class ScreenPauseGameplay : ScreenBase {

	private Element _tray;
	private MenuBox _menuBox;
	
	private Element _soundOff;
	private Element _soundOn;
	private Element _musicOff;
	private Element _musicOn;

	/// <summary>
	/// Comes only from the "instant" init key and defaults to false; _openScreen hands it to
	/// setVisiblity as the third argument.
	/// </summary>
	private bool _instant;

	public ScreenPauseGameplay(string pId, params object[] pParams) : base(pId, pParams) {
		sortingLayerName = "Transition";
	}

	protected override void _init(WMDictionary<string, object> pDict) {
		if (pDict.ContainsKey("instant")) {
			_instant = Convert.ToBoolean(pDict["instant"]);
		}
		base._init(pDict);
	}

	public override void dispose() {
		_tray = null;
		_menuBox = null;

		_soundOn = null;
		_soundOff = null;
		_musicOn = null;
		_musicOff = null;

		base.dispose();
	}

	private ButtonBase createSquareButton(string id, float x, float y, WMEventDispatcher.EventDelegate e, float lineSpacing) {
		ButtonBase l_button;

		l_button = _menuBox.addButton(MenuBox.BUTTON_TYPE.SquareButton, x, y, -0.01f);

		l_button.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(id, 0, 0, -0.02f, null, 0)).textColor = ConstantsApp.buttonTextColor;
		l_button.setButtonScaleBase(1.5f, 1.5f);
		l_button.setCustomHitSize(l_button.size.x, l_button.size.y);
		l_button.dispatcher.addEventListener("solterexBtnClick", e);

		return l_button;
	}

	/// <summary>
	/// Adds a circle button holding two icons: the on icon at z −0.01, and the off icon in front of
	/// it at z −0.02, scaled 0.9. Both are returned through the ref parameters so the caller can
	/// later show or hide the off icon to mark the muted state.
	/// </summary>
	private ButtonBase createToggleButton(string assetOn, string assetOff, float x, float y, WMEventDispatcher.EventDelegate e, ref Element on, ref Element off) {
		ButtonBase l_button = _menuBox.addButton(MenuBox.BUTTON_TYPE.CircleButton, x, y, -0.01f);
		
		on = l_button.addElement<Element>(new Element(new object[]{"asset", assetOn, "z", -0.01f}));
		off = l_button.addElement<Element>(new Element(new object[]{"asset", assetOff, "z", -0.02f, "scale", 0.9f}));
		
		l_button.setButtonScaleBase(1.5f, 1.5f);
		l_button.setCustomHitSize(l_button.size.x, l_button.size.y);
		l_button.dispatcher.addEventListener("solterexBtnClick", e);

		return l_button;
	}

	protected override void _buildScreen() {
		_tray = addElement<Element>(new Element(new object[]{"id", "Tray"}));

		_menuBox = _tray.addElement<MenuBox>(new MenuBox("ScreenPause", MenuBox.MENU_TYPE.Slanted, 1, new object[]{"id", "MenuBox", "scale", 0.5f}));
		_menuBox.targetBlackAlpha = 0.9f;

		_menuBox.onCancelEvent(_onEventResume);
		_menuBox.inputEnabled = false;
		_menuBox.onSoundEvent(_doMenuSound);

		_menuBox.addText("pause.title", 0, -3.5f, -0.01f, null);

		createToggleButton("SoundIcon", "Off_IconRED", -2.5f, -0.6f, new WMEventDispatcher.EventDelegate(_onEventSound), ref _soundOn, ref _soundOff);

		createToggleButton("MusicIcon", "Off_IconRED", 2.5f, -0.6f, new WMEventDispatcher.EventDelegate(_onEventMusic), ref _musicOn, ref _musicOff);

		createSquareButton("pause.end", 0, 2.3f, new WMEventDispatcher.EventDelegate(_onEventQuit), 0);

		bool l_muted = SaveManager.instance.saveData.gameData.isSfxMuted;
		// The off icon mirrors the saved mute flag, so a muted channel shows its off icon over the
		// normal one from the start.
		_soundOff.renderable.visible = l_muted;

		l_muted = SaveManager.instance.saveData.gameData.isMusicMuted;
		_musicOff.renderable.visible = l_muted;

		RalnoTec.instance.sound.pauseSounds();
	} // _buildScreen

	protected void _onEventResume() {
		if (!_isOnTop || !_inputEnabled) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		// Both input flags are cleared before dispatching, so a second cancel or click during the
		// close animation fails the guard above and the close flow is not requested twice.
		_menuBox.inputEnabled = false;
		_inputEnabled = false;

		_dispatchFlowEvent("flow_close_gameplay_menu");
	}

	protected void _onEventQuit(WMEvent pEvent) {
		if (!_isOnTop || !_inputEnabled) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		_menuBox.inputEnabled = false;
		_inputEnabled = false;

		RalnoTec.instance.sound.resetSounds();
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");

		Main.dispatchFlowEvent("flow_open_transition_out", "destinationId", "screen_gameover");

		DeltaDNAManager.instance.logMissionAbandonedEventGame("UserAction");
	}

	protected override void _openScreen() {
		// Menu input was turned off in _buildScreen; _onOpenComplete turns it back on only after
		// this show animation completes.
		_menuBox.setVisiblity(true, true, _instant).onComplete(_onOpenComplete);
	}

	protected override void _onOpenComplete(params object[] pParams) {
		_menuBox.inputEnabled = true;
		base._onOpenComplete(pParams);
	}

	protected override void _closeScreen() {
		_menuBox.setVisiblity(false, true).onComplete(_onCloseComplete);
	}

	protected override void _onCloseComplete(params object[] pParams) {
		// Dispatched here, after the menu box has finished hiding, not when resume was requested.
		_dispatchFlowEvent("flow_resume_gameplay");
		base._onCloseComplete(pParams);
	}

	public override void update(float dt) {
		base.update(dt);
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_isOnTop || !_inputEnabled) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		switch (pInput) {
			case INPUT_TYPE.INPUT_MOUSE: {
				if (pPhase.Equals(INPUT_PHASE.DOWN) && !_menuBox.containsInput()) {
					_onEventResume();
					RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");
				}
			} break;

			case INPUT_TYPE.INPUT_ESCAPE: {
				_menuBox.handleInput(pInput, pPhase, pPointer);
			} break;
		}
	}

	private void _onEventMusic(WMEvent pEvent) {
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || !_inputEnabled) { return; }

		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");

		// The new state is the inverse of the saved flag. With isMusicMuted false, muted becomes
		// true, music is muted and the off icon is shown; save() then runs after the change.
		bool muted = !SaveManager.instance.saveData.gameData.isMusicMuted;
		RalnoTec.instance.sound.setMuteMusic(muted);
		_musicOff.renderable.visible = muted;

		SaveManager.instance.save();
	}

	private void _onEventSound(WMEvent pEvent) {
		if (_state != SCREEN_STATE.OPEN || !_isOnTop || !_inputEnabled) { return; }

		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");

		bool muted = !SaveManager.instance.saveData.gameData.isSfxMuted;
		RalnoTec.instance.sound.setMuteSfx(muted);
		_soundOff.renderable.visible = muted;

		SaveManager.instance.save();
	}

	private void _doMenuSound() {
		// Menu sounds are skipped while either the screen's or the menu box's input is off, which
		// includes the open animation and everything after resume or quit.
		if (!_inputEnabled || !_menuBox.inputEnabled) { return; }
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");
	}

} // ScreenPauseGameplay
