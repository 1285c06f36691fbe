/*
 * Adds a pull toward the joint's connected anchor to the inherited movement, proportional to
 * distance: with a 0.02 s step, 0.02 × 30 × 10 = 6 units/s² per metre.
 */
using UnityEngine;

public class HumanoidPullerSpringFix : HumanoidPuller
{
	private float zipForce = 10f;

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		Vector3 connectedBodyCenter = this.springJoint.connectedBody.transform.TransformPoint(this.springJoint.connectedAnchor);
		this.myRigidBody.AddForce(Time.fixedDeltaTime * 30f * zipForce * (connectedBodyCenter - this.transform.position), ForceMode.Acceleration); 
	}
}
