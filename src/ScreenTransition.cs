/*
 * Base for transition screens. _buildScreen creates an empty "Tray" container, opening hands
 * _onOpenComplete to the abstract _startTransitionIn as its callback, and closing completes at
 * once. Open completion and _completeTransition broadcast "event_transition_opened" and
 * "event_transition_closed", each carrying this screen's id, on the shared dispatcher.
 */
using UnityEngine;

public abstract class ScreenTransition : ScreenBase
{
    protected Element _tray = null;

    public ScreenTransition(string pId, params object[] pParams) : base(pId, pParams)
    {
    }

    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
    }

    public override void dispose()
    {
        _tray = null;

        base.dispose ();
    }

    protected override void _buildScreen()
    {
        _tray = addElement(new Element(new object[] {
            "id", "Tray",
        }));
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

    protected override void _openScreen()
    {
        // The subclass decides when to call the callback it is given.
        _startTransitionIn(_onOpenComplete);
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    protected abstract void _startTransitionIn(WMTweenDef.TweenCompleteDelegate pFunction, params object[] pParams);
    protected abstract void _startTransitionOut();

    protected override void _onOpenComplete(params object[] pParams)
    {
        base._onOpenComplete(pParams);

        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_transition_opened", "transitionId", id));
    }

    protected override void _onCloseComplete(params object[] pParams)
    {
        base._onCloseComplete(pParams);
    }

    /// <summary>
    /// Protected so subclasses can signal the end of the transition; it only dispatches the closed
    /// event.
    /// </summary>
    protected void _completeTransition()
    {
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_transition_closed", "transitionId", id));
    }
}
