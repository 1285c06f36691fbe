/*
 * Drives a glider tip rigidbody toward a target point after enable, while contacts with objects
 * tagged Pusher steer it sideways. OnEnable restarts DoMoveToTarget, which starts a looping wind
 * sound and sets doTips. It then pushes the target out to twice its distance from the tip and
 * lerps the tip there until time runs out or the pushed object reports frozen. OnCollisionStay
 * sums signed pusher angles into tiltOffset. FixedUpdate turns that sum into a clamped tilt speed
 * and angle, slides the target along targetAxis, drives sound, wing particles and tip rotation,
 * then clears the sum.
 */
using System.Collections.Generic;
using UnityEngine;

public class Glider : MonoBehaviour
{

	public Vector3 rotationAxis = new Vector3(1f, 0f, 1f);
	public Vector3 compareAxis = new Vector3(-1f, 0f, 1f);
	public Vector3 targetAxis = new Vector3(1f, 0f, -1f);
	public float moveSpeed = 3f;

	public Pushed pushedObject;
	public bool secondGlider;
	public Rigidbody tipObject;
	public Transform targetTransform;
	public List<Component> destroyAtEnd;

	/// <summary>
	/// Target position right after DoMoveToTarget moved it; FixedUpdate places the target at this
	/// point plus currentAngle along targetAxis.
	/// </summary>
	private Vector3 targetStart;

	private Vector3 startPos = Vector3.zero;
	/// <summary>
	/// startPos shifted by the same tilt offset; the second glider lerps from here instead of
	/// startPos.
	/// </summary>
	private Vector3 movedPos = Vector3.zero;
	private bool doTips;
	private AudioSource windSound;
	private Vector3 windSoundOriginalPos;
	public ParticleSystem leftwingPS;
	public ParticleSystem rightwingPS;

	private float tiltOffset;
	private float tiltSpeed;
	public float tiltMaxSpeed = 5f;
	public float tiltAccel = 1f;

	public float maxAngle = 25f;

	private float currentAngle;

	// Use this for initialization
	void Start()
	{

	}

	private void OnEnable()
	{
		// The axes are normalized so that currentAngle * targetAxis in FixedUpdate is a distance
		// of currentAngle units.
		rotationAxis = rotationAxis.normalized;
		compareAxis = compareAxis.normalized;
		targetAxis = targetAxis.normalized;
		// Stopping first keeps a re-enable from running two move coroutines at once.
		StopAllCoroutines();
		StartCoroutine(DoMoveToTarget());
	}

	private void OnDisable()
	{
		if (windSound != null)
		{
			windSound.Stop();
		}
	}

	private System.Collections.IEnumerator DoMoveToTarget()
	{
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		windSound = AudioController.instance.PlayMovingPositioned(SoundEnum.WindLoop, transform, null);
		windSound.loop = true;
		windSound.volume = 0.01f;
		windSoundOriginalPos = windSound.gameObject.transform.localPosition;
		doTips = true;

		Quaternion startRot = tipObject.transform.rotation;
		startPos = tipObject.transform.position;
		// The target is moved by its own offset from the tip, so it ends twice as far away, and
		// moveDelta is then doubled to that full span. Example: tip at x=0 and target at x=2 give
		// a target at x=4 and, at moveSpeed 3, a moveTime of 4/3 s.
		Vector3 moveDelta = targetTransform.transform.position - tipObject.transform.position;
		targetTransform.transform.position += moveDelta;
		targetStart = targetTransform.position;

		moveDelta += moveDelta;

		float timer = 0f;
		float moveTime = moveDelta.magnitude / moveSpeed;
		while (timer < moveTime && !pushedObject.HasFrozen())
		{
			float percent = timer / moveTime;
			// The end point is read each step, so target moves made by FixedUpdate bend the path.
			tipObject.MovePosition(Vector3.Lerp(secondGlider ? movedPos : startPos, targetTransform.position, percent));
			yield return new WaitForFixedUpdate();
			timer += Time.fixedDeltaTime;
		}

		foreach (Component component in destroyAtEnd)
		{
			Destroy(component);
		}
		destroyAtEnd.Clear();

		tipObject.isKinematic = false;
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.tag == "Pusher")
		{
			Vector3 pusherPosition = transform.InverseTransformPoint(collision.transform.position);
			pusherPosition.y = 0;
			// Angle of the pusher around this glider in its flat local plane, measured from
			// compareAxis and signed by the cross product's y, so pushers on either side steer in
			// opposite directions.
			float tilt = Vector3.Angle(compareAxis, pusherPosition);
			if (Vector3.Cross(compareAxis, pusherPosition).y < 0)
			{
				tilt = -tilt;
			}

			// Summed over all contacts in a step and cleared at the end of FixedUpdate.
			tiltOffset += tilt;
		}
	}

	void FixedUpdate()
	{
		if (!doTips)
		{
			return;
		}

		// Only the sign of the sum matters: tiltSpeed ramps by tiltAccel per second toward plus or
		// minus tiltMaxSpeed, and with no push it keeps its current value.
		if (tiltOffset < 0f)
		{
			tiltSpeed -= Time.fixedDeltaTime * tiltAccel;
			if (tiltSpeed < -tiltMaxSpeed)
			{
				tiltSpeed = -tiltMaxSpeed;
			}
		}
		else if (tiltOffset > 0f)
		{
			tiltSpeed += Time.fixedDeltaTime * tiltAccel;
			if (tiltSpeed > tiltMaxSpeed)
			{
				tiltSpeed = tiltMaxSpeed;
			}
		}

		if (windSound != null)
		{
			windSound.volume = Mathf.Lerp(0.01f, 1f, Mathf.Abs(tiltSpeed) / tiltMaxSpeed);
			// At full tilt speed the sound sits 2 units right or left of its starting spot.
			windSound.gameObject.transform.localPosition = windSoundOriginalPos + 2f * (tiltSpeed / tiltMaxSpeed) * Vector3.right;
		}

		float targetAngle = currentAngle + Time.fixedDeltaTime * tiltSpeed;
		if (targetAngle > maxAngle)
		{
			targetAngle = maxAngle;
		}
		if (targetAngle < -maxAngle)
		{
			targetAngle = -maxAngle;
		}

		float deltaAngle = targetAngle - currentAngle;
		currentAngle = targetAngle;

		float tiltPercent = tiltSpeed / tiltMaxSpeed;
		leftwingPS.emissionRate = Mathf.Lerp(1f, 10f, Mathf.Max(0f, -tiltPercent));
		rightwingPS.emissionRate = Mathf.Lerp(1f, 10f, Mathf.Max(0f, tiltPercent));

		// currentAngle, clamped to plus or minus maxAngle, is used as a distance along targetAxis
		// for both the target and the second glider's lerp start.
		targetTransform.position = targetStart + currentAngle * targetAxis;
		movedPos = startPos + currentAngle * targetAxis;
		if (secondGlider)
		{
			// The tip rolls up to 15 degrees around rotationAxis in proportion to tiltSpeed; the
			// second glider is also turned 180 degrees about up.
			tipObject.MoveRotation(Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.AngleAxis((tiltSpeed / tiltMaxSpeed) * 15f, rotationAxis));
		}
		else
		{
			tipObject.MoveRotation(Quaternion.AngleAxis((tiltSpeed / tiltMaxSpeed) * 15f, rotationAxis));
		}

		tiltOffset = 0f;
	}
}
