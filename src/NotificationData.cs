using System;

/// <summary>
/// One queued notification: its text, already localized, and the banner width. Kept in the saved
/// game data until the main menu shows it.
/// </summary>
[Serializable]
public class NotificationData
{
	private string _text;
	private float _width;
	
	public string text
	{
		get { return _text; }
		set { _text = value; }
	}
	
	public float width
	{
		get { return _width; }
		set { _width = value; }
	}
}
