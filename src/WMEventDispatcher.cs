using System;
using System.Collections.Generic;

/// <summary>
/// Routes events by type to the listeners added for that type. Each type keeps a WMEventTracker,
/// whose multicast delegate is invoked as a snapshot, so listeners may add or remove listeners
/// while an event is being dispatched.
/// </summary>
public class WMEventDispatcher
{
	public delegate void EventDelegate(WMEvent e);

	private Dictionary<string, WMEventTracker> _trackers;

	public WMEventDispatcher()
	{
		_trackers = new Dictionary<string, WMEventTracker>();
	}

	public void addEventListener(string pType, EventDelegate pListener)
	{
		WMEventTracker tracker;
		if (!_trackers.TryGetValue(pType, out tracker))
		{
			tracker = new WMEventTracker();
			_trackers.Add(pType, tracker);
		}
		tracker.addEventListener(pListener);
	}

	// Delegates compare by target and method, so a new delegate for the same method removes it.
	public void removeEventListener(string pType, EventDelegate pListener)
	{
		WMEventTracker tracker;
		if (!_trackers.TryGetValue(pType, out tracker)) return;
		tracker.removeEventListener(pListener);
		if (tracker.isEmpty())
		{
			tracker.dispose();
			_trackers.Remove(pType);
		}
	}

	public void dispatchEvent(WMEvent pEvent)
	{
		WMEventTracker tracker;
		if (_trackers.TryGetValue(pEvent.type, out tracker)) tracker.dispatchEvent(pEvent);
	}
}
