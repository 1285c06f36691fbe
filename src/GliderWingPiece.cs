/*
 * Detaches a wing's child piece when a trap hits it: this piece's own collider is turned off, and
 * the child is reparented under garbageCan keeping its world pose. The child then becomes a
 * physical body and is thrown up and away from the trigger.
 */
using UnityEngine;

public class GliderWingPiece : MonoBehaviour 
{
	public Rigidbody childPieceRB;
	public Collider childPieceCollider;
	public Transform garbageCan;
	
	public void Breakaway(Transform trigger)
	{
		base.GetComponent<Collider>().enabled = false;
		childPieceRB.transform.SetParent(garbageCan, true);
		childPieceCollider.enabled = true;
		childPieceRB.isKinematic = false;
		childPieceRB.AddForce((15f * Vector3.up) + (5f * (transform.position - trigger.position)), ForceMode.Impulse);
		childPieceRB.AddTorque((100f * Vector3.up) + (100f * (transform.position - trigger.position)), ForceMode.Impulse);
	}
}
