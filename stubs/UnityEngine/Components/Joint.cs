// Stand-in for Unity's Joint and SpringJoint (UnityEngine): keep their settings; nothing is pulled.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 connectedAnchor { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
    }
}
