/*
 * A humanoid pusher riding a ball: it reads one stick of its input device and moves relative to
 * the flat camera direction. It also spins the sphere to match the body's velocity. Collisions
 * with other pushers above the sound threshold wiggle the ball and sometimes play a bounce sound.
 * With setVelocity it sets horizontal velocity directly; otherwise it adds force and turns only
 * the animator.
 */
using UnityEngine;

public class OnTheBallPusher : HumanoidPusher
{
    public GameObject sphere;
    public Wiggler ballWiggler;
    private float rotationalSpeed;

    public SoundEnum[] bounceySounds;

    public override void CreateTutorial()
    {
        base.CreateTutorial();

        if (characterMovementTutorial != null)
        {
            characterMovementTutorial.transform.localPosition = Vector3.up * 4.5f;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (ballWiggler == null)
        {
            ballWiggler = sphere.GetComponent<Wiggler>();
        }
        float diameter = sphere.transform.lossyScale.x;
        float circumference = Mathf.PI * diameter;
        // Degrees of spin per unit travelled, since one circumference turns the ball 360 degrees.
        // Example: a lossyScale.x of 2 gives a circumference of about 6.28 and about 57.3 degrees
        // per unit; the scale is read only once here.
        rotationalSpeed = 360 / circumference;
    }

    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        if (collision.gameObject.tag == "Pusher")
        {
            // Squared speeds are compared to avoid a square root; the sound plays on a 35% chance,
            // while the wiggle happens on every such hit.
            if (collision.relativeVelocity.sqrMagnitude > collisionVelocityToPlaySound * collisionVelocityToPlaySound)
            {
                if (Random.value < 0.35f)
                {
                    AudioController.instance.PlayPositionedOneShot(bounceySounds, transform.position, playerCamera.transform, Random.Range(0.4f, 0.6f));
                }

                ballWiggler.Wiggle(0.25f, 1f);
            }
        }
    }

    protected override void FixedUpdate()
    {
        InControl.InputDevice inputDevice = GetInput();
        // isLeft picks the left or right stick; keyboard input supplies its own stick fields.
        Vector2 inputStick = isLeft ? (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).leftStick : inputDevice.LeftStick.Value) :
            (GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).rightStick : inputDevice.RightStick.Value);
        Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;
        // Forward rotated 90 degrees about up, giving the camera's flat right direction.
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        //  Get move vector
        if (setVelocity)
        {


            // Normalizing makes every nonzero stick move at full movementSpeed; zero input stays
            // zero.
            Vector3 moveVector = (movementSpeed * Time.fixedDeltaTime) * (inputStick.x * right + inputStick.y * forward).normalized;
            Vector3 currentVelocity = myRigidBody.velocity;
            currentVelocity.x = moveVector.x;
            currentVelocity.z = moveVector.z;
            myRigidBody.velocity = currentVelocity;
            currentVelocity.y = 0f;
            float currentSpeed = currentVelocity.magnitude;
            animator.SetSpeed(currentSpeed);
            if (currentSpeed > 0f)
            {
                transform.rotation = Quaternion.LookRotation(moveVector, Vector2.up);
            }
        }
        else
        {
            Vector3 moveVector = (movementSpeed * Time.fixedDeltaTime) * (inputStick.x * right + inputStick.y * forward).normalized;
            if (slopeHelper && moveVector.sqrMagnitude > 0f)
            {
                // Slope help adds a fixed upward component only while there is input.
                moveVector.y = slopeHelpFactor;
            }
            else if (!slopeHelper)
            {
                moveVector.y = 0f;
            }

            myRigidBody.AddForce(moveVector, forceMode);
            moveVector.y = 0;
            // Ball spin follows the body's velocity, not the input: z velocity turns it about x
            // and x velocity about minus z, scaled by rotationalSpeed.
            sphere.transform.Rotate(Time.fixedDeltaTime * rotationalSpeed * this.myRigidBody.velocity.z, 0, Time.fixedDeltaTime * rotationalSpeed * -this.myRigidBody.velocity.x, Space.World);
            float movementVectorMagnitude = moveVector.magnitude;
            animator.SetSpeed(movementVectorMagnitude);
            if (movementVectorMagnitude > 0f)
            {
                animator.transform.rotation = Quaternion.LookRotation(invertAnimator ? -moveVector : moveVector, Vector2.up);
            }
        }
    }
}
