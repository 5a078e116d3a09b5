// Stand-in for the Unity engine (UnityEngine.GameObject): not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every live GameObject in creation order: the player loop and Find walk it.
		internal static readonly List<GameObject> _all = new List<GameObject>();

		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		private bool _activeSelf = true;
		internal bool _activeNow = true; // activeInHierarchy as last told to the components
		private string _tag = "Untagged";

		/// <summary>
		/// A plain field that stores any value, while Unity's layer setter logs an error for a
		/// value outside 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public Transform transform { get { return _transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			_all.Add(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (_activeNow) c.onActivated(); // Awake, then OnEnable
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in _components) if (c is T t) return t; return default(T); }

		// Self first, then children depth first; active objects only (as Unity).
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T mine = GetComponent<T>();
			if (mine != null) return mine;
			foreach (Transform child in _transform._children)
			{
				T found = child._gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			collect(found, includeInactive);
			return found.ToArray();
		}
		private void collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in _components) if (c is T t) found.Add(t);
			foreach (Transform child in _transform._children) child._gameObject.collect(found, includeInactive);
		}

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && !_destroyed && (ReferenceEquals(_transform._parent, null) || _transform._parent._gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			refreshActive();
		}

		// Tells components of this subtree whose activeInHierarchy changed: Awake/OnEnable or OnDisable.
		internal void refreshActive()
		{
			bool now = activeInHierarchy;
			if (now != _activeNow)
			{
				_activeNow = now;
				foreach (Component c in _components.ToArray())
					if (now) c.onActivated(); else c.onDeactivated();
			}
			foreach (Transform child in _transform._children.ToArray()) child._gameObject.refreshActive();
		}

		public static GameObject Find(string name)
		{
			// The whole name is compared, so a '/' is matched literally, while Unity's Find also
			// reads a '/'-separated path through the hierarchy.
			foreach (GameObject go in _all) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that no object has gives null here, even one that is not defined; Unity throws
			// for a tag that is not defined.
			foreach (GameObject go in _all) if (go._tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!sendToComponents(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = _transform; !ReferenceEquals(t, null); t = t._parent)
				received |= t._gameObject.sendToComponents(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		private bool sendToComponents(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour mb && !mb._destroyed)
					received |= EnginePlayer.invoke(mb, methodName, value);
			return received;
		}

		// Children first, then own components (OnDisable, OnDestroy); then out of the parent and the registry.
		internal override void destroyNow()
		{
			if (_destroyed) return;
			foreach (Transform child in _transform._children.ToArray()) child._gameObject.destroyNow();
			for (int i = _components.Count - 1; i > 0; i--) _components[i].destroyNow();
			_destroyed = true;
			_activeNow = false;
			_transform._destroyed = true;
			if (!ReferenceEquals(_transform._parent, null)) _transform._parent._children.Remove(_transform);
			_all.Remove(this);
		}

		// Clones the hierarchy; components are member-wise copies re-attached, woken once the whole tree exists.
		protected override Object cloneObject()
		{
			GameObject clone = cloneTree();
			clone._transform.position = _transform.position;
			clone._transform.rotation = _transform.rotation;
			clone._transform.localScale = _transform.lossyScale;
			clone.wakeClone();
			return clone;
		}
		private GameObject cloneTree()
		{
			GameObject g = new GameObject(name);
			g._tag = _tag;
			g.layer = layer;
			g._activeSelf = _activeSelf;
			g._transform.copyLocal(_transform);
			for (int i = 1; i < _components.Count; i++)
			{
				Component c = _components[i].cloneComponent();
				c._gameObject = g;
				g._components.Add(c);
			}
			foreach (Transform child in _transform._children)
				child._gameObject.cloneTree()._transform.attachTo(g._transform);
			return g;
		}
		private void wakeClone()
		{
			_activeNow = activeInHierarchy;
			if (_activeNow) foreach (Component c in _components.ToArray()) c.onActivated();
			foreach (Transform child in _transform._children.ToArray()) child._gameObject.wakeClone();
		}
	}
}
