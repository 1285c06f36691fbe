/*
 * A mummy that stays hidden and non-physical until its pushed target comes within
 * activationDistacne, then appears and moves toward the target on the flat plane. Contact with
 * objects tagged Pushed or Pusher builds pushTimer. After pushTime it backs away at half speed for
 * avoidTime, then either disappears for good or starts pushing again. Movement is applied as force
 * each physics step, and the animator's speed and facing follow it.
 */
using UnityEngine;

public class PyramidMummy : MonoBehaviour
{

    public Rigidbody myRigidBody;
    public Animator animator;
    public GameObject pushedTarget;
    public float activationDistacne = 100f;

    private bool activated;
    private bool deactivated;
    private float pushTimer;
    private float avoidTimer;

    public ParticleSystem appearPS;
    public ParticleSystem disappearPS;

    public SoundEnum appearSound;
    public bool tippyFudge = false;

    public ForceMode forceMode = ForceMode.VelocityChange;
    public float movementSpeed = 5f;
    // Whether to help the character up slopes
    public bool slopeHelper = true;
    // Y-axis Acceleration to be applied for helping up slopes
    public float slopeHelpFactor = 0.1f;
    public float pushTime = 5f;
    public float avoidTime = 2.5f;

    private bool pushing = true;

    public bool dissappearAfterPushed = true;

    private bool contactReported;

    // Use this for initialization
    void Awake()
    {
        // Awake hides the mummy and removes it from physics; FixedUpdate undoes all three steps on
        // activation.
        myRigidBody.isKinematic = true;
        myRigidBody.GetComponent<Collider>().enabled = false;
        animator.gameObject.SetActive(false);

    }

    // Set the current movement speed of the character
    public void SetSpeed(float speed)
    {
        animator.SetFloat("WalkSpeed", speed);
    }

    private void OnCollisionStay(Collision collision)
    {
        if (pushing)
        {
            if (collision.gameObject.tag == "Pushed" || collision.gameObject.tag == "Pusher")
            {
                // Only contact time counts, using Time.deltaTime, which inside physics callbacks
                // equals the fixed step.
                pushTimer += Time.deltaTime;
                if (pushTimer > pushTime)
                {
                    pushing = false;
                    avoidTimer = 0f;
                    AudioController.instance.PlayPositionedOneShot(SoundEnum.MummyOutro, transform.position);
                }
                contactReported = true;
            }
        }
    }

    // FixedUpdate is called once per unit of time
    virtual protected void FixedUpdate()
    {
        // With no target, or once deactivated, the mummy does nothing.
        if (pushedTarget == null)
        {
            return;
        }
        if (deactivated)
        {
            return;
        }

        Vector3 moveVector = pushedTarget.transform.position - transform.position;
        if (!activated)
        {
            // Squared distances are compared, so with the default of 100 the target must be closer
            // than 100 units; until then FixedUpdate returns without moving.
            if (moveVector.sqrMagnitude < activationDistacne * activationDistacne)
            {
                activated = true;
                myRigidBody.isKinematic = false;
                myRigidBody.GetComponent<Collider>().enabled = true;
                animator.gameObject.SetActive(true);
                appearPS.Play();
                AudioController.instance.PlayPositionedOneShot(appearSound, transform.position);
                AudioController.instance.PlayPositionedOneShot(SoundEnum.MagicExplosion, transform.position);
            }
            else
            {
                return;
            }
        }

        // Height is dropped so the direction stays horizontal before it is scaled by speed.
        moveVector.y = 0;
        moveVector = moveVector.normalized;
        Vector3 currentMoveVector = (movementSpeed * Time.fixedDeltaTime) * moveVector;
        if (!pushing)
        {
            // While not pushing, the mummy moves away at half speed. Example: movementSpeed 5 with
            // a 0.02 s step gives 0.1 toward the target, so minus 0.05 here.
            currentMoveVector = currentMoveVector * -0.5f;
            avoidTimer += Time.fixedDeltaTime;
            if (avoidTimer > avoidTime)
            {
                if (dissappearAfterPushed)
                {
                    // deactivated is never cleared, so FixedUpdate does nothing from here on.
                    deactivated = true;
                    myRigidBody.isKinematic = true;
                    myRigidBody.GetComponent<Collider>().enabled = false;
                    animator.gameObject.SetActive(false);
                    disappearPS.Play();
                    AudioController.instance.PlayPositionedOneShot(SoundEnum.MagicExplosion, transform.position);
                }
                else
                {
                    // Without disappearing the cycle restarts, and contacts build pushTimer from
                    // zero again.
                    pushTimer = 0f;
                    pushing = true;
                }
            }
        }

        // tippyFudge replaces slope help with a 2.5× boost on the step after a reported contact.
        // contactReported is set only while pushing, and is cleared here so each report boosts once.
        if (tippyFudge)
        {
            if (contactReported)
            {
                currentMoveVector = currentMoveVector * 2.5f;
                contactReported = false;
            }
        }
        else
        {
            if (slopeHelper && currentMoveVector.sqrMagnitude > 0f)
            {
                currentMoveVector.y = slopeHelpFactor;
            }
            else if (!slopeHelper)
            {
                currentMoveVector.y = 0f;
            }
        }

        myRigidBody.AddForce(currentMoveVector, forceMode);
        currentMoveVector.y = 0;

        SetSpeed(currentMoveVector.magnitude);

        // While pushing with tippyFudge the body faces the intended move; otherwise it faces its
        // actual velocity.
        if (tippyFudge && pushing)
        {
            SetCharacterRotation(currentMoveVector);
        }
        else
        {
            SetCharacterRotation(myRigidBody.velocity);
        }
    }

    // Turn the character towards its movement direction
    virtual protected void SetCharacterRotation(Vector3 movementVector)
    {
        movementVector.y = 0;
        if (movementVector.sqrMagnitude > 0f)
        {
            Quaternion quat = Quaternion.LookRotation(movementVector, Vector2.up);
            // Lerping by 2 * fixedDeltaTime turns gradually, covering a fixed fraction of the
            // remaining angle each step.
            animator.transform.rotation = Quaternion.Lerp(animator.transform.rotation, quat, 2f * Time.fixedDeltaTime);
        }
    }
}
