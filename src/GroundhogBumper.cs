/*
 * Drives a pop-up obstacle: Start treats the placed position as the raised pose and sinks the
 * object by offset along axis, and each enable restarts a looping routine after initialDelay. Each
 * cycle emits dirt and a crumble sound, waits warningTime, swooshes, rises over upMoveTime, holds
 * upTime, sinks over downMoveTime and holds downTime. Hits from Pusher- or Pushed-tagged objects
 * play an impact effect and sound at most once per half second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundhogBumper : MonoBehaviour {
	public Vector3 axis = Vector3.down;
	public float upMoveTime = 0.05f;
	public float upTime = 1f;
	public float downMoveTime = 0.2f;
	public float downTime = 1f;
    public float initialDelay;

    float warningTime = 0.5f;

    public float offset = 1.75f;
    public ParticleSystem dirtSplash;

    Rigidbody myRigidBody;
	Vector3 startPosition;
    public PSPool punchPool;

    public SoundEnum[] collisionSound;
    float coolDown = 0;

    public SoundEnum[] swoosh = new SoundEnum[3] { SoundEnum.Swoosh1, SoundEnum.Swoosh2, SoundEnum.Swoosh3 };
    float swooshVolume = 0.05f;
    public SoundEnum[] crumble = new SoundEnum[3] { SoundEnum.ShortCrumble1, SoundEnum.ShortCrumble2, SoundEnum.ShortCrumble3 };
    float crumbleVolume = 0.05f;


    void Start () {
		startPosition = transform.position;
		myRigidBody = GetComponent<Rigidbody>();
        transform.position = startPosition + offset * axis;

    }

	void OnEnable () {
		// Clears any running cycle so re-enabling never leaves two chains moving the body.
		StopAllCoroutines();
        StartCoroutine(InitialDelay());
	}


	void Update() {
		coolDown -= Time.deltaTime;
	}

	void OnCollisionEnter(Collision collision) {

		if (coolDown <= 0) {
			if(collision.gameObject.tag == "Pusher" || collision.gameObject.tag == "Pushed") {
                if (punchPool != null) {
                    punchPool.PlayImpactPS(collision.contacts[0].point);
                }
                AudioController.instance.PlayPositionedOneShot(collisionSound, collision.contacts[0].point, null, 1f);
				coolDown = 0.5f;
			}
		}
	}

    protected IEnumerator InitialDelay() {
        // OnEnable runs before Start, so this wait and the first yield below keep the routine from
        // using startPosition and myRigidBody before Start sets them.
        yield return new WaitForSeconds(initialDelay);
        StartCoroutine(DoPopUpRoutine());

    }
	protected IEnumerator DoPopUpRoutine () {
		yield return null;

		float timer = 0;
        dirtSplash.Emit(20);
        AudioController.instance.PlayPositionedOneShot(crumble, transform.position, null, crumbleVolume);

        yield return new WaitForSeconds(warningTime);
        AudioController.instance.PlayPositionedOneShot(swoosh, transform.position, null, swooshVolume);

        // Move Up
        while (timer < upMoveTime) {
			yield return null;
			// Time is added after the yield, so the last step passes 1, which Lerp clamps; the
			// snap below makes the raised pose exact.
			timer += Time.deltaTime;
			myRigidBody.MovePosition(Vector3.Lerp(startPosition + offset * axis, startPosition, timer / upMoveTime));
		}
		myRigidBody.MovePosition(startPosition);
		
		// Wait
		yield return new WaitForSeconds(upTime);


		// Move Down
		timer = 0;
		while (timer < downMoveTime) {
			myRigidBody.MovePosition(Vector3.Lerp(startPosition, startPosition + offset * axis,  timer / downMoveTime));
			timer += Time.deltaTime;
			yield return null;
		}
		myRigidBody.MovePosition(startPosition + offset * axis);

		
		// Wait
		yield return new WaitForSeconds(downTime);

		// Each cycle starts a fresh coroutine rather than looping in place.
		StartCoroutine(DoPopUpRoutine());
	}

}
