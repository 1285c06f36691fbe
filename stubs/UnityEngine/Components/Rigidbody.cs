// Stand-in for Unity's Rigidbody, ForceMode and RigidbodyConstraints (UnityEngine): keeps velocities, no collision response.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // Only None is ever set, so nothing is frozen.
    public enum RigidbodyConstraints { None = 0 }

    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f; // Unity's default Rigidbody.maxAngularVelocity (rad/s)

        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        [field: System.NonSerialized] public Vector3 velocity { get; set; }
        [field: System.NonSerialized] public Vector3 angularVelocity { get; set; }

        // Force and Acceleration act over one fixed step; Force and Impulse divide by mass.
        static Vector3 Change(Vector3 f, ForceMode mode, float m) => mode switch
        {
            ForceMode.Force => f * (Time.fixedDeltaTime / m),
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f / m,
            _ => f,
        };

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode, mass);

        // The inertia tensor is taken as mass times identity (a unit body).
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode, mass);

        // Centre of mass is the body's position: the force moves it and turns it by (position - centre) x force.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        // Called by the player loop after FixedUpdate: every live non-kinematic body moves by its
        // velocity and turns by its angular velocity. No gravity, drag or contacts (nothing to land on).
        internal static void SimulateStep(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb != null && !rb.isKinematic) rb.Step(dt);
        }

        void Step(float dt)
        {
            Vector3 v = velocity, w = angularVelocity;
            if (w.magnitude > MaxAngularVelocity) angularVelocity = w = w.normalized * MaxAngularVelocity;
            if (v.sqrMagnitude > 0) transform.position += v * dt;
            float a = w.magnitude * dt * Mathf.Rad2Deg;
            if (a > 0) transform.rotation = Quaternion.AngleAxis(a, w) * transform.rotation;
        }
    }
}
