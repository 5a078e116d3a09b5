/*
 * Runs a scrolling credits overlay. _buildScreen stacks localized lines in a text container,
 * placing each at the running _y cursor. _openScreen fades in a dark backdrop while tweening that
 * container upward. When the scroll ends, a 3-second timer calls CloseScreen, and a mouse press or
 * Escape while open calls it early. CloseScreen dispatches the credits-close flow event and turns
 * input off, and _closeScreen fades the backdrop out before reporting completion.
 */
using UnityEngine;
using System;

public class ScreenCredits : ScreenBase
{
	private Element _tray;
	private Element _black;
	private Element _text;
	
	/// <summary>
	/// Vertical cursor for the next credit line. Each Add helper places its element at the current
	/// value and then advances it, so the order of calls fixes the layout.
	/// </summary>
	private float _y;
	
	public ScreenCredits(string pId, params object[] pParams) : base(pId, pParams) 
	{
		sortingLayerName = "Foreground";
	}
	
	public override void dispose()
	{
		_tray = null;
		_black = null;
		_text = null;
		
		base.dispose();
	}
	
	protected override void _buildScreen()
	{
		// The text container is a child of the tray, so only it scrolls. The backdrop below is
		// added straight to the screen and stays put.
		_tray = addElement<Element>(new Element(new object[]{"id","Tray"}));
		_text = _tray.addElement<Element>(new Element(new object[]{"id","Text"}));
		
		// Dividing 1366 and 768 by the screen renderable's scale sizes the backdrop against the
		// screen's own scale. It starts transparent and _openScreen fades it in.
		_black = addElement<Element>(new Element(new object[]{"asset","black","scaleX",1366f/renderable.scaleX,"scaleY",768f/renderable.scaleY}));
		_black.renderable.alpha = 0;
		
		AddCustomText("credit.custom.1");
		AddName("credit.name.1");
		AddSpace();
		AddSpace();
		AddCustomText("credit.custom.2");
		AddSpace();
		
		AddTitle("credit.title.1");
		AddName("credit.name.2");
		AddSpace();
		
		AddTitle("credit.title.2");
		AddName("credit.name.3");
		AddSpace();
		
		AddTitle("credit.title.3");
		AddName("credit.name.4");
		AddSpace();
		
		AddTitle("credit.title.4");
		AddName("credit.name.5");
		AddSpace();
		
		AddTitle("credit.title.5");
		AddName("credit.name.6");
		AddSpace();
		
		AddTitle("credit.title.6");
		AddName("credit.name.7");
		AddSpace();
		
		AddTitle("credit.title.7");
		AddName("credit.name.7.1");
		AddSpace();
		
		AddTitle("credit.title.7.1");
		AddName("credit.name.8");
		AddSpace();
		AddSpace();
		AddCustomText("credit.custom.3");
		AddSpace();
		
		AddTitle("credit.title.8");
		AddName("credit.name.9");
		AddName("credit.name.10");
		AddSpace();
		
		AddTitle("credit.title.9");
		AddName("credit.name.11");
		AddSpace();
		
		AddTitle("credit.title.10");
		AddName("credit.name.12");
		AddSpace();
		
		AddTitle("credit.title.11");
		AddName("credit.name.13");
		AddName("credit.name.14");
		AddName("credit.name.15");
		AddName("credit.name.15.1");
		AddName("credit.name.15.2");
		AddSpace();
		
		AddTitle("credit.title.12");
		AddName("credit.name.16");
		AddName("credit.name.17");
		AddSpace();
		
		AddTitle("credit.title.13");
		AddName("credit.name.18");
		AddName("credit.name.19");
		AddName("credit.name.20");
		AddName("credit.name.21");
		AddName("credit.name.22");
		AddName("credit.name.23");
		AddSpace();
		
		AddTitle("credit.title.14");
		AddName("credit.name.24");
		AddSpace();
		
		AddCustomText("credit.custom.4");
		AddSpace();
		
		AddName("credit.name.25");
		AddName("credit.name.26");
		AddName("credit.name.27");
		AddName("credit.name.28");
		AddName("credit.name.29");
		AddName("credit.name.30");
		AddName("credit.name.31");
		AddName("credit.name.32");
		AddName("credit.name.33");
		AddName("credit.name.34");
		AddName("credit.name.35");
		AddName("credit.name.36");
		AddName("credit.name.37");
		AddName("credit.name.38");
		AddName("credit.name.39");
		AddName("credit.name.40");
		AddName("credit.name.41");
		AddName("credit.name.42");
		AddName("credit.name.43");
		AddName("credit.name.45");
		AddSpace();
		AddSpace();
		AddCustomText("credit.custom.5");
		
		// The container starts at y 4 and _openScreen moves it to -77, so the whole list has to
		// fit within that travel to scroll past.
		sortingOrder = 31;
		_text.pos.y = 4;
	}
	
