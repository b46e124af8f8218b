// Stand-in for UnityEngine.Physics and Physics2D: rays and spheres against the world boxes of live BoxColliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            List<RaycastHit> hits = RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>
        /// Only BoxColliders are tested and queryTriggerInteraction is ignored, unlike Unity, where
        /// other collider shapes are found too and that argument decides whether triggers count.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> found = new List<Collider>();
            foreach (BoxCollider c in Live(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        /// <summary>All hits nearest first; a box that holds the ray's origin is not hit, as in the engine.</summary>
        internal static List<RaycastHit> RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider c in Live(layerMask))
            {
                RaycastHit hit;
                if (HitBox(ray, c.bounds, out hit) && hit.distance <= maxDistance)
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static IEnumerable<BoxCollider> Live(int layerMask)
        {
            foreach (BoxCollider c in Engine.Live<BoxCollider>())
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        // Slab test: the entry point is where the ray has crossed all three pairs of faces.
        private static bool HitBox(Ray ray, Bounds b, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            // The slab test treats the box as aligned to the world axes, so a rotated collider is
            // hit on those bounds and not on its own faces as in Unity.
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t0 = (lo - oi) / di, t1 = (hi - oi) / di;
                if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
                if (t0 > enter) { enter = t0; axis = i; }
                if (t1 < exit) exit = t1;
            }
            if (axis < 0 || enter > exit || enter < 0f) return false;
            float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0f ? -1f : 1f;
            hit.distance = enter;
            hit.point = ray.GetPoint(enter);
            hit.normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return true;
        }
    }

    public static class Physics2D
    {
        /// <summary>There are no 2D colliders, so nothing is hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return default(RaycastHit2D); }
    }
}
