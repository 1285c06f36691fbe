/*
 * A HumanoidPuller that flies. FixedUpdate replaces ground movement with a stick-driven push plus
 * a constant upward force, which is stronger while the stick is deflected. It also swaps the
 * volumes of two looping helicopter sounds and the rotor spin speed to match. The two loops start
 * in Start and are destroyed on Kill or when the component is disabled. When duplicated with a
 * slingshot round assigned, the copy clears its co-op instruction lists, registers itself with
 * that round, disables itself and shifts sideways.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;

public class HumanoidHelicopterMan : HumanoidPuller
{
	public AutoSpinScript autoSpinScript;
	public RoundInstanceBayonSlingshot slingshotRound;
	private AudioSource helicopterLoop;
	private AudioSource helicopterLoop2;
	/// <summary>
	/// Never assigned here, so it stays 0: idle plays only the second loop, and moving plays only
	/// the first.
	/// </summary>
	private float lowVolume;
	private float highVolume = 0.1f;

	public float upwardHelicopterForceActive = 10;
	public float upwardHelicopterForceInactive = 1;

	protected override void Start()
	{
		base.Start();
		this.helicopterLoop = AudioController.instance.PlayMovingPositioned(SoundEnum.HelicopterLoop, this.transform,null);
		this.helicopterLoop.volume = this.lowVolume;
		this.helicopterLoop.loop = true;

		this.helicopterLoop2 = AudioController.instance.PlayMovingPositioned(SoundEnum.HelicopterLoop2, this.transform,null);
		this.helicopterLoop2.volume = this.highVolume;
		this.helicopterLoop2.loop = true;
	}

	public override void Kill()
	{
		base.Kill();
		if(this.helicopterLoop != null)
		{
			Destroy(this.helicopterLoop.gameObject);
		}

		if(this.helicopterLoop2 != null)
		{
			Destroy(this.helicopterLoop2.gameObject);
		}
	}

	/// <summary>
	/// Also covers disabling without Kill, including FixAfterDuplicate setting enabled to false.
	/// </summary>
	void OnDisable()
	{
		if(this.helicopterLoop != null)
		{
			Destroy(this.helicopterLoop.gameObject);
		}

		if(this.helicopterLoop2 != null)
		{
			Destroy(this.helicopterLoop2.gameObject);
		}
	}

	public override void FixAfterDuplicate (GameObject original)
	{
		base.FixAfterDuplicate (original);

		if(this.slingshotRound != null)
		{
			twoPlayerInstructions = new List<CoopBehaviour>();
			threePlayerInstructions = new List<CoopBehaviour>();
			fourPlayerInstructions = new List<CoopBehaviour>();

			this.slingshotRound.helicopterMenGos.Add(this.gameObject);
			this.slingshotRound.helicopterInputScripts.Add(this);
			this.enabled = false;

			// Count is taken after adding, so the second helicopter registered moves 1.5 units to
			// its right, and any other moves 1.5 units to its left.
			if(this.slingshotRound.helicopterMenGos.Count == 2)
			{
				this.transform.position += 1.5f * this.transform.right;
			}
			else
			{
				this.transform.position += -1.5f * this.transform.right;
			}
		}
	}

	/// <summary>
	/// Does not call base.FixedUpdate, so HumanoidPusher's velocity overwrite, its
	/// SetCharacterRotation and its playerCamera null check are all skipped.
	/// </summary>
	protected override void FixedUpdate ()
	{
		InputDevice inputDevice = this.GetInput();
		Vector2 stickInput = (isLeft) ? ( (this.GetInput().GetType() == typeof(KeyboardDeviceInput)) ? (inputDevice as KeyboardDeviceInput).leftStick : inputDevice.LeftStick.Value ) : ( (this.GetInput().GetType() == typeof(KeyboardDeviceInput)) ? (inputDevice as KeyboardDeviceInput).rightStick : inputDevice.RightStick.Value);
		Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		// Forward turned 90 degrees about Y: forward (0,0,1) gives right (1,0,0).
		Vector3 right = new Vector3(forward.z, 0, -forward.x);

		if(setVelocity)
		{
			// Normalizing makes speed independent of how far the stick is pushed. A zero stick
			// stays zero, which selects the idle branch below.
			Vector3 movementForce = this.movementSpeed * Time.fixedDeltaTime * (stickInput.x * right + stickInput.y * forward).normalized;
			if(movementForce.sqrMagnitude <= 0f)
			{
				movementForce.y = Time.fixedDeltaTime * upwardHelicopterForceInactive;
				this.autoSpinScript.spinSpeed = new Vector3(0f, 1.5f, 0f);
				if(this.helicopterLoop != null)
				{
					this.helicopterLoop.volume = this.lowVolume;
				}

				if(this.helicopterLoop2 != null)
				{
					this.helicopterLoop2.volume = this.highVolume;
				}
			}
			else
			{
				movementForce.y = Time.fixedDeltaTime * upwardHelicopterForceActive;
				this.autoSpinScript.spinSpeed = new Vector3(0f, 2.5f, 0f);
				if(this.helicopterLoop != null)
				{
					this.helicopterLoop.volume = this.highVolume;
				}

				if(this.helicopterLoop2 != null)
				{
					this.helicopterLoop2.volume = this.lowVolume;
				}
			}
			// Here lift and movement apply as VelocityChange, which ignores mass; the other branch
			// uses Impulse, which is divided by mass.
			this.myRigidBody.AddForce(movementForce, ForceMode.VelocityChange);
			// Lift is dropped before measuring speed and facing, so the character turns only in
			// the horizontal plane.
			movementForce.y = 0;
			float speed = movementForce.magnitude;
			animator.SetSpeed(speed);

			if(speed > 0)
			{
				this.transform.rotation = Quaternion.LookRotation(movementForce, Vector2.up);
			}
		}
		else
		{
			Vector3 movementForce = this.movementSpeed * Time.fixedDeltaTime * (stickInput.x * right + stickInput.y * forward).normalized;

			if(movementForce.sqrMagnitude <= 0f)
			{
				movementForce.y = Time.fixedDeltaTime * upwardHelicopterForceInactive;
				this.autoSpinScript.spinSpeed = new Vector3(0f, 1.5f, 0f);
				if(this.helicopterLoop != null)
				{
					this.helicopterLoop.volume = this.lowVolume;
				}

				if(this.helicopterLoop2 != null)
				{
					this.helicopterLoop2.volume = this.highVolume;
				}
			}
			else
			{
				movementForce.y = Time.fixedDeltaTime * upwardHelicopterForceActive;
				this.autoSpinScript.spinSpeed = new Vector3(0f, 2.5f, 0f);
				if(this.helicopterLoop != null)
				{
					this.helicopterLoop.volume = this.highVolume;
				}

				if(this.helicopterLoop2 != null)
				{
					this.helicopterLoop2.volume = this.lowVolume;
				}
			}
			this.myRigidBody.AddForce(movementForce, ForceMode.Impulse);
			movementForce.y = 0;
			float speed = movementForce.magnitude;
			animator.SetSpeed(speed);

			if(speed > 0)
			{
				this.transform.rotation = Quaternion.LookRotation(movementForce, Vector2.up);
			}
		}
	}
}
