// Stand-in for the Unity engine (UnityEngine.Transform): not Unity's code; written for this project so it runs without Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Local values are stored; world values come from the parent chain (Matrix4x4.TRS).
	public class Transform : Component, IEnumerable
	{
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		// Exact without rotations; with them an approximation, as Unity's own lossyScale.
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }

		// As in Unity, assigning parent keeps the world position, rotation and scale.
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			for (Transform t = p; !ReferenceEquals(t, null); t = t._parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Can't parent a transform under itself or its children."); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			attachTo(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(div(ws.x, ps.x), div(ws.y, ps.y), div(ws.z, ps.z));
			}
			_gameObject.refreshActive();
		}
		private static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal void attachTo(Transform p)
		{
			if (!ReferenceEquals(_parent, null)) _parent._children.Remove(this);
			_parent = p;
			if (!ReferenceEquals(p, null)) p._children.Add(this);
		}
		internal void copyLocal(Transform t)
		{
			_localPosition = t._localPosition;
			_localRotation = t._localRotation;
			_localScale = t._localScale;
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		/// <summary>
		/// A root transform gives 0 in this stub, unlike Unity, which gives its index among the
		/// scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return ReferenceEquals(_parent, null) ? 0 : _parent._children.IndexOf(this); }
		/// <summary>
		/// Walks a copy of the children taken when the loop starts, so reparenting a child inside a
		/// foreach skips none. Unity's enumerator instead steps through the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
	}
}
