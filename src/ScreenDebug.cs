/*
 * Developer panel, built only when the debug option switch check passes. It lays out a
 * three-column button grid on a half-scale tray: debug toggle, progress reset and
 * unlock-everything on the left; story jumps in the middle; language and app-link buttons on the
 * right. It also adds version and build-date labels. Most handlers change save, story or language
 * state and then dispatch the flow event that opens the cutscene-or-batch flow. Opening and
 * closing are instant, and a mouse press on no button closes the panel.
 */
using UnityEngine;

public class ScreenDebug : ScreenBase
{
	private Element _tray;
	/// <summary>
	/// Button references are kept so _onEventInput can test each one for input and _onEventDebug
	/// can re-render the toggle.
	/// </summary>
	private TextButton _buttonDebug;
	private TextButton _buttonReset;
	private TextButton _story1;
	private TextButton _story2;
	private TextButton _story3A;
	private TextButton _story3B;
	private TextButton _story3C;
	private TextButton _story4;
	private TextButton _story5;
	private TextButton _storyEverythingUnlocked;
	private ButtonBase _buttonEnglish;
	private ButtonBase _buttonGerman;
	private ButtonBase _buttonDutch;
	private ButtonBase _buttonURITitle;
	private ButtonBase _buttonURIIap;
	
	public ScreenDebug(string pId, params object[] pParams) : base(pId, pParams) 
	{
		sortingLayerName = "Foreground";
	}
	
	public override void dispose()
	{
		_tray = null;
		_buttonDebug = null;
		_buttonReset = null;
		_story1 = null;
		_story2 = null;
		_story3A = null;
		_story3B = null;
		_story3C = null;
		_story4 = null;
		_story5 = null;
		_storyEverythingUnlocked = null;
		_buttonEnglish = null;
		_buttonGerman = null;
		_buttonDutch = null;
		_buttonURITitle = null;
		_buttonURIIap = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// Builds a localized square button on the tray; the hit area is set to the button's full size
	/// and clicks arrive as "solterexBtnClick".
	/// </summary>
	ButtonBase _createSquareButton(string id,float x,float y, WMEventDispatcher.EventDelegate e)
	{
		ButtonBase button = new ButtonBase(_tween,new object[]{"asset","SquareButton","x",x,"y",y,"z",-0.01f});
		// Parented to the tray rather than the screen, so it sits in the same grid and scale as
		// the other buttons.
		_tray.addElement<ButtonBase>(button);
		
		button.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(id,0,0,-0.02f)).textColor = ConstantsApp.buttonTextColor;
		
		button.setCustomHitSize(button.size.x,button.size.y);
		
		button.dispatcher.addEventListener("solterexBtnClick",e);
		
		return button;
	}
	
	protected override void _buildScreen()
	{		
		// Every button below goes on this tray at x = column × 3 and y = row × 1.5. For example,
		// _story3C at column 0, row 2 sits at (0, 3) in tray units.
		_tray = addElement<Element>(new Element(new object[]{"id","Tray","scale",0.5f}));		
		
		// Without this switch, only the empty tray is built.
		if(ConstantsDebug.CheckIfOptionDebugSwitch())
		{
			string onText = "DEBUG IS ON";
			string offText = "DEBUG IS OFF";
			
			// The toggle starts with the label and colour for the current debug flag. textOn and
			// textOff carry the same two strings for the on and off renders that _onEventDebug
			// switches between.
			_buttonDebug = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text",(ConstantsDebug.debugEnabled ? onText : offText),"scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                              new object[]{"textOn",onText,
															"textOff",offText,
															"asset","SquareButton",
															"x",-2 * 3f,
															"y",-2 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_buttonDebug);
			_buttonDebug.color = (ConstantsDebug.debugEnabled) ? Color.green : Color.red;
			_buttonDebug.dispatcher.addEventListener("solterexBtnClick",_onEventDebug);
			
			// The left column holds the toggle, reset and unlock-everything buttons in rows -2, -1
			// and 0.
			_buttonReset = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","RESET\nPROGRESS","scale",1f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f,"lineSpacing",-0.05f}),
			                              new object[]{"asset","SquareButton",
															"x",-2 * 3f,
															"y",-1 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_buttonReset);
			_buttonReset.dispatcher.addEventListener("solterexBtnClick",_onEventReset);

			_storyEverythingUnlocked = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","Unlock\nEverything","scale",1f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f,"lineSpacing",-0.05f}),
			                              new object[]{"asset","SquareButton",
															"x",-2 * 3f,
															"y",0 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_storyEverythingUnlocked);
			_storyEverythingUnlocked.dispatcher.addEventListener("solterexBtnClick",_onEventStoryEverything);
			
			// The middle column runs the story jumps from row -2 (story 1) to row 4 (story 5),
			// with 3A to 3C in rows 0 to 2.
			_story1 = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 1","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                         new object[]{"asset","SquareButton",
															"x", 0 * 3f,
															"y",-2 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story1);
			_story1.dispatcher.addEventListener("solterexBtnClick",_onEventStory1);

			_story2 = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 2","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                         new object[]{"asset","SquareButton",
															"x", 0 * 3f,
															"y", -1 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story2);
			_story2.dispatcher.addEventListener("solterexBtnClick",_onEventStory2);
			
			_story3A = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 3A","scale",1.4f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                          new object[]{"asset","SquareButton",
															"x",0 * 3f,
															"y",0 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story3A);
			_story3A.dispatcher.addEventListener("solterexBtnClick",_onEventStory3A);

			_story3B = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 3B","scale",1.4f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                          new object[]{"asset","SquareButton",
															"x",0 * 3f,
															"y",1 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story3B);
			_story3B.dispatcher.addEventListener("solterexBtnClick",_onEventStory3B);
			
