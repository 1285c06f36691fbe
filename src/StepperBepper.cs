/*
 * Moves a rigidbody back and forth between its placed position and that position plus moveAmount,
 * in physics steps, without end. Start records both ends, optionally starts a silent looping servo
 * sound, and launches the cycle: glide out over moveTime, pause downTime, glide back, pause
 * upTime, repeat. The servo is audible only while gliding, a gas-release sound plays at each
 * arrival, and OnDisable destroys the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StepperBepper : MonoBehaviour {
	public Vector3 moveAmount;
    public float upTime = 1f;
    public float downTime = 1f;
    public float moveTime = 2f;

	private Rigidbody myRigidBody;
	private Vector3 startPosition;
	private Vector3 endPosition;
    public bool playSound;
    private AudioSource moveSound;

	// Use this for initialization
	void Start () {
		startPosition = transform.position;
		endPosition = startPosition + moveAmount;
		myRigidBody = GetComponent<Rigidbody>();

        if (playSound)
        {
            moveSound = AudioController.instance.PlayMovingPositioned(SoundEnum.ServoLoop, transform, null, 1f);
            moveSound.loop = true;
            moveSound.volume = 0;
            moveSound.pitch = 0.5f;
        }

		StopAllCoroutines();
		StartCoroutine(DoStepCycle());
	}

    void OnDisable()
    {
        if (moveSound != null)
        {
            Destroy(moveSound.gameObject);
        }
    }

	IEnumerator DoStepCycle() {
        if (playSound && moveSound != null)
        {
            moveSound.volume = 1f;
        }

		// Move forwards
		float timer = 0;
		while (timer < moveTime) {
			// Example: moveTime 2 and timer 0.5 place the body 25% of the way.
			float percent = timer / moveTime;
			myRigidBody.MovePosition(Vector3.Lerp(startPosition, endPosition, percent));
			yield return new WaitForFixedUpdate();
			timer += Time.deltaTime;
		}
		// The loop exits before percent reaches 1, so the end is set exactly here.
		myRigidBody.MovePosition(endPosition);

        if (playSound && moveSound != null)
        {
            moveSound.volume = 0f;
            AudioController.instance.PlayPositionedOneShot(SoundEnum.GasRelease, transform.position, null, 1f);

        }

		// Pause
		timer = 0;
		while (timer < downTime) {
			yield return new WaitForFixedUpdate();
			timer += Time.deltaTime;
		}

        if (playSound && moveSound != null)
        {
            moveSound.volume = 1f;
        }


        // Move backwards
		timer = 0;
		while (timer < moveTime) {
			float percent = timer / moveTime;
			myRigidBody.MovePosition(Vector3.Lerp(endPosition, startPosition, percent));
			yield return new WaitForFixedUpdate();
			timer += Time.deltaTime;
		}
		myRigidBody.MovePosition(startPosition);


        if (playSound && moveSound != null)
        {
            moveSound.volume = 0f;
            AudioController.instance.PlayPositionedOneShot(SoundEnum.GasRelease, transform.position, null, 1f);
        }

		// Pause
		timer = 0;
		while (timer < upTime) {
			yield return new WaitForFixedUpdate();
			timer += Time.deltaTime;
		}
		// Each cycle launches a fresh coroutine instead of looping in place.
		StartCoroutine(DoStepCycle());
	}
}
