/*
 * Moves a humanoid pusher around inside a small box on the vehicle using one stick, relative to
 * the camera's flattened view. Each physics step it turns stick input into a fixed-length step and
 * rotates the character toward it. It then clamps the new local position to the box and passes the
 * step length to the animator.
 */
using UnityEngine;

public class BayonVehicleHumanoid : HumanoidPusher {
    private float widthBound = 0.34f;
    private float depthBound = 0.35f;

    protected override void FixedUpdate() {

        InControl.InputDevice inputDevice = GetInput();
        // isLeft picks the left or right stick; keyboard devices expose their own stick fields
        // instead of the device's.
        Vector2 input = isLeft ? (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).leftStick : inputDevice.LeftStick.Value) : (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).rightStick : inputDevice.RightStick.Value);

        Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;

        // forward turned 90 degrees about the vertical axis: forward (0,0,1) gives right (1,0,0).
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // Normalizing makes any nonzero stick deflection move at full movementSpeed; zero input
        // stays zero.
        Vector3 movementVector = movementSpeed * Time.fixedDeltaTime * (input.x * right + input.y * forward).normalized;
        movementVector = transform.InverseTransformDirection(movementVector);
        movementVector.y = 0;
        Vector3 adjustment = transform.localPosition+ movementVector;
        SetCharacterRotation(adjustment - transform.localPosition);
        if (movementVector.sqrMagnitude > 0f) {
            // Keeps the character inside the box set by depthBound and widthBound; a step that
            // would leave the box slides along its edge.
            if (adjustment.z > depthBound) {
                adjustment.z = depthBound;
            }
            if (adjustment.z < -depthBound) {
                adjustment.z = -depthBound;
            }

            if (adjustment.x > widthBound) {
                adjustment.x = widthBound;
            }
            if (adjustment.x < -widthBound) {
                adjustment.x = -widthBound;
            }
            transform.localPosition = adjustment;
        }
        
        // Step length for this physics step, zero when idle, drives the walk animation speed.
        float animatorSpeed = movementVector.magnitude ;
        animator.SetSpeed(animatorSpeed);
    }

    protected override void SetCharacterRotation(Vector3 movementVector) {
        if (movementVector.sqrMagnitude > 0) {
            // Turns only when there is movement, then keeps only the world yaw so the model stays
            // upright.
            animator.transform.localRotation = Quaternion.LookRotation(invertAnimator ? -movementVector : movementVector, Vector2.up);
        }
        Vector3 eulerAngles = animator.transform.rotation.eulerAngles;
        eulerAngles.x = 0;
        eulerAngles.z = 0;
        animator.transform.rotation = Quaternion.Euler(eulerAngles);
    }

    public override void FixAfterDuplicate(GameObject original) {
        base.FixAfterDuplicate(original);
        // The copy starts 0.15 units behind the original in local space, with the same scale.
        transform.localPosition = original.transform.localPosition + 0.15f*Vector3.back;
        transform.localScale = original.transform.localScale;
    }
}
