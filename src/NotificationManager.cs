using UnityEngine;

/// <summary>
/// Owns the one notification banner. It lives on its own GameObject, so the player loop ticks its
/// tweens every frame; the time is unscaled, so banners still move during a pause.
/// </summary>
public class NotificationManager : MonoBehaviour
{
	private static NotificationManager _instance;
	
	private WMTweener _tweener;
	private Notification _notification;
	
	public static NotificationManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("NotificationManager").AddComponent<NotificationManager>();
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Shows the translation pId (formatted with pFormat) in a banner pWidth wide, after pDelay
	/// seconds.
	/// </summary>
	public void showNotification( string pId, float pWidth, float pDelay = 0f, object[] pFormat = null, bool pUseBox = true )
	{
		_getNotification().show( LanguageManager.instance.get( pId, pFormat ), pWidth, pDelay, pUseBox );
	}
	
	/// <summary>
	/// Shows the queued notifications one after another.
	/// </summary>
	public void showNotifications( NotificationData[] pDatas )
	{
		if (pDatas == null || pDatas.Length == 0) return;
		
		_getNotification().show( pDatas );
	}
	
	public void hideNotifications()
	{
		if (_notification != null) _notification.forceHide();
	}
	
	// Built on first use, once the view size is known.
	private Notification _getNotification()
	{
		if (_notification == null)
		{
			_tweener = new WMTweener();
			_notification = new Notification( _tweener, "id", "Notification" );
		}
		return _notification;
	}
	
	private void Update()
	{
		if (_notification == null) return;
		
		float dt = Time.unscaledDeltaTime;
		_tweener.update( dt );
		_notification.update( dt );
		_notification.render();
	}
}
