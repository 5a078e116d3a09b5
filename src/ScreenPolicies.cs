/*
 * Shows a web view on the Transition sorting layer, loading the address taken from the "url" init
 * key. The web element's close callback dispatches the flow event that closes the policies screen.
 * An Escape press while the screen is open and on top is passed to the web element.
 */
using UnityEngine;

public class ScreenPolicies : ScreenBase {

	private WebElement _webElement;
	private string _url = string.Empty;

	public ScreenPolicies(string pId, params object[] pParams) : base(pId, pParams) {
	}

	public override void dispose() {
		_webElement = null;
		base.dispose();
	}

	protected override void _init(WMDictionary<string, object> pDict) {
		// Read ahead of base._init; _buildScreen later hands this value to loadHTML.
		if (pDict.ContainsKey("url")) {
			_url = pDict["url"].ToString();
		}
		base._init(pDict);
	}

	protected override void _buildScreen() {
		_webElement = addElement<WebElement>(new WebElement(_tween, _onEventClose));
		_webElement.sortingLayerName = "Transition";
		_webElement.loadHTML(_url);
	}

	protected override void _onOpenComplete(params object[] pParams) {
		base._onOpenComplete(pParams);
	}

	protected override void _onCloseComplete(params object[] pParams) {
		base._onCloseComplete(pParams);
	}

	protected override void _closeScreen() {
		base._closeScreen();
	}
	
	private void _onEventClose() {
		Main.dispatchFlowEvent("flow_close_policies");
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_isOnTop) { return; }
		if (_state != SCREEN_STATE.OPEN) { return; }

		switch (pInput) {
			case INPUT_TYPE.INPUT_ESCAPE: {
				if (pPhase.Equals(INPUT_PHASE.DOWN)) {
					if (_webElement.handleInput(pInput, pPhase, pPointer)) { return; }
				}
			} break;
		}
	}
}
