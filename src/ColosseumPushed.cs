/*
 * A Pushed variant that only adds a pushedTargetComparer transform reference.
 */
using UnityEngine;

public class ColosseumPushed : Pushed
{
    public Transform pushedTargetComparer;
}
