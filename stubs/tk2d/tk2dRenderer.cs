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
			if (tm != null) return worldBox(transform, tm.GetBounds());
			if (sp != null) return worldBox(transform, sp.GetBounds());
			return base.bounds;
		}
	}

	// The Renderer on the GameObject; one is added when there is none.
	internal static Renderer of(GameObject pGameObject)
	{
		Renderer r = pGameObject.GetComponent<Renderer>();
		return r != null ? r : pGameObject.AddComponent<tk2dRenderer>();
	}

	internal static Bounds worldBox(Transform pTransform, Bounds pLocal)
	{
		Vector3 e = pLocal.extents, lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
		for (int i = 0; i < 8; i++)
		{
			Vector3 p = pTransform.TransformPoint(pLocal.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
			lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
			hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
		}
		return new Bounds((lo + hi) * 0.5f, hi - lo);
	}
}
