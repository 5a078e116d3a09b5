using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does what the Unity scene and player did. Builds the scene objects the code finds (content roots,
/// the two cameras, the Main object, the native receiver, the policy page updaters), then runs the engine
/// stand-in's loop, one command a line from standard input (see README.md for the commands).
/// </summary>
public static class Host
{
	static readonly CultureInfo _inv = CultureInfo.InvariantCulture;
	static Camera _uiCamera;
	static Camera _worldCamera;
	static GameObject _uiContent;
	static bool _down;

	public static int Main(string[] pArgs)
	{
		run(Console.In, Console.Out);
		return EnginePlayer.exceptions.Count == 0 ? 0 : 1;
	}

	public static void run(TextReader pInput, TextWriter pOutput)
	{
		buildScene();
		EnginePlayer.runFrame();
		string line;
		while (!EnginePlayer.hasQuit && (line = pInput.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			pOutput.WriteLine("> " + line);
			try { command(line, pOutput); }
			catch (FormatException) { pOutput.WriteLine("? " + line); }
			catch (IndexOutOfRangeException) { pOutput.WriteLine("? " + line); }
		}
		// End of input closes the app, as a player closing it would.
		if (!EnginePlayer.hasQuit) EnginePlayer.quit();
		pOutput.Flush();
	}

	static void buildScene()
	{
		new GameObject("RootContent").tag = "RootContent";
		_uiContent = new GameObject("UIContent");
		_uiContent.tag = "UIContent";
		_uiCamera = makeCamera("UICamera");
		_worldCamera = makeCamera("WorldCamera");

		GameObject main = new GameObject("Main");
		TimeKeeper timeKeeper = main.AddComponent<TimeKeeper>();
		global::Main mainScript = main.AddComponent<global::Main>();
		mainScript.uiCamera = _uiCamera;
		mainScript.worldCamera = _worldCamera;
		mainScript.timeKeeper = timeKeeper;

		new GameObject("WMNativeReceiver").AddComponent<WMNativeReceiver>();

		// The remote refresh address of the policy pages is a setting, empty by default.
		string remote = Environment.GetEnvironmentVariable("POLICY_REMOTE_URL") ?? string.Empty;
		foreach (string page in new string[] { "pp", "eula" })
		{
			foreach (string language in new string[] { "EN", "DE", "NL" })
			{
				PageUpdater updater = new GameObject("PageUpdater " + page + "_" + language).AddComponent<PageUpdater>();
				updater.pageName = page + "_" + language + ".htm";
				updater.remoteURL = remote;
			}
		}
	}

	static Camera makeCamera(string pName)
	{
		Camera camera = new GameObject(pName).AddComponent<Camera>();
		camera.orthographicSize = 3.8f;
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	static float num(string[] pArgs, int pIndex)
	{
		return float.Parse(pArgs[pIndex], _inv);
	}

	static void frames(int pCount)
	{
		for (int i = 0; i < pCount && !EnginePlayer.hasQuit; i++) EnginePlayer.runFrame();
	}

	static void command(string pLine, TextWriter pOutput)
	{
		string[] args = pLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = pLine.Substring(args[0].Length).Trim();
		switch (args[0])
		{
			case "tap":
				Input.setMouse(num(args, 1), num(args, 2), true); frames(1);
				Input.setMouse(num(args, 1), num(args, 2), false); frames(1);
				_down = false;
				break;
			case "down": _down = true; Input.setMouse(num(args, 1), num(args, 2), true); frames(1); break;
			case "move": Input.setMouse(num(args, 1), num(args, 2), _down); frames(1); break;
			case "up": _down = false; Input.setMouse(num(args, 1), num(args, 2), false); frames(1); break;
			case "key":
				if (args[1] != "escape") throw new FormatException();
				Input.setKey(KeyCode.Escape, true); frames(1);
				Input.setKey(KeyCode.Escape, false); frames(1);
				break;
			case "tilt": Input.acceleration = new Vector3(num(args, 1), num(args, 2), num(args, 3)); frames(1); break;
			case "type":
				if (TouchScreenKeyboard.current == null) pOutput.WriteLine("(no keyboard open)");
				else TouchScreenKeyboard.hostType(rest);
				frames(1);
				break;
			case "wait": frames(Math.Max(1, (int)Math.Round(num(args, 1) * 60))); break;
			case "focus": EnginePlayer.sendApplicationFocus(onOff(args)); frames(1); break;
			case "pause": EnginePlayer.sendApplicationPause(onOff(args)); frames(1); break;
			case "open":
				// An address opened from outside, as the phone hands it to the native receiver.
				GameObject.Find("WMNativeReceiver").SendMessage("onOpenURL", rest);
				frames(1);
				break;
			case "native":
				// Any message the phone sends the native receiver: its name, then its argument where it takes one.
				GameObject.Find("WMNativeReceiver").SendMessage(args[1], rest.Substring(args[1].Length).Trim());
				frames(1);
				break;
			case "look": look(pOutput); break;
			case "quit": EnginePlayer.quit(); break;
			default: throw new FormatException();
		}
	}

	static bool onOff(string[] pArgs)
	{
		if (pArgs[1] == "on") return true;
		if (pArgs[1] == "off") return false;
		throw new FormatException();
	}

	/// <summary>
	/// Prints each active object that renders: its name, its text if any, and its rectangle in screen pixels.
	/// </summary>
	static void look(TextWriter pOutput)
	{
		foreach (Renderer renderer in UnityEngine.Object.FindObjectsOfType<Renderer>())
		{
			if (!renderer.enabled || !renderer.gameObject.activeInHierarchy) continue;
			tk2dTextMesh text = renderer.GetComponent<tk2dTextMesh>();
			SpriteRenderer sprite = renderer as SpriteRenderer;
			if (sprite != null && sprite.color.a <= 0) continue;
			if (text != null && text.color.a <= 0) continue;
			Camera camera = isUnder(renderer.transform, _uiContent.transform) ? _uiCamera : _worldCamera;
			Bounds bounds = renderer.bounds;
			Vector3 min = camera.WorldToScreenPoint(bounds.min);
			Vector3 max = camera.WorldToScreenPoint(bounds.max);
			if (max.x <= min.x || max.y <= min.y || max.x < 0 || max.y < 0 || min.x > Screen.width || min.y > Screen.height) continue;
			StringBuilder sb = new StringBuilder(renderer.gameObject.name);
			if (text != null) sb.Append(" \"").Append(text.text).Append('"');
			sb.AppendFormat(_inv, " [{0:0},{1:0} {2:0}x{3:0}]", min.x, min.y, max.x - min.x, max.y - min.y);
			pOutput.WriteLine(sb.ToString());
		}
	}

	static bool isUnder(Transform pTransform, Transform pAncestor)
	{
		for (Transform t = pTransform; t != null; t = t.parent)
		{
			if (t == pAncestor) return true;
		}
		return false;
	}
}
