// Stand-in for the Unity engine (UnityEngine.MonoBehaviour, Coroutine, YieldInstruction, WaitForSeconds): not Unity's code; written for this project so it runs without Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Script base. Its messages (Awake, OnEnable, Start, Update, ...) are found by name by EnginePlayer.
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!_gameObject._activeNow)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EnginePlayer._coroutines.Add(co);
			co.step(); // runs to its first yield at once, as Unity does
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result;
			EnginePlayer.tryCall(this, methodName, value, out result);
			IEnumerator routine = result as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine(routine);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EnginePlayer._coroutines) if (co._owner == this) co._done = true;
		}

		internal override void onActivated()
		{
			if (!_awoken) { _awoken = true; EnginePlayer.invoke(this, "Awake"); }
			if (enabled && _gameObject._activeNow && !_destroyed) EnginePlayer.invoke(this, "OnEnable");
		}
		internal override void onDeactivated()
		{
			if (enabled) EnginePlayer.invoke(this, "OnDisable");
			StopAllCoroutines(); // deactivating the object stops its coroutines (disabling the script does not)
		}
		internal override void enabledChanged()
		{
			if (_awoken && _gameObject._activeNow) EnginePlayer.invoke(this, enabled ? "OnEnable" : "OnDisable");
		}
		internal override void onDestroyed()
		{
			StopAllCoroutines();
			if (_awoken) EnginePlayer.invoke(this, "OnDestroy");
		}
		internal override Component cloneComponent()
		{
			MonoBehaviour c = (MonoBehaviour)base.cloneComponent();
			c._awoken = c._started = false;
			return c;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	// A running IEnumerator, stepped once a frame after Update; a yielded IEnumerator runs nested.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _done;
		internal int _lastFrame;
		private double _resumeAt = double.NegativeInfinity;
		private WWW _www;
		private Coroutine _inner;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _stack.Push(routine); }

		internal bool ready
		{
			get
			{
				return _lastFrame != EnginePlayer._frameId && Time._time + 1e-6 >= _resumeAt
					&& (_www == null || _www.isDone) && (_inner == null || _inner._done);
			}
		}

		internal void step()
		{
			_lastFrame = EnginePlayer._frameId;
			_resumeAt = double.NegativeInfinity;
			_www = null;
			_inner = null;
			while (!_done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e) { EnginePlayer.report(e); _done = true; return; }
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) _done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { _stack.Push(nested); continue; }
				if (y is WaitForSeconds w) _resumeAt = Time._time + w._seconds;
				else if (y is WWW www) _www = www;
				else if (y is Coroutine co) _inner = co;
				return; // null or anything else: next frame
			}
		}
	}
}
