/*
 * Builds and runs the animated title screen, with a card machine, two jumping characters, cards
 * flying into place, a privacy and EULA menu, and Play and More buttons. _buildScreen creates
 * every element paused, and _onOpenComplete either resumes the animations or first shows a
 * first-launch notice whose OK button resumes them. _setSplashState then drives a sequence of
 * FiringPhase1, FiringPhase2, FiringPhase3 and finally Idle, using tween timers (_primeCard,
 * _showCard) and animation-complete callbacks. Input handlers only act while the screen is OPEN
 * and on top, and voice lines stop once Play has been pressed.
 */
using System;
using UnityEngine;

public class ScreenSplash : ScreenBase {
	/// <summary>
	/// Final resting pose of one splash card: the card-database name, the Z rotation, and the
	/// target x and y inside _cardTray.
	/// </summary>
	struct CardData
	{
		public string name;
		public float angle;
		public float x;
		public float y;
	}
	
	/// <summary>
	/// Stages of the intro sequence. _setSplashState moves through FiringPhase1, then FiringPhase2,
	/// then FiringPhase3, then Idle. None is only the default before the sequence starts.
	/// </summary>
	enum SplashState{
		None,
		Idle,
		FiringPhase1,
		FiringPhase2,
		FiringPhase3
	}
	
	public ScreenSplash(string pId, params object[] pParams) : base (pId, pParams) {}
	
	/// <summary>
	/// Packs one card pose. The angle is stored as 360 minus the given value, so an input of 17.13
	/// becomes 342.87, and this stored value is used both for the card's rotation and for its
	/// fly-in direction.
	/// </summary>
	private CardData createCardData(string pName, float pAngle, float pX, float pY)
	{
		CardData cd = new CardData();
		cd.name=pName;
		cd.angle= 360f-pAngle;
		cd.x=pX;
		cd.y=pY;
		return cd;
	}
	
	/// <summary>
	/// Current intro stage. The character, card and magic callbacks all branch on it, so it must be
	/// set only through _setSplashState.
	/// </summary>
	private SplashState _stateSplash;
	
	//build elements here
	private Element _container;
	private Element _content;
	private Element _animations; // all the animations
	private Element _cardTray; // the animations of the cards that fly out and the actual cards that appear in place
	
	private MenuBox _menuBox;
	private ButtonBase _buttonPlay;
	private ButtonBase _buttonPrivacyPolicy;
	private ButtonBase _buttonMore;
	private AnimatedElement _wumboziMachine; // magic machine goes here
	private AnimatedElement _wumboziMagic; //doin' magic
	private AnimatedElement _patrick;
	private AnimatedElement _spongeBob;
	private AnimatedElement _cardAnimation; // the lil' flying card bits
	private AnimatedElement _titleMagic;
	private MenuBox _iapNotification;
	
	/// <summary>
	/// Counts ticks of the card-firing timer. In the first two phases it also indexes _cards and
	/// _cardData, and it is never reset.
	/// </summary>
	private int _cardsFired;
	private CardData [] _cardData;
	private SleeveCard [] _cards;

	/// <summary>
	/// Makes sure each character's first-jump voice line plays at most once per screen.
	/// </summary>
	private bool _didSBSound;
	private bool _didPASound;

	/// <summary>
	/// Open count read from save data when the screen is built. A value of zero selects the
	/// first-launch notice and the first-launch voice line.
	/// </summary>
	private int _timesOpened;
	/// <summary>
	/// Set when Play is pressed. After that, _playVOClip returns null instead of playing.
	/// </summary>
	private bool _didHitPlay;

	/// <summary>
	/// Key of the most recent voice line requested for the machine.
	/// </summary>
	private string _wumboziLine;

	/// <summary>
	/// Counts completions of the "Machine shuffle" clip. It starts at -1, goes to 0 on the first
	/// completion and to 1 on the second, then goes back to -1.
	/// </summary>
	private int _animationEvent = -1;
	
	/// <summary>
	/// Drops the references to the built elements before the base class disposes the screen.
	/// </summary>
	public override void dispose(){
		_container = null;
		_content = null;
		_animations = null;
		_cardTray = null;
		_menuBox = null;
		_buttonPlay = null;
		_buttonPrivacyPolicy = null;
		_buttonMore = null;
		_wumboziMachine = null;
		_wumboziMagic = null;
		_patrick = null;
		_spongeBob = null;
		_titleMagic = null;
		_iapNotification = null;
		_wumboziLine = null;

		base.dispose();
	}
	
