// Stand-in for the Unity engine (UnityEngine.Camera): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	// Orthographic, looking along its transform's forward (+z); screen (0,0) is bottom left, (pixelWidth, pixelHeight) top right.
	// Screen and viewport z is the distance in world units in front of the camera, as in Unity.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize, w = h * aspect;
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((l.x / w + 1f) * 0.5f * pixelWidth, (l.y / h + 1f) * 0.5f * pixelHeight, l.z);
		}

		// From the near plane at the screen point, along the view (screen z is ignored, as in Unity).
		public Ray ScreenPointToRay(Vector3 s)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}
}
