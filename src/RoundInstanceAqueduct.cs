/*
 * Scores how well a pushed object was placed against a target transform by comparing their
 * positions and Euler rotations. Position error (after a grace allowance) and rotation error (spin
 * about y, tilt about x and z) each become fractional scores. Rotation credit fades as the object
 * lands farther away, and the two parts are blended by a weight and scaled by 100.
 */
using UnityEngine;

public class RoundInstanceAqueduct : RoundInstance {

    public RoundInstanceAqueduct() {
    }

    public override float ScoreRound () {
        float spinDegreeMax = 180f;
        float tiltDegreeMax = 360f;

        Pushed activePush = activePushedObject;
        Vector3 activePushPosition = activePush.transform.position;
        Vector3 activePushRotation = activePush.transform.rotation.eulerAngles;
        Vector3 targetPushPosition = targetPosition.transform.position;
        Vector3 targetPushRotation = targetPosition.transform.rotation.eulerAngles;

        //calculate the difference between where the user placed, and where we should have placed and convert it to x/y/z
        //once we have that, based off our closeness
        Vector3 placementDistance = activePushPosition - targetPushPosition;
        Vector3 placementRotationDistance = activePushRotation - targetPushRotation;

        float distanceMagnitude = placementDistance.magnitude;
        // Any placement within graceDistance counts as exact, and the distance bands below all use
        // this reduced value.
        distanceMagnitude = Mathf.Max(0f, -graceDistance + distanceMagnitude); 


        // C# % keeps the sign, so Abs is needed, and the 180 period treats a half-turn about y as
        // no error: -350 gives -170, then 170, which folds to 10.
        float spinDegreeDistance = Mathf.Abs(placementRotationDistance.y % spinDegreeMax);
        if (spinDegreeDistance > spinDegreeMax / 2f) {
            spinDegreeDistance = spinDegreeMax - spinDegreeDistance;
        }

        // Folds to the shorter way around the full circle, so a difference of 350 counts as 10.
        float tiltDegreeDistanceX = Mathf.Abs(placementRotationDistance.x % tiltDegreeMax);
        if (tiltDegreeDistanceX > tiltDegreeMax / 2f) {
            tiltDegreeDistanceX = tiltDegreeMax - tiltDegreeDistanceX;
        }

        float tiltDegreeDistanceZ = Mathf.Abs(placementRotationDistance.z % tiltDegreeMax);
        if (tiltDegreeDistanceZ > tiltDegreeMax / 2f) {
            tiltDegreeDistanceZ = tiltDegreeMax - tiltDegreeDistanceZ;
        }

        // The x and z errors together can reach 360, but tiltScore caps them at 180, so a combined
        // tilt of 180 or more scores zero.
        float tiltDegreeDistance = tiltDegreeDistanceX + tiltDegreeDistanceZ;

        float posScore = 0f, spinScore = 0f, tiltScore = 0f;

        //calculate how close the thrown piece is to the target spot
        if (distanceMagnitude < nearDistance) {
            // With nearDistance 1 and a threshold of 0.8, a distance of 0.5 gives 0.8 + 0.5 * 0.2
            // = 0.9. Between the near and far distances the score eases down from the threshold to
            // 0.
            posScore = nearDistanceScoreThreshold + (1f - distanceMagnitude / nearDistance) * (1f - nearDistanceScoreThreshold);
        } else if (distanceMagnitude < farDistance) {
            posScore = Easing.Quadratic.Out(1f - (distanceMagnitude - nearDistance) / (farDistance - nearDistance)) * nearDistanceScoreThreshold;
        }

        // A spin error of 45 gives 1 - 45/90 = 0.5.
        spinScore = 1f - Mathf.Min(spinDegreeMax / 2f, spinDegreeDistance) / (spinDegreeMax / 2f);
        tiltScore = 1f - Mathf.Min(tiltDegreeMax / 2f, tiltDegreeDistance) / (tiltDegreeMax / 2f);

        float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore + (1f - verticalHorizontalRotationSplit) * spinScore;

        float rotScore = 0f;

        // Rotation counts fully only when the object is close, fades between nearRotation and
        // farRotation, and stays 0 beyond.
        if (distanceMagnitude < nearRotation) {
            rotScore = combinedRotationalValue;
        } else if (distanceMagnitude < farRotation) {
            rotScore = Easing.Quadratic.Out(1f - (distanceMagnitude - nearRotation) / (farRotation - nearRotation)) * combinedRotationalValue;
        }
        Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + posScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore +
            ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotScore);

        float score = distanceRotationSplit * 100f * posScore + (1f - distanceRotationSplit) * 100f * rotScore;

        return score;
    }
}
