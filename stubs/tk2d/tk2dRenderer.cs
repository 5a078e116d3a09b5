// Stand-in for the mesh renderer a 2D Toolkit (tk2d) sprite or text mesh draws with: not tk2d's code; written for this project so it runs without Unity.
using UnityEngine;

// Its world bounds are the tk2d component's local box carried through the transform.
public class tk2dRenderer : Renderer
{
	public override Bounds bounds
	{
		get
		{
			tk2dTextMesh tm = GetComponent<tk2dTextMesh>();
			tk2dBaseSprite sp = GetComponent<tk2dBaseSprite>();
			if (tm != null) return worldBox(tm.GetBounds());
			if (sp != null) return worldBox(sp.GetBounds());
			return base.bounds;
		}
	}

	private Bounds worldBox(Bounds pLocal) { return Collider.worldBox(transform, pLocal.center, pLocal.size); }

	// The Renderer on the GameObject; one is added when there is none.
	internal static Renderer of(GameObject pGameObject)
	{
		Renderer r = pGameObject.GetComponent<Renderer>();
		return r != null ? r : pGameObject.AddComponent<tk2dRenderer>();
	}
}
