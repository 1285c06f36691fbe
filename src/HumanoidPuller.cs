/*
 * Extends HumanoidPusher for characters tied to a SpringJoint. Instead of facing the stick
 * direction, they face relative to the joint's connected point, and they pass the rotated stick
 * direction to a puller animator. On Kill they remove the joint and its line renderers before the
 * base teardown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HumanoidPuller : HumanoidPusher
{
	public SpringJoint springJoint;

	private bool useBasicRotation;
	private float maxAngle = 90; //Degree

	public void OnEnable()
	{
		if(this.springJoint != null)
		{
			StartCoroutine(this.SpringFix());
		}
	}

	/// <summary>
	/// Nudges spring down and back up twice over four frames, ending at its starting value.
	/// </summary>
	IEnumerator SpringFix()
	{
		this.springJoint.spring = this.springJoint.spring - 1f;
		yield return null;

		this.springJoint.spring = this.springJoint.spring + 1f;
		yield return null;

		this.springJoint.spring = this.springJoint.spring - 1f;
		yield return null;

		this.springJoint.spring = this.springJoint.spring + 1f;
		yield return null;
	}

	protected override void SetCharacterRotation (Vector3 movementVector)
	{
		if(this.animator is PullerCharacterAnimationController)
		{
			Vector3 angleV = (this.transform.rotation *  movementVector);
			angleV = angleV.normalized;
			(this.animator as PullerCharacterAnimationController).SetMultiSpeed(angleV.z, angleV.x);
		}

		// Without a joint there is no pull point, so the plain pusher facing is used.
		if(useBasicRotation == true || this.springJoint == null)
		{
			base.SetCharacterRotation(movementVector);
			return;
		}
		if(movementVector.sqrMagnitude <= 0.0f)
		{
			return;
		}

		if(this.setVelocity)
		{
			// The target is the connected body's position plus connectedAnchor in world axes. With
			// setVelocity the whole body faces away from it; otherwise only the model's parent
			// turns, toward it or away when invertAnimator is set.
			Vector3 dir = this.springJoint.connectedBody.transform.position + this.springJoint.connectedAnchor - this.transform.position;
			dir.y = 0f;

			this.transform.rotation = Quaternion.LookRotation(-dir, Vector2.up);
		}
		else
		{
			Vector3 dir = this.springJoint.connectedBody.transform.position + this.springJoint.connectedAnchor - this.transform.position;
			dir.y = 0f;

			this.animator.transform.parent.rotation = Quaternion.LookRotation((this.invertAnimator) ? -dir : dir, Vector2.up);
		}
	}

	public override void Kill()
	{
		if(this.springJoint != null)
		{
			// Kill Renderers
			LineRenderHelper lineRenderHelper = this.springJoint.gameObject.GetComponent<LineRenderHelper>();
			if(lineRenderHelper != null)
			{
				Destroy(lineRenderHelper);
			}

			LineRenderer lineRenderer = this.springJoint.gameObject.GetComponent<LineRenderer>();
			if(lineRenderer != null)
			{
				Destroy(lineRenderer);
			}

			Destroy(this.springJoint);
		}
		base.Kill();
	}
}
