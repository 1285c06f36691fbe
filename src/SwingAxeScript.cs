/*
 * When a Pusher- or Pushed-tagged object hits, plays an impact effect at the first contact point
 * and a collision sound, then ignores hits until the 0.5 second cooldown runs out.
 */
using UnityEngine;

public class SwingAxeScript : MonoBehaviour {
    public SoundEnum[] collisionSound;
    public PSPool psPool;

    float coolDown = 0;

    void Update() {
        coolDown -= Time.deltaTime;
    }

    void OnCollisionEnter(Collision collision) {

		if (coolDown <= 0) {
			if(collision.gameObject.tag == "Pusher" || collision.gameObject.tag == "Pushed") {
                if (psPool != null) {
                    psPool.PlayImpactPS(collision.contacts[0].point);
                }
                AudioController.instance.PlayPositionedOneShot(collisionSound, collision.contacts[0].point, null, 1f);
				coolDown = 0.5f;
			}
		}
	}
}
