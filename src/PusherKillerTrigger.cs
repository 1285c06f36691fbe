/*
 * Calls Kill on any Pusher whose collider enters this trigger.
 */
using UnityEngine;

public class PusherKillerTrigger : MonoBehaviour 
{
    private void OnTriggerEnter( Collider collider)
    {
        Pusher pusher = collider.gameObject.GetComponent<Pusher>();

        if (pusher != null)
        {
            pusher.Kill();
        }
    }
}
