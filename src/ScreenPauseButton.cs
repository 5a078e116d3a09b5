/// <summary>
/// Shows one pause button, scaled to 0.425 and placed at 0.85 × VIEW_W and −0.75 × VIEW_H, that
/// toggles the game's pause state. A click and an Escape press both go through _onEventPause, which
/// does nothing unless the screen is open and on top. If the game is paused it unpauses; otherwise
/// it pauses and dispatches the flow event that opens the gameplay menu.
/// </summary>
public class ScreenPauseButton : ScreenBase {

	public ScreenPauseButton(string pId, params object[] pParams) : base(pId, new object[]{pParams, "z", -1}) {
	}

	protected override void _buildScreen() {
		ButtonBase l_button = this.addElement<ButtonBase>(new ButtonBase(_tween, new object[]{"asset", "pause"}));
		l_button.setButtonScaleBase(0.425f, 0.425f);
		l_button.sortingLayerName = "Midground 3";
		l_button.pos.x = ConstantsApp.VIEW_W * 0.85f;
		l_button.pos.y = -ConstantsApp.VIEW_H * 0.75f;
		l_button.render();
		// The hit area is taken from the renderable's size, so render() has to run before this
		// call.
		l_button.setCustomHitSize(l_button.renderable.width, l_button.renderable.height);

		l_button.dispatcher.addEventListener("solterexBtnClick", _onEventPause);
	}

	public override void dispose() {
		base.dispose();
	}

	protected override void _updateOpen(float dt) {
		base._updateOpen(dt);
	}

	private void _onEventPause(WMEvent pEvent) {
		if (_state != SCREEN_STATE.OPEN || !_isOnTop) { return; }

		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");

		if (Main.isPaused) {
			Main.unpause(PauseCases.PauseScreen);

		} else {
			Main.pause(PauseCases.PauseScreen);

			_dispatchFlowEvent("flow_open_gameplay_menu");
		}
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_isOnTop) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		switch (pInput) {
			case INPUT_TYPE.INPUT_ESCAPE: {
				if (pPhase.Equals(INPUT_PHASE.DOWN)) {
					_onEventPause(null);
				}
			}
			break;
		}
	}

	private void _pauseSounds(params object[] pParams) {
		RalnoTec.instance.sound.pauseSounds();
	}
}
