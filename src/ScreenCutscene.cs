/*
 * Plays one of several scripted story cutscenes, chosen by _storyState, on top of the ScreenScene
 * base. _addCharacters builds the cast, the machine and the horses for the chosen state,
 * _initializeStory poses them, and _startStory begins the script once the global
 * "event_transition_closed" event arrives. Each script is a chain of private steps linked by
 * voice-clip completions, tween and timer onComplete handlers and camera callbacks; a step usually
 * starts a lip-sync clip with its voice line and names the next step as that clip's completion.
 * Characters change asset by flagging the current element with doDelete and building a fresh
 * AnimatedElement, with its own shadow, at the same spot. The animation complete delegates add
 * timed sound cues through the shared animCount counter, and in Story5 the chain waits for the
 * player to swipe a switch. A script that reaches its last step closes through
 * _onButtonSkip(null), the same path the skip button and the Escape key use.
 */
using UnityEngine;

public class ScreenCutscene : ScreenScene {
	/// <summary>
	/// Step counter shared by all the machine clips handled in OnAnimationEventWumbozi. Each firing
	/// of the machine's complete delegate increments it, and the last step of each clip's sequence
	/// sets it back to -1 so the next firing is step 0 again. Steps that start a new machine line
	/// also set it to -1 first, so the new clip's cues begin at their first entry.
	/// </summary>
	private int animCount = -1;
	/// <summary>
	/// Counts firings of Patrick's complete delegate during "That's what this guy_Flap". It starts
	/// at -1 so the first firing is step 0, and nothing resets it, so only the first two firings
	/// move the shadow.
	/// </summary>
	private int patAnimCount = -1;
	/// <summary>
	/// Suffix of the looping switch squeak clip; _nextSqueak cycles it 1, 2, 1, 2 so the clip ids
	/// alternate between the v1 and v2 variants.
	/// </summary>
	private int _squeakNum = 1;
	private float tiltDir = 1f;
	private float horseTiltDir = 1f;
	
	/// <summary>
	/// Current actor elements. Story steps replace these references with new elements mid-scene, so
	/// any later code reads whichever actor is current; the element being replaced is only flagged
	/// with doDelete.
	/// </summary>
	private AnimatedElement _patrick;
	private AnimatedElement _spongeBob;
	private AnimatedElement _mrKrab;
	private AnimatedElement _kSwitch;
	/// <summary>
	/// Animated tap hint for the Story5 switch; created on the completion of Krab's "NEW
	/// SWITCH_initial" clip and slid back up when the switch is activated.
	/// </summary>
	private AnimatedElement _gesture;
	/// <summary>
	/// Book actor, parked out of view at x = 50 until the Story5 apology moves it under SpongeBob.
	/// </summary>
	private AnimatedElement _sbBook;
	/// <summary>
	/// Scratch reference used while attaching each Shadow_Story child: it is set, given its sorting
	/// layer and nulled again in the same step, so it never holds a shadow between steps.
	/// </summary>
	private Element tempShadow;
	
	/// <summary>
	/// Story3 props only; they stay null in other states.
	/// </summary>
	private AnimatedElement _mrKrabProp;
	private AnimatedElement _planktonProp;
	private AnimatedElement _wMachine;
	private AnimatedElement _wumboziHorses;
	
	/// <summary>
	/// Invisible hit target for the Story5 switch. Its existence and its doDelete flag gate both
	/// the swipe handling in _onEventInput and the squeak loop in _nextSqueak.
	/// </summary>
	private ButtonBase _skipButton;
	private ButtonBase _switchButton;
	private TextElement _skipText;
	
	private int _shakes = 0;
	private int _horseShakes = 0;
	
	// Story1
	private string patStory = "Story_Sequence_1";
	
	/// <summary>
	/// Asset and clip names chosen per story state in _addCharacters. The initial values matter:
	/// Story3A, 3B, 3C and 4 never assign krabStory or kAnim, so they keep "S01" and "boys Meet the
	/// great wumbozi".
	/// </summary>
	private string sbStory = "SpongebobStoryAnim";
	
	private string krabStory = "S01";
	private string wumboStory = "Wumbo Sequence 1";
	private string kAnim = "boys Meet the great wumbozi";
	
	// Vars
	private string wAnim = "Machine Idle";
	
	/// <summary>
	/// Gate for _playClip. Once _onButtonSkip clears it no clip plays, and because _playClip then
	/// never attaches the completion delegate, any story step waiting on a voice line is never
	/// reached, which halts the chain.
	/// </summary>
	private bool _playSounds 	= true;
	/// <summary>
	/// Flipped by each SpongeBob walk completion to alternate the two shoe squeak clips.
	/// </summary>
	private bool _playSqueak 	= false;
	/// <summary>
	/// Set when a mouse press lands inside _switchRect; a later release with a rightward swipe
	/// activates the switch and clears it. A release without the right swipe leaves it set.
	/// </summary>
	private bool _wasPrimed 	= false;
	/// <summary>
	/// True only while this screen has muted music for the Story5 exchange, so that skip or
	/// _story5_dialogue8 restore it exactly once.
	/// </summary>
	private bool _musicMutedForStory = false;
	
	/// <summary>
	/// World-space hit area for the switch swipe: 8 by 5 units, centred on the switch button in
	/// SetUpSwitchButton.
	/// </summary>
	private WMRect _switchRect;

	// Tween Var
	private Element _patrickShadow;
	
	/// <summary>
	/// Debug-only clock shown in _sceneTimeStamp, kept rounded to hundredths of a second.
	/// </summary>
	private float _sceneTime;
	private TextElement _sceneTimeStamp;
	
	/// <summary>
	/// The swipe rectangle starts at the origin with size 8 x 5; only its centre is moved later.
	/// _initializeStory dereferences _spongeBob, _patrick and _mrKrab, so the actors built in
	/// _addCharacters must already exist when this body runs.
	/// </summary>
	public ScreenCutscene(string pId, params object[] pParams):base(pId, pParams) {
		_switchRect = new WMRect(0f,0f,0f,0f);
		_switchRect.width = 8f;
		_switchRect.height = 5f;
		
		this._initializeStory();
	}
	
	public override void dispose() {
		// References to elements this screen created are dropped before the base disposes the
		// screen.
		_wMachine 			= null;
		_wumboziHorses		= null;
		_skipButton 		= null;
		_patrick 			= null;
		_spongeBob 			= null;
		_mrKrab 			= null;
		_sbBook				= null;
		_kSwitch 			= null;
		_gesture			= null;
		tempShadow			= null;
		_skipText 			= null;
		_mrKrabProp 		= null;
		_planktonProp 		= null;
		_switchRect 		= null;
		_patrickShadow 		= null;
		_sceneTimeStamp 	= null;
		
		base.dispose();
	}
	
	// overriden in children
	protected override void _buildScreen () {
		// _isStory is set before base._buildScreen so the base build already runs with the story
		// flag on.
		this._isStory = true;
		
		base._buildScreen();
		
		// The skip button sits 1.1 units in from x = VIEW_W and 0.85 above y = -VIEW_H. Its click
		// passes a real event into _onButtonSkip, which is the only path that logs the skip to
		// analytics.
		this._skipButton = this.addElement<ButtonBase>(new ButtonBase(this._tween, "asset", "CircleButton",  "x", ConstantsApp.VIEW_W - 1.1f, "y", -ConstantsApp.VIEW_H + 0.85f, "z", 0f));
		this._skipText = this._skipButton.addElement<TextElement>(LanguageManager.instance.getLocalizedElement("cutscene.skip", 0, 0.03f, -0.02f));
		this._skipText.color = ConstantsApp.buttonTextColor;
		this._skipText.setAnchor(TextAnchor.MiddleCenter);
		this._skipButton.setButtonScaleBase(0.6f, 0.6f, 1f);
		// Hit area set from the button's own size with zero offsets, after the 0.6 base scale has
		// been applied.
		this._skipButton.setCustomHitSize(this._skipButton.size.x, this._skipButton.size.y, 0f, 0f);
		this._skipButton.dispatcher.addEventListener("solterexBtnClick", this._onButtonSkip);
		// for cutscene
		this._skipButton.sortingLayerName 		= "Foreground";
		
		// Display Scene Time Stamp
		if (ConstantsDebug.debugEnabled){
			// Created only when debugging is on; update writes to it under the same flag, so it is
			// never touched while null.
			this._sceneTimeStamp = this.addElement<TextElement>(new TextElement("asset", "TikiIslandFont", "text", "Scene Time: ", "scale", 1f, "x", -ConstantsApp.VIEW_W + 0.25f, "y", -ConstantsApp.VIEW_H + 1f, "z", -0.2f, "anchor", TextAnchor.MiddleLeft, "lineSpacing", 0));
			this._sceneTimeStamp.sortingLayerName = "Foreground";
			this._sceneTimeStamp.lockSortingLayer ();
		}
	}
	
	// overriden in children
	protected override void _addEventListeners () {
		// _startStory hangs off the global dispatcher, so no script runs until the transition
		// reports it has closed.
		base._addEventListeners();
		
		// call this when scene is "READY" and active
		RalnoTec.instance.dispatcher.addEventListener("event_transition_closed", this._startStory);
	}
	
	// overriden in children
	protected override void _removeEventListeners () {
		base._removeEventListeners();
		// The same listener is removed here so a later transition cannot start the script a second
		// time.
		RalnoTec.instance.dispatcher.removeEventListener("event_transition_closed", this._startStory);
	}
	
