/*
 * Moves a Pusher character through a CharacterController on each physics step, from one stick
 * chosen by isLeft, along the camera's facing flattened onto the ground, with a fixed downward
 * step for gravity. The character turns to face its horizontal movement and the animator receives
 * that speed. A coroutine started in Start points the animator's head tracking at the pushed or
 * target transform from time to time, and collision events are handed to the animator.
 */
using System.Collections;
using InControl;
using UnityEngine;

public class HumanoidPusherCharacterController : Pusher
{
    public CharacterController myCharacterController;

    public PusherCharacterAnimationControllerScript animator;

    public float movementSpeed = 5f;

    public float gravity = -5f;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        StartCoroutine(HeadAnimations());
    }

    protected virtual void FixedUpdate()
    {
        InputDevice controller = GetInput();
        // Keyboard input keeps its sticks as plain properties built from keys, so the type is
        // checked to read those instead of the device's stick controls.
        Vector2 stickInput = isLeft ? (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (controller as KeyboardDeviceInput).leftStick : controller.LeftStick.Value)
                                      : GetInput().GetType() == typeof(KeyboardDeviceInput) ? (controller as KeyboardDeviceInput).rightStick : controller.RightStick.Value;
        Vector3 camForward = playerCamera.transform.TransformDirection(Vector3.forward);
        camForward.y = 0;
        camForward = camForward.normalized;
        // (z, 0, -x) turns the flat forward vector 90 degrees about the up axis: forward (0, 0, 1)
        // gives right (1, 0, 0).
        Vector3 camRight = new Vector3(camForward.z, 0, -camForward.x);

        // Normalizing means any nonzero stick tilt moves at full movementSpeed and only the
        // direction depends on the tilt; a zero stick gives zero movement.
        Vector3 movement = movementSpeed * Time.fixedDeltaTime * (stickInput.x * camRight + stickInput.y * camForward).normalized;
        // Gravity is a constant step, not an acceleration: with -5 and a 0.02 s step the
        // controller moves down 0.1 units each step.
        movement.y = Time.fixedDeltaTime * gravity;

        myCharacterController.Move(movement);

        Vector3 flatMovement = movement;
        flatMovement.y = 0;
        float magnitude = flatMovement.magnitude;
        animator.SetSpeed(magnitude);
        // A zero vector is skipped so LookRotation is never given one, and the last facing is
        // kept.
        if (magnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(flatMovement, Vector2.up);
        }
    }

    IEnumerator HeadAnimations()
    {
        yield return null;
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(1.0f, 10.0f));
            // When both transforms are set, one pass looks at pushedPosition half the time, at
            // targetPosition a quarter of the time, and at nothing otherwise.
            if (Random.value < .5f && pushedPosition != null)
            {
                animator.SetHeadTrackingTransform(pushedPosition);
                yield return new WaitForSeconds(Random.Range(1.0f, 10.0f));
                animator.SetHeadTrackingTransform(null);
            }
            else if (Random.value < .5f && targetPosition != null)
            {
                animator.SetHeadTrackingTransform(targetPosition);
                yield return new WaitForSeconds(Random.Range(1.0f, 10.0f));
                animator.SetHeadTrackingTransform(null);
            }
        }
    }

    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        animator.OnCollisionEnter(collision);
    }

    public void OnCollisionExit(Collision collision)
    {
        animator.OnCollisionExit(collision);
    }

    
}
