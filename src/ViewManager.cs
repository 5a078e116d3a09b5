using UnityEngine;

/// <summary>
/// Holds the two cameras the app draws with: the UI camera for screens and the world camera for
/// gameplay and the hub. Main sets both once the scene's cameras are known.
/// </summary>
public class ViewManager
{
	private static ViewManager _instance;
	
	private WMCamera _uiCamera;
	private WMCamera _worldCamera;
	
	public static ViewManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new ViewManager();
			
			return _instance;
		}
	}
	
	public WMCamera uiCamera
	{
		get { return _uiCamera; }
		set { _uiCamera = value; }
	}
	
	public WMCamera worldCamera
	{
		get { return _worldCamera; }
		set { _worldCamera = value; }
	}
	
	/// <summary>
	/// Applies any change made to either camera's renderable since the last frame.
	/// </summary>
	public void update( float dt )
	{
		if (_uiCamera != null) _uiCamera.update( dt );
		if (_worldCamera != null) _worldCamera.update( dt );
	}
}
