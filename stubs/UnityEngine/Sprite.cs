// Stand-in for the Unity engine (UnityEngine.Sprite): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D _texture;
		private Rect _rect;
		private Vector2 _pivot;
		private float _pixelsPerUnit = 100f;

		private Sprite() { }

		// pivot is normalized within rect ((0.5, 0.5) = centre), as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s._texture = texture;
			s._rect = rect;
			s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return s;
		}

		public Texture2D texture { get { return _texture; } }
		public Rect rect { get { return _rect; } }

		// Local box in world units around the pivot (Unity gives sprites a depth of 0.2).
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((_rect.width * 0.5f - _pivot.x) / _pixelsPerUnit, (_rect.height * 0.5f - _pivot.y) / _pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
