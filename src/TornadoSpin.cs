/*
 * Moves the object along a rising spiral around centerTransform over movementTime seconds. The
 * radius grows from minRadius to maxRadius through rotationTimes full turns up to
 * verticalDisplacement. It then stops the particles and restarts from the spiral's start.
 */
using UnityEngine;

public class TornadoSpin : MonoBehaviour {
	public Transform centerTransform;
	public Vector3 thisforward = Vector3.forward;

	public ParticleSystem myPS;

	public float timerStart;

	private float timer;
	public float verticalDisplacement = 30f;
	public float movementTime = 5f;
	public float minRadius = 5f;
	public float maxRadius = 6.5f;
	public float rotationTimes = 10f;

	void Start () {
		timer = timerStart;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if (timer > movementTime) {
			// On the next frame the timer is still negative, so the branch below resets it to 0 at
			// once.
			timer = -10f;
			myPS.Stop();
		} else if (timer < 0) {
			timer = 0f;
			float tempTimer = 0f;

			// With tempTimer at 0 this is the spiral's start: minRadius, no turn and no height.
			Vector3 turnVec = Mathf.Lerp(minRadius, maxRadius, tempTimer) * thisforward;
			turnVec = Quaternion.AngleAxis(Mathf.Lerp(0, 360f * rotationTimes, tempTimer), Vector3.up) * turnVec;
			Vector3 verticalPos = Mathf.Lerp(0, verticalDisplacement, tempTimer) * Vector3.up;
			transform.position = centerTransform.position + turnVec + verticalPos;
			myPS.Play();
		} else {
			// For movementTime 5 and timer 2.5: percent 0.5, radius 5.75, 1800 degrees of turn and
			// height 15.
			float percent = timer/movementTime;
			Vector3 turnVec = Mathf.Lerp(minRadius, maxRadius, percent) * thisforward;
			turnVec = Quaternion.AngleAxis(Mathf.Lerp(0, 360f*rotationTimes, percent), Vector3.up) * turnVec;
			Vector3 verticalPos = Mathf.Lerp(0, verticalDisplacement, percent)*Vector3.up;
			transform.position = centerTransform.position + turnVec + verticalPos;
		}
	}
}
