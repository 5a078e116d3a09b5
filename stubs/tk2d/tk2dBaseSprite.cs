// Stand-in for 2D Toolkit (tk2dBaseSprite, a Unity plug-in): not tk2d's code; written for this project so it runs without Unity.
// The art is missing, so every sprite is the blank placeholder, one unit square.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;

	// The Renderer on this GameObject (added if missing); SortingOrder is kept on it.
	public Renderer renderer { get { return tk2dRenderer.of(gameObject); } }

	public int SortingOrder
	{
		get { return renderer.sortingOrder; }
		set { renderer.sortingOrder = value; }
	}

	private void Awake() { tk2dRenderer.of(gameObject); }

	public void SetSprite(string pName) { }	// every sprite is the placeholder

	// In local space.
	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }
}
