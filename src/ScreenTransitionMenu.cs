/// <summary>
/// Is a loading overlay shown between screens. Opening fades a "transition" asset to full alpha
/// over 0.3 seconds and shows a spinner. When the open completes, it asks the flow to close all
/// transition menus, sets its state to OPEN and dispatches the flow event that matches
/// destinationId. It remains until the "event_close_transition_menu" event sets its state to CLOSE.
/// Closing hides the spinner and fades the asset out over 0.3 seconds before _onCloseComplete runs.
/// </summary>
public class ScreenTransitionMenu : ScreenTransition
{
	// ElementModifiers
	
	// CommandGroups
	
	// Core
	private Element _transition;
	// Instances
	private LoadSpinner _loadSpinner;
	// Animations
	// TextFields
	// Buttons
	// Protected
	// Private
	private string _destinationId = string.Empty;

	// PROPERTIES

	// CONSTRUCTOR

	public ScreenTransitionMenu(string pId, params object[] pParams) : base(pId, pParams)
	{
	}
	protected override void _init(WMDictionary<string, object> pDict)
	{
		// destinationId is optional. Without it the field stays empty, no case in _onOpenComplete
		// matches, and no destination flow is dispatched.
		if(pDict.ContainsKey("destinationId"))
		{
			_destinationId = pDict["destinationId"].ToString();
		}

		base._init(pDict);
	}
	
	// DISPOSE
	
	public override void dispose()
	{
		_transition = null;
		_loadSpinner = null;
		_destinationId = null;

		base.dispose();
	}
	
	// BUILD
	
	protected override void _buildScreen()
	{
		base._buildScreen();

		// Both scales grow in proportion to ConstantsApp.ratio. When the ratio equals 1.77777778,
		// they come out to exactly 0.75 and 0.49949217.
		_transition = ((Element)this).addElement<Element>
			( new Element
				( "asset","transition",
					"scaleX", 0.75f * ConstantsApp.ratio / 1.77777778f,
					"scaleY", 0.49949217f * ConstantsApp.ratio / 1.77777778f
					
				)
			);
	
		_transition.sortingLayerName = "Transition";
		// The asset starts invisible so that _startTransitionIn can fade it from 0 to 1.
		_transition.alpha = 0;
		
		_loadSpinner = new LoadSpinner
		( _tween,
			"id", "LoadSpinner",
			"z", - 0.1f
		);

		_loadSpinner.sortingLayerName = "Transition";

		this.addElement<LoadSpinner>(_loadSpinner);
	}
	
	// TRANSITIONS
	protected override void _startTransitionIn(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
	{
		// The caller's completion callback runs when the 0.3 second fade finishes, not when the
		// spinner appears.
		_tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha",1), true).onComplete(pFunction, pParams);

		_loadSpinner.show();
	}
	
	protected override void _onOpenComplete(params object[] pParams)
	{
	    // The close-all event is dispatched before the state becomes OPEN and before the
	    // destination event.
	    Main.dispatchFlowEvent("flow_transition_menu_close_all");

		_setState(SCREEN_STATE.OPEN);

		switch(_destinationId)
		{
			case "screen_collection":
				Main.dispatchFlowEvent("flow_open_collection");
				break;

			case "screen_pl_main":
			case "screen_pl_playlist":
			case "screen_pl_allstar":
				// The three playlist destinations share one flow event, which receives both the
				// destination and this screen's id as the departure.
				Main.dispatchFlowEvent("flow_open_playlist", "destinationId", _destinationId, "departureId", _id);
				break;
			
			case "screen_iap":
				Main.dispatchFlowEvent("flow_open_iap");
				break;

			case "screen_splash":
				Main.dispatchFlowEvent("flow_open_splash");
				break;
		}
	}

	// VCALLBACKS

	// CALLBACKS
	protected override void _addEventListeners()
	{
		base._addEventListeners();

		RalnoTec.instance.dispatcher.addEventListener("event_close_transition_menu", _doTransitionOut);
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();

		RalnoTec.instance.dispatcher.removeEventListener("event_close_transition_menu", _doTransitionOut);
	}

	private void _doTransitionOut(WMEvent pEvent)
	{
		// Repeated close events set CLOSE only once, because the state is already CLOSE after the
		// first event.
		if(!_state.Equals(SCREEN_STATE.CLOSE) )
		{
			_setState(SCREEN_STATE.CLOSE);
		}
	}
	
	

	// METHODS
	
	protected override void _closeScreen()
	{
		_loadSpinner.hide();

		// The 0.3 second fade-out takes _onCloseComplete as its completion callback.
		_tween.tween(_transition.renderable, 0.3f, WMTweener.tweenDict("alpha",0), true).onComplete(_onCloseComplete);
	}
	
	protected override void _startTransitionOut()
	{
	}




}