			_story3C = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 3C","scale",1.4f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                          new object[]{"asset","SquareButton",
															"x",0 * 3f,
															"y",2 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story3C);
			_story3C.dispatcher.addEventListener("solterexBtnClick",_onEventStory3C);

			_story4 = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 4","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                         new object[]{"asset","SquareButton",
															"x",0 * 3f,
															"y",3 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story4);
			_story4.dispatcher.addEventListener("solterexBtnClick",_onEventStory4);

			_story5 = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text","PLAY STORY 5","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                         new object[]{"asset","SquareButton",
															"x",0 * 3f,
															"y",4 * 1.5f,
															"z",-0.01f});
			_tray.addElement<TextButton>(_story5);
			_story5.dispatcher.addEventListener("solterexBtnClick",_onEventStory5);

			// The right column uses the shared helper for the three language buttons in rows -2 to
			// 0. Two text buttons for app links follow in rows 1 and 2.
			_buttonEnglish = _createSquareButton("settings.english",
			                                 2 * 3f,
			                                	-2 * 1.5f,
			                                 	_onEventEnglish);
			
			_buttonGerman = _createSquareButton("settings.german",
			                                 	2 * 3f,
			                                	-1 * 1.5f,
			                                 	_onEventGerman);
			
			_buttonDutch = _createSquareButton("settings.dutch",
			                                 	2*3f,
			                                 	0 * 1.5f,
			                                 _onEventDutch);

			_buttonURITitle = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text", "URI Title","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                              new object[]{"asset","SquareButton",
															"x",2 * 3f,
															"y",1 * 1.5f,
															"z",-0.01f});
			_tray.addElement<ButtonBase>(_buttonURITitle);
			_buttonURITitle.dispatcher.addEventListener("solterexBtnClick",_onEventURITitle);

			_buttonURIIap = new TextButton(_tween,new TextElement(new object[]{"asset","TitleGothicFontNoStroke","text", "URI IAP","scale",1.5f,"anchor",TextAnchor.MiddleCenter,"z",-0.01f}),
			                              new object[]{"asset","SquareButton",
															"x",2 * 3f,
															"y",2 * 1.5f,
															"z",-0.01f});
			_tray.addElement<ButtonBase>(_buttonURIIap);
			_buttonURIIap.dispatcher.addEventListener("solterexBtnClick",_onEventURIIap);

			// These labels go on the screen, not the tray, 0.5 in from the -VIEW_W and -VIEW_H
			// edges. The build-date line sits 0.5 further along y.
			addElement<TextElement>(new TextElement(new object[]{"asset","TikiIslandFont","text","Version: " + WMSettings.bundleVersion,"x",-ConstantsApp.VIEW_W+0.5f,"y",-ConstantsApp.VIEW_H+0.5f,"scale",0.75f,"anchor",TextAnchor.MiddleLeft})).sortingLayerName = "Foreground";
			addElement<TextElement>(new TextElement(new object[]{"asset","TikiIslandFont","text","Build Date: " + WMSettings.buildDate,"x",-ConstantsApp.VIEW_W+0.5f,"y",-ConstantsApp.VIEW_H+1f,"scale",0.75f,"anchor",TextAnchor.MiddleLeft})).sortingLayerName = "Foreground";
		}
	}
	
	protected override void _openScreen()
	{
		// No animation: the panel reports open and closed straight away.
		_onOpenComplete();
	}
	
	protected override void _closeScreen()
	{
		_onCloseComplete();
	}
	
	public override void update(float dt)
	{
		base.update(dt);
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only the top screen, and only while in OPEN state, reacts before the button checks run.
		if(!_isOnTop) return;
		if(!_state.Equals(SCREEN_STATE.OPEN)) return;
		
		// A press on any button is left to that button's own click event, so it doesn't also close
		// the panel.
		if(_buttonDebug.containsInput || _buttonReset.containsInput || _story1.containsInput || _story2.containsInput || _story3A.containsInput || _story3B.containsInput || _story3C.containsInput || _story4.containsInput || _story5.containsInput || _storyEverythingUnlocked.containsInput || _buttonEnglish.containsInput || _buttonGerman.containsInput || _buttonDutch.containsInput || _buttonURIIap.containsInput || _buttonURITitle.containsInput) return;
		
		// Any other mouse press while open closes the panel; other input types are ignored.
		if(pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && pPointer.down)
		{
			Main.dispatchFlowEvent("flow_close_debug");
		}
	}
	
	private void _onEventReset(WMEvent pEvent)
	{
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		// Resets the save data before dispatching the flow event, so whatever that flow opens
		// reads the reset state.
		SaveManager.instance.reset();
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventEnglish(WMEvent pEvent)
	{
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		// The three language handlers differ only in the SystemLanguage passed. Each changes the
		// language first and then dispatches the flow event, so screens opened next use the new
		// language.
		LanguageManager.instance.changeLanguage(SystemLanguage.English);
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventGerman(WMEvent pEvent)
	{
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		LanguageManager.instance.changeLanguage(SystemLanguage.German);
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventDutch(WMEvent pEvent)
	{
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		LanguageManager.instance.changeLanguage(SystemLanguage.Dutch);
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventDebug(WMEvent pEvent)
	{
		// Ignored unless the panel is open and on top, the same guard the story, unlock and URI
		// handlers use.
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		// Flips the global debug flag. Turning it on also calls logPlay on the game data, and the
		// button's render and colour are then matched to the new value.
		ConstantsDebug.debugEnabled = !ConstantsDebug.debugEnabled;
		
		if(ConstantsDebug.debugEnabled)
		{
			_buttonDebug.renderOn();
			SaveManager.instance.saveData.gameData.logPlay();
		}
		else
		{
			_buttonDebug.renderOff();
		}
		
		_buttonDebug.color = (ConstantsDebug.debugEnabled) ? Color.green : Color.red;
		
		// Unlike the other handlers, this one dispatches the cutscene-close flow event instead of
		// the cutscene-or-batch one.
		Main.dispatchFlowEvent("flow_close_cutscene");
	}
	
	private void _onEventStory1(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		// Each story handler forces the story data to one StoryState and then dispatches the flow
		// event; only the state passed differs between them.
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story1);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStory2(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story2);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStory3A(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story3A);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStory3B(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story3B);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStory3C(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story3C);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}

	private void _onEventStory4(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story4);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStory5(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.Story5);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}
	
	private void _onEventStoryEverything(WMEvent pEvent)
	{
		Debug.Log("BUTTS");
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		// Forces the UnlockEverything state through the same path as the story jumps.
		SaveManager.instance.saveData.storyData._forceToStory(StoryState.UnlockEverything);
		
		Main.dispatchFlowEvent("flow_open_cut_or_batch");
	}

	private void _onEventURITitle(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		// Opens the app's own URI scheme with a title path via Unity's Application.OpenURL. The
		// IAP handler below does the same with an iap path.
		Application.OpenURL("example-app://title");
	}

	private void _onEventURIIap(WMEvent pEvent)
	{
		if(_state != SCREEN_STATE.OPEN || !_isOnTop) return;

		Application.OpenURL("example-app://iap");
	}
}
