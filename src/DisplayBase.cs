/*
 * Base for displays that redraw when an EVENT_UPDATE_DISPLAY event names them. A subclass
 * overrides _updateValue to return its key and _refresh to redraw; the listener compares the
 * event's value, as a string, with that key and calls _refresh on a match, unless doLock has
 * paused it.
 */
using UnityEngine;

public class DisplayBase : Element
{
    //messages
    public const string EVENT_UPDATE_DISPLAY = "EVENT_UPDATE_DISPLAY";
    //members
    protected bool _locked;
    protected WMTweener _tween;
    public DisplayBase(System.Collections.Generic.Dictionary<string, object> pDict, WMTweener pTween) : base(new object[] { pDict })
    {
        _locked = false;
        _tween = pTween;
        // This runs a subclass's _refresh override before that subclass's constructor body, so the
        // override cannot rely on fields set there.
        _refresh();
    }

    public override void dispose()
    {
        _tween = null;
        base.dispose();
    }

    protected virtual string _updateValue()
    {
        return string.Empty;
    }

    protected override void _addEventListeners()
    {
        base._addEventListeners();
        RalnoTec.instance.dispatcher.addEventListener(EVENT_UPDATE_DISPLAY, _onEventUpdateDisplay);
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
        RalnoTec.instance.dispatcher.removeEventListener(EVENT_UPDATE_DISPLAY, _onEventUpdateDisplay);
    }

    protected void _onEventUpdateDisplay(WMEvent pEvent)
    {
        if (_locked)
            return;

        if (System.Convert.ToString(pEvent.data["value"]) == this._updateValue())
            _refresh();
    }

    protected virtual void _refresh()
    {

    }

    public void doLock()
    {
        _locked = true;
    }

    public void doUnlock()
    {
        _locked = false;
    }
}
