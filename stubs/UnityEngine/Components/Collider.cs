// Stand-in for Unity's Collider, Bounds and CharacterController (UnityEngine): box shapes only, no contacts.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public Vector3 ClosestPoint(Vector3 p) => new Vector3(
            Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
    }

    // Every collider is the unit cube of its transform (like a default BoxCollider): scale the
    // transform to size it. bounds is the world-axis box around that cube.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            get
            {
                Transform t = transform; Vector3 s = t.lossyScale * 0.5f;
                Vector3 r = t.right * s.x, u = t.up * s.y, f = t.forward * s.z;
                return new Bounds { center = t.position, extents = new Vector3(
                    Mathf.Abs(r.x) + Mathf.Abs(u.x) + Mathf.Abs(f.x),
                    Mathf.Abs(r.y) + Mathf.Abs(u.y) + Mathf.Abs(f.y),
                    Mathf.Abs(r.z) + Mathf.Abs(u.z) + Mathf.Abs(f.z)) };
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        // The Rigidbody on this object or the nearest parent (Unity's attachedRigidbody).
        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class CharacterController : Collider
    {
        // No obstacles or ground: the whole motion is applied.
        public void Move(Vector3 motion) => transform.position += motion;
    }
}
