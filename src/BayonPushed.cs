/*
 * Adds to Pushed the transform that round scoring compares against the target.
 */
using UnityEngine;

public class BayonPushed : Pushed {
    public Transform pushedTargetComparer;
}
