/*
 * Empties FixedUpdate, so the base pusher's physics-step logic never runs.
 */
using UnityEngine;

public class CustomizationHumanoidPusher : HumanoidPusher {
    protected override void FixedUpdate() {
        return;
    }

}
