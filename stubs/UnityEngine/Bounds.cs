// Stand-in for the Unity engine (UnityEngine.Bounds): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
	}
}
