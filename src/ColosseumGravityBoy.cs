/*
 * Pulls the linked rigidbody down along this object's negative up axis whenever this point is
 * higher than its paired point, at force times fixedDeltaTime per physics step.
 */
using UnityEngine;

public class ColosseumGravityBoy : MonoBehaviour
{
    public Rigidbody affectedrigidBody;
    public ColosseumGravityBoy bestFriend;

    public float force = 40f;

    void FixedUpdate()
    {
        if (this.transform.position.y > bestFriend.transform.position.y)
        {
            affectedrigidBody.AddForceAtPosition(Time.fixedDeltaTime * force * -transform.up, transform.position,
                                                 ForceMode.Force);
        }
    }
}
