using UnityEngine;

/// <summary>
/// One on-screen keyboard at a time. While it is open its live text is read with getRealTimeInput;
/// once it is confirmed, cancelled or closed, update keeps its last text as the final input and
/// raises updateText so a screen can show it.
/// </summary>
public class WMMobileKeyboardInput
{
	private static WMMobileKeyboardInput _instance;
	
	private TouchScreenKeyboard _keyboard;
	private string _finalInput = string.Empty;
	private bool _finished = true;
	private bool _updateText;
	
	public static WMMobileKeyboardInput instance
	{
		get
		{
			if (_instance == null)
				_instance = new WMMobileKeyboardInput();
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Set when a final input is ready to show; the reader clears it.
	/// </summary>
	public bool updateText
	{
		get { return _updateText; }
		set { _updateText = value; }
	}
	
	public void open( string pText, TouchScreenKeyboardType pType, bool pAutocorrection, bool pMultiline, bool pSecure, bool pAlert, string pPlaceholder )
	{
		_keyboard = TouchScreenKeyboard.Open( pText, pType, pAutocorrection, pMultiline, pSecure, pAlert, pPlaceholder );
		_finished = false;
	}
	
	public bool isOpen()
	{
		return _keyboard != null && _keyboard.active && !_keyboard.done;
	}
	
	public bool isActive()
	{
		return _keyboard != null && _keyboard.active;
	}
	
	public bool isDone()
	{
		return _keyboard != null && _keyboard.done;
	}
	
	public bool isAccepted()
	{
		return _keyboard != null && _keyboard.done && !_keyboard.wasCanceled;
	}
	
	public string getRealTimeInput()
	{
		return (_keyboard != null) ? _keyboard.text : _finalInput;
	}
	
	public string getFinalInput()
	{
		return _finalInput;
	}
	
	/// <summary>
	/// Replaces the text: the live text while the keyboard is open, else the final input.
	/// </summary>
	public void setText( string pText )
	{
		if (isOpen())
		{
			_keyboard.text = pText;
		}
		else
		{
			_finalInput = pText;
			_updateText = true;
		}
	}
	
	public void close()
	{
		if (_keyboard == null) return;
		
		_keyboard.active = false;
		_finish();
	}
	
	public void update( float dt )
	{
		if (_keyboard != null && !isOpen()) _finish();
	}
	
	// A cancelled keyboard keeps the previous final input.
	private void _finish()
	{
		if (_finished) return;
		
		_finished = true;
		if (!_keyboard.wasCanceled) _finalInput = _keyboard.text;
		_updateText = true;
	}
}
