/*
 * Pogo-riding pusher whose bounce runs on a sine phase and whose steering reads one stick. Update
 * advances the phase, feeds it to the rider and pogo movers and fires spring effects near each
 * zero crossing; contacts with Terrain- or Pushed-tagged objects are counted and let the phase
 * pass its low point. FixedUpdate turns stick input into camera-relative horizontal motion, by
 * setting velocity or adding force, and passes horizontal speed to the pogo animator.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class PogoPusher : HumanoidPusher {
	public float cyclesPerSecond = 1;
	public float timerStart;
	/// <summary>
	/// Phase in radians, seeded from timerStart.
	/// </summary>
	private float sineTimer;

	public SineMove humanoidMover;
	public SineMove pogoMover;

    public List<ParticleSystem> sproingPS;

    bool canSproing = true;

	private int touchedTerrainCounts = 0;

	// Use this for initialization
	protected override void Start () {
		sineTimer = timerStart;
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		float lastSine = Mathf.Sin(sineTimer);
		// Off the ground the phase freezes once |sin| is 0.15 or less and waits for a contact; at
		// 1 cycle per second and 60 frames per second a frame steps about 0.105 radians.
		if (touchedTerrainCounts > 0 || Mathf.Abs(Mathf.Sin(sineTimer)) > 0.15f) {
			sineTimer += Mathf.PI * 2f * cyclesPerSecond * Time.deltaTime;
		}

		// The rider mover runs 0.1 radians behind the pogo mover.
		humanoidMover.UpdateSineTimer(sineTimer-0.1f);
		pogoMover.UpdateSineTimer(sineTimer);

        // The latch plays the effects once at each zero crossing, also when a frame's step passes
        // it by. It rearms only after |sin| passes 0.9, so one play per half cycle.
        if (canSproing && (Mathf.Abs(Mathf.Sin(sineTimer)) < 0.05f || Mathf.Sin(sineTimer) * lastSine < 0))
        {
            foreach (ParticleSystem ps in sproingPS)
            {
                ps.Play();
            }

            AudioController.instance.PlayPositionedOneShot(new SoundEnum[3] {SoundEnum.Spring1, SoundEnum.Spring2, SoundEnum.Spring3}, transform.position, null, 0.25f);
            canSproing = false;
        }
        else if (!canSproing && Mathf.Abs(Mathf.Sin(sineTimer)) > 0.9f)
        {
            canSproing = true;
        }


	}

    protected override void FixedUpdate() {
		InputDevice device = GetInput();

		// isLeft picks the stick; keyboard devices supply it through their own fields, others
		// through InControl's stick controls.
		Vector2 stickInput = isLeft ?
				(GetInput().GetType() == typeof(KeyboardDeviceInput) ? (device as KeyboardDeviceInput).leftStick : device.LeftStick.Value) :
				(GetInput().GetType() == typeof(KeyboardDeviceInput) ? (device as KeyboardDeviceInput).rightStick : device.RightStick.Value);

		Vector3 relForward = playerCamera.transform.TransformDirection(Vector3.forward);
		relForward.y = 0;
		relForward = relForward.normalized;

		// Forward turned 90 degrees about y: forward (0, 0, 1) gives right (1, 0, 0).
		Vector3 relRight = new Vector3(relForward.z, 0, -relForward.x);
		if (setVelocity) {
			// normalized gives full speed for any nonzero stick; only x and z are written below,
			// keeping the vertical bounce velocity.
			Vector3 nextVelocity = movementSpeed * Time.fixedDeltaTime * (stickInput.x * relRight + stickInput.y * relForward).normalized;
			Vector3 current = myRigidBody.velocity;
			current.x = nextVelocity.x;
			current.z = nextVelocity.z;
			myRigidBody.velocity = current;

			current.y = 0;
			float dirSpeed = current.magnitude;
			// Facing changes only while moving, so releasing the stick keeps the last heading.
			if (dirSpeed > 0) {
				transform.rotation = Quaternion.LookRotation(nextVelocity, Vector2.up);
			}

			(animator as PogoCharacterAnimationController).SetCharacterSpeed(current);

        }
        else
        {
			Vector3 dir = movementSpeed * Time.fixedDeltaTime * (stickInput.x * relRight + stickInput.y * relForward).normalized;

			// With slopeHelper and input, y becomes slopeHelpFactor; without slopeHelper it is
			// zeroed.
			if(slopeHelper && dir.sqrMagnitude > 0) {
				dir.y = slopeHelpFactor;
			} else if (!slopeHelper) {
				dir.y = 0;
			}
			myRigidBody.AddForce(dir, forceMode);

			dir = myRigidBody.velocity;
			dir.y = 0;
			(animator as PogoCharacterAnimationController).SetCharacterSpeed(dir);
		}
	}

	public override void OnCollisionEnter(Collision collision) {
		base.OnCollisionEnter(collision);
		if (collision.gameObject.tag == "Terrain" || collision.gameObject.tag == "Pushed") {
			touchedTerrainCounts += 1;
		}
	}

	public override void OnCollisionExit(Collision collision) {
		base.OnCollisionExit(collision);
		if (collision.gameObject.tag == "Terrain" || collision.gameObject.tag == "Pushed") {
			touchedTerrainCounts -= 1;
		}
	}
}
