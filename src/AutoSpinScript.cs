using UnityEngine;

/// <summary>
/// Spins its transform about its local axes by spinSpeed turns per second (the helicopter's rotor
/// idles at 1.5 and speeds up to 2.5).
/// </summary>
public class AutoSpinScript : MonoBehaviour
{
    public Vector3 spinSpeed;

    void Update()
    {
        Vector3 angles = spinSpeed * 360f * Time.deltaTime;
        transform.Rotate(angles.x, angles.y, angles.z);
    }
}
