/*
 * Fades the renderer from opaque white to fully transparent as the pushed object moves further
 * ahead along world z.
 */
using UnityEngine;

public class MovingTriangleScript : MonoBehaviour {
    public GameObject pushedObject;
    public Renderer myRenderer;
    public float startFadeDistance = 2;
    public float fullyFadedDistance = 15;

    void Update() {
        float diff = (pushedObject.transform.position.z - transform.position.z);
        if (diff < startFadeDistance) {
            myRenderer.material.color = Color.white;
        } else if (diff > fullyFadedDistance) {
            myRenderer.material.color = Vector4.zero;
        } else {
            // Linear between the two distances: with 2 and 15, a diff of 8.5 gives alpha 1 -
            // 6.5/13 = 0.5.
            float alpha = 1f - (diff - startFadeDistance) / (fullyFadedDistance - startFadeDistance);
            myRenderer.material.color = new Color(1, 1, 1, alpha);
        }
    }
}