	/// <summary>
	/// Builds the whole element tree in its paused state. Elements added later draw according to
	/// their sortingLayerName and z, and the card poses in _cardData must line up with _cards by
	/// index.
	/// </summary>
	protected override void _buildScreen(){
		_timesOpened = SaveManager.instance.saveData.gameData.timesOpened;

		_container = addElement<Element>( new Element("id", "Container") );
		
		_content = _container.addElement<Element>(
			new Element(
				"id", "Content"  
			)
		);
		
		_animations = _content.addElement<Element>(
			new Element(
				"id", "Content",
				"scale", 0.66f
			)
		);
		
		{
		// Scales _content to the app ratio measured against 16:9. A ratio of 16/9 gives a scale of
		// 1, and a ratio of 4/3 gives 0.75.
		float s = ConstantsApp.ratio/ 1.7777778f;
		_content.renderable.scaleY = s;
		_content.renderable.scaleX = s;
		}
		
		// Holds the SleeveCards. It is a child of _content, not of _animations, so the 0.66 scale
		// of _animations does not apply to it.
		_cardTray = _content.addElement<Element>(
			new Element(
				"id", "CardTray",
				"scale", 1.33f
			)
		);
			
		{//BACKGROUND
			_animations.addElement<Element>(
				new Element(
					"asset", "wumbo_splash_background",
					"scaleX", 1.1f,
					"scaleY", 0.85f
				)
			);
		}
		{//TITLE
			Element containerTitle;
			
			containerTitle = _animations.addElement<Element>(
				new Element(
					"asset", "wumbo_splash_title_"+LanguageManager.instance.getLanguage(),
					"scale", 1f,
					"y", -4.15f,
					"z", 0.1f
				)
			);
			
			
			AnimatedElement a = containerTitle.addElement<AnimatedElement>(
				new AnimatedElement(
					"asset", "ItemEffects",
					"z", 0.1f,
					"scale", 0.7f
				)
			).animate("Token Skinny Glow");
			a.color = new Color(0.96862745f, 4.3636365f , 0.5921569f);
			// Puts both the title image and its glow on "Midground 1".
			a.sortingLayerName = containerTitle.sortingLayerName = "Midground 1";

		}
		{//SPLASH ANIMATIONS
			_wumboziMachine = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
				"asset", "SplashAnimation_WB",
				"scale", 0.7f,
				"y", 0.35f
				)
			);
			_wumboziMachine.addElement<Element>(
				new Element(
					"asset", "splash_the_great_wumbozi_"+LanguageManager.instance.getLanguage(),
					"y", 4.7f
				)
			).sortingLayerName = "Midground 5";

