/*
 * Drives a hoverboard character through its Rigidbody, either by setting horizontal velocity
 * directly or by adding force, depending on setVelocity, using a camera-relative stick direction.
 * A looping motor sound is created on enable and destroyed on disable, and its volume and pitch
 * rise with the body's speed. When flyingfix is set, contacts with objects tagged Terrain are
 * counted, and in the force branch an extra downward push is added while that count is zero.
 */
using InControl;
using UnityEngine;

public class HumanoidPusherHoverboard : HumanoidPusher
{
    private AudioSource hoverboardSound;
    private float volLow;
    private float volHigh = 0.5f;
    private float freqLow = 1.0f;
    private float freqHigh = 2.0f;

    void OnEnable ()
    {
        // The sound starts at volLow, which is 0 because the field has no initializer, so the
        // motor is silent at rest.
        hoverboardSound = AudioController.instance.PlayMovingPositioned(SoundEnum.ElectricMotorLoop, transform, null, 1);
        hoverboardSound.loop = true;
        hoverboardSound.volume = volLow;
        hoverboardSound.pitch = freqLow;
    }

    private void OnDisable ()
    {
        if (hoverboardSound != null) {
            Destroy(hoverboardSound.gameObject);
        }
    }


    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        if (flyingfix && collision.gameObject.tag == "Terrain")
        {
            // Contacts are counted only while flyingfix is set, so the count covers terrain
            // contacts made and ended during that time.
            touchedTerrainCounts++;
        }
    }
    public override void OnCollisionExit(Collision collision)
    {
        base.OnCollisionExit(collision);

        if (flyingfix && collision.gameObject.tag == "Terrain")
        {
            touchedTerrainCounts--;
        }
    }

    public bool flyingfix;
    private int touchedTerrainCounts;

    protected override void FixedUpdate()
    {
        
        //Get Controller Input
        InputDevice controller = GetInput();
        Vector2 stickInput = isLeft ? (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (controller as KeyboardDeviceInput).leftStick : controller.LeftStick.Value)
                                      : GetInput().GetType() == typeof(KeyboardDeviceInput) ? (controller as KeyboardDeviceInput).rightStick : controller.RightStick.Value;

        //Get camera direction
        Vector3 camForward = playerCamera.transform.TransformDirection(Vector3.forward);
        camForward.y = 0;
        camForward = camForward.normalized;
        Vector3 camRight = new Vector3(camForward.z, 0, -camForward.x);

        //Apply velocity/forces

        //Velocity applied vector2, rather than vector3, not sure what currnetly effect this will have, but it would be simple to change to vector3,
        //and will give the charachter the abiltiy to shoot off ramps and jumps.
        if (setVelocity)
        {
            // Scaled by fixedDeltaTime like the force branch, so with movementSpeed 5 and a 0.02 s
            // step the horizontal velocity set is 0.1.
            Vector3 movement = movementSpeed * Time.fixedDeltaTime * (stickInput.x * camRight + stickInput.y * camForward).normalized;


            //Apply them to the RB
            Vector3 movement2d = myRigidBody.velocity;
            // Only x and z are replaced; y keeps the body's current vertical velocity.
            movement2d.x = movement.x;
            movement2d.z = movement.z;
            myRigidBody.velocity = movement2d;

            //Animate

            movement2d.y = 0;
            float magnitude = movement2d.magnitude;

            if (magnitude > 0f)
            {
                transform.rotation = Quaternion.LookRotation(movement, Vector2.up);
            }

            (animator as PusherHoverAnimationController).SetCharacterSpeed(movement2d);

            
        }
        else {
            Vector3 movement = movementSpeed * Time.fixedDeltaTime * (stickInput.x * camRight + stickInput.y * camForward).normalized;
            // With slopeHelper on, moving input gets the fixed upward part slopeHelpFactor while
            // idle input keeps y at 0; with it off, y is forced to 0.
            if (slopeHelper && movement.sqrMagnitude > 0)
            {
                movement.y = slopeHelpFactor;
            }
            else if (!slopeHelper)
            {
                movement.y = 0f;
            }

            if (flyingfix && touchedTerrainCounts <= 0)
            {
                // Adds 25 × fixedDeltaTime downward, 0.5 at a 0.02 s step, only while no terrain
                // contact is counted.
                movement.y -= Time.fixedDeltaTime * 25.0f;
            }

            //Apply them to the RB
            myRigidBody.AddForce(movement, forceMode);

            //Animate

            movement = myRigidBody.velocity;
            movement.y = 0;

            (animator as PusherHoverAnimationController).SetCharacterSpeed(movement);
        }

        if (hoverboardSound != null)
        {
            float currentSpeed = myRigidBody.velocity.magnitude;
            // Speed is halved and capped at 1: 1 unit/s gives 0.5, so volume 0.25 and pitch 1.5,
            // and 2 units/s or more gives the full 0.5 volume and pitch 2.
            float scaledVelocity = Mathf.Min(1.0f, currentSpeed/2);
            hoverboardSound.volume = Mathf.Lerp(volLow, volHigh, scaledVelocity);
            hoverboardSound.pitch = Mathf.Lerp(freqLow, freqHigh, scaledVelocity);
        }
    }
}
