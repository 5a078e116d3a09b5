/*
 * Shows a modal quit-confirmation box on the foreground sorting layer, with OK and Cancel buttons.
 * OK plays a click sound and quits the application; Cancel, or Escape pressed down, plays the same
 * sound and dispatches the flow event that closes this screen. The menu box ignores input until
 * its open tween finishes, and both handlers act only while the screen is OPEN and on top, so
 * clicks during a transition are dropped. Disposal broadcasts an event re-enabling menu input
 * before releasing references.
 */
using UnityEngine;

public class ScreenSplashQuit : ScreenBase
{
	Element _tray;
	MenuBox _menuBox;
	
	public ScreenSplashQuit(string pId, params object[] pParams):base(pId,pParams)
	{
		sortingLayerName = "Foreground";
	}
	
	public override void dispose()
	{
		// Broadcast first, while the screen still exists, so whichever listener disabled menu
		// input can take it back.
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_enable_input_menu"));
		
		_tray = null;
		_menuBox = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// Adds a square button slightly in front of the box, with its localized label one step further
	/// forward so the text draws on top. The hit area is set to the button's size and clicks go to
	/// the given listener.
	/// </summary>
	private ButtonBase createSquareButton(string id,float x,float y,WMEventDispatcher.EventDelegate e,float lineSpacing)
	{
		ButtonBase ret = _menuBox.addButton(MenuBox.BUTTON_TYPE.SquareButton,x,y,-0.01f);
		ret.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(id,0,0,-0.02f,null,0f)).textColor = ConstantsApp.buttonTextColor;
		
		ret.setButtonScaleBase(1.1f,1.1f);
		ret.setCustomHitSize(ret.size.x,ret.size.y);
		ret.dispatcher.addEventListener("solterexBtnClick",e);
		return ret;
	}
	
	/// <summary>
	/// The two layers come back through the ref parameters. The off layer sits in front of the on
	/// layer at 0.9 scale.
	/// </summary>
	private ButtonBase createCircleButton(string assetOn,string assetOff,float x,float y,WMEventDispatcher.EventDelegate e,ref Element on,ref Element off)
	{
		ButtonBase ret = _menuBox.addButton(MenuBox.BUTTON_TYPE.CircleButton,x,y,-0.01f);
		
		on = ret.addElement<Element>(new Element("asset",assetOn,"z",-0.01f));
		off = ret.addElement<Element>(new Element("asset",assetOff,"z",-0.02f,"scale",0.9f));
		ret.setButtonScaleBase(1.2f,1.2f);
		ret.setCustomHitSize(ret.size.x,ret.size.y);
		ret.dispatcher.addEventListener("solterexBtnClick",e);
		return ret;
	}
	
	protected override void _buildScreen()
	{
		_tray = addElement<Element>(new Element("id","Tray"));
		
		_menuBox = _tray.addElement<MenuBox>(new MenuBox("ScreenSplashQuit",MenuBox.MENU_TYPE.Slanted,1f,"scale",0.5f));
		// Turned back on in _onOpenComplete, once the box has finished appearing.
		_menuBox.inputEnabled = false;
		_menuBox.addText("splash.quit",0,0,0);
		_menuBox.addOkButton(_onEventOk,0,5.1f,"ui.ok",true);
		_menuBox.addCancelButton(0,5.1f,"ui.cancel",true);
		
		// Cancel clicks and Escape both end up in _onEventCancel.
		_menuBox.onCancelEvent(_onEventCancel);
		
		_menuBox.sortingLayerName = "Foreground";
		
		// Keeps Escape from confirming the quit, so Escape can only cancel.
		_menuBox.doOkEventOnEscape = false;
	}
	
	private void _onEventOk()
	{
		
		// Ignores clicks while opening or closing, or while another screen covers this one.
		if (_state != SCREEN_STATE.OPEN || !_isOnTop)
			return;
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton",1f,true,false,false,1f);
		
		Application.Quit();
	}
	
	private void _onEventCancel()
	{
		
		if (_state != SCREEN_STATE.OPEN || !_isOnTop)
			return;
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton",1f,true,false,false,1f);
		Main.dispatchFlowEvent("flow_close_splash_quit");
	}

	protected override void _openScreen()
	{
		// The base open-complete step runs only after the box's visibility tween finishes.
		_menuBox.setVisiblity(true). onComplete(_onOpenComplete);
	}
	
	protected override void _onOpenComplete(params object[] pParams)
	{
		_menuBox.inputEnabled = true;
		base._onOpenComplete(pParams);
	}

	protected override void _closeScreen()
	{
		_menuBox.setVisiblity(false).onComplete(_onCloseComplete);
	}

	public override void update (float dt)
	{
		base.update (dt);
	}
	
	
	#region inputHandling
	/// <summary>
	/// Only Escape is handled, on its DOWN phase and only in the OPEN state, so the key's release
	/// cannot close the screen twice.
	/// </summary>
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!_isOnTop)
			return;
		
		switch(_state)
		{
		case SCREEN_STATE.OPEN:
			switch(pInput)
			{
			case INPUT_TYPE.INPUT_ESCAPE:
				if (pPhase.Equals(INPUT_PHASE.DOWN))
					_onEventCancel();
				break;
			}
			break;
		}
	}
	#endregion
}
