using UnityEngine;


/// <summary>
/// Process-wide access point holding the input, event, weight, asset and sound managers; each is
/// created once in the constructor and exposed read-only.
/// </summary>
public class RalnoTec : WMData
{
	
	// The static 'instance' property of the RalnoTec class
	// is a common entry point through which to access the RalnoTec API.
	//
	private static RalnoTec _instance;
	
	// hide instance members from visibility by wrapping them in properties
	// this maintains the instance as a readonly object
	// 
	private WMWeight 			_weight;
	private WMInput				_input;
	private WMEventDispatcher 	_dispatcher;
	private WMAssetManager		_assets;
	private WMSound				_sound;
	
	//--------------------------------------
	// CONSTRUCTOR
	//--------------------------------------
	
	public RalnoTec() :
		base()
	{
		// ralnotec events
		_input			= new WMInput();
		
		_dispatcher		= new WMEventDispatcher();
		
		// managers
		_weight			= new WMWeight();
		_assets			= new WMAssetManager();
		_sound			= new WMSound();
	}
	
	//--------------------------------------
	// PUBLIC + INTERNAL MANAGERS
	//--------------------------------------
	
	// This approach to creating singletons
	// assumes that all access will come through the
	// RalnoTec class's static property: 'instance'.
	// 
	// Initialization only occurs on the first-access
	// 
	public static RalnoTec instance
	{
		// Lazy creation with no locking, so first access must come from a single thread, normally
		// Unity's main thread.
		get
		{
			// check for an instance..
			// ..if we haven't initialized one,
			// then do it!
			if(_instance == null)
				_instance= new RalnoTec();
			
			// make this available for all
			// requests on the instance property
			return _instance;
		}
	}
	
	public WMWeight weight
	{
		get { return _weight; }
	}
	
	public WMInput input
	{
		get { return _input; }
	}
	
	public WMEventDispatcher dispatcher
	{
		get { return _dispatcher; }
	}
	
	public WMAssetManager assets
	{
		get { return _assets; }
	}
	
    public WMSound sound
    {
        get { return _sound; }
    }
	
	public void log( string pString )
	{
		dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( "event_log", "log", pString ) );
	}
	
	/// <summary>
	/// Only input and sound are ticked here; the other managers get no per-frame update from this
	/// class.
	/// </summary>
	public void update( float dt )
	{
		_input.update( dt );
		
        _sound.update( dt );
	}
	
	/// <summary>
	/// Any change to a value stored through the base data class is broadcast as a display-update
	/// event carrying the changed key.
	/// </summary>
	protected override void _onMutate(string pId)
	{
		dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( "EVENT_UPDATE_DISPLAY", "value", pId ) );
	}
    
}
