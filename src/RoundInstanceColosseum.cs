/*
 * Scores a round by how closely the active pushed object's comparer transform matches a target
 * transform, and fades the target once the object comes near. ScoreRound turns position error past
 * a grace distance into a position score, and yaw, pitch and roll differences into a rotation
 * score granted only near the target, then mixes both into 0..100. Update triggers the fade once,
 * guarded by hasDoneFade.
 */
using UnityEngine;
using System.Linq;

public class RoundInstanceColosseum : RoundInstance {
    public Transform targetPushedComparer;

    override public float ScoreRound() {
        float fullRotationLength = 360;

        float tiltPeriod = 360;

        // The active object must be a ColosseumPushed, since its comparer transform is read
        // directly.
        ColosseumPushed activeColPushed = activePushedObject as ColosseumPushed;

        Vector3 pushedPosition = activeColPushed.pushedTargetComparer.position;
        Vector3 pushedRotation = activeColPushed.pushedTargetComparer.rotation.eulerAngles;

        Vector3 positionTarget = targetPushedComparer.position;
        Vector3 rotationTarget = targetPushedComparer.rotation.eulerAngles;

        Vector3 distanceVect = (pushedPosition - positionTarget);
        Vector3 rotVect = (pushedRotation - rotationTarget);

        float distance = distanceVect.magnitude;
        distance = Mathf.Max(0, -graceDistance + distance);
        // Euler differences span -360..360 and wrapping folds them to 0..180: -350 gives 350, then
        // 360 - 350 = 10.
        float spinDifference = Mathf.Abs(rotVect.y % fullRotationLength);
        if (spinDifference > fullRotationLength / 2.0f) {
            spinDifference = fullRotationLength - spinDifference;
        }

        float axisTiltDifference = Mathf.Abs(rotVect.x % tiltPeriod);
        if (axisTiltDifference > tiltPeriod / 2.0f) {
            axisTiltDifference = tiltPeriod - axisTiltDifference;
        }

        float tiltDifference = axisTiltDifference;

        axisTiltDifference = Mathf.Abs(rotVect.z % tiltPeriod);
        if (axisTiltDifference > tiltPeriod / 2.0f) {
            axisTiltDifference = tiltPeriod - axisTiltDifference;
        }

        tiltDifference += axisTiltDifference;

        float posScore = 0;

        if (distance < nearDistance) {
            // Linear from 1 at the target down to the threshold at nearDistance: halfway with a
            // threshold of 0.6 gives 0.6 + 0.5 * 0.4 = 0.8.
            posScore = nearDistanceScoreThreshold + (1f - distance / nearDistance) * (1f - nearDistanceScoreThreshold);
        } else if (distance < farDistance) {
            // Continues from the threshold at nearDistance down to 0 at farDistance; beyond that
            // posScore stays 0.
            posScore = Easing.Quadratic.Out(1f - ((distance - nearDistance) / (farDistance - nearDistance))) * nearDistanceScoreThreshold;
        }

        // Each difference is capped at 180 and divided by 720, so spinScore and tiltScore stay
        // within 0.75..1.
        float spinScore = 1f - Mathf.Min(fullRotationLength / 2, spinDifference) / fullRotationLength / 2f;
        float tiltScore = 1f - Mathf.Min(tiltPeriod / 2f, tiltDifference) / tiltPeriod / 2f;

        float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore + (1f - verticalHorizontalRotationSplit) * spinScore;

        float rotScore = 0;

        // Rotation counts fully within nearRotation and fades to nothing by farRotation.
        if (distance < nearRotation) {
            rotScore = combinedRotationalValue;
        } else if (distance < farRotation) {
            rotScore = Easing.Quadratic.Out(1f - ((distance - nearRotation) / (farRotation - nearRotation))) * combinedRotationalValue;
        }

        Debug.LogWarning(
            "Score compsoed by " + 
            "distanceMagnitude: " + distance + 
            ", posScore: " + posScore + 
            ", spinScore: " + spinScore + 
            ", tiltScore: " + tiltScore + 
            ", combinedRotationalValue: " + combinedRotationalValue + 
            ", rotScore: " + rotScore + 
            "");

        // Example: split 0.5, posScore 0.8 and rotScore 0.9 give 40 + 45 = 85.
        float roundScore = distanceRotationSplit * 100f * posScore + (1 - distanceRotationSplit) * 100f * rotScore;
        return roundScore; // The higher the better
    }

    override protected void Update() {
        base.Update();
        if (!hasDoneFade) {
            if ((activePushedObject.transform.position - targetPushedComparer.position).sqrMagnitude < targetFadeDistance * targetFadeDistance) {
                hasDoneFade = true;
                StartCoroutine(FadeTargetObject());
            }
        }
    }
}
