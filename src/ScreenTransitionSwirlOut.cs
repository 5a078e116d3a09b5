/// <summary>
/// Plays the swirl that leads out of a game. It mirrors the swirl-in screen: hidden layers built on
/// the tray, a swirl that fades in and spins the other way, character and magic-ray clips, and a
/// sound clip. When the "End-New SB Pat Out" clip completes, it picks the next flow from
/// destinationId. The game-over flow depends on the saved game state, and "screen_cutscene" maps to
/// the cutscene-or-batch flow. It then hides the layers and completes the transition after the
/// swirl fades out. Unlike the swirl-in screen, it shows no notifications and changes no tutorial
/// steps.
/// </summary>
public class ScreenTransitionSwirlOut : ScreenTransition
{
	// Elements
	private AnimatedElement _animationSAndP;
	private AnimatedElement _animationMagic;
	private AnimatedElement _animationGlow;
	private Element _swirl;

	// Labels
	
	// Protected
	// Private
	private string _destinationId = "screen_gameover";

	// PROPERTIES

	// CONSTRUCTOR

	public ScreenTransitionSwirlOut(string pId, params object[] pParams) : base(pId, pParams)
	{
	}
	protected override void _init(WMDictionary<string, object> pDict)
	{
		if(pDict.ContainsKey("destinationId"))
		{
			_destinationId = pDict["destinationId"].ToString();
		}
		
		base._init(pDict);
	}
	
	// DISPOSE
	
	public override void dispose()
	{
		_animationMagic = null;
		_animationSAndP = null;
		_animationGlow = null;
		_swirl = null;
		_destinationId = null;
		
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
		// This is the only layer with a completion delegate, so the end of its clip starts the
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
		
		
		// This layer order differs from the swirl-in screen: here the glow sits above the
		// characters and the magic rays.
		_swirl.sortingLayerName = "Midground 3";
		_animationGlow.sortingLayerName = "Midground 2";
		_animationSAndP.sortingLayerName = "Midground 1";
		_animationMagic.sortingLayerName = "Midground 1";
	}
	public void onAnimationEventSAndP()
	{
		switch(_animationSAndP.currentClip)
		{
		// Clips with any other name are ignored.
		case "End-New SB Pat Out":
			_startTransitionOut();
			break;
		}
	}
	
	// VCALLBACKS
	
	// CALLBACKS
	
	// METHODS
	
	private void _turnOnSwirl(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
	{
		_swirl.setActive(true);
		
		_swirl.renderable.alpha = 0;
		
		_tween.tween(_swirl.renderable,0.5f, WMTweener.tweenDict("alpha",1), true, string.Empty, 0f, "alpha").onComplete(pFunction);
		// The spin goes to +540, the opposite sign of the swirl-in screen's -540.
		_tween.tween(_swirl.renderable,4f, WMTweener.tweenDict("rotationZ",540f), true, string.Empty, 0f, "rot");
	}
	
	private void _turnOffSwirl()
	{
		// The swirl is deactivated and the transition completed only when this fade ends.
		_tween.tween(_swirl.renderable,0.5f, WMTweener.tweenDict("alpha",0), true, string.Empty, 1f, "alpha").onComplete(_completeTurnOffSwirl);
	}
	
	private void _completeTurnOffSwirl(params object[] pParams)
	{
		_swirl.setActive(false);
		
		_completeTransition();
	}
	
	private void _turnOnCharacters()
	{
		_animationSAndP.setActive(true);
		_animationGlow.setActive(true);
		
		RalnoTec.instance.sound.playClip("sbmg_fallintogameplayv2");
		
		_animationSAndP.animate("End-New SB Pat Out", 0, 0);
		// The glow clip is started with only its name, unlike the other clips, which are also
		// given two zero arguments.
		_animationGlow.animate("End-Glow At Beginning");
	}
	
	private void _turnOffCharacters()
	{
		_animationSAndP.setActive(false);
		_animationGlow.setActive(false);
	}
	
	private void _turnOnMagic(params object[] pParams)
	{
		_animationMagic.setActive(true);
		
		_animationMagic.animate("End-Magic Rays", 0, 0);
	}
	
	private void _turnOffMagic(params object[] pParams)
	{
		_animationMagic.setActive(false);
	}
	
	// TRANSITIONS
	protected override void _startTransitionIn(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
	{
		_turnOnSwirl(pFunction, pParams);
		_turnOnCharacters();
		_turnOnMagic();
	}
	
	protected override void _startTransitionOut()
	{
		switch(_destinationId)
		{
			case "screen_gameover":
				
				// A game state that is none of the four listed leaves the destination empty, and
				// the game-over event is still dispatched with that empty value.
				string gameOverDest = string.Empty;
				switch (SaveManager.instance.saveData.gameData.gameState)
				{
					case GameState.Wumbozi:
					case GameState.Debug:
					gameOverDest = "screen_gameover";
						break;
					
					case GameState.Allstar:
						gameOverDest = "screen_gameover_allstar";
						break;
					
					case GameState.Playlist:
						gameOverDest = "screen_gameover_playlist";
						break;
				}
				
				Main.dispatchFlowEvent("flow_open_gameover", "destinationId", gameOverDest);
				break;
			
			case "screen_cutscene":
				
				Main.dispatchFlowEvent("flow_open_cut_or_batch");
				break;
		}
		
		// For a destinationId other than the two cases, no flow event is sent, but the layers are
		// still turned off and the transition still completes.
		_turnOffSwirl();
		_turnOffCharacters();
		_turnOffMagic();
	}
}
