// Stand-in for Unity's Collision and ContactPoint (UnityEngine): built by the host or a test and sent with SendMessage.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        // other: the object hit. With no contacts given, one contact at other's position (normal up).
        public Collision(GameObject other, Vector3 relativeVelocity = default(Vector3), params ContactPoint[] contacts)
        {
            gameObject = other;
            collider = other.GetComponent<Collider>();
            rigidbody = collider != null ? collider.Body : other.GetComponent<Rigidbody>();
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts != null && contacts.Length > 0
                ? contacts : new[] { new ContactPoint(other.transform.position, Vector3.up) };
        }

        public GameObject gameObject { get; }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Transform transform => rigidbody != null ? rigidbody.transform : gameObject.transform;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
    }
}
