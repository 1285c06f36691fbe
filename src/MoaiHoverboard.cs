/*
 * Hoverboard pushed object that drives itself forward only while touching terrain, with a looping
 * motor sound and dust that follow the thrust. OnEnable starts the motor silent at base pitch, and
 * collision enter and exit keep a count of terrain contacts that gates the thrust in FixedUpdate.
 * OnDisable and OnRoundEnd destroy the motor sound; OnRoundEnd also stops the dust.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MoaiHoverboard : Pushed {
	public float speedVar = 50f;
    AudioSource hoverboardSound;

    float hovervolLow = 0f;
    float hovervolHigh = 1f;

    float hoverfreqLow = 1f;
    float hoverfreqHigh = 2f;

    public List<ParticleSystem> dustPS;

    /// <summary>
    /// Number of Terrain-tagged colliders touched now; above zero means grounded.
    /// </summary>
    int hovertouchedTerrainCounts = 0;

    // Use this for initialization
    protected override void Start () {
	    base.Start();
    }

    void OnEnable() {
        hoverboardSound = AudioController.instance.PlayMovingPositioned(SoundEnum.ElectricMotorLoop, transform, null, 1f);
        hoverboardSound.loop = true;
        hoverboardSound.volume = hovervolLow;
        hoverboardSound.pitch = hoverfreqLow;
    }

    protected override void OnDisable() {
        base.OnDisable();

        if (hoverboardSound != null) {
            // Re-enabling calls OnEnable again, which obtains a new looping source.
            Destroy(hoverboardSound.gameObject);
        }
    }

    public override void OnRoundEnd() {
        base.OnRoundEnd();
        if(hoverboardSound != null) {
            Destroy(hoverboardSound.gameObject);
        }

        foreach (ParticleSystem ps in dustPS) {
            if(ps != null) {
                ps.Stop();
            }
        }

        EndRound();
    }
	
	protected override void FixedUpdate () {
        base.FixedUpdate();
        if (hovertouchedTerrainCounts > 0) {
            Vector3 forward = transform.forward;
            // Thrust stays horizontal: the vertical part of forward is dropped and the rest
            // normalized below.
            forward.y = 0;

            float angle = Vector3.Angle(Vector3.up, transform.up);
            // Tilt from upright sets thrust strength, full from 30 degrees: 15 degrees gives 0.5.
            float forwardVariance = Mathf.Min(angle / 30, 1f);

            angle = Vector3.Angle(Vector3.up, transform.forward);
            // Under 90 degrees between forward and up means the nose points upward, which cuts
            // thrust to zero.
            if (angle < 90) {
                forwardVariance = 0f;
            }

			myRigidBody.AddForceAtPosition(speedVar * forwardVariance * Time.fixedDeltaTime * forward.normalized, transform.position, ForceMode.Acceleration);
            if (hoverboardSound != null) {
                // Audio and dust saturate five times sooner: 3 degrees of tilt gives 0.1 thrust
                // and 0.5 here, so volume 0.5, pitch 1.5 and 5 dust particles per second.
                forwardVariance = Mathf.Min(1f, forwardVariance * 5f);
                hoverboardSound.volume = Mathf.Lerp(hovervolLow, hovervolHigh, forwardVariance);
                hoverboardSound.pitch = Mathf.Lerp(hoverfreqLow, hoverfreqHigh, forwardVariance);

                foreach (ParticleSystem ps in dustPS) {
                    if (ps != null) {
                        ps.emissionRate = forwardVariance * 10f;
                    }
                }
            }
        } else if (hoverboardSound != null) {
            // Off the terrain there is no thrust, so the motor and dust fall to their lows.
            hoverboardSound.volume = hovervolLow;
            hoverboardSound.pitch = hoverfreqLow;
            foreach (ParticleSystem ps in dustPS) {
                if (ps != null) {
                    ps.emissionRate = 0f;
                }
            }
        }
	}


    protected override void OnCollisionEnter(Collision collision) {
        base.OnCollisionEnter(collision);
        if(collision.gameObject.tag == "Terrain") {
            Debug.Log("Yeah yeah terrain!");
            hovertouchedTerrainCounts += 1;
        }
    }

    protected void OnCollisionExit(Collision collision) {
        if (collision.gameObject.tag == "Terrain") {
            Debug.Log("Oh no terrain!");
            hovertouchedTerrainCounts -= 1;
        }
    }

}
