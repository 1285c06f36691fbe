/*
 * Plays a looping tornado wind sound while enabled and breaks glider wing pieces or knocks away
 * pushers that enter its trigger.
 */
using UnityEngine;

public class GliderTornadoTrap : MonoBehaviour
{

	private AudioSource tornadoSound;

	private void OnEnable()
	{
		// The null check keeps a re-enable from starting a second sound while one still exists.
		if(tornadoSound == null && AudioController.instance != null)
		{
			tornadoSound = AudioController.instance.PlayMovingPositioned(SoundEnum.TornadoWind, transform, null);
			tornadoSound.loop = true;
			// The random delay of up to 0.3 s staggers the start of the sound.
			tornadoSound.PlayDelayed(Random.Range(0f, 0.3f));
		}
	}

	private void OnDisable()
	{
		if(tornadoSound != null)
		{
			Destroy(tornadoSound.gameObject);
		}
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.tag == "Glider")
		{
			GliderWingPiece piece = collider.gameObject.GetComponent<GliderWingPiece>();
			if (piece != null)
			{
				piece.Breakaway(transform);
			}
		}
		else if (collider.gameObject.tag == "Pusher")
		{
			Pusher pusher = collider.gameObject.GetComponent<Pusher>();
			if (pusher != null)
			{
				pusher.Kill();
				Rigidbody pusherRigidbody = pusher.GetComponent<Rigidbody>();
				pusherRigidbody.constraints = RigidbodyConstraints.None;
				// The pusher is thrown up and away from the trap's center, with an impulse of 5 up
				// plus 5 times its offset, and spun by 100 times the same terms.
				pusherRigidbody.AddForce((5f * Vector3.up) + (5f * (collider.transform.position - transform.position)), ForceMode.Impulse);
				pusherRigidbody.AddTorque((100f * Vector3.up) + (100f * (collider.transform.position - transform.position)), ForceMode.Impulse);
			}
		}
	}
}
