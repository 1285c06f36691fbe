/*
 * Each physics step pushes the rigidbody upward at this object's position, ignoring its mass.
 */
using UnityEngine;

public class GeneralUpwardForce : MonoBehaviour 
{
    public Rigidbody myRigidbody;

    public float force = 100f;

    void FixedUpdate()
    {
        myRigidbody.AddForceAtPosition(force * Time.fixedDeltaTime * Vector3.up, transform.position, ForceMode.Acceleration);
    }
}
