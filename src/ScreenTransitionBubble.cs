/*
 * Plays a bubble animation with an In, Out, None state machine that advances each time the "Bubble
 * Transition" clip completes. The first completion broadcasts the opened event and switches to
 * Out, which fires the flow event for the destination given as "destinationId". A later completion
 * while Out sets None and broadcasts the closed event. A randomly chosen localized text line is
 * added to the tray next to the animation.
 */
using UnityEngine;

public class ScreenTransitionBubble : ScreenTransition
{
	private TextElement _text;
	private AnimatedElement _bubbleTransition;
	private string _destinationId = string.Empty;
	private StateTransition _stateTransition;

	public ScreenTransitionBubble(string pId, params object[] pParams) : base(pId, pParams)
	{
	}

	protected override void _init(WMDictionary<string, object> pDict)
	{
		// Without this key, _destinationId stays empty, which _startTransitionOut routes to the
		// cutscene flow.
		if (pDict.ContainsKey("destinationId"))
			_destinationId = pDict["destinationId"].ToString();

        // Only records In; switching to In starts nothing.
        SetStateTransition(StateTransition.In);

		base._init(pDict);
	}

	public override void dispose()
	{
		_text = null;
		_bubbleTransition = null;

		_destinationId = null;

		base.dispose();
	}

	protected override void _buildScreen()
	{
		// Replaces the base _buildScreen instead of calling it and builds its own "Tray".
		_tray = addElement(new Element(new object[]{
			"id", "Tray",
			}));

		_bubbleTransition = _tray.addElement(new AnimatedElement(new object[]{
			"asset", "Story Transition",
			"y", 0F,
			"z", 0F,
			"scale", 1.1F,
			}));

		_bubbleTransition.addCompleteDelegate(OnAnimationEventBubble);

		_bubbleTransition.sortingLayerName = "TimerBar";
        // Hidden until _startTransitionIn makes it visible.
        _bubbleTransition.renderable.visible = false;

		// Adding text to the transition
		fnNum = WMUtils.getRandom(1, 4);
        
        // The random fnNum is appended to the key, selecting which "bubbleTransition.text" entry
        // is shown.
        _text = _tray.addElement(LanguageManager.instance.getLocalizedElement("bubbleTransition.text" + fnNum, 0, 0, -0.02F)) as TextElement;
		_text.pos.x = ConstantsApp.VIEW_W * 2F;
        _text.pos.y = 0.1F;
		_text.setAnchor(TextAnchor.MiddleCenter);

        // 16:9 screens use a text scale of 1.4; all other aspect ratios use 1.2.
        float textScale = (ConstantsApp.aspectRatio == AspectRatio.Aspect16x9) ? 1.4f : 1.2f;
        _text.renderable.scaleX = textScale;
        _text.renderable.scaleY = textScale;

		_text.sortingLayerName = "Transition";
	}
	int fnNum;

	/// <summary>
	/// Reacts only when the current clip is "Bubble Transition". In it sends the opened event and
	/// moves to Out; Out moves to None and sends the closed event; None does nothing.
	/// </summary>
	public void OnAnimationEventBubble()
	{
		switch(_bubbleTransition.currentClip)
		{
		case "Bubble Transition":
			switch(_stateTransition)
			{
			case StateTransition.In:
                    RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_transition_opened", new object[] { "transitionId", id }));
					SetStateTransition(StateTransition.Out);					
				break;
			case StateTransition.Out:
                    SetStateTransition(StateTransition.None);
                    _completeTransition();
				break;
			}
			break;
		}
	}

    /// <summary>
    /// Entering Out immediately calls _startTransitionOut, so the flow event fires at the same
    /// moment the state changes.
    /// </summary>
    private void SetStateTransition(StateTransition pState)
    {
        _stateTransition = pState;

        switch (_stateTransition)
        {
        case StateTransition.In:
            break;
        case StateTransition.Out:
            _startTransitionOut();
            break;
        }
    }

	private enum StateTransition
	{
		None = 0,
		In = 1,
		Out = 2
	}

    /// <summary>
    /// Only marks the screen OPEN; the opened event comes later from OnAnimationEventBubble, not
    /// from the base method.
    /// </summary>
    protected override void _onOpenComplete(params object[] pParams)
    {
        _setState(SCREEN_STATE.OPEN);
    }

	public override void update(float dt)
	{
		base.update (dt);
	}

    protected override void _addEventListeners()
    {
        base._addEventListeners();
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
    }

	protected override void _startTransitionIn(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams)
    {
		_bubbleTransition.renderable.visible = true;
		_bubbleTransition.render();

		_bubbleTransition.animate("Bubble Transition");

		_onOpenComplete();
    }

	/// <summary>
	/// "screen_batch_select" opens the batch select flow; any other value, including the default
	/// empty string, opens the cutscene flow.
	/// </summary>
	protected override void _startTransitionOut()
	{
		switch(_destinationId)
		{
		case "screen_batch_select":
			Main.dispatchFlowEvent("flow_open_batch_select");
			break;
		default:
			Main.dispatchFlowEvent("flow_open_cutscene");
			break;
		}
	}
}
