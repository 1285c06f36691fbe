/*
 * Runs an endless boulder launcher: each cycle picks a random spawn group, swings its pivot arm
 * up, spawns a kinematic boulder, slides it from start to end while the arm swings back, then
 * hands it to physics and starts the next cycle. Boulders entering this object's trigger are
 * destroyed with an impact effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColosseumBoulderSpawner : MonoBehaviour
{
    public GameObject boulderPrefab;
    public GameObject destructionPrefab;
    public Transform garbageCan;

    public List<BoulderSpawnerGroup> boulderSpawnPositions;

    public PSPool psPool;

    public float spawnDelay = 1;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Boulder")
        {
            if (psPool != null)
            {
                psPool.PlayImpactPS(collider.transform.position);
            }
            
            Destroy(collider.gameObject);
        }
    }

    private void Start()
    {
        StopAllCoroutines();
        StartCoroutine(DoSpawnCycle());
    }

    private IEnumerator DoSpawnCycle()
    {
        float timer = 0;
        // Int Random.Range excludes the upper bound, so any group can be picked; the list must not
        // be empty.
        BoulderSpawnerGroup spawn = boulderSpawnPositions[Random.Range(0, boulderSpawnPositions.Count)];
        while (timer < spawnDelay / 2)
        {
            timer += Time.deltaTime;

            // Each half of the cycle lasts spawnDelay / 2, 0.5 s with the default of 1; percent
            // passes 1 on the last frame, which Lerp clamps.
            float percent = timer / (spawnDelay / 2);
            percent = Easing.Quadratic.In(percent);

            // Turns the pivot up to -120 degrees about x, easing in so the arm speeds up.
            spawn.pivot.localRotation = Quaternion.Euler(Mathf.Lerp(0, 120f, percent) * Vector3.left);
            yield return null;
        }

        GameObject boulder = Instantiate(boulderPrefab, spawn.spwanStart.position, Quaternion.identity) as GameObject;
        // Kept kinematic so the scripted slide sets its position directly; the pool reference lets
        // its own break effect play.
        boulder.transform.SetParent(garbageCan);
        boulder.GetComponent<Rigidbody>().isKinematic = true;
        boulder.GetComponent<BoulderScript>().psPool = psPool;

        timer = 0;
        while (timer < spawnDelay / 2)
        {
            timer += Time.deltaTime;

            float percent = timer / (spawnDelay / 2);
            percent = Easing.Quadratic.Out(percent);

            spawn.pivot.localRotation = Quaternion.Euler(Mathf.Lerp(120f, 0, percent) * Vector3.left);

            // A pusher or pushed body can shatter the boulder while it slides; the arm still closes.
            if (boulder != null)
            {
                boulder.transform.position = Vector3.Lerp(spawn.spwanStart.position, spawn.spawnEnd.position, percent);
                boulder.transform.rotation = Quaternion.Lerp(spawn.spwanStart.rotation, spawn.spawnEnd.rotation, percent);
            }
            yield return null;
        }

        if (boulder != null)
        {
            boulder.transform.position = spawn.spawnEnd.position;
            boulder.GetComponent<Rigidbody>().isKinematic = false;
        }

        yield return null;

        // After one more frame a fresh coroutine runs the next cycle, so cycles follow back to
        // back.
        StartCoroutine(DoSpawnCycle());
    }
}