			_patrick = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
					"asset", "SplashAnimation_PA",
					"scale", 0.9f,
					"x", 5.85f,
					"y", 4.5f
				)
			);
			
			_patrick.addElement<Element>(
				new Element(
					"asset", "splash_shadow",
					"scale", 1.8f
				)
			);
			
			_spongeBob = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
					"asset", "SplashAnimation_SB",
					"scale", 0.75f,
					"x", -5.5f,
					"y", 4.85f
				)
			);
			
			_spongeBob.addElement<Element>(
				new Element(
					"asset", "splash_shadow",
					"scale", 2.1f
				)
			);
			
			_cardAnimation = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
					"asset", "SplashAnimation_Cards",
					"scale", 1.5f,
					"y", 2f
				)
			);
			
			_wumboziMagic = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
				"asset","SplashAnimation_Magic",
				"scale", 0.7f,
				"y", 0.326f
				)
			);
			
			_titleMagic = _animations.addElement<AnimatedElement>(
				new AnimatedElement(
				"asset", "SplashAnimation_Magic",
				"scale", 1,
				"y", 0.95f
				)
			);
			_titleMagic.sortingLayerName = "Midground 1";
			_titleMagic.renderable.visible = false;



			// These complete callbacks drive the looping behaviour: each one reads the clip that
			// just finished and picks what to play next.
			_wumboziMachine.addCompleteDelegate(this._onAnimationEventWumbozi);
			_cardAnimation.addCompleteDelegate(this._onAnimationEventCardAnimation);
			_spongeBob.addCompleteDelegate(this._onAnimationEventSB);
			_patrick.addCompleteDelegate(this._onAnimationEventPat);
			_titleMagic.addCompleteDelegate(this._onAnimationEventTitleMagic);
			
			// Keeps the card burst still until FiringPhase1 reactivates it and sets its speed to
			// 1.5.
			_cardAnimation.speed = 0f; // pause
			
			_wumboziMagic.sortingLayerName = "Midground 5";
			_patrick.sortingLayerName = "Midground 4";
			_spongeBob.sortingLayerName = "Midground 4";
			_cardAnimation.sortingLayerName = "Midground 3";
		}
			
		{
		_buttonPrivacyPolicy = _container.addElement<ButtonBase>(
			new ButtonBase (
				_tween,
				"id", "PrivacyPolicy",
				"x", -ConstantsApp.VIEW_W+1.5f,
				"y", ConstantsApp.VIEW_H-0.6f,
				"z", -0.01f
			)
		);
		_buttonPrivacyPolicy.setButtonScaleBase(0.7f, 0.7f, 1f);
		_buttonPrivacyPolicy.addElement<TextElement>(
			LanguageManager.instance.getLocalizedElement (
				"splash.privacy", 0f, 0.06f, 0f, null
			)
		);
		_buttonPrivacyPolicy.setCustomHitSize(2f, 1f, 0f, 0f);
		_buttonPrivacyPolicy.dispatcher.addEventListener("solterexBtnClick", this._onEventPrivacy);
		AnimatedElement effect = _buttonPrivacyPolicy.addElement<AnimatedElement>(
			new AnimatedElement(
					"asset", "ItemEffects",
					"z", 0.3f,
					"scale", 0.4f
				)
			).animate("Token Skinny Glow");
		effect.color = new Color(0.96862745f, 0.9411765f , 0.5921569f);
		
		_buttonPrivacyPolicy.sortingLayerName = "Foreground";
		
		// German and Dutch get a localized asset, for example "More-Nick-Button_DE". Every other
		// language uses the base asset.
		string assetMore = "More-Nick-Button";
		string language = LanguageManager.instance.getLanguage();
		switch(language) {
		case "DE":
		case "NL":
			assetMore += "_"+language;
			break;
		}
		// Placed 0.9 units below the privacy button, so moving that button moves this one too.
		_buttonMore = _container.addElement<ButtonBase>(
			new ButtonBase (
				_tween,
				"asset", assetMore,
				"x", _buttonPrivacyPolicy.pos.x,
				"y", _buttonPrivacyPolicy.pos.y-0.9f,
				"z", -0.01f
			)
		);
		_buttonMore.setButtonScaleBase(0.75f, 0.75f, 1f);		
		_buttonMore.setCustomHitSize(_buttonMore.size.x, _buttonMore.size.y, 0f, 0f);
		_buttonMore.dispatcher.addEventListener("solterexBtnClick", this._onEventMore);
		
		effect = _buttonMore.addElement<AnimatedElement>(
			new AnimatedElement(
					"asset", "ItemEffects",
					"z", 0.1f,
					"scaleX", 0.3f,
					"scaleY", 0.75f
				)
			).animate("Token Skinny Glow");
		effect.color = new Color(0.96862745f, 0.9411765f , 0.5921569f);
		_buttonMore.sortingLayerName = "Midground 1";
		
		_buttonPlay = _container.addElement<ButtonBase>(
			new ButtonBase (
				_tween,
				"asset", "CircleButton",
				"x", ConstantsApp.VIEW_W-2f,
				"y", ConstantsApp.VIEW_H-1f,
				"z", -0.1f
			)
		);
		_buttonPlay.setButtonScaleBase(0.7f, 0.7f, 1f);
		_buttonPlay.addElement<TextElement>(
			LanguageManager.instance.getLocalizedElement (
				"splash.play", 0f, 0f, -0.02f, null
			)
		).textColor = ConstantsApp.buttonTextColor;
		_buttonPlay.setCustomHitSize(_buttonPlay.size.x, _buttonPlay.size.y, 0f, 0f);
		_buttonPlay.dispatcher.addEventListener("solterexBtnClick", this._onEventPlay);
		
		effect = _buttonPlay.addElement<AnimatedElement>(
			new AnimatedElement(
					"asset", "ItemEffects",
					"z", 0.2f,
					"scaleX", 1f,
					"scaleY", 1.5f
				)
			).animate("Token Skinny Glow");
		effect.color = new Color(0.96862745f, 0.9411765f , 0.5921569f);
		
		AnimatedElement magicButton = _buttonPlay.addElement<AnimatedElement>(
			new AnimatedElement(
					"asset", "SplashAnimation_PlayMagic",
					"z", 0.1f
				)
			);
			
		_buttonPlay.sortingLayerName = "Foreground";
		magicButton.sortingLayerName = effect.sortingLayerName = "Midground 1";
		effect = null;
		}
		
		{
		// Privacy/EULA chooser. It stays hidden and ignores input until the privacy button opens
		// it, and input is only turned on in _onOpenComplete.
		_menuBox = _container.addElement<MenuBox>(
			new MenuBox("PolicyMenu", MenuBox.MENU_TYPE.Slanted, 1f,
				"id", "MenuBox", 
				"scale", 0.35f, 
				"z", -0.5f
			)
		);
		
		_menuBox.onCancelEvent(this._onEventCancel);
		_menuBox.inputEnabled = false;
		_menuBox.doOkEventOnEscape = false;

		ButtonBase button;
		button = _menuBox.addButton(MenuBox.BUTTON_TYPE.SquareButton, 0f, -1.8f, -0.01f, 2f);
		button.addElement<TextElement>(
			LanguageManager.instance.getLocalizedElement("settings.privacyPolicy",0f,0f,-0.02f,null, -0.05f)
		).textColor = ConstantsApp.buttonTextColor;
		button.setCustomHitSize(button.size.x, button.size.y, 0f, 0f);
		button.dispatcher.addEventListener("solterexBtnClick", this._onEventPrivacyPolicy);

		button = _menuBox.addButton(MenuBox.BUTTON_TYPE.SquareButton, 0f, 1.8f, -0.01f, 2f);
		button.addElement<TextElement>(
			LanguageManager.instance.getLocalizedElement("settings.eula",0f,0f,-0.02f,null)
		).textColor = ConstantsApp.buttonTextColor;
		button.setCustomHitSize(button.size.x, button.size.y, 0f, 0f);
		button.dispatcher.addEventListener("solterexBtnClick", this._onEventEULA);

		_menuBox.renderable.visible = false;
		// Hides the menu box at build time so it only appears when the privacy button is pressed.
		_menuBox.setVisiblity(false, true, false);
		_menuBox.sortingLayerName = "Mechanic";
		}
		
		
		//might as well just store these data
		_cardData = new CardData[] { createCardData("DeployParachute", 17.13f, 3.08f, 2.64f),
			createCardData("GrowHair", 148f, -1.93f, -2.6f),
			createCardData("PutPut", 6.2f, -2.93f, 2.79f),
			createCardData("BrushTeeth", 343.77f, 1.63f, 2.66f),
			createCardData("StampPlates", 218.19f, 1.88f, -2.65f),
			createCardData("DontWakeSandy", 316.97f, -4.74f, 2.62f),
			createCardData("InflateBalloon", 31.01f, 4.72f, 2.66f),
			createCardData("FightSandy", 33.3f, -1.54f, 2.79f),
			createCardData("WakeSquidward", 253.89f, -4.99f, 0.93f),
			createCardData("CleanIck", 95.3f, 5.17f, 0.75f),
			createCardData("EatIceCream", 299.6f , -5.2f, -0.28f),
			createCardData("SprayGooGas", 68.6f, 5.24f, -0.64f),
			createCardData("SlamSquidsFace", 204.12f, -3.44f, -2.79f),
			createCardData("DunkHunk", 250.51f, -4.97f, -2.18f),
			createCardData("TurnWorld", 131.1f, 4.77f, -2.73f),
			createCardData("RockBand", 179.65f, 3.18f, -2.83f) 
		};

		//build the cards 
		_cards = new SleeveCard[_cardData.Length];
		// Creates one disabled SleeveCard per pose. Each card is first pulled back 10 units along
		// its flight direction, and _showCard later flies it forward by the same vector.
		SleeveCard card = null;
		for (int i =0; i < _cardData.Length; i++){
			card = _cardTray.addElement<SleeveCard>(
				new SleeveCard(_tween, SaveManager.instance.saveData.cardDatabase.getGameInfo(_cardData[i].name), null, string.Empty, this, 
				0, 0, 0, 0, 0, false, Card.TypeCard.Splash)
			);
			
			card.pos.x = _cardData[i].x;
			card.pos.y = _cardData[i].y;
			// Gives each card a distinct depth of 0.03 times its index, so overlapping cards stack
			// in a fixed order.
			card.pos.z = 0.03f*i;
			card.renderable.rotationZ = _cardData[i].angle;
			card.renderable.scaleX = card.renderable.scaleY = 0.6f;
			card.sortingLayerName = "Midground 2";
			card.card.toggleEffects(true, true);
			card.card.disable();
			
			// Offset vector of length 10 turned to angle minus 90. For DeployParachute the stored
			// angle is 342.87, so the vector is turned to 252.87.
			WMPoint cardPos = new WMPoint(10f, 0f, 0f);
			cardPos.rotateTo( _cardData[i].angle-90f );
			card.pos.subtractPoint(cardPos);
			
			_cards[i] = card;
			cardPos.dispose();
			cardPos = null;
		}
		// Keeps the flying-card animation off until FiringPhase1 calls setActive(true).
		_cardAnimation.setActive(false);
		
		// Debug option that shows the bundle version and build date in the bottom-left corner.
		if (ConstantsDebug.CheckIfOptionsShowVersion()) {
			TextElement t = addElement<TextElement>(
				new TextElement( 
					"asset", "TikiIslandFont",
					"text", "Version: "+WMSettings.bundleVersion,
					"x", -ConstantsApp.VIEW_W+0.5f,
					"y", -ConstantsApp.VIEW_H+0.5f,
					"scale", 0.75f,
					"anchor", TextAnchor.MiddleLeft
				));
			t.sortingLayerName = "Foreground";
			t = addElement<TextElement>(
				new TextElement( 
					"asset", "TikiIslandFont",
					"text", "Build Date: "+WMSettings.buildDate,
					"x", -ConstantsApp.VIEW_W+0.5f,
					"y", -ConstantsApp.VIEW_H+1f,
					"scale", 0.75f, 
					"anchor", TextAnchor.MiddleLeft
				));
			t.sortingLayerName = "Foreground";
		}

		// Default value until the machine's transition clip picks a real voice line.
		_wumboziLine = "WB_130_EN";
		// Everything stays frozen until _onOpenComplete or the notification's OK button calls
		// _resumeAnimations.
		_pauseAnimations();
	}

	/// <summary>
	/// Sets the speed of all six animated elements to zero, freezing them on their current frame.
	/// </summary>
	private void _pauseAnimations() {
		_wumboziMachine.speed = 0f;
		_wumboziMagic.speed = 0f;
		_patrick.speed = 0f;
		_spongeBob.speed = 0f;
		_cardAnimation.speed = 0f;
		_titleMagic.speed = 0f;
	}

	/// <summary>
	/// Restores normal speed and starts the sequence. Because _setSplashState(FiringPhase1) starts
	/// card firing, this must run only once per screen.
	/// </summary>
	private void _resumeAnimations() {
		_wumboziMachine.speed = 1f;
		_wumboziMagic.speed = 1f;
		_patrick.speed = 1f;
		_spongeBob.speed = 1f;
		_cardAnimation.speed = 1f;
		_titleMagic.speed = 1f;

		_setSplashState(SplashState.FiringPhase1);
	}
	
	/// <summary>
	/// Runs after the open transition. It logs the app start and asks the transition menu to close.
	/// </summary>
	protected override void _onOpenComplete(params object[] pParams){
		WMUpsightLogger.logAppStart();
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_close_transition_menu"));
		// On the very first launch a notice is shown and the intro waits for its OK button.
		// Otherwise the intro starts right away.
		if(_timesOpened == 0) {
			_iapNotification = _container.addElement<MenuBox>(
				new MenuBox("ScreenIapNotification", MenuBox.MENU_TYPE.Square, 1f,
					"id", "MenuBox", 
					"scale", 0.45f, 
					"z", -0.5f
				)
			);

			_iapNotification.onCancelEvent(this._onEventClose);

			_iapNotification.addText("notification.firstLaunch.android", 0f, 0f, -0.3f);
			_iapNotification.addOkButton(this._onEventOK, 0f, 5.1f, "ui.ok", true);

			_iapNotification.sortingLayerName = "Transition";
			_iapNotification.setVisiblity(true, true, false);
			_iapNotification.doOkEventOnEscape = true;
		} else { 
			_resumeAnimations();
		}
		// The policy menu may receive input only from this point on.
		_menuBox.inputEnabled = true;
		WMUpsightLogger.stateUpsight = WMUpsightLogger.StateUpsight.Idle;
		
		base._onOpenComplete(pParams);
	}
	
	protected override void _onCloseComplete(params object[] pParams){

		base._onCloseComplete(pParams);
	}
	
	/// <summary>
	/// Leaving the splash marks start-up as done and moves the tutorial to FTUE01 before the base
	/// class closes the screen.
	/// </summary>
	protected override void _closeScreen(){
		Main.doneInitializing = true;
		SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE01);
		base._closeScreen();
	}

	/// <summary>
	/// Cancel handler of the first-launch notice. It only stops the close-button sound and does not
	/// touch the intro.
	/// </summary>
	private void _onEventClose() {
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;
		RalnoTec.instance.sound.stopClip("spongebob_wumboware_1_closebutton");
	}

	/// <summary>
	/// Hides the notice, records the open in save data, saves, and then starts the intro that was
	/// held back in _onOpenComplete.
	/// </summary>
	private void _onEventOK() {
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;		
		_iapNotification.setVisiblity(false, true, false);
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");
		SaveManager.instance.saveData.gameData.logOpen();
		SaveManager.instance.save();
		_resumeAnimations();
	}
	
	/// <summary>
	/// Closes the policy menu and turns the splash buttons back on.
	/// </summary>
	private void _onEventCancel(){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;		
		_menuBox.setVisiblity(false, true, false);
		_enableSplashButtons();
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_1_closebutton");
	}
	
	/// <summary>
	/// Asks the flow to open the next screen and resets sounds. Setting _didHitPlay silences all
	/// later voice lines from _playVOClip.
	/// </summary>
	private void _onEventPlay(WMEvent pEvent){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", "id", "flow_open_cut_or_batch"));
		
		RalnoTec.instance.sound.resetSounds();
		RalnoTec.instance.sound.playClip ("sbmg_playbuttonv1", 0.7f);
		DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Play, _timeSpentOnScreen, "Title Screen");
		_didHitPlay = true;
	}
	
	private void _onEventPrivacy(WMEvent pEvent){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		
		_menuBox.renderable.visible = true;
		_menuBox.setVisiblity(true, true, false);
	}
	
	/// <summary>
	/// Builds the localized EULA page name, such as "eula_" plus the language code plus ".htm", and
	/// hands it to the policies flow. _onEventPrivacyPolicy does the same with the "pp_" prefix.
	/// </summary>
	private void _onEventEULA(WMEvent pEvent){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;
		
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		string url = string.Empty;
		url = "eula_"+LanguageManager.instance.getLanguage()+".htm";
		
		Main.dispatchFlowEvent("flow_open_policies", "url", url);
	}

	private void _onEventPrivacyPolicy(WMEvent pEvent){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;

		RalnoTec.instance.sound.playClip("SingleCardFlick");
		string url = string.Empty;
		url = "pp_"+LanguageManager.instance.getLanguage()+".htm";
		
		Main.dispatchFlowEvent("flow_open_policies", "url", url);
	}

	/// <summary>
	/// Sends the "more_nick_click" content request and blocks the splash buttons for one second, so
	/// repeated taps are ignored while the content loads.
	/// </summary>
	private void _onEventMore(WMEvent pEvent){
		if ( _state != SCREEN_STATE.OPEN || !_isOnTop) return;
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		Upsight.sendContentRequest("more_nick_click", true, true);
		
		_disableSplashButtons();
		
		_tween.timer(1f, 0f).onComplete(this._onMoreTimerComplete);
	}
	
	/// <summary>
	/// Turns the buttons back on only if the screen is still open when the one-second timer ends.
	/// </summary>
	private void _onMoreTimerComplete(params object[] pParams) {
		if (_state.Equals(SCREEN_STATE.OPEN)) _enableSplashButtons();
	}
	
	protected override void _addEventListeners(){
		base._addEventListeners();
		RalnoTec.instance.dispatcher.addEventListener("event_app_focus_true", this._onAppFocusTrue);
	}
	
	protected override void _removeEventListeners(){
		base._removeEventListeners();
		RalnoTec.instance.dispatcher.removeEventListener("event_app_focus_true", this._onAppFocusTrue);
	}
	
	/// <summary>
	/// When the app regains focus, the splash buttons are turned back on, which also undoes a block
	/// left by _onEventMore.
	/// </summary>
	private void _onAppFocusTrue(WMEvent pEvent) {
		if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN)) _enableSplashButtons();
	}

	/// <summary>
	/// State machine for the machine clips. It runs rest_loop, then blink, then rest_loop, and goes
	/// from shuffle, played twice, to transition, then a voice clip, then rest_loop. It does
	/// nothing once the screen is closing.
	/// </summary>
	private void _onAnimationEventWumbozi() {
		if (_state != SCREEN_STATE.CLOSE) 
		switch(_wumboziMachine.currentClip) { 
			//priming is just for subtly turning on triggers inside of animation's state machines
			//they should auto return to the idle rest
			case "Machine Idle rest_loop" :
				_primeWumboBlink();
				break;
			case "Machine Idle blink_loop":
				_wumboziMachine.animate("Machine Idle rest_loop");
				break;
			case "Machine shuffle":
				// The first shuffle completion plays the shuffle sound. The second completion goes
				// on to the transition clip and resets the counter.
				_animationEvent++;
				if (_animationEvent == 0) {
					//magical noise
					RalnoTec.instance.sound.playClip("card_shuffle03", 0.7f, true, false, false, Main.GAME_SPEED);
				} else if (_animationEvent == 1) {
					_wumboziMachine.animate("Machine transition");
					_animationEvent = -1;
				}
				break;
			case "Machine transition":
				// German and Dutch always get the intro clip. Other languages get the first-launch
				// line when _timesOpened is zero, and otherwise a random pick from the switch
				// below.
				switch (LanguageManager.instance.getLanguage()) {
					case "DE":
					case "NL":
						_wumboziMachine.animate("Machine VO INTRO");
						_wumboziLine =  "WB_004_itisiwumbozi_EN";
						_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
						break;
					default:
						if (_timesOpened == 0) {
							_wumboziMachine.animate("Machine 039_VO");
							_wumboziLine = "WB_139_EN";
							_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
						} else {
							int r = WMUtils.getRandom(1, 4);
							switch (r) {
								case 1:
									_wumboziMachine.animate("Machine 140_VO");
									_wumboziLine =  "WB_140_EN";
									_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
									break;
								case 2:
									_wumboziMachine.animate("Machine 137_VO");
									_wumboziLine =  "WB_137_EN";
									_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
									break;
								case 3:
									_wumboziMachine.animate("Machine 136_VO");
									_wumboziLine =  "WB_136_EN";
									_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
									break;
								case 4:
									_wumboziMachine.animate("Machine 132_VO");
									_wumboziLine =  "WB_132_EN";
									_playVOClip(_wumboziLine, 1f, true, false, false, Main.GAME_SPEED);
									break;
						}
					}
					break;
				}
				break;
			// Every voice clip returns to the resting loop once it finishes, which starts the
			// blink cycle again.
			case "Machine VO INTRO" :
			case "Machine 039_VO":
			case "Machine 140_VO":
			case "Machine 137_VO":
			case "Machine 136_VO":
			case "Machine 132_VO":
				_wumboziMachine.animate("Machine Idle rest_loop");
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Plays a random sparking or sweeping sound each time a title-magic clip ends, which matches
	/// the clip chosen in _doTitleMagic.
	/// </summary>
	private void _onAnimationEventTitleMagic() {
		if (_state != SCREEN_STATE.CLOSE) 
		switch(_titleMagic.currentClip) {
			case "Title Magic_Lightning":
					RalnoTec.instance.sound.playRandomClipFrom ( new string[]{
																"electricity_sparking_bursts_08",
																"electricity_sparking_bursts_09"
															   },
					0.25f, true, false, false, Main.GAME_SPEED);// doin' magic sound yo		
					break;
			case "Title Magic_Swoosh":
				RalnoTec.instance.sound.playRandomClipFrom ( new string[]{
																"magical_sweep_14",
																"magical_sweep_13"
															   },
					0.25f, true, false, false, Main.GAME_SPEED);// doin' magic sound yo		
					break;
			default: break;
		}
	}
	
	/// <summary>
	/// Self-scheduling laugh. A wait of 0 plays the laugh and, when it ends, calls itself again
	/// with a random wait of 0.25 to 0.5. A wait above 0 waits on a timer and then calls itself
	/// with 0. The loop ends when doDelete is set or when no clip comes back.
	/// </summary>
	private void _doWumboLaugh(params object[]pParams){
		if (doDelete) return;
		
		// pParams[0] is either the random float from the sound callback or the int 0 from the
		// timer, so it is converted instead of cast.
		float wait = Convert.ToSingle(pParams[0]);
		if (wait == 0f) {
			WMSoundClip s = _playVOClip("WB_114_EN", 0.5f, true, false, false, Main.GAME_SPEED);
			if (s != null) s.onComplete(_doWumboLaugh, WMUtils.getRandom(0.25f, 0.5f));
		} else {
			_tween.timer(wait, 0f).onComplete(this._doWumboLaugh, 0);
		}	
	}
	
	private void _onAnimationEventCardAnimation(){		
		switch(_cardAnimation.currentClip) {
			case "splash_card_shoot_1":
			case "splash_card_shoot_2":
				break;
			default: break;
		}
	}
	
	/// <summary>
	/// When a SpongeBob jump clip ends, he jumps again straight away during the firing phases. In
	/// Idle he rests first, and _primeSBIdle schedules the next jump. _onAnimationEventPat does the
	/// same for Patrick.
	/// </summary>
	private void _onAnimationEventSB() {
		switch(_spongeBob.currentClip){
			case "spongebob_1":
			case "spongebob_2":
			case "spongebob_3":
				switch(_stateSplash)
				{
					case SplashState.FiringPhase1:
					case SplashState.FiringPhase2:
					case SplashState.FiringPhase3:
						_doSBJump();
					break;
					case SplashState.Idle:
						_primeSBIdle();
					break;
				}
			break;
			default: break;
		}
	}
	private void _onAnimationEventPat() {
		switch(_patrick.currentClip){
			case "Patrick_1":
			case "Patrick_2":
			case "Patrick_3":
				switch(_stateSplash)
				{
					case SplashState.FiringPhase1:
					case SplashState.FiringPhase2:
					case SplashState.FiringPhase3:
						_doPatJump();
					break;
					case SplashState.Idle:
						_primePatIdle();
					break;
				}
			break;
			default: break;
		}	
	}
	
	/// <summary>
	/// Plays the idle pose, then schedules a jump after a random 0.5 to 1.5 seconds, which keeps
	/// the idle hop loop going.
	/// </summary>
	private void _primeSBIdle() {
		_spongeBob.animate("spongebob_idle");
		_tween.timer(WMUtils.getRandom(0.5f, 1.5f), 0f).onComplete(this._doSBJump);
	}
	
	/// <summary>
	/// Starts a random jump clip from its beginning. In FiringPhase1 the speed stays at the 0.8 set
	/// by _setSplashState and the laugh plays once. Later states bring the speed back to 1.
	/// </summary>
	private void _doSBJump(params object[] pParams) {
		switch(_stateSplash)
		{
			case SplashState.FiringPhase1:
				_spongeBob.animate("spongebob_"+WMUtils.getRandom(1,3), 0, 0f);
				if (!_didSBSound) {
					_playVOClip("SB_hahaha_2", 0.5f, true, false, false, Main.GAME_SPEED);
					_didSBSound = true;
				}
				break;
			case SplashState.Idle:
			case SplashState.FiringPhase2:
			case SplashState.FiringPhase3:
				_spongeBob.speed = 1f;
				_spongeBob.animate("spongebob_"+WMUtils.getRandom(1,3), 0, 0f);
			break;
		}
	}
	
	private void _primePatIdle() {
		_patrick.animate("Patrick_idle");
		_tween.timer(WMUtils.getRandom(0.5f, 1.5f), 0f).onComplete(this._doPatJump);
	}
	
	private void _doPatJump(params object[] pParams) {
		switch(_stateSplash)
		{
			case SplashState.FiringPhase1:
				_patrick.animate("Patrick_"+WMUtils.getRandom(1,3), 0, 0f);
				if (!_didPASound) {
					_playVOClip("PA_096_whoawhoa_1_EN", 0.5f, true, false, false, Main.GAME_SPEED);
					_didPASound = true;
				}

				break;
			case SplashState.Idle:
			case SplashState.FiringPhase2:
			case SplashState.FiringPhase3:
				_patrick.speed = 1f;
				_patrick.animate("Patrick_"+WMUtils.getRandom(1,3), 0, 0f);
				break;
		}
	}

	/// <summary>
	/// Stores the new stage and starts its visuals. FiringPhase1 starts the machine, characters and
	/// card burst and arms the first card timer. The next two phases only change the magic loop,
	/// and Idle starts the title effect.
	/// </summary>
	private void _setSplashState(SplashState pState) {
		_stateSplash = pState;

		switch(_stateSplash) {
			case SplashState.FiringPhase1:
				_wumboziMachine.animate("Machine shuffle");
				_wumboziMagic.animate("Machine shuffle_Magic");
				_patrick.animate("Patrick_1");
				_spongeBob.animate("spongebob_1");
				_cardAnimation.setActive(true);
				_cardAnimation.speed = 1.5f;
				_cardAnimation.animate("splash_card_shoot_1");
				RalnoTec.instance.sound.playClip("short_swoosh 2", 0.5f, true, false, false, Main.GAME_SPEED);

				// The characters start slightly slowed and go back to speed 1 on their next jump
				// after FiringPhase1.
				_patrick.speed = 0.8f;
				_spongeBob.speed = 0.8f;
				_primeCard();
			break;
			case SplashState.FiringPhase2:
				_wumboziMagic.animate("Machine Score Tally Loop_Magic 2");
			break;
			case SplashState.FiringPhase3:
				_wumboziMagic.animate("Machine Score Tally Loop_Magic 1");
			break;
			case SplashState.Idle:
				_startTitleMagic();
			break;
		}
	}

	/// <summary>
	/// Turns the title effect on and starts its endless loop: _doTitleMagic plays a clip, then
	/// _primeTitleMagic waits 3 to 5 seconds and calls it again.
	/// </summary>
	private void _startTitleMagic() {
		_titleMagic.setActive(true);
		_doTitleMagic();
	}

	private void _primeTitleMagic() {
		_tween.timer(WMUtils.getRandom(3, 5), 0f).onComplete(this._doTitleMagic);
	}

	private void _doTitleMagic(params object[] pParams) {
		_titleMagic.animate(WMUtils.getRandom(0,1) == 0 ? "Title Magic_Swoosh" : "Title Magic_Lightning", 0, 0f);

		_primeTitleMagic();
	}
	
	/// <summary>
	/// Arms the next firing tick. The delay depends on the stage: 0.1 s in FiringPhase1, 0.05 s in
	/// FiringPhase2 and 0.3 s in FiringPhase3. Any other stage uses 0.
	/// </summary>
	private void _primeCard() {
		float p = 0f;
		switch(_stateSplash)
		{
			case SplashState.FiringPhase1:
					p = 0.1f;
				break;
			case SplashState.FiringPhase2:
					p = 0.05f;
				break;
			case SplashState.FiringPhase3:
					p = 0.3f;
				break;
		}
		_tween.timer(p, 0f).onComplete(this._doFireCard);
	}
	
	private void _doFireCard(params object[] pParams) {
			_showCard();
	}
	
	/// <summary>
	/// One firing tick. In the first two phases it flies the next card into its pose, then it
	/// advances the counter and may change the stage.
	/// </summary>
	private void _showCard() {
		if (_stateSplash.Equals(SplashState.FiringPhase1) || _stateSplash.Equals(SplashState.FiringPhase2)) {
			SleeveCard c = _cards[_cardsFired];
			WMPoint p = new WMPoint(10f, 0f, 0f);
			// Rebuilds the same length-10 offset used at build time and adds it back, so the tween
			// target is the card's stored x and y.
			p.rotateTo( _cardData[_cardsFired].angle-90f );
			p.toPoint(c.pos.addPointCopy(p));
			
			// A 0.15-second quadOut move. When it finishes, the card is passed to _startCardFloat
			// so it starts floating in place.
			_tween.tween(c.pos, 0.15f, WMTweener.tweenDict("x", p.x, "y", p.y),
				true, "quadOut", 0f, "def").onComplete(this._startCardFloat, c);
			
			RalnoTec.instance.sound.playRandomClipFrom ( new string[]{
																"card_deal01",
																"card_deal02"
															   }, 1f, true, false, false, Main.GAME_SPEED);
		}
		
		// Worked order with 16 cards: ticks 1 to 6 fire cards 0 to 5, and the count of 6 moves to
		// FiringPhase2. Cards 6 to 15 follow, and the count of 16 moves to FiringPhase3. Five more
		// empty ticks of 0.3 s reach 21, and the sequence goes to Idle.
		_cardsFired++;
		switch(_stateSplash)
		{
			case SplashState.FiringPhase1:
				// _setSplashState runs before _primeCard, so the next delay already uses the new
				// stage's value.
				if (_cardsFired > 5) {
					_setSplashState(SplashState.FiringPhase2);
				}
				_primeCard();
			break;
			case SplashState.FiringPhase2:
				if (_cardsFired >= _cards.Length) {
					_setSplashState(SplashState.FiringPhase3);
				}
				_primeCard();
			break;
			case SplashState.FiringPhase3:
				// Stops arming timers here. Idle is the last stage, and no more firing ticks are
				// scheduled.
				if (_cardsFired > 20) {
					_setSplashState(SplashState.Idle);
				} else
					_primeCard();
			break;
		}
	}
	
	/// <summary>
	/// Receives the card passed by the tween's onComplete and starts its small idle float.
	/// </summary>
	private void _startCardFloat(params object[] pParams) {
		SleeveCard s = pParams[0] as SleeveCard;
		s.startFloat(0.0005f, 0.01f, Mathf.PI, Mathf.PI);
	}
	
	/// <summary>
	/// Runs after each rest loop ends and schedules a blink 0.3 to 0.5 seconds later.
	/// </summary>
	private void _primeWumboBlink() {
		_tween.timer(WMUtils.getRandom(0.3f, 0.5f), 0f).onComplete(this.DoWumboBlink);
	}
	
	private void DoWumboBlink(params object[] pParams) {
		// Starts the blink at the current clip's normalized time, so the switch happens without
		// jumping to a different frame.
		_wumboziMachine.animate("Machine Idle blink_loop", 0, _wumboziMachine.currentAnimatorStateInfo.normalizedTime);
	}
	
	/// <summary>
	/// Single gate for all voice lines. Before Play is pressed it forwards to the sound manager and
	/// returns the clip. After that it returns null, and callers such as _doWumboLaugh check for
	/// that.
	/// </summary>
	private WMSoundClip _playVOClip( string pClip, float pVol = 1, bool pStopOtherInstances = true, bool pLoop = false,
		bool pForce = false, int pPitch = 1) 
	{
		if (!_didHitPlay) return RalnoTec.instance.sound.playClip(pClip, pVol, pStopOtherInstances, pLoop, pForce,
			pPitch);
		return null;
	}
	
	/// <summary>
	/// Disables the three splash buttons together. _enableSplashButtons below reverses it.
	/// </summary>
	private void _disableSplashButtons() {
		_buttonMore.disable();
		_buttonPlay.disable();
		_buttonPrivacyPolicy.disable();
	}
	
	private void _enableSplashButtons() {
		_buttonMore.enable();
		_buttonPlay.enable();
		_buttonPrivacyPolicy.enable();
	}
	
	/// <summary>
	/// Handles only escape-down while the screen is open and on top. The first-launch notice gets
	/// the key first, then the policy menu, and if neither uses it the quit prompt opens.
	/// </summary>
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!_isOnTop) return;
		switch (_state) {
			case SCREEN_STATE.OPEN:
				switch (pInput)	{
					case INPUT_TYPE.INPUT_ESCAPE:
						switch (pPhase) {
							case INPUT_PHASE.DOWN:
								// _iapNotification exists only after a first launch, so it is
								// checked for null first.
								if (_iapNotification != null && _iapNotification.handleInput(pInput, pPhase, pPointer)) return;

								if (_menuBox.handleInput (pInput, pPhase, pPointer))	return;
								Main.dispatchFlowEvent("flow_open_splash_quit");	
							break;
						}
					break;
				}
			break;
		}
	}
}
