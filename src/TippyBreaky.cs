/*
 * When its trigger touches an object tagged validTag, it plays a stone hit sound, detaches, nudges
 * out by half of fudgeOut and becomes a solid dynamic body. It disables the composite collider and
 * is destroyed once garbageCan goes inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TippyBreaky : MonoBehaviour {
	public Transform garbageCan;
	public Collider composite;
	public string validTag = "Terrain";

	private Rigidbody myRigidbody;
	private Collider myCollider;

	public Vector3 fudgeOut = Vector3.up;

	void Awake () {
		myRigidbody = GetComponent<Rigidbody>();
		myCollider = GetComponent<Collider>();
	}

	void OnTriggerEnter (Collider collision) {
		if (collision.gameObject.tag == validTag) {
			AudioController.instance.PlayPositionedOneShot(new SoundEnum[]{
				SoundEnum.StoneHit0,
				SoundEnum.StoneHit1,
				SoundEnum.StoneHit2,
				SoundEnum.StoneHit5
				}, transform.position);
			// Unparenting stops the old parent's motion from carrying the now dynamic piece.
			transform.parent = null;
			transform.position += 0.5f*fudgeOut;
			myCollider.isTrigger = false;
			myRigidbody.isKinematic = false;
			if (composite != null) {
				composite.enabled = false;
			}
			StartCoroutine(CleanUp());
		}
	}
	IEnumerator CleanUp () {
		// Checked once a frame, so the piece lives until garbageCan is deactivated.
		while (garbageCan.gameObject.activeInHierarchy) {
			yield return null;
		}
		Destroy(gameObject);
	}
}
