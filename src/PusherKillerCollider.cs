/*
 * Calls Kill on any Pusher whose GameObject collides with this object.
 */
using UnityEngine;

public class PusherKillerCollider : MonoBehaviour 
{
    private void OnCollisionEnter( Collision collision)
    {
        Pusher pusher = collision.gameObject.GetComponent<Pusher>();

        if (pusher != null)
        {
            pusher.Kill();
        }
    }
}
