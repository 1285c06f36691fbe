/*
 * The first time a collider tagged "Pushed" enters this trigger, it plays every listed firework
 * particle system and, if playSound is set, a positioned sound. The fired flag makes later entries
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BayonFireworks : MonoBehaviour {
    public List<ParticleSystem> fireworks;
    bool fired = false;

    public bool playSound;


    void OnTriggerEnter(Collider iCollider) {
        if (fired)
            return;

        if (iCollider.gameObject.tag == "Pushed") {
            fired = true;
            if (playSound)
                AudioController.instance.PlayPositionedOneShot(SoundEnum.Fireworks, this.transform.position, null);
            foreach (ParticleSystem ps in fireworks) {
                ps.Play();
            }
        }
    }

}
