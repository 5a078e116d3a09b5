/*
 * Builds a modal window: a framed panel holding a content container, a full-screen dark overlay
 * behind it and a large collider on the root, all animated in and out by a tweener the box owns.
 * Callers put text, buttons, an OK/Cancel pair or an input field into the content container, and
 * register delegates for cancel, OK, input clicks and sound. Clicks reach the private handlers,
 * and each handler returns early unless inputEnabled is set. The constructor subscribes to the
 * global input event and dispose unsubscribes, so the box keeps hearing input until dispose runs.
 * update must run each frame to advance the tweens and the sway waves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Used for menu windows and popups
/// </summary>
public class MenuBox : Element {
	#region public properties

	/// <summary>
	/// addButton maps each value to a button asset, and OK and Cancel both use SquareButton.
	/// </summary>
	public enum BUTTON_TYPE:int {
		SquareButton = 0,
		CircleButton,
	}

	/// <summary>
	/// Picks the frame assets built in the constructor; Slanted and Leaderboard also get a close
	/// button, and AgeGateCheck gets no frame and no sway.
	/// </summary>
	public enum MENU_TYPE:int {
		Square = 0,
		Slanted,
		Leaderboard,
		AgeGateCheck
	}

	/// <summary>
	/// Every click handler checks this first; setVisiblity sets and clears it, showContent sets it
	/// and dispose clears it.
	/// </summary>
	public bool inputEnabled = true;

	#endregion

	#region private properties

	/// <summary>
	/// Created in the constructor, disposed in dispose and handed to every button built here, so
	/// button tweens run on it too.
	/// </summary>
	private WMTweener _tweener;

	//Called when menu is cancelled (X or clicking OUTSIDE of a menu will call)
	private System.Action _cancelDelegate;

	//Called when the input field is clicked
	private System.Action _inputDelegate;

	//Called OK event
	private System.Action _okDelegate;

	/// <summary>
	/// When set, _onEventSound calls this instead of playing the default clip.
	/// </summary>
	private System.Action _soundDelegate;

	//Used to darken the ViewManagerUI.instance.camera
	private Element _black;

	//Contains the menu and all sub elements
	private Element _menu;

	//Same as menu, but takes the content of the box and scales it to 0 rather than the whole menu box so that we can do menu switching
	private Element _content;

	//OK
	private ButtonBase _buttonOK;

	//Cancel
	private ButtonBase _buttonCancel;

	//age gate input
	private TextFieldButton _inputButton;

	//age gate text
	private TextElement _ageGateText;

	/// <summary>
	/// Holds only the most recent addMathEquation result, and each call replaces the reference.
	/// </summary>
	private TextElement _ageGateEquation;

	private float _targetBlackAlpha = 0.75f;

	/// <summary>
	/// Every button made through addButton, including OK and Cancel; containsInput, disableButtons
	/// and removeContent walk this list.
	/// </summary>
	private IList<ButtonBase> _buttons;

	/// <summary>
	/// Reused on each mouse-down in _onEventInput and resized and re-centred from the current
	/// transform every time.
	/// </summary>
	private WMRect _hitRect;

	/// <summary>
	/// Each update, applyWave adjusts the box's x position.
	/// </summary>
	private SineMod _sineModX;

	/// <summary>
	/// This wave drives the box's Z rotation, not its y position.
	/// </summary>
	private SineMod _sineModY;

	/// <summary>
	/// A 100 by 100 collider on the root, enabled only while the box is shown.
	/// </summary>
	private BoxCollider _clickWall;

	/// <summary>
	/// When true, Escape runs the OK path instead of the cancel path.
	/// </summary>
	private bool _doOkEventOnEscape;
	/// <summary>
	/// Applies to the close button and to the OK/Cancel size and spacing.
	/// </summary>
	private float _buttonScale = 1f;

	/// <summary>
	/// Looked up on the menu root, or added there, on the first input event that gets past the
	/// early return, then cached.
	/// </summary>
	private BoxCollider _collider;
	#endregion

	/// <summary>
	/// pParams go to the base Element; the menu, frame, overlay and content container are built in
	/// that order, with the overlay and menu placed on the box itself.
	/// </summary>
	public MenuBox (string name, MENU_TYPE t, float buttonScale, params System.Object [] pParams) : base(pParams) {
		_hitRect = new WMRect (0, 0, 0, 0);
		_tweener = new WMTweener ();
		_sineModX = new SineMod ();
		_sineModY = new SineMod ();
		_buttons = new List<ButtonBase> ();

		// Half-width of the frame: the side pieces sit at ±(7.3 − 1.25) = ±6.05 and the inside
		// tile is scaled by 8.76.
		float pos = 7.3f;

		// Centred at z 0.5, behind the frame.
		_clickWall = _root.AddComponent<BoxCollider>();
		_clickWall.size = new Vector3(100, 100, 0.1f);
		_clickWall.center = new Vector3(0, 0, 0.5f);
		_buttonScale = buttonScale;

		_menu = base.addElement<Element> (new Element ("id","Window" + name));

		switch (t) {
		case MENU_TYPE.Square:
		case MENU_TYPE.Slanted: 
			
			_menu.addElement<Element> (new Element ("asset","MenuSide", "scaleX", 1f, "x", pos-1.25f));
			_menu.addElement<Element> (new Element ("asset","MenuSide", "scaleX", -1f, "x", -pos+1.25f));
			_menu.addElement<Element> (new Element ("asset", "MenuInside", "scaleX", pos*1.2f, "y", -0.08f, "z", 0.01f));
			
			break;

		case MENU_TYPE.Leaderboard:
			// Widens the leaderboard frame to 7.665, so its sides sit at ±6.415 and the tile is
			// scaled by 15.33.
			pos = pos * 1.05f;
			_menu.addElement<Element> (new Element ("asset","FrameSide2", "scaleX", -1f, "x", pos-1.25f));
			_menu.addElement<Element> (new Element ("asset","FrameSide2", "scaleX", 1f, "x", -pos+1.25f));
			_menu.addElement<Element> (new Element ("asset", "FrameTile2", "scaleX", pos*2f, "z", 0.01f));

			_menu.addElement<Element> (new Element ("asset","Header_Divider", "x", -3.95f, "y", -2.235f));
			_menu.addElement<Element> (new Element ("asset","Header_Divider", "x", -0.65f, "y", -2.235f));
			_menu.addElement<Element> (new Element ("asset","Header_Divider", "x", 3.40f, "y", -2.235f));

			_menu.addElement<Element> (new Element ("asset","Divider", "x", 0f, "y", 0.37f, "z", -0.01f, "scaleX", 1.05f));
			_menu.addElement<Element> (new Element ("asset","Divider", "x", 0f, "y", 2.35f, "z", -0.01f, "scaleX", 1.03f));

			_menu.addElement<Element> (new Element ("asset","Divider", "x", -3.95f, "y", 1.33f, "z", -0.01f, "scaleX", 0.475f, "rotZ", -90f));
			_menu.addElement<Element> (new Element ("asset","Divider", "x", -0.65f, "y", 1.33f, "z", -0.01f, "scaleX", 0.475f, "rotZ", -90f));
			_menu.addElement<Element> (new Element ("asset","Divider", "x", 3.40f, "y", 1.33f, "z", -0.01f, "scaleX", 0.475f, "rotZ", -90f));
			break;

		case MENU_TYPE.AgeGateCheck:
			break;
		}

		//add black overlay just before window is finally created
		_black = base.addElement<Element> (new Element ("asset","black", "scaleX", 1366 / renderable.scaleX, "scaleY", 768 / renderable.scaleY, "z", 0.2f));
		// Dividing the overlay size by the box scale keeps it at 1366 by 768 once the parent scale
		// applies; it starts fully transparent until setVisiblity fades it in.
		_black.renderable.alpha = 0f;

		// Content lives under _menu, so it grows and shrinks with the menu, but hideContent can
		// also scale it alone.
		_content = _menu.addElement<Element> (new Element ("id","Content"));	

		if (t == MENU_TYPE.Slanted || t == MENU_TYPE.Leaderboard) {
			// Placed at x −pos + 0.1 (−7.2, or −7.565 for Leaderboard); its hit area is 1.6 times
			// the art, and clicks go to _onEventCancel.
			ButtonBase closeButton = _menu.addElement<ButtonBase> (new ButtonBase ( _tweener, "asset","BackButtonV1", "x", -pos + 0.1f, "y", -6.2, "z", -0.2f));
			closeButton.setButtonScaleBase(_buttonScale, _buttonScale, 1f);
			closeButton.setCustomHitSize(closeButton.size.x * 1.6f, closeButton.size.y*1.6f, 0, 0);
			closeButton.dispatcher.addEventListener("solterexBtnClick", _onEventCancel);
			// The close button is kept in no field or list, so containsInput and removeContent
			// never see it.
			closeButton = null;
		}

		// The last argument of each wave is random in [0, 2π), so two boxes do not sway in step.
		if (t != MENU_TYPE.AgeGateCheck) {
			//surge and settle in
			_sineModX.doWave (0.001f, WMUtils.HALF_PI * 0.05f, WMUtils.getRandom (0, WMUtils.PI2));
			_sineModY.doWave (0.015f, WMUtils.HALF_PI * 0.3f, WMUtils.getRandom (0, WMUtils.PI2));
		} 

		// Removed again in dispose.
		RalnoTec.instance.input.inputEvent += _onEventInput;
	}

#region set/get
	public Element menu {get{return _menu;}}
	public TextElement ageGateText {get{return _ageGateText;}}
	public TextElement ageGateEquation {get{return _ageGateEquation;}}

	public float targetBlackAlpha {
		get{return _targetBlackAlpha;}
		set{_targetBlackAlpha = value;}
	}

	public bool doOkEventOnEscape {
		get{return _doOkEventOnEscape;}
		set{_doOkEventOnEscape = value;}
	}

	#endregion

	#region overrides

	/// <summary>
	/// Disables the buttons, clears the list, disposes the owned tweener and drops references, then
	/// calls base.dispose last.
	/// </summary>
	public override void dispose(){
		inputEnabled = false;
		RalnoTec.instance.input.inputEvent -= _onEventInput;
		if(_buttonOK != null){
			_buttonOK.disable();
		}

		if(_buttonCancel != null){
			_buttonCancel.disable();
		}

		if (_inputButton != null) {
			_inputButton.disable();
		}

		for (int i = 0; i <_buttons.Count; i++) {
			_buttons[i] = null;
		}
		_buttons.Clear();

		_tweener.dispose ();
		_hitRect = null;
		_buttons = null;
		_tweener = null;
		_cancelDelegate = null;
		_okDelegate = null;
		_black = null;
		_menu = null;
		_content = null;
		_buttonOK = null;
		_buttonCancel = null;
		_inputButton = null;
		_ageGateText = null;
		_sineModX = null;
		_sineModY = null;
		_clickWall = null;
		_soundDelegate = null;
		base.dispose ();
	}

	/// <summary>
	/// Tweens advance before the sway writes _pos.x and rotation, and base.update runs after both.
	/// </summary>
	public override void update(float dt) {
		_tweener.update (dt);

		_pos.x = _sineModX.applyWave (_pos.x, dt);
		renderable.rotationZ = _sineModY.applyWave (renderable.rotationZ, dt);

		base.update (dt);
	}

//HIDE SHOW 
	public WMTweenDef setVisiblity(bool show = true, bool black = true, bool instant = false){
		// Showing resets the menu to scale 0 at y −2.5, so the tween grows it up into place;
		// hiding tweens from wherever it is and does not deactivate the box.
		if (show) {
			setActive (true);
			_menu.renderable.scaleX = _menu.renderable.scaleY = 0;
			_menu.pos.y = -2.5f;
			_clickWall.enabled = true;
			inputEnabled = true;
		} else {
			_clickWall.enabled = false;
			inputEnabled = false;
		}

		if(black)
		{
			// The overlay reaches alpha 0.75 when shown and 0 when hidden, either at once or over
			// 0.15 s.
			if (instant) {
				_black.renderable.alpha = show ? 0.75f : 0;
			}else{
				_tweener.tween (_black.renderable, 0.15f, WMTweener.tweenDict (
					"alpha", show ? 0.75f : 0
				), true, "quad", 0, "def");
			}
		}

		// In instant mode the final values are written here, so the tween below runs from its
		// target to the same target and shows no motion.
		if (instant) {
			_menu.renderable.scaleX = show ? 1f : 0;
			_menu.renderable.scaleY = show ? 1f : 0;
			_menu.renderable.y = show ? 0 : -2.5f;

			_menu.pos.y = show ? 0 : -2.5f;
		}
		
		// The tween is returned so callers can hook onComplete.
		return _tweener.tween (_menu.renderable, 0.3f, WMTweener.tweenDict (
			"scaleX", show ? 1f : 0,
			"scaleY", show ? 1f : 0,
			"y", show ? 0 : -2.5f
		), true, "quad", 0, "def");
	}

	/// <summary>
	/// An age-gate variant: the overlay and inputEnabled are left alone, and the menu ends at
	/// (destX, 1.8) over 0.5 s, or shrinks back to (0, −2.5) over 0.25 s.
	/// </summary>
	public WMTweenDef SetAgeGateVisibility(bool show = true, float destX = 0){
		if (show) {
			setActive (true);
			_menu.renderable.scaleX = _menu.renderable.scaleY = 0;
			_menu.pos.y = -2.5f;
			_clickWall.enabled = true;
		} else {
			_clickWall.enabled = false;
		}
		return _tweener.tween (_menu.renderable, show ? 0.5f : 0.25f, WMTweener.tweenDict (
			"scaleX", show ? 1f : 0,
			"scaleY", show ? 1f : 0,
			"x", show ? destX : 0,
			"y", show ? 1.8f : -2.5f
		), true, "quad", 0, "def");
	}

	/// <summary>
	/// Empties the content container and flags each tracked button and the input field for
	/// deletion. The close button is not in content, so it survives.
	/// </summary>
	public void removeContent(){
		_content.removeAllElements ();
		
		if (_buttons != null) {
			for (int i = 0; i < _buttons.Count; i++) {
				_buttons [i].disable();
				_buttons [i].doDelete = true;
				_buttons [i] = null;
			}
		}

		if (_inputButton != null) {
			_inputButton.disable ();
			_inputButton.doDelete = true;
			_inputButton = null;
		}

		_buttonCancel = null;
		_buttonOK = null;

		// Entries are nulled first, then the list is emptied.
		_buttons.Clear ();
	}

#endregion

#region Management

	/// <summary>
	/// Routes children into _content, which is why the constructor calls base.addElement to attach
	/// the menu and overlay to the box itself.
	/// </summary>
	public T addElement <T>(T pElement) where T : Element{
		_content.addElement<T> (pElement);
		return pElement;
	}
	
	/// <summary>
	/// The button is scaled, placed inside content and recorded in _buttons.
	/// </summary>
	public ButtonBase addButton(BUTTON_TYPE t, float x = 0, float y = 0, float z = 0, float scale = 1f){
		ButtonBase button = null;
		switch (t) {
		case BUTTON_TYPE.SquareButton:
			button = new ButtonBase (_tweener, "asset", "SquareButton", "x", x, "y", y, "z", z);
			break;

		case BUTTON_TYPE.CircleButton:
			button = new ButtonBase (_tweener, "asset", "CircleButton", "x", x, "y", y, "z", z);
			break;
		}
		button.setButtonScaleBase (scale, scale, 1f);
		addElement<ButtonBase> (button);
		_buttons.Add (button);

		return button;
	}

	/// <summary>
	/// The text is not localized, and the result replaces _ageGateEquation.
	/// </summary>
	public TextElement addMathEquation(string text, string font, float x = 0, float y = 0, float z = -0.03f, int wrap = 1000, float scale = 1f){
		_ageGateEquation = addElement<TextElement> (new TextElement (
			"asset", font, 
			"text", text, 
			"anchor", TextAnchor.MiddleCenter,
			"z", z,
			"x", x, 
			"y", y,
			"scale", scale,
			"wordWrap", wrap
		));
		
		return _ageGateEquation;
	}

	/// <summary>
	/// Raw text that is not localized and not tracked; it goes away with removeContent.
	/// </summary>
	public TextElement addUnlocalizedText(string text, string font, float x = 0, float y = 0, float z = -0.03f, int wrap = 1000, float scale = 1f){
		TextElement textElement = addElement<TextElement> (new TextElement (
			"asset", font, 
			"text", text, 
			"anchor", TextAnchor.MiddleCenter,
			"z", z,
			"x", x, 
			"y", y,
			"scale", scale,
			"wordWrap", wrap
		));
		
		return textElement;
	}

	/// <summary>
	/// The localized element comes from LanguageManager, with format passed through.
	/// </summary>
	public TextElement addText(string id, float x = 0, float y = 0, float z = 0,object[] format = null){
		return addElement<TextElement> (LanguageManager.instance.getLocalizedElement(id, x,y,z, format));
	}

	/// <summary>
	/// When both buttons exist, they are mirrored about the centre: a _buttonScale of 1 puts Cancel
	/// at x −2.5 and OK at +2.5. Both are then rescaled.
	/// </summary>
	private void _adjustButtons(){
		if ( _buttonCancel != null && _buttonOK != null) {
			_buttonCancel.pos.x = -2.5f * _buttonScale;
			_buttonOK.pos.x = -_buttonCancel.pos.x;
		}

		if(_buttonOK != null) {
			_buttonOK.setButtonScaleBase(_buttonScale,_buttonScale, 1);
		}
		if(_buttonCancel != null) {
			_buttonCancel.setButtonScaleBase(_buttonScale,_buttonScale, 1);
		}
	}

	/// <summary>
	/// Unhooks an existing OK button and flags it for deletion before building the new one. The
	/// button is created at scale 1, and _adjustButtons then applies _buttonScale.
	/// </summary>
	public ButtonBase addOkButton(System.Action pDelegate, float tX = 0f, float tY = 5.1f, string id = "ui.ok",  bool adjust = true){
		if (_buttonOK != null) {
			_buttonOK.dispatcher.removeEventListener("solterexBtnClick", _onEventOk);
			_buttonOK.doDelete = true;
		}
		
		
		_okDelegate = pDelegate;

		_buttonOK = addButton(BUTTON_TYPE.SquareButton, tX, tY, -0.3f, 1f);
		// z −0.3 puts the button in front of the content, and the hit area is 5.5 by 1.5.
		_buttonOK.setCustomHitSize (5.5f, 1.5f);
		_buttonOK.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(id, 0,0,-0.2f)).textColor = ConstantsApp.buttonTextColor;
		_buttonOK.dispatcher.addEventListener("solterexBtnClick", _onEventOk);
		_adjustButtons();
		return _buttonOK;
	}

	/// <summary>
	/// Same replacement steps as addOkButton; the button is always scaled here, and spacing is
	/// applied only when adjust is true.
	/// </summary>
	public ButtonBase addCancelButton(float tX = 0f, float tY = 5.1f, string id = "ui.cancel", bool adjust = true){
		if (_buttonCancel != null) {
			_buttonCancel.dispatcher.removeEventListener("solterexBtnClick", _onEventCancel);
			_buttonCancel.doDelete = true;
		}

		_buttonCancel = addButton(BUTTON_TYPE.SquareButton, tX, tY, -0.3f, 1f);
		_buttonCancel.setCustomHitSize (5.5f, 1.5f);
		_buttonCancel.addElement<TextElement>(LanguageManager.instance.getLocalizedElement(id, 0,0,-0.2f)).textColor= ConstantsApp.buttonTextColor;
		_buttonCancel.dispatcher.addEventListener("solterexBtnClick", _onEventCancel);

		_buttonCancel.setButtonScaleBase (_buttonScale, _buttonScale, 1);

		if(adjust){
			_adjustButtons();
		}
		return _buttonCancel;
	}

	public TextFieldButton addInputButton(float tX, float tY, string id = "ui.inputField"){
		if (_inputButton != null) {
			_inputButton.dispatcher.removeEventListener("solterexBtnClick", _onEventAnswerClick);
			_inputButton.doDelete = true;
		}
		
		// The input box is stretched to 2 by 3, and clicks go to _onEventAnswerClick.
		_inputButton = addElement<TextFieldButton> (new TextFieldButton (
			_tweener,
			"asset","InputBox",
			"scaleX", 1f,
			"scaleY", 1f,
			"x", tX,
			"y", tY,
			"z", -0.1f
			));

		_inputButton.setButtonScaleBase (2f, 3f, 1);
		_inputButton.dispatcher.addEventListener("solterexBtnClick", _onEventAnswerClick);


		// Starts empty; callers reach it through ageGateText to show the typed answer.
		_ageGateText = _inputButton.addElement<TextElement> (new TextElement (
			"asset", "TitleGothicFont", 
			"text", string.Empty, 
			"anchor", TextAnchor.MiddleCenter,
			"x", 0.25f, "z",-0.01f, "spacing", 0.3f
		));
		
		_ageGateText.renderable.scaleX = _ageGateText.renderable.scaleY = 2f;
		
		return _inputButton;
	}

#endregion

#region handlers

	/// <summary>
	/// When set, cancel runs this instead of hiding the box.
	/// </summary>
	public void onCancelEvent(System.Action pDelegate){
		_cancelDelegate = pDelegate;
	}

	public void onInputEvent(System.Action pDelegate){
		_inputDelegate = pDelegate;
	}

	public void onSoundEvent(System.Action pDelegate){
		_soundDelegate = pDelegate;
	}

	/// <summary>
	/// Plays its click clip directly, so the sound delegate does not apply here.
	/// </summary>
	private void _onEventAnswerClick(WMEvent pEvent){
		if (!inputEnabled) {
			return;
		}
		if (_inputDelegate != null) {
			_inputDelegate();
		}
		RalnoTec.instance.sound.playClip ("spongebob_wumboware_1_closebutton", 1, true);
	}

	/// <summary>
	/// Reached from the close button, the Cancel button, a click outside the panel and Escape.
	/// </summary>
	private void _onEventCancel(WMEvent pEvent){
		if (!inputEnabled) {
			return;
		}

		_onEventSound();

		if (_cancelDelegate != null) {
			_cancelDelegate();
		}else{
			setVisiblity(false);
		}
	}

	private void _onEventOk(WMEvent pEvent){
		if (!inputEnabled) {
			return;
		}

		_onEventSound();

		if (_okDelegate != null) {
			_okDelegate();
		}
	}

	/// <summary>
	/// Returns early while the overlay is fully transparent, so a box shown only with
	/// SetAgeGateVisibility ignores outside clicks unless the overlay was faded in elsewhere.
	/// </summary>
	private void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (_black.renderable.alpha == 0 || !renderable.visible || !inputEnabled) {
			return;
		}

		if(_collider == null){
			_collider = _menu.rootTransform.GetComponent<BoxCollider>();
			if(_collider == null){
				_collider = _menu.root.AddComponent<BoxCollider>();
			}
		}

		// Only a mouse-down that is over none of the tracked buttons counts.
		if (!containsInput() && pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && pPhase.Equals(INPUT_PHASE.DOWN)) {
			// At scale 1 with the root at the origin, the rectangle spans x −6.3 to 6.3 and y −5.2
			// to 5.2; y is negated to match the rectangle's axis.
			_hitRect.width = (12.6f) * renderable.scaleX;
			_hitRect.height = (10.4f) * renderable.scaleY;

			_hitRect.centerX = _rootTransform.position.x;
			_hitRect.centerY = -_rootTransform.position.y;

			// A press outside the panel behaves like Cancel.
			if(!_hitRect.containsVector3(ViewManager.instance.uiCamera.screenToWorldPoint(pPointer.currentPos))){
				_onEventCancel (null);
			}
		}
	}

	/// <summary>
	/// ORs the OK, Cancel and listed buttons; OK and Cancel are also in _buttons, so they are
	/// checked twice, and the input field is not checked.
	/// </summary>
	public bool containsInput() {
			
		bool isIn = false;

		if(_buttonCancel != null) {
			isIn = isIn || _buttonCancel.containsInput;
		}
		if(_buttonOK != null) {
			isIn = isIn || _buttonOK.containsInput;
		}

		for (int i = 0; i < _buttons.Count; i++) {
			isIn = isIn || _buttons[i].containsInput;
		}

		return isIn;
	}

	/// <summary>
	/// Shrinks only the content to zero over 0.2 s and calls pDelegate when done; input stays
	/// enabled.
	/// </summary>
	public void hideContent(WMTweenDef.TweenCompleteDelegate pDelegate) {
		if (_content != null) {
			WMTweenDef def = _tweener.tween(
				_content.renderable, 
				0.2f, 
				WMTweener.tweenDict (
					"scaleX",0f,
					"scaleY",0f
				), true, string.Empty, 0, "def"
			);
			
			if(pDelegate != null){
				def.onComplete (pDelegate);
			}
		}
	}

	/// <summary>
	/// Re-enables input and grows the content back, which pairs with hideContent when swapping
	/// content.
	/// </summary>
	public void showContent(){
		if(_content != null){
			inputEnabled = true;

			_tweener.tween(_content.renderable, 0.2f, 
				WMTweener.tweenDict (
					"scaleX",1f,
					"scaleY",1f
				), true, string.Empty, 0, "def"
			);
		}
	}

	/// <summary>
	/// Also stops "def"-tagged tweens on each button so no running animation restores them.
	/// </summary>
	public void disableButtons(){
		if (_buttons != null) {
			for (int i = 0; i < _buttons.Count; i++) {
				_buttons[i].disable();
				_tweener.stop(_buttons[i].renderable, "def");
				_tweener.stop(_buttons[i].pos, "def");
			}
		}
		
		if (_inputButton != null) {
			_inputButton.disable();
			
			_tweener.stop(_inputButton.renderable, "def");
			_tweener.stop(_inputButton.pos, "def");
		}
	}

	/// <summary>
	/// Escape counts only while the box, menu and content all have nonzero scale. The method
	/// returns true when it used the event, otherwise false.
	/// </summary>
	public bool handleInput (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if( renderable.visible && _menu.renderable.scaleX > 0 && _menu.renderable.scaleY > 0 && _content != null && _content.renderable.scaleX > 0 && _content.renderable.scaleY > 0){
			switch(pInput){
			case INPUT_TYPE.INPUT_ESCAPE:
				switch(pPhase){
				case INPUT_PHASE.DOWN:
					if(doOkEventOnEscape)
					{
						_onEventOk(null);
					}else{
						_onEventCancel(null);
					}
					return true;
				}
				break;
			}
		}
		return false;
	}

	private void _onEventSound(){
		if (_soundDelegate != null) {
			_soundDelegate();
		}else{
			RalnoTec.instance.sound.playClip ("spongebob_wumboware_1_closebutton", 1, true);
		}
	}

	/// <summary>
	/// Checks the box, then the menu, for visibility, alpha and scale; the overlay and content are
	/// not checked.
	/// </summary>
	public bool isVisible(){
		if (!_render.visible) {
			return false;
		}

		if (_render.alpha <= 0) {
			return false;
		}
		
		if (_render.scaleX <= 0 || _render.scaleY <= 0) {
			return false;
		}

		if (_menu != null) {
			if (!_menu.renderable.visible) {
				return false;
			}
			
			if (_menu.renderable.alpha <= 0) {
				return false;
			}
			
			if (_menu.renderable.scaleX <= 0 || _menu.renderable.scaleY <= 0) {
				return false;
			}
		}

		return true;
	}
	#endregion
}
