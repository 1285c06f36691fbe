/*
 * On every collision, starts a wiggle unless one is running and plays a bounce sound whose volume
 * is squared impact speed over 100, capped at 1, so speed 5 gives 0.25.
 */
using UnityEngine;
using System.Linq;

public class PlinkoPin : MonoBehaviour {

	public Wiggler wiggler;

	void Start() {
		if(wiggler == null) {
			wiggler = GetComponentInChildren<Wiggler>();
		}
	}

	void OnCollisionEnter(Collision collision) {
        float volume = Mathf.Min(1f, collision.relativeVelocity.sqrMagnitude / 100f);

		if(wiggler != null && !wiggler.wiggling) {
			wiggler.Wiggle(0.13f, 1f);
        }

        AudioController.instance.PlayPositionedOneShot(new SoundEnum[3] { SoundEnum.Bounce1, SoundEnum.Bounce2, SoundEnum.Bounce3}, transform.position, null, volume);
	}
    
}
