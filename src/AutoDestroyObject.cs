/*
 * Destroys its GameObject after destroyTime seconds of scaled time. It can first let the listed
 * particle systems stop and die out, and it spawns spawnGameObjectOnDestroy at its position and
 * invokes destroyObjectCall. Start and the reset methods restart the countdown coroutine by name,
 * which is what lets StopCoroutine with the same string cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* When the object is spawned in, this class will take over destroying it after a destroy time.
 * 
 */

public class AutoDestroyObject : MonoBehaviour {
    public delegate void DestroyObjectCall();

    public float destroyTime;
    public GameObject spawnGameObjectOnDestroy;
    public List<ParticleSystem> rampDownPS;
    /// <summary>
    /// Set once destruction begins, so CheckAndDestroy ignores repeat calls from the timer or from
    /// outside.
    /// </summary>
    private bool destroying = false;

    public DestroyObjectCall destroyObjectCall;

    // Use this for initialization
    void Start() {
        StopCoroutine("RunDestroyTimer");
        StartCoroutine("RunDestroyTimer");
    }

    IEnumerator RunDestroyTimer() {
        // With destroyTime zero or negative the loop is skipped, and CheckAndDestroy runs within
        // the StartCoroutine call itself.
        float timer = destroyTime;

        while (timer > 0.0f) {
            timer -= Time.deltaTime;
            yield return null;
        }

        CheckAndDestroy();
    }

    public void CheckAndDestroy() {
        if (destroying)
            return;

        destroying = true;
        if (rampDownPS != null && rampDownPS.Count > 0) {
            StartCoroutine(RampDownPSAndDestroy());
        } else {
            DestroyNow();
        }
    }

    IEnumerator RampDownPSAndDestroy() {
        // Stops emission on each system and its children, then waits until none has live
        // particles, removing each as it dies.
        foreach (ParticleSystem ps in rampDownPS) {
            ps.loop = false;
            ps.Stop(true);
        }

        while (rampDownPS.Count > 0) {
            for (int i = rampDownPS.Count - 1; i >= 0; --i) {
                if (!rampDownPS[i].IsAlive(true))
                    rampDownPS.RemoveAt(i);
            }
            yield return null;
        }

        DestroyNow();
    }

    /// <summary>
    /// Not guarded by destroying, so a direct call destroys at once, even during a ramp-down.
    /// </summary>
    public void DestroyNow() {
        if (spawnGameObjectOnDestroy != null) {
            GameObject objInstance = Instantiate(spawnGameObjectOnDestroy);
            objInstance.gameObject.transform.position = gameObject.transform.position;
        }

        if (destroyObjectCall != null)
            destroyObjectCall();

        Destroy(gameObject);
    }

    public void ResetDestroyTimer(float newDestroyTime) {
        destroyTime = newDestroyTime;

        StopCoroutine("RunDestroyTimer");
        StartCoroutine("RunDestroyTimer");
    }

    public void ResetDestroyTimer() {
        StopCoroutine("RunDestroyTimer");
        StartCoroutine("RunDestroyTimer");
    }

    public void StopDestroyTimer() {
        StopCoroutine("RunDestroyTimer");
    }
}
