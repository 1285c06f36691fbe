/*
 * Scrolls the belt's main texture sideways each frame and, while a non-kinematic rigidbody stays
 * inside the trigger, shifts that body toward the belt's negative right axis.
 */
using UnityEngine;

public class ConveyorBeltTrigger : MonoBehaviour {
    public Renderer conveyorRenderer;
    Vector2 tile = Vector2.zero;
    public float tileSpeed = 1f;
    public float force = 1f;
    void Update() {
       tile.x += tileSpeed * Time.deltaTime;
       conveyorRenderer.material.SetTextureOffset("_MainTex", tile);
    }

    void OnTriggerStay(Collider collider) {
        Rigidbody otherBody = collider.GetComponent<Rigidbody>();
        if(otherBody != null && !otherBody.isKinematic) {
            // Travel is force units per second of contact.
            otherBody.MovePosition(otherBody.transform.position + Time.deltaTime * force * -transform.right);
        }
    }
}
