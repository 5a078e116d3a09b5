// Stand-in for the Unity engine (UnityEngine.Input, KeyCode, TouchScreenKeyboard, TouchScreenKeyboardType): not Unity's code; written for this project so it runs without Unity.
//
// Everything here is set by the host between frames (EnginePlayer.runFrame):
//   Input.setMouse(float x, float y, bool down)  pointer in screen pixels (0,0 bottom left); button 0 pressed or not
//   Input.setKey(KeyCode key, bool down)         a key pressed or released
//   Input.acceleration = new Vector3(x, y, z)    the accelerometer (default (0,0,-1): a phone lying flat)
//   TouchScreenKeyboard.hostType(string text)    fills the last opened on-screen keyboard and confirms it
//   TouchScreenKeyboard.current                  that keyboard (null when none was opened)
// GetMouseButtonDown/Up and GetKeyDown/Up are true for exactly one frame, as in Unity. No axis is ever moved (GetAxisRaw is 0).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		private static readonly bool[] _button = new bool[3], _buttonDown = new bool[3], _buttonUp = new bool[3];
		private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; }

		public static bool GetMouseButtonDown(int button) { return _buttonDown[button]; }
		public static bool GetMouseButtonUp(int button) { return _buttonUp[button]; }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }
		public static float GetAxisRaw(string axisName) { return 0f; }

		public static void setMouse(float x, float y, bool down)
		{
			mousePosition = new Vector3(x, y, 0f);
			if (down && !_button[0]) _buttonDown[0] = true;
			if (!down && _button[0]) _buttonUp[0] = true;
			_button[0] = down;
		}
		public static void setKey(KeyCode key, bool down)
		{
			if (down && _keys.Add(key)) _keysDown.Add(key);
			if (!down && _keys.Remove(key)) _keysUp.Add(key);
		}

		internal static void endFrame()
		{
			for (int i = 0; i < 3; i++) _buttonDown[i] = _buttonUp[i] = false;
			_keysDown.Clear();
			_keysUp.Clear();
		}
	}

	public enum TouchScreenKeyboardType { Default = 0 }

	// The on-screen keyboard: the host types into the last opened one with hostType.
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard current;

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		private TouchScreenKeyboard(string text) { this.text = text ?? ""; active = true; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert,
			string textPlaceholder)
		{
			return current = new TouchScreenKeyboard(text);
		}

		public static void hostType(string text)
		{
			if (current == null) return;
			current.text = text;
			current.done = true;
			current.active = false;
		}
	}
}
