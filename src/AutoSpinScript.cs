using UnityEngine;

/// <summary>
/// Spins its transform about its local axes by spinSpeed degrees per second.
/// </summary>
public class AutoSpinScript : MonoBehaviour
{
    public Vector3 spinSpeed;

    void Update()
    {
        transform.Rotate(spinSpeed.x * Time.deltaTime, spinSpeed.y * Time.deltaTime, spinSpeed.z * Time.deltaTime);
    }
}
