/*
 * Sprays along transform.right each physics step: a raycast up to maxDistance places the aim
 * marker and, on a Pushed-tagged hit, pushes that object and raises the sprayed sound. Start
 * creates two looping sounds, the spray audible and the sprayed one silent, and OnDisable destroys
 * both.
 */
using UnityEngine;

public class Watergun : MonoBehaviour {
	public GameObject targetTarget;
	public float maxDistance = 25f;
    public float force = 100f;

    float cooldown = 0f;

    AudioSource spraySound;
    AudioSource sprayedSound;

    void Start() {
        spraySound = AudioController.instance.PlayMovingPositioned(SoundEnum.WindLoop, transform, null, 1f);
        spraySound.volume = 0.15f;
        spraySound.pitch = 2f;
        spraySound.loop = true;

        sprayedSound = AudioController.instance.PlayMovingPositioned(SoundEnum.WindLoop, transform, null, 1f);
        sprayedSound.volume = 0;
        sprayedSound.pitch = 3f;
        sprayedSound.loop = true;

    }

    void OnDisable() {
        if (spraySound != null) {
            Destroy(spraySound.gameObject);
        }

        if (sprayedSound != null) {
            Destroy(sprayedSound.gameObject);
        }
    }

    void FixedUpdate () {
        cooldown -= Time.fixedDeltaTime;

        RaycastHit hit;

		if(Physics.Raycast(transform.position, transform.right, out hit, maxDistance)) {
			targetTarget.transform.position = hit.point;
            if (hit.collider.gameObject.tag == "Pushed") {
                sprayedSound.volume = 0.15f;

                // The rigidbody is looked up on the hit collider's parent, so Pushed colliders
                // must have a parent.
                Rigidbody otherBody = hit.collider.gameObject.transform.parent.GetComponent<Rigidbody>();
                if (otherBody != null) {
                    otherBody.AddForceAtPosition(Time.fixedDeltaTime * force * transform.right, hit.point, ForceMode.Acceleration);
                }
            } else {
                sprayedSound.volume = 0;
            }
        } else {
			// With no hit the marker sits at full range.
			targetTarget.transform.position = transform.position + maxDistance * transform.right;
            sprayedSound.volume = 0;
        }
    }
}
