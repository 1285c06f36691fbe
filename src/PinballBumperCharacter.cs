/*
 * A bumper character that slides only left and right relative to the camera and knocks away any
 * rigidbody touching it. Collisions gathered by the collision callbacks are stored one per body;
 * FixedUpdate then pushes each body away with a sound, wiggles once if anything bounced, and
 * clears the set. Awake must create the dictionary before any collision arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class PinballBumperCharacter : HumanoidPusher
{
    public Wiggler wiggler;
    public GameObject bouncePSPrefab;
    public float upForce = 3f;
    public float bounceLimit = 15f;
    private Dictionary<int, Collision> bounceThese;

    private SoundEnum[] bounceSound = new SoundEnum[]
                                      {SoundEnum.Bounce1, SoundEnum.Bounce2, SoundEnum.Bounce3};

    protected override void FixedUpdate()
    {
        InputDevice device = GetInput();

        Vector2 stickInput = isLeft ? GetInput().GetType() == typeof(KeyboardDeviceInput)
                                      ? (device as KeyboardDeviceInput).leftStick
                                      : device.LeftStick.Value
                                    : GetInput().GetType() == typeof(KeyboardDeviceInput)
                                      ? (device as KeyboardDeviceInput).rightStick
                                      : device.RightStick.Value;

        Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;

        // Forward turned a quarter turn clockwise seen from above: forward (0,0,1) gives right
        // (1,0,0).
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // Normalizing drops stick magnitude, so any sideways input moves at full movementSpeed *
        // fixedDeltaTime and a zero stick gives zero; vertical velocity is kept.
        Vector3 movement = movementSpeed * Time.fixedDeltaTime * (stickInput.x * right).normalized;

        Vector3 v = myRigidBody.velocity;
        v.x = movement.x;
        v.z = movement.z;

        myRigidBody.velocity = v;

        v.y = 0;
        float magnitude = v.magnitude;

        animator.SetSpeed(magnitude);

        foreach (int id in bounceThese.Keys)
        {
            AudioController.instance.PlayPositionedOneShot(bounceSound, transform.position, playerCamera.transform, 1f);
            // Strength scales with the body's vertical speed clamped to 1..bounceLimit: with
            // upForce 3, a body falling at 20 gets 3*15 = 45, a slow one gets 3; direction runs
            // from this centre to the body.
            Vector3 force = upForce * Mathf.Max(1, Mathf.Min(bounceLimit, Mathf.Abs(bounceThese[id].rigidbody.velocity.y))) *
                (bounceThese[id].transform.position - this.transform.position).normalized;
            bounceThese[id].rigidbody.AddForce(force, ForceMode.VelocityChange);
        }

        if (bounceThese.Count > 0)
        {
            wiggler.Wiggle(.33f, 1f);
        }
        bounceThese.Clear();
    }

    private void Awake()
    {
        bounceThese = new Dictionary<int, Collision>();
    }

    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        // Keyed by rigidbody instance id so a body touching several colliders bounces once per
        // step; the first collision seen is kept.
        if (collision.rigidbody != null && !bounceThese.ContainsKey(collision.rigidbody.GetInstanceID()))
        {
            bounceThese.Add(collision.rigidbody.GetInstanceID(), collision);
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.rigidbody != null && !bounceThese.ContainsKey(collision.rigidbody.GetInstanceID()))
        {
            bounceThese.Add(collision.rigidbody.GetInstanceID(), collision);
        }
    }
}
