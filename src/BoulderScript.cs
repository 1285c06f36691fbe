/*
 * Breaks a boulder when a moving pushed object or pusher hits it: plays a crumble sound at the
 * boulder, shows an impact effect from the shared pool, then destroys the boulder.
 */
using UnityEngine;

public class BoulderScript : MonoBehaviour
{
    public PSPool psPool;

    private void OnCollisionEnter(Collision collision)
    {
        // Colliders without a rigidbody and kinematic bodies never break the boulder; only bodies
        // moved by physics count.
        if (collision.rigidbody == null || collision.rigidbody.isKinematic)
        {
            return;
        }

        if (collision.gameObject.tag == "Pushed"
            || collision.gameObject.tag == "Pusher")
        {
            AudioController.instance.PlayPositionedOneShot(new[]
                                                           {
                                                               SoundEnum.ShortCrumble1, 
                                                               SoundEnum.ShortCrumble2,
                                                               SoundEnum.ShortCrumble3
                                                           },
                                                           this.transform.position,
                                                           null, 1f);
            // The spawner assigns psPool; without one the boulder still breaks, just with no
            // effect.
            if (psPool != null)
            {
                psPool.PlayImpactPS(this.transform.position);
            }
            
            Destroy(this.gameObject);
        }
    }
}
