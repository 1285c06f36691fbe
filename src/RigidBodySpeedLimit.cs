/*
 * Each physics step caps the attached Rigidbody's speed at speedLimit: with limitY the whole
 * velocity is clamped, otherwise only the horizontal XZ part is.
 */
using UnityEngine;

public class RigidBodySpeedLimit : MonoBehaviour {
	public float speedLimit = 100f;
	public bool limitY;
	private Rigidbody myRigidBody;

	void Awake () {
		myRigidBody = GetComponent<Rigidbody>();
	}
	
	void FixedUpdate () {
		if (limitY) {
			// Squared magnitudes avoid a square root, so a limit of 100 compares against 10000.
			if (myRigidBody.velocity.sqrMagnitude > (speedLimit*speedLimit) ) {
				myRigidBody.velocity = speedLimit*myRigidBody.velocity.normalized;
			}
		} else {
			Vector3 velocity = myRigidBody.velocity;
			Vector3 horizontalVelocity = velocity;
			horizontalVelocity.y = 0;
			if (horizontalVelocity.sqrMagnitude > (speedLimit*speedLimit) ) {
				horizontalVelocity = speedLimit*horizontalVelocity.normalized;
				// The original vertical speed is restored, so falling and jumping are never
				// limited.
				horizontalVelocity.y = velocity.y;
				myRigidBody.velocity = horizontalVelocity;
			}
		}
	}
}
