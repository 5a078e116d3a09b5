// Stand-in for the Unity engine (UnityEngine.Collider, BoxCollider, RaycastHit, Physics): not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// World-space axis-aligned box; the base collider has no volume.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			float t;
			if (!intersect(ray, out t) || t > maxDistance) return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.collider = this;
			return true;
		}

		// Distance along the (unit) ray to where it enters the collider; a ray starting inside misses, as in Unity.
		internal virtual bool intersect(Ray ray, out float t) { return slab(ray.origin, ray.direction, bounds.min, bounds.max, out t); }

		// Slab method: t is in units of d.
		internal static bool slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t)
		{
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Math.Abs(di) < 1e-12f) { if (oi < l || oi > h) return false; continue; }
				float t1 = (l - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			if (tMin < 0f) return false;
			t = tMin;
			return true;
		}

		// World AABB of the local box (c, s) carried through the transform: the box of its 8 corners.
		internal static Bounds worldBox(Transform tr, Vector3 c, Vector3 s)
		{
			Matrix4x4 m = tr.localToWorldMatrix;
			Vector3 e = s * 0.5f, lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 _center, _size = Vector3.one;
		private bool _fitted;

		// Like Unity, a new box fits the sprite on its GameObject (else it is a unit cube), unless set first.
		private void fit()
		{
			if (_fitted) return;
			_fitted = true;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null) { _center = sr.sprite.bounds.center; _size = sr.sprite.bounds.size; }
		}

		public Vector3 center { get { fit(); return _center; } set { fit(); _center = value; } }
		public Vector3 size { get { fit(); return _size; } set { fit(); _size = value; } }

		public override Bounds bounds { get { return worldBox(transform, center, size); } }

		// Tested in the box's own space, so a rotated box is hit as a box; t stays in world units.
		internal override bool intersect(Ray ray, out float t)
		{
			Matrix4x4 inv = transform.localToWorldMatrix.inverse;
			Vector3 e = size * 0.5f;
			return slab(inv.MultiplyPoint3x4(ray.origin), inv.MultiplyVector(ray.direction), center - e, center + e, out t);
		}
	}

	public static class Physics
	{
		// Every collider of the scene that the ray enters within maxDistance, in no set order (as Unity).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			RaycastHit hit;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			return hits.ToArray();
		}
	}
}
