// Stand-in for Unity's Physics.Raycast and RaycastHit (UnityEngine): rays against collider bounds.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        // Hits the nearest enabled collider (triggers too, as Unity's default) on an active object whose
        // bounds the ray enters within maxDistance; a collider the ray starts inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            float best = maxDistance; bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled) continue;
                if (Enter(c.bounds, origin, d, out float t) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + d * t };
                }
            }
            return found;
        }

        // Slab test; t is where the ray enters the box (false when it starts inside or misses).
        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) { t = 0; return false; } continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
            }
            t = near;
            return near <= far && near >= 0;
        }
    }
}