	// overriden in children
	protected override void _addCharacters () {
    	base._addCharacters();
    	
    	// The base screen's leaderboard and settings controls are disabled and hidden for the
    	// whole cutscene.
    	this._leaderboard.disable();
    	this._settings.disable();
    	this._leaderboard.setActive(false);
    	this._settings.setActive(false);
		
		// Chooses names for this state: sbStory and patStory are the lip-sync assets for SpongeBob
		// and Patrick, krabStory and kAnim Krab's first asset and clip, wumboStory the machine
		// asset and wAnim its first clip. Story3B reuses the Story2 actor assets; Story3A and 3C
		// share Sequence03. States not listed keep every field initializer.
		switch (this._storyState) {
			case StoryState.Story1:
				sbStory				 	= "Sequence01";
				patStory 				= "Story_Sequence_1";
				krabStory 				= "S01";
				kAnim 					= "boys Meet the great wumbozi";
				wumboStory 				= "Wumbo Sequence 1";
				
				wAnim 					= "Machine Poke";
			break;
			
			case StoryState.Story2:
				sbStory 				= "Sequence02";
				patStory 				= "Story_Sequence_2";
				krabStory				= "S02";
				kAnim 					= "There you are SB _000";
				wumboStory 				= "Wumbo Sequence 2";
				
				wAnim 					= "ZIP IT, SEA OAF";
			break;
			
			case StoryState.Story3B:
				sbStory					= "Sequence02";
				patStory 				= "Story_Sequence_2";
				wumboStory 				= "Wumbo Sequence 2";
				
				wAnim 					= "Machine Idle";
			break;
			case StoryState.Story3A:
			case StoryState.Story3C:
				sbStory 				= "Sequence03";
				patStory 				= "Story_Sequence_3";
				wumboStory 				= "Wumbo Sequence 3";
				
				wAnim 					= "Machine Idle";
			break;
			
			case StoryState.Story4:
				sbStory 				= "Sequence04";
				patStory 				= "Story_Sequence_4";
				wumboStory 				= "Wumbo Sequence 4";
				
				wAnim 					= "Machine Idle";
			break;
			
			case StoryState.Story5:
				sbStory 				= "Sequence05";
				patStory 				= "Story_Sequence_5";
				krabStory 				= "S05";
				kAnim 					= "Arr, it was right there in the";
				wumboStory 				= "Wumbo Sequence 5";
				
				wAnim 					= "Machine Idle";
			break;
		}
    	
		// Horses and machine share position, scale and sorting layer on _mg4 so they overlap as
		// one figure; each layer is locked right after it is set.
		this._wumboziHorses					= _mg4.addElement<AnimatedElement>(new AnimatedElement("asset", "HorseAnimations", 	"x", 0.2f, "y", -0.5f, 		"z", -0.2f, 	"scale", 0.4f));
		this._wumboziHorses.sortingLayerName = "Midground 5";
		this._wumboziHorses.lockSortingLayer();
    	this._wMachine						= _mg4.addElement<AnimatedElement>(new AnimatedElement("asset", wumboStory, 			"x", 0.2f, "y", -0.5f, 		"z", -0.2f, 	"scale", 0.4f));
		this._wMachine.sortingLayerName = "Midground 5";
		this._wMachine.lockSortingLayer();
		
		// Language-specific splash asset, built by appending LanguageManager's language code,
		// attached as a child of the machine above it.
		Element splashVo 					= this._wMachine.addElement<Element>(new Element("asset", "splash_the_great_wumbozi_" + LanguageManager.instance.getLanguage(), "y", 4.7f, "z", -0.3f));
		splashVo.sortingLayerName = "Midground 4";
		splashVo.lockSortingLayer();
		splashVo = null;
		
		this._wMachine.addCompleteDelegate(this.OnAnimationEventWumbozi);
		// The machine starts its wAnim clip at speed 0, so it does not advance until a story step
		// sets speed 1; its complete delegate drives the machine sound cues.
		this._wMachine.animate(wAnim);
		
		this._wMachine.speed				= 0f;
    	
    	// Patrick is mirrored with negative scaleX and starts at x = -4.04, his Story1 mark;
    	// _initializeStory moves him for the other states.
    	this._patrick						= _mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim", 	"scaleX", -0.75f, "scaleY", 0.75f,  "x", -4.04f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.addCompleteDelegate(OnAnimationEventPatrick);
    	this._patrick.animate("Idle");
		
		this._patrick.speed					= 1f;
		
		// Also kept in _patrickShadow; in Story3A that field is reassigned to the shadow of the
		// Patrick built in _story3_dialogue4, which is the one OnAnimationEventPatrick tweens.
		this._patrickShadow					= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, "y", 2.15f, 	"z", 0f));
		this._patrickShadow.sortingLayerName = "Midground 3";
		
    	this._spongeBob						= _mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim", 	"scaleX", -0.75f, "scaleY", 0.75f,  "x", -1.97f, 	"y", 1.08f, 	"z", -0.4f));
		this._spongeBob.addCompleteDelegate(OnAnimationEventSpongebob);
    	this._spongeBob.animate("Idle");
		
		this._spongeBob.speed				= 1f;
		
		tempShadow							= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
		tempShadow.sortingLayerName = "Midground 4";
		
    	// Krab is loaded on krabStory and clip kAnim at speed 0, so he holds still until a step
    	// sets speed 1 and replays the clip with PlayStoryAnim.
    	this._mrKrab						= _mg3.addElement<AnimatedElement>(new AnimatedElement("asset", krabStory,				"scaleX", 1.15f, "scaleY", 1.15f,   "x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.addCompleteDelegate(OnAnimationEventMrKrab);
    	this._mrKrab.animate(kAnim);
		
		this._mrKrab.speed					= 0f;
		
		tempShadow							= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		
		// Parked at x = 50 with speed 0; _story5_dialogue7A1 brings it to SpongeBob's x.
		this._sbBook 						= _mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "Sequence05",   			"scaleX", -0.75f, "scaleY", 0.75f,  "x", 50f, 	"y", 1.08f, 	"z", -0.4f));
		this._sbBook.animate("Book");
		
		this._sbBook.speed  				= 0f;
		
		tempShadow 							= null;
		
		
		// Only the three Story3 states get the Krab and Plankton props.
		switch (this._storyState) {
			case StoryState.Story3A:
			case StoryState.Story3B:
			case StoryState.Story3C:
		    	this._mrKrabProp				= _mg2.addElement<AnimatedElement>(new AnimatedElement("id", "MrKrabProp", "asset", "MrKrabs",  				"x", 6.8f, "y", 2.2f, 	"z", -0.3f, "scaleX", 1.2f, "scaleY", 1.2f));
				this._mrKrabProp.animate("MrKrabs Mop idle");
				
				this._planktonProp				= _mg2.addElement<AnimatedElement>(new AnimatedElement("id", "PlanktonProp", "asset", "PlanktonMoney",  	"x", -7.61f, "y", 3.26f, 	"scale", 1.4f));
				this._planktonProp.animate("Plankton Money Idle");
				// EN gets currency_EN; every other language code gets currency_DE.
				Element currency				= this._planktonProp.addElement<Element>(new Element("asset", LanguageManager.instance.getLanguage().Equals("EN") ? "currency_EN" : "currency_DE", "y", -1.05f));
				currency.sortingLayerName = "Midground 1";
				currency.lockSortingLayer();
				currency						= null;
			break;
		}
	}
	
	// overriden in children
	protected override void _addProps () {
		base._addProps();
	}
	
	public override void update (float dt) {
		if (ConstantsDebug.debugEnabled){
			// Adds dt and rounds to two decimals before display, e.g. 1.234 + 0.016 = 1.25, times
			// 100 is 125, rounded stays 125, divided back gives 1.25. The base update runs every
			// frame whether or not the debug flag is on.
			_sceneTime += dt;
			_sceneTime = Mathf.Round(_sceneTime * 100);
			_sceneTime = _sceneTime / 100;
			_sceneTimeStamp.setText("Scene Time: " + _sceneTime);
		}
		
		base.update(dt);
	}
	
	protected void _onButtonSkip (WMEvent pEvent) {
		// Closes the cutscene, acting only while the screen is OPEN. The skip button, Escape and
		// the last step of every script all come through here.
		switch(this._state) {
			case SCREEN_STATE.OPEN:
				// Tweens and sounds are stopped first; the close click is played before
				// _playSounds is cleared because _playClip plays nothing afterwards.
				this._tween.stopAllTweens();
				RalnoTec.instance.sound.resetSounds();
				
				this._playClip("spongebob_wumboware_1_closebutton", 1f);
				this._playSounds = false;
				// Restores music if the Story5 exchange muted it, so skipping mid-exchange does
				// not leave music off.
				if (this._musicMutedForStory) {
					RalnoTec.instance.sound.setMuteMusic(false);
					this._musicMutedForStory = false;
				}
				
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("flow_event", "id", "flow_close_cutscene"));
				
				// Analytics run only for a real button event; script endings and Escape pass null.
				// Tutorial states other than Completed and None are logged by name, otherwise the
				// label is "Menu".
				if (pEvent != null){
					TutorialState _tutorialState = SaveManager.instance.saveData.tutorialData.tutorialState;
					if (!_tutorialState.Equals(TutorialState.Completed) && !_tutorialState.Equals(TutorialState.None)){
						DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Skip, _timeSpentOnScreen, _tutorialState.ToString());
					} else {
						DeltaDNAManager.instance.logUIInteraction(DeltaDNAManager.UIName.Skip, _timeSpentOnScreen, "Menu");
					}
				}
			break;
		}
	}
	
	private void SetUpSwitchButton () {
    	// Creates the hidden Story5 switch target: alpha 0 hides it, its position becomes the
    	// centre of _switchRect, and it stays disabled until Krab's "NEW SWITCH_initial"
    	// completion enables it. _story5_interim1 calls this right after starting that clip, so
    	// the button exists before the completion handler reaches for it.
    	this._switchButton 						= this.addElement<ButtonBase>(new ButtonBase(this._tween, "asset", "CircleButton", "x", 0.4f, "y", -1.1f, "z", 0f));
		this._switchButton.setButtonScaleBase(1.6f, 1.6f, 1f);
		this._switchButton.setCustomHitSize(this._switchButton.size.x, this._switchButton.size.y, 0f, 0f);
		this._switchButton.dispatcher.addEventListener("solterexBtnClick", this._onButtonActivate);
    	
		this._switchButton.renderable.alpha 	= 0f;
		this._switchButton.sortingLayerName = "Midground 3";
		
		this._switchRect.centerX 				= this._switchButton.pos.x;
		this._switchRect.centerY 				= this._switchButton.pos.y;
		
		this._switchButton.disable();
	}
	
	private void _onButtonActivate (WMEvent pEvent) {
		// Starts the switch: a looping squeak chain, _kSwitch running at 1.5 after being held at
		// speed 0, and the tap hint frozen and slid back up to 1.5 x VIEW_H, the height it dropped
		// from. The end of "NewestSwitch" then reaches _screwedIn. Reached from the button click
		// or from a right swipe in _onEventInput.
		switch(this._state) {
			case SCREEN_STATE.OPEN:
				this._playClip ("sbmg_mechanical_sqeekv" + _squeakNum, 0.7f, this._nextSqueak);
				
				this._kSwitch.speed = 1.5f;
				this._gesture.speed = 0f;
				this._tween.tween(this._gesture.pos, 0.25f, WMTweener.tweenDict("y", ConstantsApp.VIEW_H * 1.5f), false);
			break;
		}
	}
	
	private void _nextSqueak (params object[] pParams) {
		// Each squeak's completion plays the next until _screwedIn flags _switchButton. _squeakNum
		// cycles: 1 becomes 2, while 2 becomes 3 and wraps to 1.
		if (!this._switchButton.doDelete){
			this._squeakNum += 1;
			
			if (this._squeakNum > 2) this._squeakNum = 1;
			
			this._playClip ("sbmg_mechanical_sqeekv" + _squeakNum, 0.7f, this._nextSqueak);
		}
	}
	
	private void PlayStoryAnim (AnimatedElement actor, string animID, string voClip, WMSoundClip.SoundOverDelegate pFunction = null) {
		// Restarts animID on the actor from normalized time 0 and plays voClip at full volume.
		// pFunction, when given, runs when the voice clip ends, which is how most steps hand over
		// to the next, so the voice line's length sets the pace; with _playSounds false neither
		// the clip nor pFunction runs.
		actor.animate(animID, 0, 0f);
		WMSoundClip.SoundOverDelegate onComplete = pFunction;
		this._playClip(voClip, 1f, onComplete);
	}
	
	private void PlaySqueak1 (params object[] pParams) {
		if (!_playSqueak) return;
		
		WMSoundClip.SoundOverDelegate onComplete = this.PlaySqueak2;
		this._playClip("sbmg_shoesqueekv1", 1f, onComplete);
    }
	
    private void PlaySqueak2 (params object[] pParams) {
    	if (!_playSqueak) return;
    	
    	WMSoundClip.SoundOverDelegate onComplete = this.PlaySqueak1;
		this._playClip("sbmg_shoesqueekv2", 1f, onComplete);
    }
	
	private void StopSqueak (params object[] pParams) {
	    _playSqueak = false;
    }
    
    private void _initializeStory () {
    	// Poses the cast for the state before the transition closes. Story1 starts the camera at x
    	// = -5 and places SpongeBob and Patrick left of their marks, so _startStory walks them
    	// 3.015 units (-4.985 to -1.97) and 2.945 units (-6.985 to -4.04). Story3A and 3B mirror
    	// SpongeBob onto Krab's spot at 3.44 and hide Krab; Story3C, 4 and 5 replace SpongeBob
    	// with the state's sbStory actor.
    	switch (this._storyState) {
    		case StoryState.Story1:
    			this._setCameraView(-5f, 0f, 1f, 0f, "easeIn", null, null, true, 0f);
				
				this._spongeBob.pos.x = -4.985f;
				this._patrick.pos.x = -6.985f;
    		break;
    		
    		case StoryState.Story2:
				this._patrick.animate("Idle_FRONT", 0, WMUtils.getRandom(0f, 0.9f));
    		break;
    		
    		case StoryState.Story3A:
    			this._spongeBob.pos.x = 3.44f;
    			this._spongeBob.renderable.scaleX *= -1;
    			// getRandom(0f, 0.9f) starts the idle at a random normalized time below 0.9
    			// instead of at 0; the same idiom recurs through the script.
    			this._spongeBob.animate("Idle_Wumbozi", 0, WMUtils.getRandom(0f, 0.9f));
    			
    			this._patrick.pos.x = -3.15f;
    			this._patrick.animate("Idle_Wumbozi", 0, WMUtils.getRandom(0f, 0.9f));
    			
    			this._mrKrab.renderable.visible = false;
    		break;
    		
    		case StoryState.Story3B:
    			this._spongeBob.pos.x = 3.44f;
    			this._spongeBob.renderable.scaleX *= -1;
    			
    			this._patrick.pos.x = -3.15f;
    			this._patrick.animate("Idle_FRONT");

				this._mrKrab.renderable.visible = false;
    		break;
    		
    		case StoryState.Story3C:
    			// The swap pattern used throughout: the old element is flagged doDelete, then a
    			// new element of the wanted asset is built at the same spot, facing left with
    			// positive scaleX at x = 3.44, and given its own shadow.
    			this._spongeBob.doDelete = true;
    			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   			"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, "z", -0.5f));
				this._spongeBob.sortingLayerName = "Midground 3";
				tempShadow							= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
				tempShadow.sortingLayerName = "Midground 4";
				tempShadow							= null;
				this._spongeBob.speed 				= 1f;
    			this._spongeBob.animate("BOOK IN HAND IDEL");
    			
    			this._patrick.pos.x = -3.15f;
				
    			this._mrKrab.renderable.visible = false;
    		break;
    		
    		case StoryState.Story4:
    			// Story4 starts on the (0, 0, 0.6) view instead of the usual (0, 0, 1).
    			this._setCameraView(0f, 0f, 0.6f, 0f, "easeIn", null, null, true, 0f);
    			
    			this._spongeBob.doDelete = true;
    			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, "z", -0.5f));
				this._spongeBob.sortingLayerName = "Midground 3";
				tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
				tempShadow.sortingLayerName = "Midground 4";
				tempShadow						= null;
				this._spongeBob.animate("I am ready");
				this._spongeBob.speed			= 0f;
				
    			this._patrick.pos.x = -3.15f;
    			
    			this._mrKrab.renderable.visible = false;
    		break;
    		
    		case StoryState.Story5:
    			// Story5 starts the camera at x = -6.5; _startStory pans it to 0.
    			this._setCameraView(-6.5f, 0f, 1f, 0f, "easeIn", null, null, true, 0f);
    			
				this._spongeBob.doDelete = true;
				this._spongeBob				= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", -0.75f, "scaleY", 0.75f,  "x", -1.97f, 	"y", 1.05f, 	"z", -0.5f));
				this._spongeBob.sortingLayerName = "Midground 3";
				tempShadow					= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
				tempShadow.sortingLayerName = "Midground 4";
				tempShadow					= null;
				this._spongeBob.speed		= 0f;
				// SpongeBob stays at -1.97 facing right (negative scaleX), held at speed 0 on "Why
				// do you ask Mr.Krab" until _story5_dialogue1 sets speed 1.
				this._spongeBob.animate("Why do you ask Mr.Krab");
		    		
    			this._mrKrab.renderable.visible = false;
    		break;
    	}
    }
	
	private void _startStory (WMEvent pEvent) {
		// Entry point for each script. Story1 walks the pair onto their marks while SpongeBob's
		// first line plays; the others wait on a short timer. Story3B enters the Story2 B-branch
		// at _story2_cMoveB1, Story3A starts the camera tour, and Story3C, 4 and 5 enter their own
		// chains after Patrick puts his cards away.
		switch (this._storyState) {
			case StoryState.Story1:
				this._setCameraView(0f, 0f, 1f, 2f, "linear", null, null, false, 0f);
				
		    	// Durations multiplied by Time.timeScale grow with it; at a timeScale of 2 this 2
		    	// s walk is given 4 s. When Patrick reaches -4.04, _story1_dialogue1_pre switches
		    	// him to Idle_NEW.
		    	this._tween.tween(this._patrick.pos, 2f * Time.timeScale, WMTweener.tweenDict("x", -4.04f), true, "", 0, "def").onComplete(this._story1_dialogue1_pre);
				this._patrick.speed = 1f;
				this._patrick.animate("Walk 1");
				this._tween.tween(this._spongeBob.pos, 1.2f * Time.timeScale, WMTweener.tweenDict("x", -1.97f), true, "", 0, "def");
				this._spongeBob.speed = 1f;
				// Walk clip and SB_006_EN start together while the 1.2 s tween carries him from
				// -4.985 to -1.97; the end of the voice line, not the walk, moves the script on to
				// _story1_cameraMove2.
				this.PlayStoryAnim(this._spongeBob, "Walk_Sequence01_what is that Mr. K?", "SB_006_EN", this._story1_cameraMove2);
			break;
			
			case StoryState.Story2:
		    	this._tween.timer(0.2f * Time.timeScale, 0f).onComplete(this._story2_dialogue1);
			break;
			
			case StoryState.Story3A:
				this._tween.timer(0.6f * Time.timeScale, 0f).onComplete(this._story3_cameraMoveToMrKrab);
			break;
			
			case StoryState.Story3B:
				this._patrick.animate("Putcardsaway");
				this._patrick.speed = 1f;
				this._tween.timer(1.2f * Time.timeScale, 0f).onComplete(this._story2_cMoveB1);
			break;
			
			case StoryState.Story3C:
				this._patrick.animate("Putcardsaway");
				this._patrick.speed = 1f;
				this._tween.timer(1.2f * Time.timeScale, 0f).onComplete(this._story3_cameraMove12_pre);
			break;
			
			case StoryState.Story4:
				this._patrick.animate("Putcardsaway");
				this._patrick.speed = 1f;
				this._tween.timer(1.2f * Time.timeScale, 0f).onComplete(this._story4_cameraMove1);
			break;
			
			case StoryState.Story5:
				this._setCameraView(0f, 0f, 1f, 1.5f, "linear", null, null, false, 0f);
				this._patrick.animate("Putcardsaway");
				this._patrick.speed = 1f;
				this._tween.timer(1.5f * Time.timeScale, 0f).onComplete(this._story5_cameraMove1);
			break;
		}
	}
    
	/* ANIMATION FUNCTIONS */
    
    private void _story2_camera (params object[] pParams) {
		this._setCameraView(0f, 0f, 1f, 1f, "linear", null, null, false, 0f);
    }
	
	// Story1
	private void _story1_dialogue1_pre (params object[] pParams) {
		// Like most steps, this returns at once when the screen itself is flagged doDelete, so
		// callbacks arriving after the screen is going away neither touch the elements nor
		// schedule the next step.
		if (this.doDelete) return;
		this._patrick.animate("Idle_NEW");
	}
	
    private void _story1_dialogue1 (params object[] pParams) {
		if (!this.doDelete) {
			this._tween.tween(this._spongeBob.pos, 1.1f * Time.timeScale, WMTweener.tweenDict("x", -1.97f), true, "", 0, "def");
			this._spongeBob.speed = 1f;
			this.PlayStoryAnim(this._spongeBob, "Walk_Sequence01_what is that Mr. K?", "SB_006_EN", this._story1_cameraMove2);
		}
    }
	
	private void _story1_cameraMove2 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's line is over: back to Idle, and Krab speaks 0.6 s later.
		this._spongeBob.animate("Idle");
		
		this._tween.timer(0.6f, 0f).onComplete(this._story1_dialogue2);
    }
	
	private void _story1_dialogue2 (params object[] pParams) {
		if (!this.doDelete) {
			// Krab, held at speed 0 since _addCharacters, is set running and restarted on the sync
			// clip with KR_001_EN; _story1_cameraMove3 follows the line. In parallel a 1 s timer
			// leads to _story1_doFanFare and 5.5 s after that to _story1_doBroken, so both friends
			// switch to BROKEN 6.5 s after this step.
			this._mrKrab.speed = 1f;
			this.PlayStoryAnim(this._mrKrab, "boys Meet the great wumbozi_sync", "KR_001_EN", this._story1_cameraMove3);
			this._tween.timer(1f, 0f).onComplete(this._story1_doFanFare);
			
			this._patrick.animate("Idle_FRONT");
		}
    }
    
    private void _story1_doFanFare (params object[] pParams) {
		// Second leg of the fanfare wait: BROKEN comes 5.5 s after this runs.
		this._tween.timer(5.5f, 0f).onComplete(this._story1_doBroken);
    }
    
    private void _story1_doBroken (params object[] pParams) {
		// Sets BROKEN on whichever Patrick and SpongeBob elements are current when the timer
		// fires.
		this._patrick.animate("BROKEN");
		this._spongeBob.animate("BROKEN");
    }
    
    private void _story1_cameraMove3 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Krab leaves the krabStory lip-sync asset for the KrabStoryAnim idle; the machine glitch
		// begins 0.6 s later.
		this._mrKrab.doDelete = true;
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		this._mrKrab.animate("Idle");
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 1f;
		this._tween.timer(0.6f, 0f).onComplete(this._story1_interim1);
    }
	
	private void _story1_interim1 (params object[] pParams) {
		if (this.doDelete) return;
		
		// The machine is set running on "Machine Glitch"; its completions step through the glitch
		// sounds in OnAnimationEventWumbozi and on the fourth firing freeze it and idle the
		// horses.
		this._wMachine.speed = 1f;
    	this._wMachine.animate("Machine Glitch");
    	this._wumboziHorses.animate("Horses Award End");
	
		this._tween.timer(0.7f * Time.timeScale, 0f).onComplete(this._story1_dialogue3);
	}
    
    private void _story1_dialogue3 (params object[] pParams) {
		if (!this.doDelete) {
			// Krab goes back onto the krabStory asset to say KR_002_EN; the next step walks him
			// off.
			this._mrKrab.doDelete = true;
			this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", krabStory,   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
			this._mrKrab.sortingLayerName = "Midground 3";
			tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._mrKrab.speed				= 1f;
			
			this.PlayStoryAnim(this._mrKrab, "manual on this thing_sync", "KR_002_EN", this._story1_cameraMove4);
		}
    }
    
    private void _story1_cameraMove4 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._mrKrab.doDelete = true;
		// Krab is mirrored (scaleX -1.15) and walks from 3.44 to x = 12, 8.56 units in 2 s; 0.5 s
		// in, SpongeBob starts toward the spot he is leaving.
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", -1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		this._mrKrab.animate("Walk Loop");
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 1f;
		
		this._tween.tween(this._mrKrab.pos, 2f * Time.timeScale, WMTweener.tweenDict("x", 12f), true, "", 0, "def");
		this._tween.timer(0.5f * Time.timeScale, 0f).onComplete(this._story1_dialogue4_pre);
    }
	
	private void _story1_dialogue4_preX (params object[] pParams) {
		if (this.doDelete) return;
	}
    
    private void _story1_dialogue4_pre (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob walks from -1.97 to 3.44, 5.41 units in 1 s, then _story1_sbMove4 turns him;
		// the handle glow plays on machine and horses, and 0.5 s later Patrick starts his step.
		this._spongeBob.animate("Walk");
    	this._wMachine.animate("Machine Handle Glow");
    	this._wMachine.speed = 1f;
    	this._wumboziHorses.animate("Horses Handle Glow");
		
		this._tween.tween(this._spongeBob.pos, 1f * Time.timeScale, WMTweener.tweenDict("x", 3.44f), true, "", 0, "def").onComplete(this._story1_sbMove4);
		
		this._tween.timer(0.5f * Time.timeScale, 0f).onComplete(this._story1_dialogue4_preB);
    }
    
    private void _story1_dialogue4_preB (params object[] pParams) {
		if (this.doDelete) return;
		
		this._patrick.animate("Walk 1");
		// Patrick steps from -4.04 to -3.15 in 0.2 s, his mark for the rest of the script.
		this._tween.tween(this._patrick.pos, 0.2f * Time.timeScale, WMTweener.tweenDict("x", -3.15f), true, "", 0, "def").onComplete(this._story1_dialogue4_preC);
    }
    
    private void _story1_dialogue4_preC (params object[] pParams) {
		if (this.doDelete) return;
		
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story1_sbMove4 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Flipping scaleX from -0.75 to 0.75 turns SpongeBob to face left, matching the positive
		// scaleX the replacement in _story1_dialogue4B is built with.
		this._spongeBob.renderable.scaleX *= -1;
		this._spongeBob.animate("Idle");
		this._tween.timer(0.5f * Time.timeScale, 0f).onComplete(this._story1_dialogue4B);
    }
    
    private void _story1_dialogue4B (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			// SpongeBob is rebuilt on sbStory at 3.44 for his lip-sync line; the voice end leads
			// to _story1_cameraMove6.
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   			"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, "z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			this.PlayStoryAnim(this._spongeBob, "I know we shouldn't touch it,_sync", "SB_007_EN", this._story1_cameraMove6);
		}
    }
    
    private void _story1_cameraMove6 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Swaps the lip-sync clip for its plain counterpart at the same normalized time, so the
		// motion carries on instead of restarting: at 0.8 through the sync clip the new clip also
		// starts at 0.8. The same idiom ends many SpongeBob lines.
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("I know we shouldn't touch it,", 0, time);
    	
    	this._tween.timer(0.1f * Time.timeScale, 0f).onComplete(this._story1_dialogue5);
    }
    
    private void _story1_dialogue5 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			// Patrick is rebuilt on patStory at -3.15 for his line; after each Patrick line he is
			// rebuilt on PatrickStoryAnim for the idle clips.
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			
			this.PlayStoryAnim(this._patrick, "So....we should touch it?_Flap", "PA_008_EN", this._story1_cameraMove7);
		}
    }
    
    private void _story1_cameraMove7 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob answers 0.1 s from now while Patrick, rebuilt on PatrickStoryAnim, giggles.
		this._tween.timer(0.1f * Time.timeScale, 0f).onComplete(this._story1_dialogue6);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", -0.05f, "y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Giggle");
    }
    
    private void _story1_dialogue6 (params object[] pParams) {
		if (!this.doDelete) {
			// SpongeBob's current element already holds the sbStory asset from _story1_dialogue4B,
			// so no rebuild is needed before this line.
			this.PlayStoryAnim(this._spongeBob, "No we shouldn't sync", "SB_008_EN", this._story1_cameraMove8);
		}
    }
    
    private void _story1_cameraMove8 (params object[] pParams) {
		if (this.doDelete) return;
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("No we shouldn't_000", 0, time);
		
    	// Patrick's final Story1 line follows 0.3 s after SpongeBob settles.
    	this._tween.timer(0.3f * Time.timeScale, 0f).onComplete(this._story1_dialogue7);
    }
    
    private void _story1_dialogue7 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "maybe we SHOULD Flap", "PA_009_EN", this._story1_End);
		}
    }
    
    private void _story1_End (params object[] pParams) {
		if (this.doDelete) return;
		
		// Last Story1 step: Patrick is rebuilt to rest on Idle and the cutscene closes through
		// _onButtonSkip(null), which leaves out the analytics log.
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  "x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Idle");
		this._onButtonSkip(null);
    }
	
	// Story2
    private void _story2_dialogue1 (params object[] pParams) {
		if (!this.doDelete) {
			// Story2 opens with Krab's held clip set running and played again with KR_003_EN.
			this._mrKrab.speed = 1f;
			this.PlayStoryAnim(this._mrKrab, "There you are SB _000", "KR_003_EN", this._story2_cMove1);
		}
    }
    
    private void _story2_cMove1 (params object[] pParams) {
		if (this.doDelete) return;
		
		// The next line is scheduled first; meanwhile Krab moves to the KrabStoryAnim idle at 0.8
		// speed.
		this._tween.timer(0.3f, 0f).onComplete(this._story2_dialogue2);
		
		this._mrKrab.doDelete = true;
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		this._mrKrab.animate("Idle_001");
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 0.8f;
    }

    private void _story2_dialogue2 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			// SpongeBob is rebuilt on Sequence02 facing right at -1.97 for his answer.
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", -0.75f, "scaleY", 0.75f,  	"x", -1.97f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			this.PlayStoryAnim(this._spongeBob, "assistant manager? _sync", "SB_009_EN", this._story2_cMove2);
		}
    }
    
    private void _story2_cMove2 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Camera moves to the (0.3, -0.4, 1.5) view used whenever the machine is about to speak.
		// SpongeBob giggles, and Krab is mirrored and walks from 3.44 to 12 in 1.5 s while the
		// machine line starts 0.5 s later.
		this._setCameraView(0.3f, -0.4f, 1.5f, 1f, "easeIn", null, null, true, 0f);
		
		this._tween.timer(0.5f, 0f).onComplete(this._story2_dialogue3);
		
		this._spongeBob.doDelete = true;
		this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -1.97f, 	"y", 1.05f, 	"z", -0.5f));
		this._spongeBob.sortingLayerName = "Midground 3";
		this._spongeBob.animate("Giggle_Loop_Wumbozi");
		tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._spongeBob.speed 			= 1f;
		
		this._patrick.animate("Idle_Wumbozi");
		this._mrKrab.speed				= 1f;
		this._mrKrab.renderable.scaleX *= -1;
		this._mrKrab.animate("Walk Loop");
		this._tween.tween(this._mrKrab.pos, 1.5f * Time.timeScale, WMTweener.tweenDict("x", 12f), true, "", 0, "def");
    }
    
    private void _story2_dialogue3 (params object[] pParams) {
		if (!this.doDelete) {
			// The machine runs "No SpongeBob..._Simple_Flap"; its completions give five squeaks
			// and then switch to the happy look with the horses poking.
			this._wMachine.speed = 1f;
			this._wumboziHorses.animate("Horses Story_2A");
			
			this.PlayStoryAnim(this._wMachine, "No SpongeBob..._Simple_Flap", "WB_100_EN", this._story2_dialogue4);
		}
    }
    
    private void _story2_dialogue4 (params object[] pParams) {
		if (this.doDelete) return;
		// Camera returns to the (0, 0, 1) view it restores after each machine line.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
				
	    this._tween.timer(0.2f * Time.timeScale, 0f).onComplete(this._story2_dialogue4_pre);
    }
    
    private void _story2_dialogue4_pre (params object[] pParams) {
		if (this.doDelete) return;
		
		this._spongeBob.doDelete = true;
		// SpongeBob gets a fresh SpongebobStoryAnim element with the walk squeak delegate attached
		// again, walks from -1.97 to 3.44 in 1 s and turns in _story2_dialogue4_preD; Patrick sets
		// off 0.2 s later.
		this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -1.97f, 	"y", 1.05f, 	"z", -0.5f));
		this._spongeBob.addCompleteDelegate(OnAnimationEventSpongebob);
		this._spongeBob.sortingLayerName = "Midground 3";
		this._spongeBob.animate("Walk");
		tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._spongeBob.speed 			= 1f;
		this._tween.tween(this._spongeBob.pos, 1f * Time.timeScale, WMTweener.tweenDict("x", 3.44f), true, "", 0, "def").onComplete(this._story2_dialogue4_preD);
    	
    	this._tween.timer(0.2f * Time.timeScale, 0f).onComplete(this._story2_dialogue4_preB);
    }
    
    private void _story2_dialogue4_preB (params object[] pParams) {
		if (this.doDelete) return;
		
		this._patrick.animate("Walk 1");
		// Patrick walks to -3.15 over 0.5 s; his arrival, not SpongeBob's, continues the script.
		this._tween.tween(this._patrick.pos, 0.5f * Time.timeScale, WMTweener.tweenDict("x", -3.15f), true, "", 0, "def").onComplete(this._story2_cMove3);
    }
    
    private void _story2_cMove3 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.5f, 0f).onComplete(this._story2_dialogue4_preC);
		this._patrick.animate("Idle");
    }
    
    private void _story2_dialogue4_preC (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "We havent always Flap", "PA_010_EN", this._story2_cMove4);
		}
    }
    
    private void _story2_dialogue4_preD (params object[] pParams) {
		if (this.doDelete) return;
		// Turns SpongeBob to face left once his walk ends, independent of Patrick's branch.
		this._spongeBob.renderable.scaleX *= -1;
		this._spongeBob.animate("Idle");
    }
    
    private void _story2_cMove4 (params object[] pParams) {
		if (this.doDelete) return;
		// Camera to the machine view over 0.3 s; the next step fires after only 0.01 s, so the
		// machine line starts during the camera move.
		this._setCameraView(0.3f, -0.4f, 1.5f, 0.3f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.01f, 0f).onComplete(this._story2_dialogue5);
    }
    
    private void _story2_dialogue5 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", -0.05f, "y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this._patrick.animate("Idle_scared_WUMBOZI");
			
			this._spongeBob.animate("BROKEN");
			
			this._wumboziHorses.animate("Horses Story_2B");
			
			// animCount is reset so "ZIP IT, SEA OAF Flap" steps from 0: three squeaks, then on
			// the fourth firing the happy look and horse poke.
			this.animCount 					= -1;
			this.PlayStoryAnim(this._wMachine, "ZIP IT, SEA OAF Flap", "WB_101_EN", this._story2_cMove5);
		}
    }
    
    private void _story2_cMove5 (params object[] pParams) {
		if (this.doDelete) return;
		// Back to the default view; SpongeBob answers 0.5 s later.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story2_dialogue6);
	}
    
    private void _story2_dialogue6 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.animate("Idle_FRONT");
		
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   "scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed					= 1f;
			this.PlayStoryAnim(this._spongeBob, "LIP_he is got a point_sync", "SB_010_EN", this._story2_dialogue7);
		}
    }
    
    private void _story2_dialogue7 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Last Story2 step: SpongeBob finishes on the plain clip and the cutscene closes.
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("he is got a point", 0, time);
		this._onButtonSkip(null);
    }
    
    private void _story2_cMoveB1 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Start of the branch that Story3B enters from _startStory, after Patrick puts his cards
		// away.
		this._tween.timer(0.1f, 0f).onComplete(this._story2_dialogue8_pre);
    }
    
    private void _story2_dialogue8_pre (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed					= 1f;
			this.PlayStoryAnim(this._patrick, "That fortune was a bummer Flap", "PA_011_EN", this._story2_cMoveB2);
		}
    }
    
	private void _story2_cMoveB2 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's line follows 0.2 s after Patrick is rebuilt on the Idle_FRONT idle.
		this._tween.timer(0.2f, 0f).onComplete(this._story2_dialogue8);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story2_dialogue8 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   		"scaleX", 0.75f, "scaleY", 0.75f,  		"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  "y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			
			this.PlayStoryAnim(this._spongeBob, "They say if at first you sync", "SB_011_EN", this._story2_cMoveB3);
			
			// While SpongeBob speaks the machine switches to "Machine Idle Look", whose
			// completions cycle squeak, squeak, knob, then the pinball pair.
			this._wMachine.speed = 1f;
	    	this._wMachine.animate("Machine Idle Look");
	    	this._wumboziHorses.animate("Horses Handle Glow");
		}
    }
    
    private void _story2_cMoveB3 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.1f, 0f).onComplete(this._story2_dialogue9);
		
		// SpongeBob continues on the plain clip from the sync clip's current point while Patrick
		// speaks 0.1 s later.
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("They say if at first you don't succeed_000", 0, time);
    }
    
    private void _story2_dialogue9 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "surrender_Flap", "PA_012_EN", this._story2_cMoveB4);
		}
    }
    
    private void _story2_cMoveB4 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Patrick returns to idle and SpongeBob answers 0.4 s later.
		this._tween.timer(0.4f, 0f).onComplete(this._story2_dialogue10);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story2_dialogue10 (params object[] pParams) {
		if (!this.doDelete) {
			this.PlayStoryAnim(this._spongeBob, "No Patrick! try again!_sync", "SB_012_EN", this._story2_cMoveB5);
		}
    }
    
    private void _story2_cMoveB5 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob continues on the plain clip while the machine turns happy 0.5 s later.
		this._tween.timer(0.5f, 0f).onComplete(this._story2_dialogue11);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("No Patrick! try again!_", 0, time);
    }
    
    private void _story2_dialogue11 (params object[] pParams) {
		if (!this.doDelete) {
			// The machine changes clip without resetting animCount, so the cue sequence picks up
			// from its current count.
			this._wMachine.animate("Machine Idle Happy Look");
			this._wumboziHorses.animate("Horses Handle Glow");
			
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "That gives me an idea Flap", "PA_013_EN", this._story2_cMoveB6);
		}
    }
    
    private void _story2_cMoveB6 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Patrick returns to idle and SpongeBob's closing line follows 0.1 s later.
		this._tween.timer(0.1f, 0f).onComplete(this._story2_dialogue12);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story2_dialogue12 (params object[] pParams) {
		if (!this.doDelete) {
			this.PlayStoryAnim(this._spongeBob, "Wish I'd thought of that sync", "SB_013_EN", this._story2_dialogue13);
		}
    }
    
    private void _story2_dialogue13 (params object[] pParams) {
		if (this.doDelete) return;
		
		// End of the Story3B branch: SpongeBob finishes on the plain clip and the cutscene closes.
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("Wish I'd thought of that..._000", 0, time);
		this._onButtonSkip(null);
    }
    
    // Story3
    private void _story3_dialogue0 (params object[] pParams) {
		// Reached from the last camera tour callback: machine view, horses on Story_3C, animCount
		// reset, and the WB_103a_EN line drives the next step.
		if (!this.doDelete) {
			this._setCameraView(0.3f, -0.4f, 1.5f, 0.5f, "easeIn", null, null, true, 0f);
			this._wMachine.speed = 1f;
			this._wumboziHorses.animate("Horses Story_3C");
			
			this.animCount 					= -1;
			this.PlayStoryAnim(this._wMachine, "You might as well_Flap", "WB_103a_EN", this._story3_cameraMove1);
		}
    }
    
    private void _story3_cameraMove1 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Back to the default view before SpongeBob reacts 0.1 s later.
		this._setCameraView(0f, 0f, 1f, 0.5f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.1f, 0f).onComplete(this._story3_dialogue1);
    }
    
    private void _story3_dialogue1 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   "scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow = this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  		"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			
			// SpongeBob's "woah woah" line uses a voice clip named differently from the rest of
			// the SB series.
			this.PlayStoryAnim(this._spongeBob, "LIP_woah woah_UPDATED", "SB_148_whoawhoa_2_EN", this._story3_cameraMove2);
			this._patrick.animate("Idle_FRONT");
		}
    }

    private void _story3_cameraMoveToMrKrab (params object[] pParams) {
		// Story3A camera tour. Each view names the next tour step as its callback: pan to x = 5,
		// close on the Krab prop at 7.4, hold 1.8 s with a sound, back to 5, across to -5, close
		// on Plankton at -7.4, hold 1.8 s, back to -5, to the centre, then _story3_dialogue0.
		this._setCameraView(5f, 0f, 1f, 1.3f, "linear", _story3_cameraZoomInMrKrab, null, true, 0f);
	}
	
	private void _story3_cameraZoomInMrKrab (params object[] pParams) {
		
		// Mr Krab
		this._setCameraView(7.4f, 0f, 1.4f, 0.3f, "blastIn", _story3_cameraWaitOnMrKrab, null, true, 0f);
	}
	
	private void _story3_cameraWaitOnMrKrab (params object[] pParams) {
		// Holds on Krab for 1.8 s while the sound plays, then pulls back out.
		this._tween.timer(1.8f, 0f).onComplete(this._story3_cameraZoomOutMrKrab);
		this._playClip("game_over 2", 1f);
	}
	
	private void _story3_cameraZoomOutMrKrab (params object[] pParams) {
		this._setCameraView(5f, 0f, 1f, 0.5f, "linear", _story3_cameraMoveToPlankton, null, true, 0f);
	}
	
	private void _story3_cameraMoveToPlankton (params object[] pParams) {
		this._setCameraView(-5f, 0f, 1f, 2f, "linear", _story3_cameraZoomInPlankton, null, true, 0f);
	}
	
	private void _story3_cameraZoomInPlankton (params object[] pParams) {
		// Plankton
		this._setCameraView(-7.4f, 0f, 1.4f, 0.5f, "bounceOut", _story3_cameraWaitOnPlankton, null, true, 0f);
		this._playClip("sbmg_plankton_evilv1", 1f);
	}
	
	private void _story3_cameraWaitOnPlankton (params object[] pParams) {
		// Holds on Plankton for 1.8 s before pulling back.
		this._tween.timer(1.8f, 0f).onComplete(this._story3_cameraZoomOutPlankton);
	}
	
	private void _story3_cameraZoomOutPlankton (params object[] pParams) {
		this._setCameraView(-5f, 0f, 1f, 0.5f, "linear", _story3_cameraMoveToTheCenter, null, true, 0f);
	}
	
	private void _story3_cameraMoveToTheCenter (params object[] pParams) {
		// The last tour leg returns to centre and hands over to the machine's first line.
		this._setCameraView(0f, 0f, 1f, 1f, "linear", _story3_dialogue0, null, true, 0f);
	}
	
    private void _story3_cameraMove2 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._spongeBob.doDelete = true;
		this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim",   "scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
		this._spongeBob.sortingLayerName = "Midground 3";
		tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  "y", 2.58f, "z", 0f, "scaleX", 0.8f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._spongeBob.speed			= 1f;
		
		// Worried idle starts at a random point; Patrick speaks 0.1 s later.
		this._spongeBob.animate("Worried_WUMBOZI", 0, WMUtils.getRandom(0f, 0.9f));
		this._tween.timer(0.1f, 0f).onComplete(this._story3_dialogue2);
    }
    
    private void _story3_dialogue2 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			// Patrick's line; its end rebuilds him on the idle asset.
			this.PlayStoryAnim(this._patrick, "Well, it does RIP Flap", "PA_014_EN", this._story3_cameraMove3);
		}
    }
    
    private void _story3_cameraMove3 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's next line is scheduled 0.7 s ahead while Patrick is rebuilt for his idle.
		this._tween.timer(0.7f, 0f).onComplete(this._story3_dialogue3);
			
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle");
    }
    
    private void _story3_dialogue3 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			// SpongeBob asks Patrick; the voice end leads to the plain-clip hand-off.
			this.PlayStoryAnim(this._spongeBob, "LIP_pat, how did you know that", "SB_014_EN", this._story3_cameraMove4);
		}
    }
	
	private void _story3_cameraMove4 (params object[] pParams) {
		if (this.doDelete) return;
		// SpongeBob continues on the plain clip from the current point; the next step follows 0.5
		// s later.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue4);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("pat, how did you know that_000", 0, time);
	}
	
    private void _story3_dialogue4 (params object[] pParams) {
		if (!this.doDelete) 
		{
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim",	"scaleX", 0.75f, "scaleY", 0.75f,  		"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			// SpongeBob goes back to the idle asset, worried, while the machine looks around.
			this._spongeBob.animate("Worried_WUMBOZI");
			this._wMachine.animate("Machine Idle Look");
			this._wumboziHorses.animate("Horses Handle Glow");
			
			this.animCount 					= -1;
			
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			// Patrick is rebuilt with the complete delegate and his shadow stored in
			// _patrickShadow, so OnAnimationEventPatrick can shift that shadow during "That's what
			// this guy_Flap". The voice line gets no completion; a fixed 4.6 s timer moves the
			// script on instead.
			this._patrick.addCompleteDelegate(this.OnAnimationEventPatrick);
			this._patrick.sortingLayerName = "Midground 2";
			this._patrickShadow				= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			this._patrickShadow.sortingLayerName = "Midground 3";
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "That's what this guy_Flap", "PA_015_EN", null);
			
			this._tween.timer(4.6f, 0f).onComplete(this._story3_dialogue5);
		}
    }
    
    private void _story3_dialogue5 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			// Patrick back on the random idle while the machine delivers its warning with
			// WB_102_EN; the machine's end leads to _story3_cameraMove6.
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.animate("Sequence3A_Idle");
			this._wumboziHorses.animate("Horses Story_3A");
			this._wMachine.speed = 1f;
	    	this.PlayStoryAnim(this._wMachine, "Warning_Flap", "WB_102_EN", this._story3_cameraMove6);
		}
    }
    
    private void _story3_cameraMove6 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Short pause before Patrick's next line.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue6);
	}
    
    private void _story3_dialogue6 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.animate("Worried_WUMBOZI");
			
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			// Patrick's line; its end rebuilds him on Idle_FRONT and schedules the machine 0.4 s
			// later.
			this.PlayStoryAnim(this._patrick, "see_Flap", "PA_016_EN", this._story3_cameraMove7);
		}
    }
    
    private void _story3_cameraMove7 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.4f, 0f).onComplete(this._story3_dialogue7);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story3_dialogue7 (params object[] pParams) {
		if (!this.doDelete) {
			// Camera moves to the machine view for "Ha_intro_Flap", whose delegate runs seven
			// firings, the last returning to the angry look with the horses leaning.
			this._setCameraView(0.3f, -0.4f, 1.5f, 0.3f, "easeIn", null, null, true, 0f);
			
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this.animCount 					= -1;
			this._wumboziHorses.animate("Horses Story_3B");
			this.PlayStoryAnim(this._wMachine, "Ha_intro_Flap", "WB_103b_EN", this._story3_cameraMove8);
		}
    }
    
    private void _story3_cameraMove8 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Back to the default view; SpongeBob answers 0.6 s later.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.6f, 0f).onComplete(this._story3_dialogue8);
	}
    
    private void _story3_dialogue8 (params object[] pParams) {
    	// Patrick turns front even when this step is reached after the screen has been flagged.
    	this._patrick.animate("Idle_FRONT");
    	
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			this._spongeBob 				= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   "scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  "y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			this.PlayStoryAnim(this._spongeBob, "LIP_Im pretty sure basically impossible isn;t...", "SB_015_EN", this._story3_cameraMove9);
		}
    }
    
    private void _story3_cameraMove9 (params object[] pParams) {
		if (this.doDelete) return;
		this._tween.timer(0.6f, 0f).onComplete(this._story3_dialogue9);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		// SpongeBob continues on the plain clip while the machine prepares its answer 0.6 s later.
		this._spongeBob.animate("Im pretty sure basically impossible isn;t..._000", 0, time);
    }
    
    private void _story3_dialogue9 (params object[] pParams) {
		if (!this.doDelete) {
			this._setCameraView(0f, 0f, 1f, 0.3f, "easeIn", null, null, true, 0f);
			
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "SpongebobStoryAnim", 	"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  "y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			this._spongeBob.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			
			this._wMachine.speed = 1f;
			this._wumboziHorses.animate("Horses Story_3D");
			
			this.animCount 					= -1;
			// English uses the "_147_VO" clip with WB_147_EN; every other language uses "In that
			// case_Flap" with WB_104_EN. Both fall into the same "In that case" case of the
			// machine delegate, whose second firing swaps Patrick and SpongeBob onto their deck
			// and book clips.
			if (LanguageManager.instance.getLanguage().Equals("EN")) {
				this.PlayStoryAnim(this._wMachine, "In that case_147_VO", "WB_147_EN", this._story3_cameraMove10);
			} else {
				this.PlayStoryAnim(this._wMachine, "In that case_Flap", "WB_104_EN", this._story3_cameraMove10);
			}
		}
    }
    
    private void _story3_cameraMove10 (params object[] pParams) {
		if (this.doDelete) return;
    	
		// Pause before Patrick's thanks.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue10);
    }
    
    private void _story3_dialogue10 (params object[] pParams) {
		if (!this.doDelete) {
			this.PlayStoryAnim(this._patrick, "Thanks Wumbozi Deck_Flap", "PA_017_EN", this._story3_dialogue11);
		}
    }
    
    private void _story3_dialogue11 (params object[] pParams) {
    	if (this.doDelete) return;
		
		// End of Story3A: Patrick goes to the taking-out idle and the cutscene closes.
		this._patrick.animate("TAKING OUT IDEL");
		this._onButtonSkip(null);
    }
    
    private void _story3_cameraMove12_pre (params object[] pParams) {
		if (this.doDelete) return;
		
		// Story3C chain, entered from _startStory after Patrick puts his cards away.
		this._tween.timer(0.2f, 0f).onComplete(this._story3_dialogue12_pre);
    }
    
    private void _story3_dialogue12_pre (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			
			this.PlayStoryAnim(this._patrick, "well, should we hang out Flap", "PA_018_EN", this._story3_cameraMove12);
		}
    }
    
    private void _story3_cameraMove12 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's line is scheduled 0.5 s ahead while Patrick idles and the machine looks
		// angry.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue12);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle");
		this._wMachine.speed = 1f;
		this._wMachine.animate("Machine Idle Angry Look");
    }
    
    private void _story3_dialogue12 (params object[] pParams) {
		if (!this.doDelete) {
			// Change horse stagger action
			this._wumboziHorses.animate("Horses Lean");
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			// SpongeBob's line, under the horses' lean; the voice end hands off to the plain clip.
			this.PlayStoryAnim(this._spongeBob, "might as well, right_sync", "SB_016_EN", this._story3_cameraMove13);
		}
    }
    
	private void _story3_cameraMove13 (params object[] pParams) {
		if (this.doDelete) return;
		// SpongeBob continues on the plain clip; Patrick speaks 0.5 s later.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue13);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("might as well, right_", 0, time);
	}
	
    private void _story3_dialogue13 (params object[] pParams) {
		if (!this.doDelete) {
			// The machine stays on the angry look and the horses switch to poking while Patrick
			// speaks.
			this._wMachine.animate("Machine Idle Angry Look");
			// Change horse stagger action
			this._wumboziHorses.animate("Horses Poke");
			
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "it is exceedingly well rendered_Flap", "PA_019_EN", this._story3_cameraMove14);
		}
    }
    
    private void _story3_cameraMove14 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Camera to the machine view before the interrupt line, with Patrick back on his idle
		// asset.
		this._setCameraView(0.3f, -0.4f, 1.5f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue14);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Idle");
    }
    
    private void _story3_dialogue14 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.animate("BOOK IN HAND IDLE_WUMBOZI");
			
			this._wMachine.speed = 1f;
			// animCount reset so "Interrupt_Flap" counts from 0: seven cue firings, then the
			// eighth returns to the angry look with idle horses.
			this.animCount 					= -1;
			
			this.PlayStoryAnim(this._wMachine, "Interrupt_Flap", "WB_105_EN", this._story3_cameraMove15);
		}
    }
    
    private void _story3_cameraMove15 (params object[] pParams) {
		if (this.doDelete) return;
		// Back to the default view; Patrick reacts 0.5 s later.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue15);
	}
    
    private void _story3_dialogue15 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "Geez, someone is in a hurry_Flap", "PA_020_EN", this._story3_cameraMove16);
		}
    }
    
    private void _story3_cameraMove16 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's line is scheduled 0.5 s ahead while the horses start poking.
		this._tween.timer(0.5f, 0f).onComplete(this._story3_dialogue16);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Idle_NEW");
		this._wumboziHorses.animate("Horses Poke");
    }
    
    private void _story3_dialogue16 (params object[] pParams) {
		if (!this.doDelete) {
			// SpongeBob's current element is still the sbStory one from _story3_dialogue12, so no
			// rebuild is needed.
			this.PlayStoryAnim(this._spongeBob, "alright Pat, sync", "SB_017_EN", this._story3_cameraMove17);
		}
    }
    
    private void _story3_cameraMove17 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Patrick's last line follows 0.3 s after SpongeBob continues on the plain clip.
		this._tween.timer(0.3f, 0f).onComplete(this._story3_dialogue17);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("alright Pat, ", 0, time);
	}
    
    private void _story3_dialogue17 (params object[] pParams) {
		if (!this.doDelete) {
			this._wumboziHorses.animate("Horses Idle");
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "I just get comfortable_Flap", "PA_021_EN", this._story3_dialogue18);
		}
    }
    
    private void _story3_dialogue18 (params object[] pParams) {
		if (this.doDelete) return;
		
		// End of Story3C: Patrick is rebuilt on Idle and the cutscene closes.
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle");
		this._onButtonSkip(null);
    }
    
    // Story4
    private void _story4_cameraMove1 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Story4 chain: Patrick, SpongeBob, Patrick, the machine, then SpongeBob's closing line.
		this._tween.timer(0.5f, 0f).onComplete(this._story4_dialogue1);
    }
    
    private void _story4_dialogue1 (params object[] pParams) {
		if (!this.doDelete) {
		    this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
		    this.PlayStoryAnim(this._patrick, "Im really enjoy_Flap", "PA_022_EN", this._story4_cameraMove2);
		}
    }
    
    private void _story4_cameraMove2 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's line is scheduled while Patrick returns to Idle_FRONT.
		this._tween.timer(0.5f, 0f).onComplete(this._story4_dialogue2);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		
		this._patrick.animate("Idle_FRONT");
    }
    
    private void _story4_dialogue2 (params object[] pParams) {
		if (!this.doDelete) {
			this._spongeBob.doDelete = true;
			this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   	"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
			this._spongeBob.sortingLayerName = "Midground 3";
			tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._spongeBob.speed			= 1f;
			
			// SpongeBob's line; its end hands off to the plain clip at the same point.
			this.PlayStoryAnim(this._spongeBob, "Pat, there is no time for interior_sync", "SB_018_EN", this._story4_cameraMove3);
		}
    }
    
    private void _story4_cameraMove3 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.5f, 0f).onComplete(this._story4_dialogue3);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("Pat, there is no time for interior", 0, time);
    }
    
    private void _story4_dialogue3 (params object[] pParams) {
		if (!this.doDelete) {
			// SpongeBob goes to the blinking idle while the machine turns happy and the horses
			// glitch.
			this._spongeBob.animate("Sequence4 IDLE_BLINK");
			this._wMachine.speed = 1f;
		    this._wMachine.animate("Machine Idle Happy Look");
			this._wumboziHorses.animate("Horses Glitch");
			
			this._patrick.doDelete = true;
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "oh yeah that's what we are doing_Flap", "PA_023_EN", this._story4_cameraMove4);
		}
    }
    
    
    private void _story4_cameraMove4 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Camera to the machine view before its line, with Patrick rebuilt on Idle_NEW.
		this._setCameraView(0.3f, -0.4f, 1.5f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story4_dialogue4);
		
		this._patrick.doDelete = true;
		this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", "PatrickStoryAnim",   "scaleX", -0.75f, "scaleY", 0.75f,  	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
		this._patrick.sortingLayerName = "Midground 2";
		tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
		tempShadow.sortingLayerName = "Midground 3";
		tempShadow						= null;
		this._patrick.speed				= 1f;
		this._patrick.animate("Idle_NEW");
    }
    
    private void _story4_dialogue4 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.animate("WUMBOZI BOOK IDLE", 0, WMUtils.getRandom(0f, 0.9f));
			
			this._wMachine.speed = 1f;
			this._wumboziHorses.animate("Horses Story_4A");
			// Machine "The only way_Flap" without an animCount reset; in the delegate, counts 0 to
			// 5 play cues, 6 and 7 are silent, and 8 returns to the angry look with idle horses.
			this.PlayStoryAnim(this._wMachine, "The only way_Flap", "WB_106_EN", this._story4_cameraMove5);
		}
    }
	
	private void _story4_cameraMove5 (params object[] pParams) {
		if (this.doDelete) return;
		
		// Back to the default view; SpongeBob's closing line follows 0.5 s later.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story4_dialogue5);
	}
	
	private void _story4_dialogue5 (params object[] pParams) {
		if (!this.doDelete) {
			this.PlayStoryAnim(this._spongeBob, "I am ready_sync", "SB_019_EN", this._story4_dialogue6);
		}
    }
    
    private void _story4_dialogue6 (params object[] pParams) {
		if (this.doDelete) return;
		
		// End of Story4: SpongeBob finishes on the plain clip and the cutscene closes.
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		this._spongeBob.animate("I am ready", 0, time);
		this._onButtonSkip(null);
    }
    
    // Story5
    private void _story5_cameraMove1 (params object[] pParams) {
		// Story5 chain: camera to the machine view, then the machine speaks 0.5 s later.
		if (this.doDelete) return;
		
		this._setCameraView(0.3f, -0.4f, 1.5f, 1.6f, "easeIn", null, null, true, 0f);
		
		this._tween.timer(0.5f, 0f).onComplete(this._story5_dialogue1);
	}
    
    private void _story5_dialogue1 (params object[] pParams) {
		if (!this.doDelete) {
			// Two branches start here: the machine line ends in _story5_dialogue2A, which only
			// resets the camera and idles, while a separate 10 s timer brings Krab in and carries
			// the script on.
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			
			this._spongeBob.speed = 1f;
			this._spongeBob.animate("WUMBOZI BOOK IDLE_EYESUP", 0, WMUtils.getRandom(0f, 0.9f));
			
			this._wumboziHorses.animate("Horses Story_5A");
			
			this._wMachine.speed = 1f;
			
			this._tween.timer(10f, 0f).onComplete(this._story5_startKrabWalk);
			
			this.PlayStoryAnim(this._wMachine, "You may have defeated_Flap", "WB_107_EN", this._story5_dialogue2A);
		}
	}
	
	private void _story5_startKrabWalk (params object[] pParams) {
		if (!this.doDelete) {
			this._mrKrab.doDelete = true;
			// Krab is rebuilt at x = 10 and walks to 3.44 with his wrench, 6.56 units in 3 s; on
			// arrival _story5_dialogue2B has him speak.
			this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 10f, 	"y", 1.97f, 	"z", -0.4f));
			this._mrKrab.sortingLayerName = "Midground 3";
			tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._mrKrab.speed				= 1f;
			this._mrKrab.animate("Walk Loop_with Wrench");
			this._tween.tween(this._mrKrab.pos, 3f * Time.timeScale, WMTweener.tweenDict("x", 3.44f), true, "", 0, "def").onComplete(this._story5_dialogue2B);
		}
    }
    
    private void _story5_dialogue2A (params object[] pParams) {
		if (this.doDelete) return;
		
		// Only restores the view and idles; it schedules nothing, so Krab's walk timer from
		// _story5_dialogue1 is what continues the script.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);

		this._patrick.animate("Idle_FRONT", 0, WMUtils.getRandom(0f, 0.9f));
		this._spongeBob.animate("WUMBOZI BOOK IDLE_5", 0, WMUtils.getRandom(0f, 0.9f));
	}
	
	private void _story5_dialogue2B (params object[] pParams) {
		if (!this.doDelete) {
			this._mrKrab.doDelete = true;
			this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", krabStory,   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
			// This Krab gets the complete delegate so the switch clips started in the next steps
			// can raise events.
			this._mrKrab.addCompleteDelegate(this.OnAnimationEventMrKrab);
			this._mrKrab.sortingLayerName = "Midground 3";
			tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._mrKrab.speed				= 1f;
			this.PlayStoryAnim(this._mrKrab, "Arr, it was right there in the_sync", "KR_004_EN", this._story5_interim1);
		}
    }
    
    private void _story5_interim1 (params object[] pParams) {
    	if (this.doDelete) return;
    	
		// Starts "NEW SWITCH_initial" and builds the hidden switch button. That clip's completion
		// in OnAnimationEventMrKrab shows the switch and tap hint, after which the script waits
		// for the player.
		this._mrKrab.animate("NEW SWITCH_initial");
		this.SetUpSwitchButton();
    }
    
    private void RemoveSwitch (params object[] pParams) {
    	// Flags the switch element for deletion; called once Krab's "NEW_SWITCH_end" completes.
    	this._kSwitch.doDelete = true;
    }
    
    private void _story5_dialogue2C (params object[] pParams) {
		if (!this.doDelete) {
			// Resumes the script after the switch; reached through a 0.001 s timer from Krab's
			// "NEW_SWITCH_end" completion.
			this._mrKrab.speed = 1f;
			this.PlayStoryAnim(this._mrKrab, "There we go_sync", "KR_005_EN", this._story5_cameraMove3);
		}
    }
	
	private void _story5_cameraMove3 (params object[] pParams) {
		if (this.doDelete) return;
		// Camera to the machine view while Krab waits, annoyed.
		this._setCameraView(0.3f, -0.4f, 1.5f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story5_dialogue3);
		
		this._mrKrab.animate("ANNOYED_Idle");
	}
    
    private void _story5_dialogue3 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.animate("Idle_Wumbozi",0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.animate("WUMBOZI BOOK IDLE_EYESUP", 0, WMUtils.getRandom(0f, 0.9f));
			
			this._wMachine.speed = 1f;
			this._wumboziHorses.animate("Horses Story_5B");
			// The machine speaks with WB_108_EN and its cue sequence ends by returning to the
			// happy look.
			this.PlayStoryAnim(this._wMachine, "Let's have fun_Flap", "WB_108_EN", this._story5_cameraMove4);
		}
    }
    
    private void _story5_cameraMove4 (params object[] pParams) {
		if (this.doDelete) return;
		// Back to the default view before Krab's question.
		this._setCameraView(0f, 0f, 1f, 1f, "easeIn", null, null, true, 0f);
		this._tween.timer(0.5f, 0f).onComplete(this._story5_dialogue4);
	}
    
    private void _story5_dialogue4 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.animate("Idle_FRONT", 0, WMUtils.getRandom(0f, 0.9f));
			this._spongeBob.animate("WUMBOZI BOOK IDLE_5", 0, WMUtils.getRandom(0f, 0.9f));
			// Krab's current element still holds the krabStory asset from _story5_dialogue2B, so
			// it plays the sync clip directly.
			this.PlayStoryAnim(this._mrKrab, "Say, you boys_sync", "KR_006_EN", this._story5_cameraMove5);
		}
	}
	
	private void _story5_cameraMove5 (params object[] pParams) {
		if (this.doDelete) return;
		
		// SpongeBob's reply is scheduled 0.1 s ahead while Krab is rebuilt on the annoyed idle and
		// the horses rest.
		this._tween.timer(0.1f, 0f).onComplete(this._story5_dialogue5);
		
		this._wumboziHorses.animate("Horses Idle");
		this._mrKrab.doDelete = true;
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 1f;
		this._mrKrab.animate("Idle_ANNOYED");
    }
    
    private void _story5_dialogue5 (params object[] pParams) {
		if (!this.doDelete) {
			this.PlayStoryAnim(this._spongeBob, "Why do you ask Mr.Krab_sync", "SB_020_EN", this._story5_cameraMove6);
		}
    }
    
	private void _story5_cameraMove6 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.5f, 0f).onComplete(this._story5_dialogue6);
		
		float time = this._spongeBob.currentAnimatorStateInfo.normalizedTime;
		// SpongeBob continues on the plain clip; Krab answers 0.5 s later.
		this._spongeBob.animate("Why do you ask Mr.Krab", 0, time);
	}
    
    private void _story5_dialogue6 (params object[] pParams) {
		if (!this.doDelete) {
			this._mrKrab.doDelete = true;
			this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", krabStory,   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
			this._mrKrab.sortingLayerName = "Midground 3";
			tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._mrKrab.speed				= 1f;
			// Krab is rebuilt on the lip-sync asset for his line, then returned to the annoyed
			// idle.
			this.PlayStoryAnim(this._mrKrab, "No, But you have got those_sync", "KR_007_EN", this._story5_cameraMove7A);
		}
    }
    
    private void _story5_cameraMove7A (params object[] pParams) {
		if (this.doDelete) return;
		this._tween.timer(0.1f, 0f).onComplete(this._story5_dialogue7A);
		
		this._mrKrab.doDelete = true;
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 1f;
		this._mrKrab.animate("Idle_ANNOYED");
    }
    
	
    private void _story5_dialogue7A (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.doDelete = true;
			// Patrick is rebuilt at -4.04 here, not -3.15. He and SpongeBob speak together; only
			// Patrick's voice has a completion, so it alone sets the pace.
			this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -4.04f, 	"y", 1.37f, 	"z", -1.5f));
			this._patrick.sortingLayerName = "Midground 2";
			tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
			tempShadow.sortingLayerName = "Midground 3";
			tempShadow						= null;
			this._patrick.speed				= 1f;
			this.PlayStoryAnim(this._patrick, "THE OTHER SIDE OF EFFECT_Flap", "PA_024_EN", this._story5_dialogue7A1);
			this.PlayStoryAnim(this._spongeBob, "The Other Side Effect!", "SB_022_EN");
			
			// Music is muted for this exchange and restored in _story5_dialogue8 or on skip.
			if (this._playSounds) {
				// Music is muted only while sounds are still on, and _musicMutedForStory records
				// that this screen did it.
				RalnoTec.instance.sound.setMuteMusic(true);
				this._musicMutedForStory = true;
			}
		}
    }
	
	private void _story5_dialogue7A1 (params object[] pParams) {
		if (!this.doDelete) {
			// The parked book is moved from x = 50 to SpongeBob's current x.
			this._sbBook.pos.x				= this._spongeBob.pos.x;
			this.PlayStoryAnim(this._patrick, "We r sorry Mr. Krab Flap", "PA_025_EN", this._story5_cameraMove8);
			this.PlayStoryAnim(this._spongeBob, "LIP_We are sorry Mr.Krab....", "SB_023_EN");
		}
    }
	
	private void _story5_cameraMove8 (params object[] pParams) {
		if (this.doDelete) return;
		
		this._tween.timer(0.1f, 0f).onComplete(this._story5_dialogue8);
		
		// Patrick is paused at speed 0 until _story5_dialogue9 sets speed 1 again.
		this._patrick.speed = 0f;
	}
	
	private void _story5_dialogue8 (params object[] pParams) {
		if (!this.doDelete) {
			this._mrKrab.doDelete = true;
			this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", krabStory,   "scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
			this._mrKrab.sortingLayerName = "Midground 3";
			tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
			tempShadow.sortingLayerName = "Midground 4";
			tempShadow						= null;
			this._mrKrab.speed				= 1f;
			this.PlayStoryAnim(this._mrKrab, "Arr..Just dont do it again_sync", "KR_008_EN", this._story5_cameraMove9A);
			
			// Music is unmuted here and the flag cleared, so a later skip does not unmute it
			// again.
			RalnoTec.instance.sound.setMuteMusic(false);
			this._musicMutedForStory = false;
		}
	}
	
	private void _story5_cameraMove9A (params object[] pParams) {
		if (this.doDelete) return;
		
		// Patrick and SpongeBob answer 0.1 s later while Krab returns to the annoyed idle.
		this._tween.timer(0.1f, 0f).onComplete(this._story5_dialogue9);
		
		this._mrKrab.doDelete = true;
		this._mrKrab					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", "KrabStoryAnim",   	"scaleX", 1.15f, "scaleY", 1.15f,  	"x", 3.44f, 	"y", 1.97f, 	"z", -0.4f));
		this._mrKrab.sortingLayerName = "Midground 3";
		tempShadow						= this._mrKrab.addElement<Element>(new Element("asset", "Shadow_Story",  	"x", 0.02f, "y", 0.9f, 	"z", 0f));
		tempShadow.sortingLayerName = "Midground 4";
		tempShadow						= null;
		this._mrKrab.speed				= 1f;
		this._mrKrab.animate("Idle_ANNOYED");
	}
	
	
	private void _story5_dialogue9 (params object[] pParams) {
		if (!this.doDelete) {
			this._patrick.speed = 1f;
			this.PlayStoryAnim(this._patrick, "FORTUNES ARE ITCHY_Flap", "PA_026_EN");
			// Both speak again; this time SpongeBob's voice carries the completion to
			// _story5_dialogue10.
			this.PlayStoryAnim(this._spongeBob, "LIP_fortunes are itchy", "SB_024_EN", this._story5_dialogue10);
		}
    }
    
    private void _story5_dialogue10 (params object[] pParams) {
		// Camera pans to x = 5 while the scene closes, then FadeOut runs 1.1 s later.
		this._setCameraView(5f, 0f, 1f, 1f, "linear", null, null, false, 0f);
		this._tween.timer(1.1f, 0f).onComplete(this.FadeOut);
    }
    
    private void FadeOut(params object[] pParams) {
	    if (this.doDelete) 		return;
		// Sets _stopTweens before closing through _onButtonSkip(null).
		this._stopTweens 		= true;
	    this._onButtonSkip(null);
    }
    
    private void _screwedIn () {
	    // Complete delegate of _kSwitch. When "NewestSwitch" completes, Krab plays
	    // "NEW_SWITCH_end", the switch button loses its listener and is flagged, which also ends
	    // _nextSqueak's loop and the swipe handling, and the switch element moves to x = 80.
	    // Krab's clip completion then removes the switch and resumes the script.
	    switch (this._kSwitch.currentClip) {
		    case "NewestSwitch":
				this._mrKrab.speed = 1f;
				this.animCount = -1;
				this._mrKrab.animate("NEW_SWITCH_end");

				this._switchButton.dispatcher.removeEventListener("solterexBtnClick", this._onButtonActivate);
				this._switchButton.doDelete = true;
				this._kSwitch.pos.x = 80f;
		    break;
	    }
    }
    
    /* EVENT DELEGATES */
    
    public void OnAnimationEventSpongebob () {
    	// Complete delegate of the two SpongeBob elements that have one, the first and the walker
    	// from _story2_dialogue4_pre. Each firing on a walk clip flips _playSqueak and plays the
    	// matching shoe squeak at 0.25 volume, so footsteps alternate v1, v2, v1.
    	switch (this._spongeBob.currentClip) {
    		case "Walk_Sequence01_what is that Mr. K?":
    			_playSqueak = !_playSqueak;
				Debug.Log("_playSqueak " + _playSqueak);
    	       this._playClip (this._playSqueak ? "sbmg_shoesqueekv1" : "sbmg_shoesqueekv2", 0.25f);
    	    break;
    	    case "Walk":
    	       this._playSqueak = !_playSqueak;
    	       this._playClip (this._playSqueak ? "sbmg_shoesqueekv1" : "sbmg_shoesqueekv2", 0.25f);
    	    break;
    	}
    }
    
    public void OnAnimationEventPatrick () {
		// Complete delegate of the two Patrick elements that have one, the first and the one from
		// _story3_dialogue4.
		switch (this._patrick.currentClip) {
			case "Story1 - Dialogue5":
				switch (this._storyState)
				{
					case StoryState.Story1:
					break;
					
					case StoryState.Story2:
					break;
					
					case StoryState.Story3A:
					break;
					
					case StoryState.Story4:
					break;
					
					case StoryState.Story5:
					break;
				}
			break;
			
			case "That's what this guy_Flap":
				// The first firing (count 0) moves the shadow 0.9 left over 0.8 s, and the second
				// (count 1) moves it 0.9 back and resets animCount; later firings match no case.
				this.patAnimCount++;
				switch (this.patAnimCount){
					case 0: Debug.Log("STEP 1"); this._tween.tween(this._patrickShadow.pos, 0.8f, WMTweener.tweenDict("x", this._patrickShadow.pos.x - 0.9f), true, "", 0, "def"); break;
					case 1: Debug.Log("STEP 2"); this._tween.tween(this._patrickShadow.pos, 0.8f, WMTweener.tweenDict("x", this._patrickShadow.pos.x + 0.9f), true, "", 0, "def"); this.animCount = -1; break;
				}
			break;
		}
    }
    
    public void OnAnimationEventMrKrab () {
		// Complete delegate of the first Krab and the one from _story5_dialogue2B; it drives the
		// Story5 switch sequence.
		switch (this._mrKrab.currentClip) {
		    case "NEW SWITCH_initial":
		    	// The switch comes from the S05 asset on "NewestSwitch" at speed 0 and waits until
		    	// _onButtonActivate sets speed 1.5. The tap hint drops from 1.5 x VIEW_H to y =
		    	// -1.25 in 0.25 s and starts animating, in _animateGesture, only once it arrives.
		    	this._kSwitch 						= this.addElement<AnimatedElement>(new AnimatedElement("asset", "S05",   	"scaleX", 1.15f, "scaleY", 1.15f,  		"x", 0.75f, "y", 0.3f, 	"z", -0.4f));
                this._kSwitch.addCompleteDelegate(this._screwedIn);
		    	this._kSwitch.animate("NewestSwitch");
				this._kSwitch.speed					= 0f;
				this._kSwitch.sortingLayerName = "Midground 2";

                this._switchButton.enable();

				this._gesture 						= this.addElement<AnimatedElement>(new AnimatedElement("asset", "Motions", "x", 1.1f, "y", ConstantsApp.VIEW_H * 1.5f, "z", -1));
				this._gesture.sortingLayerName = "Midground 1";
				this._gesture.animate("Tap");
				this._gesture.speed					= 0f;
				
				this._tween.tween(this._gesture.pos, 0.25f, WMTweener.tweenDict("y", -1.25f), false).onComplete(this._animateGesture);
			break;
			
			case "NEW_SWITCH_end":
				// After the switch ends: the script resumes on the next tick through a 0.001 s
				// timer, machine and horses return to idle, and the switch element is flagged for
				// deletion.
				this._tween.timer(0.001f, 0f).onComplete(_story5_dialogue2C);
				
				this.animCount = -1;
				_wMachine.animate("Machine Idle_Happy");
				_wumboziHorses.animate("Horses Idle");
				this.RemoveSwitch();
			break;
		}
    }

	private void _animateGesture(params object[] pParams) {
		this._gesture.speed = 1f;
	}
    
    public void OnAnimationEventWumbozi () {
    	// Complete delegate of the machine. For the playing clip, animCount advances one step per
    	// firing and picks a sound or a change of clip, and the last step resets it to -1. For
    	// "Machine Poke", firings with counts 0 to 4 give five sounds, and count 5 stops the
    	// machine and idles the horses.
    	switch (this._wMachine.currentClip) {
    		case "Machine Poke":
    			this.animCount++;
		    	switch (this.animCount) {
					case 0: RalnoTec.instance.sound.playClip("metal_squeak_small_02",       0.4f, true, false, false, 1f); break;
					case 1: RalnoTec.instance.sound.playClip("sbmg_mechanical_sqeekv1",       0.4f, true, false, false, 1f); break;
					case 2: RalnoTec.instance.sound.playClip("sbmg_mechanicalv1",              1f, true, false, false, 1f); break;
					
					case 3: RalnoTec.instance.sound.playClip("sbmg_mechanicalv1",              1f, true, false, false, 1f); break;
					case 4: RalnoTec.instance.sound.playClip("metal_squeak_small_08",       0.4f, true, false, false, 1f); break;
					
					case 5:  
						this.animCount = -1; 
						_wMachine.speed = 0f;
						_wumboziHorses.animate("Horses Idle");
					break;
				}
			break;
			
			case "Machine Lean":
				this.animCount++;
				switch (this.animCount) {
					case 0: RalnoTec.instance.sound.playClip("sbmg_mechanicalv2",              1f, true, false, false, 1f); break;
				    case 1: RalnoTec.instance.sound.playClip("metal_squeak_small_08",       0.4f, true, false, false, 1f); break;
					
				    case 2: RalnoTec.instance.sound.playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f); break;
				    case 3: RalnoTec.instance.sound.playClip("metal_squeak_small_02",       0.4f, true, false, false, 1f); break;
					
					case 4:  
						this.animCount = -1; 
						_wMachine.speed = 0f; 
						_wumboziHorses.animate("Horses Idle");
					break;
				}
			break;
			
			case "Machine Handle Glow":
				this.animCount++;
				switch (this.animCount) {
					// The looping sweep started on the first firing is stopped on the second,
					// which also freezes the machine.
					case 0: RalnoTec.instance.sound.playClip("magical_sweep_15",               0.6f, true, false, false, 1f); break;
					case 1:  
						RalnoTec.instance.sound.stopClip("magical_sweep_15");
						this.animCount = -1; 
						_wMachine.speed = 0f;
						_wumboziHorses.animate("Horses Idle"); 
					break;
				}
			break;
			
			case "Machine Look":
				// Freezes the machine after one play; no counter involved.
				this._wMachine.speed = 0f;
			break;
			
			case "Machine Glitch":
				this.animCount++;
				switch (this.animCount) {
				    case 0: RalnoTec.instance.sound.playClip("metal_squeak_small_08",       0.8f, true, false, false, 1f); RalnoTec.instance.sound.playClip("sbmg_machine_shutsdownv1",      1f, true, false, false, 1f); break;
				    case 1: RalnoTec.instance.sound.playClip("metal_squeak_small_02",       0.8f, true, false, false, 1f); break;
					
				    case 2: RalnoTec.instance.sound.playClip("poof_03",                        0.3f, true, false, false, 1f); break;
					
					case 3:  
						this.animCount = -1; 
						_wMachine.speed = 0f;
						_wumboziHorses.animate("Horses Idle");
					break;
				}
			break;
			
			case "Machine Idle Look":
			case "Machine Idle Angry Look":
			case "Machine Idle Happy Look":
				// The three idle looks cycle without end: after count 3 the counter wraps to -1
				// without a change of clip, so squeak, squeak, knob, pinball repeats.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 1: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 2: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 3: _playClip("pinball_bumper01", 0.7f); _playClip("pinball_flipper03", 0.7f); this.animCount = -1; break;
				}
			break;
			
			case "No SoongeBob..._Simple":
			case "No SpongeBob..._Simple_Flap":
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 1: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 2: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 3: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 4: _playClip("metal_squeak_small_02",       0.35f); break;
				    // Count 5 moves the machine to the happy look; that clip belongs to the
				    // idle-look group, so the reset here starts its cycle at 0.
				    case 5: this._wMachine.animate("Machine Idle Happy Look"); this._wumboziHorses.animate("Horses Poke"); this.animCount = -1; break;
				}
			break;
			
			case "ZIP IT, SEA OAF":
			case "ZIP IT, SEA OAF Flap":
				this.animCount++;
				switch (this.animCount) {
				    // Three squeaks, then the fourth firing moves on to the happy look with the
				    // horses poking.
				    case 0: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 1: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 2: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 3: this.animCount = -1; this._wMachine.animate("Machine Idle Happy Look"); this._wumboziHorses.animate("Horses Poke"); break;
				}
			break;
			
			case "Warning":
			case "Warning_Flap":
				this.animCount++;
				switch (this.animCount) {
				    // Lamp and knob cues, with the pellet sound stopped on the third firing; the
				    // fourth sets the horses glowing.
				    case 0: _playClip("stove_pellet_turn_on_01", 0.4f); _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 1: _playClip("lamp_desk_on_03",       0.35f); _playClip("spongebob_wumboware_12_lightbulb1", 0.35f); _playClip("spongebob_wumboware_12_lightbulb2", 0.35f); break;
				    case 2: _playClip("lamp_desk_on_03",       0.35f); RalnoTec.instance.sound.stopClip("stove_pellet_turn_on_01"); _playClip("rusty_iron_knob_turn_single_10",0.35f); break;
				    case 3: this._wumboziHorses.animate("Horses Handle Glow"); this.animCount = -1; break;
				}
			break;
			
			case "Ha_intro":
			case "Ha_intro_Flap":
				// Counts 1 and 2 are silent beats; count 6 sets speed 1 and moves to the angry
				// look with the horses leaning.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 1: break;
				    case 2: break;
				    case 3: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); break;
				    case 4: _playClip("pinball_flipper08", 0.35f); break;
				    case 5: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); _playClip("knock", 0.1f); break;
				    case 6: this.animCount = -1; this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Angry Look"); this._wumboziHorses.animate("Horses Lean"); break;
				}
			break;
			
			case "You might as well":
			case "You might as well_Flap":
				// Count 5 is a silent beat; count 6 moves to the angry look with the horses
				// glitching.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 1: _playClip("metal_squeak_small_08", 0.35f); break;
				    case 2: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); _playClip("knock", 1f); break;
				    case 3: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 4: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); break;	
				    case 5: break;
				    case 6: this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Angry Look"); this._wumboziHorses.animate("Horses Glitch"); this.animCount = -1; break;
				}
			break;
			
			case "In that case":
			case "In that case_147":
			case "In that case_147_VO":
			case "In that case_Flap":
				// The second firing (count 1) swaps both friends onto their prop clips in the
				// middle of the machine line; count 7 returns to the happy look.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 1: 
						_playClip("magical_sweep_14", 0.35f); 
						this._patrick.doDelete = true;
						this._patrick					= this._mg2.addElement<AnimatedElement>(new AnimatedElement("asset", patStory, 			"scaleX", -0.75f, "scaleY", 0.75f, 	"x", -3.15f, 	"y", 1.37f, 	"z", -1.5f));
						this._patrick.sortingLayerName = "Midground 2";
						tempShadow						= this._patrick.addElement<Element>(new Element("asset", "Shadow_Story", 	"x", -0.05f, 	"y", 2.15f, 	"z", -1.4f));
						tempShadow.sortingLayerName = "Midground 3";
						tempShadow						= null;
						this._patrick.speed				= 1f;
						this._patrick.animate("TAKING OUT THE PLAYLIST DECK_UPDATED");
						
						this._spongeBob.doDelete = true;
						this._spongeBob					= this._mg3.addElement<AnimatedElement>(new AnimatedElement("asset", sbStory,   			"scaleX", 0.75f, "scaleY", 0.75f,  	"x", 3.44f, 	"y", 1.05f, 	"z", -0.5f));
						this._spongeBob.sortingLayerName = "Midground 3";
						tempShadow						= this._spongeBob.addElement<Element>(new Element("asset", "Shadow_Story",  	"y", 2.58f, "z", 0f, "scaleX", 0.8f));
						tempShadow.sortingLayerName = "Midground 4";
						tempShadow						= null;
						this._spongeBob.speed			= 1f;
						this._spongeBob.animate("BOOK LANDING IN HIS HAND");
					break;
				    case 2: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); break;
				    case 3: _playClip("metal_squeak_small_08", 0.35f); break;
				    case 4: _playClip("spongebob_wumboware_12_lightbulb1", 0.35f); _playClip("spongebob_wumboware_12_lightbulb2", 0.35f); break;
				    case 5: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 6: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); break;
				    case 7: this.animCount = -1; this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Happy Look"); this._wumboziHorses.animate("Horses Poke"); break;
				}
			break;
		   
			case "Interrupt":
			case "Interrupt_Flap":
				// Seven cue firings, then count 7 returns to the angry look with idle horses.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 1: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 2: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 3: _playClip("pinball_bumper01",            0.35f); _playClip("pinball_flipper03", 0.35f); break;
				    case 4: _playClip("metal_squeak_small_02",       0.35f); _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 5: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 6: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 7: this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Angry Look"); this._wumboziHorses.animate("Horses Idle"); this.animCount = -1; break;
				}
			break;
			
		   
			case "The only way":
			case "The only way_Flap":
				// Counts 6 and 7 are silent beats before the angry look on count 8.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 1: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 2: _playClip("pinball_bumper01",            0.35f); _playClip("pinball_flipper03", 0.35f); break;
				    case 3: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 4: _playClip("metal_squeak_small_08",       0.35f); break;
				    case 5: _playClip("metal_squeak_small_02",       0.35f); break;
				    case 6: break;
				    case 7: break;
				    case 8: this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Angry Look"); this._wumboziHorses.animate("Horses Idle"); this.animCount = -1; break;
				}
			break;
			
			case "You may have defeated":
			case "You may have defeated_Flap":
				// Five squeak or knob cues, then count 5 moves to the angry look with the horses
				// leaning.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 1: _playClip("metal_squeak_small_08", 0.35f); break;
				    case 2: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 3: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 4: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 5: this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Angry Look"); this._wumboziHorses.animate("Horses Lean"); this.animCount = -1; break;
				}
			break;
			
			case "Let's have fun":
			case "Let's have fun_Flap":
				// Three cues, and the fourth firing also moves to the happy look with the horses
				// glowing.
				this.animCount++;
				switch (this.animCount) {
				    case 0: _playClip("rusty_iron_knob_turn_single_10", 0.35f); break;
				    case 1: _playClip("pinball_flipper08", 0.35f); break;
				    case 2: _playClip("metal_squeak_small_02", 0.35f); break;
				    case 3: _playClip("pinball_bumper01", 0.35f); _playClip("pinball_flipper03", 0.35f); this._wMachine.speed = 1f; this._wMachine.animate("Machine Idle Happy Look"); this._wumboziHorses.animate("Horses Handle Glow"); this.animCount = -1; break;
				}
			break;
    	}
    }
	
	public void OnAnimationButton() {
	}
    
    /* PRIVATE */
    
    private void PlayNextClip (params object[] pParams) {
    	this._playClip(pParams[0].ToString());
    }
    
	private void DoWumboziShake (params object[] pParams) {
        if (this._shakes++ >= (int)pParams[2]) {
            this._tween.tween(this._wMachine.pos, (float)pParams[0] / 2f, WMTweener.tweenDict("x", this._wMachine.pos.x), false, "", 0f, "shake");
            this._shakes = 0;
            this.tiltDir = 1;
        } else {
            this._tween.tween(this._wMachine.pos, (float)pParams[0], WMTweener.tweenDict("x", this._wMachine.pos.x + this.tiltDir * (float)pParams[1]), true, "", 0f, "shake").onComplete(this.DoWumboziShake, pParams);
            this.tiltDir *= -1;
        }
    }
    
    private void DoHorseShake (params object[] pParams) {
        if (this._horseShakes++ >= (int)pParams[2]) {
            this._tween.tween(this._wumboziHorses.pos, (float)pParams[0] / 2f, WMTweener.tweenDict("x", this._wumboziHorses.pos.x), false, "", 0f, "shake");
            this._horseShakes = 0;
            this.horseTiltDir = 1;
        } else {
            this._tween.tween(this._wumboziHorses.pos, (float)pParams[0], WMTweener.tweenDict("x", this._wumboziHorses.pos.x + this.horseTiltDir * (float)pParams[1]), true, "", 0f, "horseshake").onComplete(this.DoHorseShake, pParams);
            this.horseTiltDir *= -1;
        }
    }
    
    private void _playClip (string pId, float pVolume = 1, WMSoundClip.SoundOverDelegate pComplete = null) {
    	// Plays pId at pVolume through the shared sound manager and attaches pComplete to the end
    	// of the clip. With _playSounds false the call does nothing, so completion-driven steps
    	// stop after a skip; the direct sound.playClip calls in OnAnimationEventWumbozi do not
    	// pass through this check.
    	if (this._playSounds) {
			WMSoundClip sound = RalnoTec.instance.sound.playClip(pId, pVolume, true, false, false, 1f);
    		if (pComplete != null) sound.onComplete(pComplete);
    	} 
    }
    
    protected override void _onOpenComplete (params object[]pParams) {
    
    	// Advances the tutorial when the matching cutscene opens: FTUE01 with Story1 goes to
    	// FTUE02, FTUE07 with Story2 to FTUE08, FTUE13 with Story3A to FTUE14. Any other pairing
    	// leaves it unchanged, and the base handler runs afterwards.
    	TutorialState tutorialState = SaveManager.instance.saveData.tutorialData.tutorialState;
    	switch(tutorialState) {
			case TutorialState.FTUE01:
				if (this._storyState.Equals(StoryState.Story1)) {
					SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE02);
				}
				break;
				
			case TutorialState.FTUE07:
				if (this._storyState.Equals(StoryState.Story2)) {
					SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE08);
				}
				break;
				
			case TutorialState.FTUE13:
				if (this._storyState.Equals(StoryState.Story3A)) {
					SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE14);
				}
				break;
		}
    	
    	base._onOpenComplete(pParams);
    }
	
	// Inputs
	protected override void _onEventInput (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		// Input counts only while this screen is on top and OPEN. A mouse press inside
		// _switchRect, converted to world space at the root's z, primes the switch; a later
		// release with a rightward swipe activates it. The mouse branch waits until the switch
		// button exists and is not flagged and _kSwitch has been created. Escape pressed down
		// closes the cutscene as skip would, without the analytics log.
		if (!this._isOnTop) return;
		Vector3 pos;
		switch(this._state) {
			case SCREEN_STATE.OPEN:
				switch (pInput) {
					case INPUT_TYPE.INPUT_MOUSE:
						if (this._switchButton != null && !this._switchButton.doDelete && this._kSwitch != null) {
							if (pPhase.Equals(INPUT_PHASE.DOWN)) {
								pos = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, this._rootTransform.position.z);
								if (this._switchRect.containsVector3(pos)){
									this._wasPrimed 					= true;
								}
							} else if (pPhase.Equals(INPUT_PHASE.UP) && this._wasPrimed && pPointer.swipe.Equals(POINTER_SWIPE.RIGHT)) {
								this._onButtonActivate(null);
								this._wasPrimed 						= false;
							}
						}
					break;
					
					case INPUT_TYPE.INPUT_ESCAPE:
						if (pPhase.Equals(INPUT_PHASE.DOWN)) {
							this._onButtonSkip(null);
						}
					break;
				}
			break;
		}
	}
}
