// Stand-in for the Unity engine (UnityEngine.Camera): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	// Looks along its transform's forward (+z); screen (0,0) is bottom left, (pixelWidth, pixelHeight) top right.
	// Screen and viewport z is the distance in world units in front of the camera, as in Unity.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f; // vertical, degrees; perspective only
		public float nearClipPlane = 0.3f;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's height at distance z (orthographic: orthographicSize).
		private float halfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Quaternion r = transform.rotation;
			float h = halfHeight(v.z), w = h * aspect;
			return transform.position + r * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = halfHeight(l.z), w = h * aspect;
			return new Vector3((l.x / w + 1f) * 0.5f, (l.y / h + 1f) * 0.5f, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		// From the near plane at the screen point, along the view (screen z is ignored, as in Unity).
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.rotation * Vector3.forward : o - transform.position);
		}
	}
}
