/*
 * After duplication, runs the base fix-up, moves to goToPosition and adds waterGunBackup to the
 * owner round's object list.
 */
using UnityEngine;

public class WaterGunPushMan : HumanoidPusher {
    public GameObject waterGunBackup;
    public Transform goToPosition;
    public RoundInstance myOwner;

    public override void FixAfterDuplicate(GameObject original) {
        base.FixAfterDuplicate(original);
        transform.position = goToPosition.position;
        myOwner.roundObjects.Add(waterGunBackup);
    }

}
