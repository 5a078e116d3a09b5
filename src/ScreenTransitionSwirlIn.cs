/// <summary>
/// Plays the swirl that leads into a game. The build step adds a swirl sprite and four animated
/// layers to the tray, all hidden. The transition in fades the swirl in and spins it, shows the
/// characters and magic rays, and plays notifications, a voice clip and music chosen from saved
/// story data. When the "Start-New SB Pat In" clip completes, the exit starts: the flow is told to
/// enter games, every layer is turned off, and the transition completes after the swirl fades out.
/// Open and close completion each advance certain tutorial steps.
/// </summary>
public class ScreenTransitionSwirlIn : ScreenTransition
{
	// Elements
	private AnimatedElement _animationSAndP;
	private AnimatedElement _animationMagic;
	private AnimatedElement _animationGlow;
	private AnimatedElement _animationLightning;
	private Element _swirl;

	// Labels
	
	// Protected
	// Private
	private string _departureId = "screen_batch_select";

	// PROPERTIES

	// CONSTRUCTOR

	public ScreenTransitionSwirlIn(string pId, params object[] pParams) : base(pId, pParams)
	{
	}
	protected override void _init(WMDictionary<string, object> pDict)
	{
		if(pDict.ContainsKey("departureId"))
		{
			_departureId = pDict["departureId"].ToString();
		}
		
		base._init(pDict);
	}
	
	// DISPOSE
	
	public override void dispose()
	{
		_animationMagic = null;
		_animationSAndP = null;
		_animationGlow = null;
		_animationLightning = null;
		_swirl = null;
		_departureId = null;
		
		base.dispose();
	}
	
	// BUILD
	
	protected override void _buildScreen()
	{
		base._buildScreen();
		
		_swirl = _tray.addElement<Element>
			( new Element
				( "asset","transition-swirl",
					"y", -0.65f,
					"z", - 3,
					"scale", 2
				)
			);
		_swirl.setActive(false);

		
		_animationSAndP = _tray.addElement<AnimatedElement>
			( new AnimatedElement
				( "asset", "WumboSwirl",
					"y", -0.65f,
					"z", - 3.1f,
					"scale", 1.0f
				)
			);
		// Only this layer has a completion delegate, so the end of its clip is what starts the
		// exit.
		_animationSAndP.addCompleteDelegate(onAnimationEventSAndP);
		_animationSAndP.setActive(false);

		_animationMagic = _tray.addElement<AnimatedElement>
			( new AnimatedElement
				( "asset", "WumboSwirl",
					"y", -0.65f,
					"z", - 3.2f,
					"scale", 1.0f
				)
			);
		_animationMagic.setActive(false);

		_animationGlow = _tray.addElement<AnimatedElement>
			( new AnimatedElement
				( "asset", "WumboSwirl",
					"y", -0.65f,
					"z", - 3f
					
				)
			);
		_animationGlow.setActive(false);

		_animationLightning = _tray.addElement<AnimatedElement>
			( new AnimatedElement
				( "asset", "WumboSwirl",
					"y", -0.65f,
					"z", - 3.3f
					
				)
			);
		_animationLightning.setActive(false);

		_swirl.sortingLayerName = "Midground 3";
		_animationSAndP.sortingLayerName = "Midground 2";
		_animationMagic.sortingLayerName = "Midground 2";
		_animationGlow.sortingLayerName = "Midground 1";
	}
	public void onAnimationEventSAndP()
	{
		// Clips with any other name are ignored, so the exit waits for the "Start-New SB Pat In"
		// clip to finish.
		switch(_animationSAndP.currentClip)
		{
			case "Start-New SB Pat In":
				_startTransitionOut();
			break;
		}
	}

	// VCALLBACKS

	// CALLBACKS

