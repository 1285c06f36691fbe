/*
 * Applies an upward acceleration at this object's position, scaled by the body's tilt from
 * upright: none when level, half at 30 degrees, full from 60.
 */
using UnityEngine;
using System.Linq;

public class HoverboardUpwardForce : MonoBehaviour {
    public Rigidbody myRigidbody;
    public float force = 100f;

    void FixedUpdate() {
        float angle = Vector3.Angle(Vector3.up, myRigidbody.transform.up);

        // Disable when you're horizontal
        float forceScale = Mathf.Min(angle / 60, 1f);
        myRigidbody.AddForceAtPosition(forceScale * force * Time.fixedDeltaTime * Vector3.up, transform.position, ForceMode.Acceleration);
    }
}
