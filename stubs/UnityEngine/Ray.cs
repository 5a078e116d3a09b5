// Stand-in for the Unity engine (UnityEngine.Ray): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Ray
	{
		private Vector3 _origin, _direction;

		public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }

		public Vector3 GetPoint(float distance) { return _origin + _direction * distance; }

		public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
	}
}