	protected override void _openScreen()
	{
		_tween.tween(_black.renderable, 0.15f, WMTweener.tweenDict("alpha", 0.75f), true, "quad", 0, "def").onComplete(_onOpenComplete);
		// The backdrop fade and the 30-long scroll run side by side; only the scroll's completion
		// schedules the automatic close.
		_tween.tween(_text.pos, 30, WMTweener.tweenDict("y",-77f), true, "", 0, "def").onComplete(OnScrollComplete);
	}
	
	protected override void _closeScreen()
	{
		// closeTime is both the length of the text's last move and the value in the fade's delay
		// slot, where _openScreen passes 0. The backdrop therefore clears after the text has
		// moved, and _onCloseComplete fires when the fade ends.
		float closeTime = 0.3f;
		_tween.tween(_text.pos, closeTime, WMTweener.tweenDict("y",-85f), true, "", 0, "def");
		_tween.tween(_black.renderable, 0.15f, WMTweener.tweenDict("alpha", 0), true, "quad", closeTime, "def").onComplete(_onCloseComplete);
	}
	
	public override void update(float dt)
	{
		base.update(dt);
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!_isOnTop || !_inputEnabled) return;
		switch(_state)
		{
			case SCREEN_STATE.OPEN:
				switch(pInput)
				{
					case INPUT_TYPE.INPUT_MOUSE:
						if(pPhase.Equals(INPUT_PHASE.DOWN)) CloseScreen();
						break;
					case INPUT_TYPE.INPUT_ESCAPE:
						if(pPhase.Equals(INPUT_PHASE.DOWN)) CloseScreen();
						break;
				}
				break;
			default:break;
		}
	}
	
	/// <summary>
	/// Adds a centred name line and advances the cursor by 0.75. A title at _y 0, then a name, then
	/// AddSpace leaves _y at 0.9 + 0.75 + 1 = 2.65.
	/// </summary>
	TextElement AddName(string name)
	{
		float spaceSize = 0.75f;
		TextElement title = _text.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(name,0,_y));
		title.setAnchor(TextAnchor.MiddleCenter);
		AddSpace(spaceSize);
		return title;
	}
	
	TextElement AddTitle(string title)
	{
		float spaceSize = 0.9f;
		TextElement name = _text.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(title,0,_y));
		name.setAnchor(TextAnchor.MiddleCenter);
		AddSpace(spaceSize);
		return name;
	}
	
	/// <summary>
	/// Unlike name and title lines, these blocks anchor at their top edge and add the x and y
	/// offsets to the cursor. They then advance the cursor by scale.
	/// </summary>
	TextElement AddCustomText(string text,float scale = 1, float x = 0, float y=0f,float z=-0.01f,int wrap=1000)
	{
		TextElement title = _text.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(text,x,_y+y,z));
		title.setAnchor(TextAnchor.UpperCenter);
		AddSpace(scale);
		return title;
	}
	
	void AddSpace(float prevScale = 1)
	{
		_y += 1f*prevScale;
	}
	
	private void OnScrollComplete(params object[] pParams)
	{
		// Keeps the finished list on screen for 3 seconds before closing on its own.
		_tween.timer(3f).onComplete(CloseScreen);
	}
	
	void CloseScreen(params object[] pParams)
	{
		Main.dispatchFlowEvent("flow_close_credits");
		// Turning input off stops further clicks or Escape from dispatching the close event again.
		// The timer path does not check this flag.
		_inputEnabled = false;
	}
}
