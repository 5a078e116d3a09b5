// Stand-in for the Unity engine (UnityEngine.Component, UnityEngine.Behaviour): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject._transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessageUpwards(methodName, value, options); }

		// The GameObject became active in the hierarchy / stopped being so (MonoBehaviour sends the messages).
		internal virtual void onActivated() { }
		internal virtual void onDeactivated() { }

		internal override void destroyNow()
		{
			if (_destroyed) return;
			if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
			if (_gameObject._activeNow) onDeactivated();
			_destroyed = true;
			_gameObject._components.Remove(this);
			onDestroyed();
		}
		internal virtual void onDestroyed() { }

		// A component alone clones its whole GameObject, as in Unity, and answers the matching copy.
		protected override Object cloneObject()
		{
			GameObject g = (GameObject)Instantiate(_gameObject);
			return g._components[_gameObject._components.IndexOf(this)];
		}
		internal virtual Component cloneComponent()
		{
			Component c = (Component)MemberwiseClone();
			c._destroyed = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; enabledChanged(); }
		}
		public bool isActiveAndEnabled { get { return _enabled && !_destroyed && _gameObject._activeNow; } }

		internal virtual void enabledChanged() { }
	}
}
