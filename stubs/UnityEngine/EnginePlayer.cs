// Stand-in for the Unity engine's player loop: not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The player loop a host drives: runFrame() runs one frame of a fixed 1/60 s.
	// Script messages are found by name by reflection, any visibility, as Unity does.
	// An exception thrown by a script is logged (Debug.LogException) and kept in `exceptions`; the loop goes on, as in Unity.
	public static class EnginePlayer
	{
		public static bool hasQuit;
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static int _frameId;
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		// Start (new components), Update, coroutines, animators and audio, LateUpdate; then input and time move on.
		// Only scripts alive at the frame's start take part; those made during the frame start next frame.
		public static void runFrame()
		{
			if (hasQuit) return;
			_frameId++;
			Time.beginFrame();
			List<MonoBehaviour> live = scripts();
			foreach (MonoBehaviour mb in live)
				if (!mb._started && mb.isActiveAndEnabled) { mb._started = true; invoke(mb, "Start"); }
			foreach (MonoBehaviour mb in live)
				if (mb._started && mb.isActiveAndEnabled) invoke(mb, "Update");
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done || Object.isNull(co._owner) || !co._owner._gameObject._activeNow) co._done = true;
				else if (co.ready) co.step();
			}
			_coroutines.RemoveAll(co => co._done);
			Animator.advanceAll(Time.deltaTime);
			AudioSource.advanceAll(Time.unscaledDeltaTime);
			foreach (MonoBehaviour mb in live)
				if (mb._started && mb.isActiveAndEnabled) invoke(mb, "LateUpdate");
			Input.endFrame();
			Time.endFrame();
		}

		public static void sendApplicationFocus(bool focus) { sendToAll("OnApplicationFocus", focus); }
		public static void sendApplicationPause(bool pause) { sendToAll("OnApplicationPause", pause); }

		// OnApplicationQuit to every script, then the loop ends (runFrame does nothing more).
		public static void quit()
		{
			if (hasQuit) return;
			sendToAll("OnApplicationQuit", null);
			hasQuit = true;
		}

		private static List<MonoBehaviour> scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject._all.ToArray())
				if (go._activeNow)
					foreach (Component c in go._components) if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}
		private static void sendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in scripts()) if (!mb._destroyed) invoke(mb, message, value);
		}

		internal static bool invoke(MonoBehaviour target, string name, object value = null)
		{
			object result;
			return tryCall(target, name, value, out result);
		}

		// Calls target's method `name`: with one parameter taking `value`, or with none. False when there is none.
		internal static bool tryCall(MonoBehaviour target, string name, object value, out object result)
		{
			result = null;
			MethodInfo m = find(target.GetType(), name, value);
			if (m == null) return false;
			try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null); }
			catch (Exception e) { report(e); }
			return true;
		}
		private static MethodInfo find(Type type, string name, object value)
		{
			MethodInfo[] all;
			if (!_methods.TryGetValue((type, name), out all))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) found.Add(mi);
				_methods[(type, name)] = all = found.ToArray();
			}
			MethodInfo none = null, one = null;
			foreach (MethodInfo mi in all)
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 0) { if (none == null) none = mi; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = mi;
			}
			return value == null ? (none ?? one) : (one ?? none);
		}

		internal static void report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}
	}
}
