// Stand-in for Unity's Camera (UnityEngine): viewport rect, perspective settings and world-to-viewport projection; nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        // Width over height of this camera's part of the screen.
        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);

        // Perspective projection from the camera's pose (looking down its +z), vertical fov and aspect:
        // x, y are 0..1 across the camera's view, z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float ty = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z, tx = ty * aspect;
            return new Vector3(0.5f + 0.5f * p.x / tx, 0.5f + 0.5f * p.y / ty, p.z);
        }
    }
}
