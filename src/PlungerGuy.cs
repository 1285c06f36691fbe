/*
 * A humanoid pusher that moves only forward and back relative to the camera at a fixed speed,
 * keeps its vertical velocity, and never turns because SetCharacterRotation does nothing.
 */
using UnityEngine;
using InControl;

public class PlungerGuy : HumanoidPusher
{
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

        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // Only stick y is used; normalizing means any push gives full movementSpeed *
        // fixedDeltaTime, and a zero stick gives zero.
        Vector3 movement = movementSpeed * Time.fixedDeltaTime * (stickInput.y * forward).normalized;

        Vector3 v = myRigidBody.velocity;
        v.x = movement.x;
        v.z = movement.z;
        
        myRigidBody.velocity = v;

        v.y = 0;
        // Animator speed uses horizontal speed only, since y was zeroed.
        float magnitude = v.magnitude;

        animator.SetSpeed(magnitude);
    }

    protected override void SetCharacterRotation(Vector3 movementVector)
    {
        return;
    }
}
