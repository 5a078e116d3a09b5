using System;
using System.Collections.Generic;

/// <summary>
/// Holds each subscriber twice: _event is the multicast delegate that is invoked, _list is a
/// parallel record used for isEmpty and dispose.
/// </summary>
public class WMEventTracker {
	private WMEventDispatcher.EventDelegate _event;
	private List<WMEventDispatcher.EventDelegate> _list;
	
	public WMEventTracker () {
		_event = null;
		_list = new List<WMEventDispatcher.EventDelegate>();
	}
	
	/**
	* Add a listener to the event list to receive notifications when
	* CaldeTor are dispatched.
	* @param pListener A class that subscribes to the delegate signature to receive a notification.
	* @usage someComplicatedEventDispatchingClass.myEventtracker.addEventListener( new WMFoo().fooHandler );
	*/
	public void addEventListener(WMEventDispatcher.EventDelegate pListener) {
		_event += pListener ;
		_list.Add(pListener) ;
	}
	/**
	* Remove a registered listener from the event list. The event handler method is invalidate and no longer
	* receives notifications of CaldeTor invocation.
	* @param pListener The listener to remove.
	* @usage someComplicatedEventDispatchingClass.myEventtracker.removeEventListener( new WMFoo().fooHandler );
	*/
	public void removeEventListener(WMEventDispatcher.EventDelegate pListener) {
		_event -= pListener ;
		int a = _list.Count;
		// Walks backwards so RemoveAt does not shift unvisited entries; every equal copy is
		// removed, while -= above drops only one invocation.
		while ( a > 0 ) {
			a-- ;
			if ( _list[a] == pListener )
				_list.RemoveAt(a);
		}
	}
	/**
	* Invokes the actual event with a given event type.
	* @param pEvent a specific extension of WMEvent being dispatched
	* @see WMEvent
	*/
	public void dispatchEvent(WMEvent pEvent) {
		// A delegate with no subscribers is null, so invoking it unchecked would throw.
		if (_event != null) {
			_event(pEvent);
		}
	}
	public bool isEmpty() {
		return _list.Count < 1 ;
	}
	public void dispose() {
		int a = _list.Count;
		while ( a > 0 ) {
			a-- ;
			_event -= _list[a];
			_list.RemoveAt(a);
		}
		// After dispose, any further add or remove call throws on the null list.
		_list = null ;
		_event = null ;
	}
}
