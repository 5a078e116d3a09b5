// Stand-in for the Unity engine (UnityEngine.Object): not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Base of every engine object. As in Unity, a destroyed object compares equal to null.
	public class Object
	{
		private string _name;
		internal bool _destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		// Destruction is immediate (Unity waits for the end of the frame; nothing here depends on the delay).
		public static void Destroy(Object obj) { if (!isNull(obj)) obj.destroyNow(); }
		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void destroyNow() { _destroyed = true; }

		public static Object Instantiate(Object original)
		{
			if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Object clone = original.cloneObject();
			clone.name = original.name + "(Clone)";
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Shallow copy; GameObject, Component and types with buffers (Texture2D) override it.
		protected virtual Object cloneObject()
		{
			Object o = (Object)MemberwiseClone();
			o._destroyed = false;
			return o;
		}

		// Components of live, active GameObjects.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject._all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components) if (c is T t) found.Add(t);
			return found.ToArray();
		}

		internal static bool isNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = isNull(x), yn = isNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other)
		{
			if (other == null) return _destroyed;
			return other is Object o && this == o;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}
}
