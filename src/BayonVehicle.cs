/*
 * Drives a tracked vehicle from four physical buttons and keeps its tread animations, particles
 * and engine sounds in step with the drive. Each physics step, FixedUpdate reads the buttons'
 * pressed flags and applies yaw torque and forward or backward force to the Rigidbody. It then
 * picks one of ten drive states and restarts effects only when that state differs from the last
 * step's. Collision callbacks count terrain contacts. With jump physics on, a count of zero cuts
 * steering and drive, and the step on which the count drops to zero also silences ground effects.
 * OnEnable's coroutine nudges the spring joint and creates the looping sounds, which OnDisable
 * destroys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BayonVehicle : MonoBehaviour {
    private Rigidbody myRigidBody;
    public float moveSpeed = 20;
    public float rotateSpeed = 10;
    public ForceMode forceMode = ForceMode.VelocityChange;

    /// <summary>
    /// Spring strength is read in Awake, and JointFix sets the joint relative to this stored value,
    /// so re-enabling never drifts it.
    /// </summary>
    public SpringJoint springJoint;
    private float jointForce;

    public BayonVehicleButton forwardButton;
    public BayonVehicleButton backwardButton;
    public BayonVehicleButton leftButton;
    public BayonVehicleButton rightButton;

    /// <summary>
    /// When true, drive goes through currentSpeed with acceleration and coasting, and stops while
    /// off terrain. When false, each pressed drive button pushes at full moveSpeed.
    /// </summary>
    public bool useJumpPhysics = false;
    public float jumpPhysicsAccel = 1000;
    /// <summary>
    /// Signed drive value kept within -moveSpeed..moveSpeed. It keeps its value while the vehicle
    /// is airborne, because nothing changes it then.
    /// </summary>
    private float currentSpeed = 0;

    /// <summary>
    /// Playback speeds for the full and slow tread clips, applied once in Awake.
    /// </summary>
    [Range(0, 0.5f)]
    public float regularSpeed = 0.2f;
    [Range(0, 0.5f)]
    public float slowSpeed = 0.1f;

    public Animation leftTread;
    public Animation rightTread;

    public List<ParticleSystem> leftForwardPS;
    public List<ParticleSystem> leftBackwardPS;
    public List<ParticleSystem> rightForwardPS;
    public List<ParticleSystem> rightBackwardPS;

    /// <summary>
    /// Number of Terrain-tagged colliders currently touching the vehicle; zero means no ground
    /// contact.
    /// </summary>
    private int touchedTerrainCounts = 0;

    /// <summary>
    /// These looping sources are created in JointFix, so they are null for the first two frames
    /// after each enable; every use checks for null.
    /// </summary>
    private AudioSource motorSound;
    private AudioSource movementSound;
    private AudioSource movementSound2;

    /// <summary>
    /// Drive state code last applied: 0 idle; 1, 2, 3 right alone, with back, with forward; 4, 5, 6
    /// left alone, with back, with forward; 7 back; 8 forward; 9 conflicting buttons.
    /// </summary>
    private int stateLastFrame = 0;
    /// <summary>
    /// Contact count at the end of the previous step, used to detect take-off and landing edges.
    /// </summary>
    private int touchedTerrainCountsLastFrame = 0;
    void Awake() {
        myRigidBody = gameObject.GetComponent<Rigidbody>();

        // The joint must be assigned. Its spring is read before any change so that JointFix can
        // set values relative to it.
        jointForce = springJoint.spring;

        // Each tread Animation needs clips named Forward, Back, ForwardSlow and BackSlow; a
        // missing name makes the indexer return null and Awake throws.
        leftTread["Forward"].speed = regularSpeed;
        leftTread["Back"].speed = regularSpeed;
        leftTread["ForwardSlow"].speed = slowSpeed;
        leftTread["BackSlow"].speed = slowSpeed;

        rightTread["Forward"].speed = regularSpeed;
        rightTread["Back"].speed = regularSpeed;
        rightTread["ForwardSlow"].speed = slowSpeed;
        rightTread["BackSlow"].speed = slowSpeed;
    }

    /// <summary>
    /// Destroys the sound objects instead of only stopping them; the next enable creates fresh ones
    /// through JointFix.
    /// </summary>
    void OnDisable() {
        if (motorSound != null) {
            Destroy(motorSound.gameObject);
        }
        if (movementSound != null) {
            Destroy(movementSound.gameObject);
        }
        if (movementSound2 != null) {
            Destroy(movementSound2.gameObject);
        }
    }

    /// <summary>
    /// Each entering Terrain collider adds one contact, so overlapping terrain pieces are counted
    /// separately and only leaving all of them brings the count back to zero.
    /// </summary>
    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Terrain") {
            Debug.Log("Yeah yeah terrain!");
            touchedTerrainCounts++;
        }
    }

    private void OnCollisionExit(Collision collision) {
        if (collision.gameObject.tag == "Terrain") {
            Debug.Log("Oh no terrain!");
            touchedTerrainCounts--;
        }
    }

    /// <summary>
    /// Runs on every enable, including the first, which comes after Awake has stored jointForce.
    /// </summary>
    void OnEnable() {
        StartCoroutine(JointFix());
    }

    /// <summary>
    /// Waits a frame, sets the spring one below the stored value, then waits another frame and sets
    /// it one above, so the joint sees two spring changes. Both values are relative to jointForce,
    /// so repeated enables always end at jointForce + 1. Only after this are the sounds created.
    /// </summary>
    IEnumerator JointFix() {
        yield return null;
        springJoint.spring = jointForce - 1;
        yield return null;
        springJoint.spring = jointForce + 1;

        // The motor loop starts at idle volume 0.25 and the two movement loops start silent; the
        // drive states in FixedUpdate raise them.
        motorSound = AudioController.instance.PlayMovingPositioned(SoundEnum.MotorLoop1, transform);
        motorSound.loop = true;
        motorSound.volume = 0.25f;
        movementSound = AudioController.instance.PlayMovingPositioned(SoundEnum.TiltRockLoop, transform);
        movementSound.loop = true;
        movementSound.volume = 0f;

        movementSound2 = AudioController.instance.PlayMovingPositioned(SoundEnum.MotorLoop2, transform);
        movementSound2.loop = true;
        movementSound2.volume = 0f;
    }

    void FixedUpdate() {
        // takingOff is set only with jump physics and no terrain contact. It blocks steering
        // torque and, in jump mode, any change to currentSpeed or drive force.
        bool takingOff = false;
        if (useJumpPhysics && touchedTerrainCounts == 0) {
            takingOff = true;
        }
        // Steering always uses VelocityChange, whatever forceMode is set to, so angular velocity
        // grows by rotateSpeed * fixedDeltaTime each step regardless of mass. Holding both turn
        // buttons cancels out.
        if (rightButton.buttonPressed && !takingOff) {
            myRigidBody.AddTorque(rotateSpeed * Time.fixedDeltaTime * Vector3.up, ForceMode.VelocityChange);
        }
        if (leftButton.buttonPressed && !takingOff) {
            myRigidBody.AddTorque(rotateSpeed * Time.fixedDeltaTime * Vector3.down, ForceMode.VelocityChange);
        }
        if (useJumpPhysics) {
            if (!takingOff) {
                // Forward wins when both drive buttons are held, since backward is only checked in
                // the else branch.
                if (forwardButton.buttonPressed) {
                    // Acceleration is ten times stronger when reversing. With fixedDeltaTime 0.02
                    // and jumpPhysicsAccel 1000, one step adds 20. From currentSpeed -20, pressing
                    // forward adds 200, giving 180, which is clamped to a moveSpeed of 20.
                    currentSpeed += Time.fixedDeltaTime * jumpPhysicsAccel * (currentSpeed < 0 ? 10 : 1);
                    if (currentSpeed > moveSpeed) {
                        currentSpeed = moveSpeed;
                    }
                    myRigidBody.AddForce(Time.fixedDeltaTime * currentSpeed * transform.forward, forceMode);
                } else if (backwardButton.buttonPressed) {
                    currentSpeed -= Time.fixedDeltaTime * jumpPhysicsAccel * (currentSpeed > 0 ? 10 : 1);
                    if (currentSpeed < -moveSpeed) {
                        currentSpeed = -moveSpeed;
                    }
                    myRigidBody.AddForce(Time.fixedDeltaTime * currentSpeed * transform.forward, forceMode);
                } else {
                    // With no drive button held, currentSpeed decays toward zero at five times the
                    // acceleration without overshooting, and no force is applied while coasting.
                    // For example, 20 minus 5*0.02*1000 = 100 gives -80, which is clamped to 0.
                    if (currentSpeed < 0) {
                        currentSpeed += 5 * Time.fixedDeltaTime * jumpPhysicsAccel;
                        if (currentSpeed > 0) {
                            currentSpeed = 0;
                        }
                    } else if (currentSpeed > 0) {
                        currentSpeed -= 5 * Time.fixedDeltaTime * jumpPhysicsAccel;
                        if (currentSpeed < 0) {
                            currentSpeed = 0;
                        }
                    }
                }
            }
        } else {
            // Without jump physics the two buttons apply independently, so holding both cancels,
            // and drive continues even while off terrain.
            if (forwardButton.buttonPressed) {
                myRigidBody.AddForce(Time.fixedDeltaTime * moveSpeed * transform.forward, forceMode);
            }
            if (backwardButton.buttonPressed) {
                myRigidBody.AddForce(Time.fixedDeltaTime * -moveSpeed * transform.forward, forceMode);
            }
        }


        // Conflicting button pairs go to state 9, which stops treads and particles and sets the
        // same idle sound levels as state 0.
        if ((leftButton.buttonPressed && rightButton.buttonPressed) || (forwardButton.buttonPressed && backwardButton.buttonPressed)) {
            if (stateLastFrame != 9) {
                leftTread.Stop();
                rightTread.Stop();
                foreach (ParticleSystem ps in leftForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in leftBackwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightBackwardPS) {
                    ps.Stop();
                }

                if (motorSound != null) {
                    motorSound.volume = 0.25f;
                }
                if (movementSound != null) {
                    movementSound.volume = 0f;
                }
                if (movementSound2 != null) {
                    movementSound2.volume = 0f;
                }
            }
            stateLastFrame = 9;
        } else if (forwardButton.buttonPressed && !leftButton.buttonPressed && !rightButton.buttonPressed) {
            if (stateLastFrame != 8) {
                leftTread.Play("Forward");
                rightTread.Play("Forward");
                foreach (ParticleSystem ps in leftForwardPS) {
                    ps.Play();
                }
                foreach (ParticleSystem ps in leftBackwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightForwardPS) {
                    ps.Play();
                }
                foreach (ParticleSystem ps in rightBackwardPS) {
                    ps.Stop();
                }

                if (motorSound != null) {
                    motorSound.volume = 0.5f;
                }
                if (movementSound != null) {
                    movementSound.volume = 0.5f;
                }
                if (movementSound2 != null) {
                    movementSound2.volume = 0.5f;
                }
            }
            stateLastFrame = 8;
        } else if (backwardButton.buttonPressed && !leftButton.buttonPressed && !rightButton.buttonPressed) {
            if (stateLastFrame != 7) {
                leftTread.Play("Back");
                rightTread.Play("Back");
                foreach (ParticleSystem ps in leftForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in leftBackwardPS) {
                    ps.Play();
                }
                foreach (ParticleSystem ps in rightForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightBackwardPS) {
                    ps.Play();
                }

                if (motorSound != null) {
                    motorSound.volume = 0.5f;
                }
                if (movementSound != null) {
                    movementSound.volume = 0.5f;
                }
                if (movementSound2 != null) {
                    movementSound2.volume = 0.5f;
                }
            }
            stateLastFrame = 7;
        } else if (leftButton.buttonPressed) {
            if (forwardButton.buttonPressed) {
                if (stateLastFrame != 6) {
                    leftTread.Play("ForwardSlow");
                    rightTread.Play("Forward");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Stop();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 6;
            } else if (backwardButton.buttonPressed) {
                if (stateLastFrame != 5) {
                    leftTread.Play("Back");
                    rightTread.Play("BackSlow");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Play();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 5;
            } else {
                if (stateLastFrame != 4) {
                    leftTread.Play("Back");
                    rightTread.Play("Forward");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Stop();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 4;
            }
        } else if (rightButton.buttonPressed) {
            if (forwardButton.buttonPressed) {
                if (stateLastFrame != 3) {

                    leftTread.Play("Forward");
                    rightTread.Play("ForwardSlow");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Stop();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 3;
            } else if (backwardButton.buttonPressed) {
                if (stateLastFrame != 2) {

                    leftTread.Play("BackSlow");
                    rightTread.Play("Back");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Play();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 2;
            } else {
                if (stateLastFrame != 1) {
                    leftTread.Play("Forward");
                    rightTread.Play("Back");
                    foreach (ParticleSystem ps in leftForwardPS) {
                        ps.Play();
                    }
                    foreach (ParticleSystem ps in leftBackwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightForwardPS) {
                        ps.Stop();
                    }
                    foreach (ParticleSystem ps in rightBackwardPS) {
                        ps.Play();
                    }

                    if (motorSound != null) {
                        motorSound.volume = 0.5f;
                    }
                    if (movementSound != null) {
                        movementSound.volume = 0.5f;
                    }
                    if (movementSound2 != null) {
                        movementSound2.volume = 0.5f;
                    }
                }
                stateLastFrame = 1;
            }
        } else {
            // Idle stops all effects, returns the motor loop to 0.25 and silences both movement
            // loops.
            if (stateLastFrame != 0) {
                leftTread.Stop();
                rightTread.Stop();
                foreach (ParticleSystem ps in leftForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in leftBackwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightForwardPS) {
                    ps.Stop();
                }
                foreach (ParticleSystem ps in rightBackwardPS) {
                    ps.Stop();
                }
                if (movementSound != null) {
                    movementSound.volume = 0f;
                }

                if (motorSound != null) {
                    motorSound.volume = 0.25f;
                }
                if (movementSound2 != null) {
                    movementSound2.volume = 0f;
                }
            }
            stateLastFrame = 0;
        }

        // Runs after the state branch, so it overrides it. On the step the last terrain contact
        // ends, particles stop and the first movement loop is muted, while treads, motor and
        // second loop keep their state. stateLastFrame is left unchanged, so these effects stay
        // off until the drive state changes.
        if (touchedTerrainCountsLastFrame > 0 && touchedTerrainCounts == 0) {
            foreach (ParticleSystem ps in leftForwardPS) {
                ps.Stop();
            }
            foreach (ParticleSystem ps in leftBackwardPS) {
                ps.Stop();
            }
            foreach (ParticleSystem ps in rightForwardPS) {
                ps.Stop();
            }
            foreach (ParticleSystem ps in rightBackwardPS) {
                ps.Stop();
            }
            if (movementSound != null) {
                movementSound.volume = 0f;
            }
        } else if (touchedTerrainCountsLastFrame == 0 && touchedTerrainCounts > 0) {
            stateLastFrame = 0;
        }

        // Stored last so the next step can compare against this step's count.
        touchedTerrainCountsLastFrame = touchedTerrainCounts;
    }
}
