/*
 * Scores a round from 0 to 100 by how close the pushed object's comparer transform is to the
 * target comparer, in both position and rotation. Distance beyond graceDistance sets a position
 * score. Yaw difference folded to a quarter turn, together with the summed pitch and roll
 * differences, sets a rotation score. The two scores are weighted by distanceRotationSplit.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundInstanceBayon : RoundInstance {
    public Transform targetPushedComparer;

    public override float ScoreRound() {

        float maxAngle = 90;
        float maxAngleWrap = 360;

        // The active pushed object must be a BayonPushed; otherwise this cast gives null and
        // scoring throws.
        BayonPushed bayonPushed = (activePushedObject as BayonPushed);

        Vector3 pushedPosition = bayonPushed.pushedTargetComparer.position;
        Vector3 pushedRotation = bayonPushed.pushedTargetComparer.rotation.eulerAngles;

        Vector3 targetPosition = targetPushedComparer.position;
        Vector3 targetRotation = targetPushedComparer.rotation.eulerAngles;

        Vector3 difference = pushedPosition - targetPosition;
        Vector3 rotationDifference = pushedRotation - targetRotation;

        float distanceMagnitude = difference.magnitude;
        distanceMagnitude = Mathf.Max(0, -graceDistance + distanceMagnitude);

        // Yaw counts as matching every 90 degrees: differences of 100 or 80 both give 10, and
        // negative differences fold the same way.
        float spinDifference = Mathf.Abs(rotationDifference.y % maxAngle);
        if (spinDifference > maxAngle / 2) {
            spinDifference = maxAngle - spinDifference;
        }

        // Pitch and roll each fold to 0..180 degrees and are then summed.
        float tiltDifference = Mathf.Abs(rotationDifference.x % maxAngleWrap);
        if (tiltDifference > maxAngleWrap / 2) {
            tiltDifference = maxAngleWrap - tiltDifference;
        }
        float tiltSum = tiltDifference;
        tiltDifference = Mathf.Abs(rotationDifference.z % maxAngleWrap);
        if (tiltDifference > maxAngleWrap / 2) {
            tiltDifference = maxAngleWrap - tiltDifference;
        }
        tiltSum += tiltDifference;



        float posScore = 0;
        // Inside nearDistance the score falls linearly from 1 to nearDistanceScoreThreshold. Up to
        // farDistance it eases from the threshold down to 0, and beyond that it is 0.
        if (distanceMagnitude < nearDistance) {
            posScore = (nearDistanceScoreThreshold + (1 - (distanceMagnitude / nearDistance)) * (1 - nearDistanceScoreThreshold));
        } else if (distanceMagnitude < farDistance) {
            posScore = (Easing.Quadratic.Out(1 - (distanceMagnitude - nearDistance) / (farDistance - nearDistance)) * (nearDistanceScoreThreshold));
        }

        // Both rotation scores lie between 0.75 and 1, since each difference is capped at half its
        // range and then halved.
        float spinScore = 1 - ((Mathf.Min(maxAngle / 2, spinDifference) / maxAngle) / 2);
        float tiltScore = (1 - (Mathf.Min(maxAngleWrap / 2, tiltSum) / maxAngleWrap) / 2);

        float combinedRotationalValue = (verticalHorizontalRotationSplit * tiltScore + (1 - verticalHorizontalRotationSplit) * spinScore);


        float rotScore = 0;
        // Rotation counts fully only within nearRotation and fades out by farRotation, so a
        // distant object earns no rotation credit.
        if (distanceMagnitude < nearRotation) {
            rotScore = combinedRotationalValue;
        } else if (distanceMagnitude < farRotation) {
            rotScore = Easing.Quadratic.Out(1 - (distanceMagnitude - nearRotation) / (farRotation - nearRotation)) * (combinedRotationalValue);
        }
        Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + posScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore + ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotScore);
        float finalScore = distanceRotationSplit * 100 * posScore + (1 - distanceRotationSplit) * 100 * rotScore;

        return finalScore;
    }
}
