/*
 * One spawn slot: a swinging pivot plus slide start and end points.
 */
using UnityEngine;

public class BoulderSpawnerGroup : MonoBehaviour
{
    public Transform pivot;
    public Transform spwanStart;
    public Transform spawnEnd;
}
