/*
 * Shows the daily reward prompt. _buildScreen reads the saved daily state and draws three coin
 * images: the one matching that state is full size, the others shrunk and half transparent. The
 * current and next state are passed to the tomorrow text. Menu input stays off until the show
 * animation completes. OK claims through the save data before closing, while cancel closes without
 * claiming.
 */
using UnityEngine;

public class ScreenDaily : ScreenBase
{
	private MenuBox _menu;
	
	public ScreenDaily(string pId, params object[] pParams) : base(pId, pParams) 
	{
		sortingLayerName = "Foreground";
	}
	
	public override void dispose()
	{
		// Sent on every dispose, so the menu screen gets its enable-input event however this popup
		// was closed.
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_enable_input_menu"));
		_menu = null;
		base.dispose();
	}
	
	protected override void _buildScreen()
	{		
		_menu = addElement<MenuBox>(new MenuBox("Daily",MenuBox.MENU_TYPE.Slanted,1f,new object[]{"id","DailyReturnBox", "scale",0.5f}));
		// Kept off until _onOpenComplete so nothing can be pressed during the show animation.
		_menu.inputEnabled = false;
		
		_menu.addText("daily.title", 0f, -3.75f, -0.1f);
		_menu.addText("daily.text", 0f, -2.25f, -0.1f);
		
		DailyState state = SaveManager.instance.saveData.gameData.dailyState;
		
		// Stays None if the saved state matches no case below, and then no coins are drawn.
		DailyState newState = DailyState.None;
		
		string tomorrowText="daily.tomorrow";
		
		// None highlights the first coin and moves to Silver. Bronze highlights the middle coin
		// and moves to Gold. Silver or Gold highlights the last coin and stays at Gold. The
		// enlarged coin sits at ±3.34 instead of ±3.66, and the middle coin shifts to ±0.42 away
		// from it.
		switch(state)
		{
			case DailyState.None:
				
				newState = DailyState.Silver;
				
				_menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin1_" + LanguageManager.instance.getLanguage(),"x",-3.34f,"y",.59f,"z",-0.01f,"scale",1f}));
				Element currency2A = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin2_" + LanguageManager.instance.getLanguage(),"x",0.42f,"y",0.59f,"z",-0.01f,"scale",0.75f}));
				currency2A.alpha = 0.5f;

				Element currency3A = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin3_" + LanguageManager.instance.getLanguage(),"x",3.66f,"y",.59f,"z",-0.01f,"scale",0.75f}));
				currency3A.alpha = 0.5f;
				break;
			case DailyState.Bronze:
				
				newState = DailyState.Gold;
				
				Element currency1B = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin1_" + LanguageManager.instance.getLanguage(),"x",-3.66f,"y",.59f,"z",-0.01f,"scale",0.75f}));
				currency1B.alpha = 0.5f;
				
				_menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin2_" + LanguageManager.instance.getLanguage(),"x",0f,"y",.59f,"z",-0.01f,"scale",1f}));

				Element currency3B = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin3_" + LanguageManager.instance.getLanguage(),"x",3.66f,"y",.59f,"z",-0.01f,"scale",0.75f}));
				currency3B.alpha = 0.5f;
				
				break;
			case DailyState.Silver:
			case DailyState.Gold:
				
				newState = DailyState.Gold;
				
				Element currency1C = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin1_" + LanguageManager.instance.getLanguage(),"x",-3.66f,"y",0.59f,"z",-0.01f,"scale",0.75f}));
				currency1C.alpha = 0.5f;
				
				Element currency2C = _menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin2_" + LanguageManager.instance.getLanguage(),"x",-0.42f,"y",0.59f,"z",-0.01f,"scale",0.75f}));
				currency2C.alpha = 0.5f;
				
				_menu.addElement<Element>(new Element(new object[]{"asset","Dailycoin3_" + LanguageManager.instance.getLanguage(),"x",3.34f,"y",.59f,"z",-0.01f,"scale",1f}));
				
				break;
		}
		
		// Receives both the saved state and the next state as extra arguments alongside the text
		// key.
		_menu.addText(tomorrowText, 0f, 3.6f, -0.1f, new object[] {state,newState} );
		
		_menu.addOkButton(_onEventGo, 0f, 5.1f,"ui.ok");
		_menu.onCancelEvent(_onEventX);
	}
	
	protected override void _openScreen()
	{
		_menu.setVisiblity(true, true, false).onComplete(_onOpenComplete);
	}
	
	protected override void _onOpenComplete(params object[] pParams)
	{
		_menu.inputEnabled = true;
		base._onOpenComplete(pParams);
	}
	
	protected override void _closeScreen()
	{
		_menu.setVisiblity(false, true, false).onComplete(_onCloseComplete);
	}

	private void _onEventX()
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		Main.dispatchFlowEvent("flow_close_daily");
	}
	
	private void _onEventGo()
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		// If the save data refuses the claim, the handler returns without closing, so the popup
		// stays open.
		if(!SaveManager.instance.saveData.gameData.canUseDaily) return;

		SaveManager.instance.saveData.gameData.useDaily();

		Main.dispatchFlowEvent("flow_close_daily");
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!_isOnTop || !_inputEnabled) return;
		switch(_state)
		{
			case SCREEN_STATE.OPEN:
				switch(pInput)
				{
				// Only an Escape press is handed on to the menu; pointer input is not forwarded
				// from here.
				case INPUT_TYPE.INPUT_ESCAPE:
					if(pPhase.Equals(INPUT_PHASE.DOWN)) {
						_menu.handleInput(pInput,pPhase,pPointer);
					}
						break;
				}
				break;
			default:break;
		}
	}
}
