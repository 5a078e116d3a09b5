// Stand-in for the Unity engine (UnityEngine.Renderer, SpriteRenderer): not Unity's code; written for this project so it runs without Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Sorting layers by id: "Default" is 0; a name not seen before gets the next id.
		private static readonly List<string> _layers = new List<string> { "Default" };
		private int _layerID;

		public bool enabled = true;
		public int sortingOrder;

		public int sortingLayerID { get { return _layerID; } set { _layerID = value; } }
		public string sortingLayerName
		{
			get { return _layerID >= 0 && _layerID < _layers.Count ? _layers[_layerID] : ""; }
			set
			{
				int id = _layers.IndexOf(value ?? "");
				if (id < 0) { id = _layers.Count; _layers.Add(value ?? ""); }
				_layerID = id;
			}
		}

		// World-space box of what is drawn; a bare renderer draws nothing at its position.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		// The sprite's box (size rect / pixelsPerUnit, offset by the pivot) carried through the transform.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds b = sprite.bounds;
				return Collider.worldBox(transform, b.center, b.size);
			}
		}
	}
}