	// METHODS
	private void _showNotifications()
	{
		// This does nothing unless the game state is Wumbozi. Story4 shows a notification and
		// plays a clip. Story5 plays a clip, and adds the score notification only while some
		// non-IAP content is still locked.
		if(SaveManager.instance.saveData.gameData.isGameStateWumbozi())
		{
			if(SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4))
			{
				NotificationManager.instance.showNotification("notification.Story4", 7);
				RalnoTec.instance.sound.playClip("WB_193_EN");
				
			}
			else if(SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5)
					&& SaveManager.instance.saveData.cardDatabase.isEverythingNonIAPUnlocked)
			{
				RalnoTec.instance.sound.playClip("WB_001_EN");
				
			}
			else if(SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5)
				    && !SaveManager.instance.saveData.cardDatabase.isEverythingNonIAPUnlocked)
			{
				RalnoTec.instance.sound.playClip("WB_001_EN");
				NotificationManager.instance.showNotification("notification.scoreCriteria.1", 6.5f, 0, new object[]{ConstantsApp.awardThreshold});
				
			}
			else
			{
				NotificationManager.instance.showNotification("notification.scoreCriteria", 6.5f, 0, new object[]{ConstantsApp.awardThreshold});
				// Each award threshold maps to one voice clip, with a fallback for any other
				// value. For example, a threshold of 500 plays "WB_171_EN", and 400 falls back to
				// "WB_167_EN".
				if(ConstantsApp.awardThreshold == 300)
				{
					RalnoTec.instance.sound.playClip("WB_170_EN");
				}
				else if(ConstantsApp.awardThreshold == 500)
				{
					RalnoTec.instance.sound.playClip("WB_171_EN");
				}
				else if(ConstantsApp.awardThreshold == 700)
				{
					RalnoTec.instance.sound.playClip("WB_172_EN");
				}
				else{
					RalnoTec.instance.sound.playClip("WB_167_EN");
				}
			}
		}
	}

	private void _turnOnSwirl(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
	{
		_swirl.setActive(true);
		
		// Alpha is reset to 0 so the fade starts from invisible every time the transition runs.
		_swirl.renderable.alpha = 0;
		
		// The caller's callback fires after the 0.5 second fade. The 4 second spin keeps running
		// afterward.
		_tween.tween(_swirl.renderable,0.5f, WMTweener.tweenDict("alpha",1), true, string.Empty, 0f, "alpha").onComplete(pFunction);
		_tween.tween(_swirl.renderable,4f, WMTweener.tweenDict("rotationZ",-540f), true, string.Empty, 0f, "rot");
	}
	
	private void _turnOffSwirl()
	{
		_tween.tween(_swirl.renderable,0.5f, WMTweener.tweenDict("alpha",0), true, string.Empty, 1f, "alpha").onComplete(_completeTurnOffSwirl);
		
		// Notifications raised by _showNotifications are hidden when the swirl starts to fade out.
		NotificationManager.instance.hideNotifications();
	}
	
	private void _completeTurnOffSwirl(params object[] pParams)
	{
		_swirl.setActive(false);
		
		// The transition completes only after the fade-out tween finishes, not when
		// _startTransitionOut returns.
		_completeTransition();
	}
	
	private void _turnOnCharacters()
	{
		_animationSAndP.setActive(true);
		_animationGlow.setActive(true);
		_animationLightning.setActive(true);

		_showNotifications();
		
		RalnoTec.instance.sound.playMusic("sbmg_fallintogameplayv1", 1f, false);
		
		_animationSAndP.animate("Start-New SB Pat In", 0, 0);
		_animationGlow.animate("Start-Glow At End", 0, 0);
	}
	
	private void _turnOffCharacters()
	{
		_animationSAndP.setActive(false);
		_animationGlow.setActive(false);
		_animationLightning.setActive(false);
	}
	
	private void _turnOnMagic(params object[] pParams)
	{
		_animationMagic.setActive(true);
		
		_animationMagic.animate("Start-Magic Rays", 0, 0);
	}
	
	private void _turnOffMagic(params object[] pParams)
	{
		_animationMagic.setActive(false);
	}
	
	// TRANSITIONS
	protected override void _startTransitionIn(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
	{
		_turnOnSwirl(pFunction, pParams);
		// The swirl tween starts first, so the base callback is tied to the swirl fade rather than
		// to the character animations.
		_turnOnCharacters();
		_turnOnMagic();
	}
	
	protected override void _startTransitionOut()
	{
		// The flow event is dispatched before any layer is hidden, so the next screen is requested
		// while the swirl is still visible.
		Main.dispatchFlowEvent("flow_enter_games", "departureId", _departureId);
		
		_turnOffSwirl();
		_turnOffCharacters();
		_turnOffMagic();
	}
	
	protected override void _onOpenComplete(params object[] pParams)
	{
		// Opening moves FTUE03, FTUE09 and FTUE15 forward one step. Closing then moves FTUE04,
		// FTUE10 and FTUE16 forward one step. For example, one full run takes FTUE03 to FTUE05,
		// and any other tutorial state is left as it is.
		switch(SaveManager.instance.saveData.tutorialData.tutorialState)
		{
			case TutorialState.FTUE03:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE04);
				break;
			}
			
			case TutorialState.FTUE09:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE10);
				break;
			}
			
			case TutorialState.FTUE15:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE16);
				break;
			}
		}
		
		base._onOpenComplete(pParams);
	}
	
	protected override void _onCloseComplete(params object[] pParams)
	{
		switch(SaveManager.instance.saveData.tutorialData.tutorialState)
		{
			case TutorialState.FTUE04:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE05);
				break;
			}
			
			case TutorialState.FTUE10:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE11);
				break;
			}
			
			case TutorialState.FTUE16:
			{
				SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE17);
				break;
			}
		}
		
		base._onCloseComplete(pParams);
	}
}
