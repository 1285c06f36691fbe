/*
 * Gives a platform two movements. The first time an object tagged "Pushed" or "Pusher" enters its
 * trigger, DoTip plays dust, sound and wiggles, waits tipDelay, then eases the tipObject rigidbody
 * from its start pose to targetTransform over tipTime and snaps it there. Every physics step
 * OnTriggerStay adds up where such objects sit along local x, and FixedUpdate turns that into a
 * yaw speed that rotates targetTransform about the platform's up axis, clamped to ±maxAngle.
 * Because the tip lerps toward targetTransform each step, turning it during the tip changes where
 * the object ends up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TipPlatform : MonoBehaviour {
	public float tipTime = 10;
	public float tipDelay = 1.5f;
	/// <summary>
	/// Set on the first qualifying entry so the tip runs only once.
	/// </summary>
	private bool tipped = false;
	private bool done = false;

	public Rigidbody tipObject;
	public Transform targetTransform;
	private AudioSource rockloop;
	public List<Wiggler> wigglers;

	public ParticleSystem upDust;
	public ParticleSystem downDust;

	/// <summary>
	/// tiltOffset is summed by OnTriggerStay and used up by FixedUpdate. currentAngle is the yaw
	/// applied so far, in degrees.
	/// </summary>
	private float tiltOffset;
	private float tiltSpeed;
	public float tiltMaxSpeed = 5f;
	public float tiltAccel = 15f;
	public float maxAngle = 25f;
	private float currentAngle;


	void OnTriggerEnter (Collider collider) {
		if (tipped) {
			return;
		}
		if (collider.gameObject.tag == "Pushed" || collider.gameObject.tag == "Pusher") {
			tipped = true;
			StartCoroutine(DoTip());
		}
	}
	void OnDisable () {
		if (rockloop != null) {
			rockloop.Stop();
		}
	}
	IEnumerator DoTip () {
		AudioController.instance.PlayPositionedOneShot(SoundEnum.TiltRockIntro, transform.position);
		upDust.Play();
		downDust.Play();
		downDust.Emit(15);

		foreach (Wiggler wig in wigglers) {
			// Each wiggler has a 70% chance to react.
			if (Random.value < 0.7f) {
				wig.Wiggle(tipDelay);
			}
		}

		yield return new WaitForSeconds(tipDelay);
		rockloop = AudioController.instance.PlayMovingPositioned(SoundEnum.TiltRockLoop, transform);
		rockloop.loop = true;
		rockloop.volume = 0.5f;

		Quaternion startRot = tipObject.transform.rotation;
		Vector3 startPos = tipObject.transform.position;

		float timer = 0f;
		StartCoroutine(DoRandomWiggles(tipTime));
		while (timer < tipTime) {
			float percent = timer / tipTime;
			percent = Easing.Quadratic.In(percent);
			tipObject.MoveRotation(Quaternion.Lerp(startRot, targetTransform.rotation, percent));
			tipObject.MovePosition(Vector3.Lerp(startPos, targetTransform.position, percent));
			// Advancing by fixedDeltaTime after each fixed step keeps the MovePosition and
			// MoveRotation calls in step with physics.
			yield return new WaitForFixedUpdate();
			timer += Time.fixedDeltaTime;
		}

		// The loop stops before percent reaches 1, so the final pose is set exactly.
		tipObject.MoveRotation(targetTransform.rotation);
		tipObject.MovePosition(targetTransform.position);

		AudioController.instance.PlayPositionedOneShot(SoundEnum.TiltRockOutro, transform.position);
		upDust.Play();
		downDust.Stop();
		downDust.Emit(15);

		rockloop.Stop();
		foreach (Wiggler wig in wigglers) {
			if (Random.value < 0.7f) {
				wig.Wiggle(0.1f, 2f);
			}
		}
		done = true;
	}
	IEnumerator DoRandomWiggles (float time) {
		// Every 0.4 s each wiggler has a 10% chance to wiggle, with a strength of 1 - timer/time.
		// For time 10 the first wiggle comes after 0.4 s with timer 9.2, a strength of 0.08, and
		// strength nears 1 at the end.
		float timer = time;
		float timePerWiggle = 0.4f;
		timer -= timePerWiggle;
		while (timer > 0) {
			yield return new WaitForSeconds(timePerWiggle);
			timer -= timePerWiggle;
			foreach (Wiggler wig in wigglers) {
				if (Random.value < 0.1f) {
					wig.Wiggle(timePerWiggle/2f, 1f-timer/time);
				}
			}
		}
	}

	void OnTriggerStay (Collider collider) {
		if (collider.gameObject.tag == "Pusher" || collider.gameObject.tag == "Pushed") {
			Vector3 relativePos = transform.InverseTransformPoint(collider.transform.position);

			// The sign follows local x and the size grows with distance from the centre. A local
			// position of (2,0,0) gives angle 0 and adds 2.
			float angle = Mathf.Atan2(relativePos.z, relativePos.x);
			float cosAngle = Mathf.Cos(angle) * relativePos.magnitude;
			tiltOffset += cosAngle;
		}
	}
	void FixedUpdate () {
		// Against the current spin, speed also drops by an extra 2x, so reversing decelerates
		// three times as fast. With no offset the speed is left as it is.
		if (tiltOffset < 0) {
			tiltSpeed -= Time.fixedDeltaTime * tiltAccel;
			if (tiltSpeed > 0) {
				tiltSpeed -= Time.fixedDeltaTime*2f * tiltAccel;
			}
			if (tiltSpeed < -tiltMaxSpeed) {
				tiltSpeed = -tiltMaxSpeed;
			}
		} else if (tiltOffset > 0) {
			tiltSpeed += Time.fixedDeltaTime * tiltAccel;
			if (tiltSpeed < 0) {
				tiltSpeed += Time.fixedDeltaTime*2f * tiltAccel;
			}
			if (tiltSpeed > tiltMaxSpeed) {
				tiltSpeed = tiltMaxSpeed;
			}
		}
		// Only the change in the clamped angle is applied. At ±maxAngle the speed stays, but
		// nothing rotates.
		float desiredAngle = currentAngle + Time.fixedDeltaTime * tiltSpeed;
		if (desiredAngle > maxAngle) {
			desiredAngle = maxAngle;
		}
		if (desiredAngle < -maxAngle) {
			desiredAngle = -maxAngle;
		}
		float deltaAngle = desiredAngle - currentAngle;
		currentAngle = desiredAngle;
		targetTransform.RotateAround(transform.position, Vector3.up, deltaAngle);
		// Cleared so OnTriggerStay can sum again from zero before the next FixedUpdate.
		tiltOffset = 0;
	}
}
