/*
 * Scores how well the active pushed object matches the target position and rotation, on a 0 to 100
 * scale split between distance and rotation by distanceRotationSplit. Three variants share the
 * same math and differ only in rotation periods. The default uses 360 degrees for both spin and
 * tilt, GetTopScore treats spin as repeating every 90 degrees, and GetCenterScore also treats tilt
 * as repeating every 180 degrees. Each variant logs its parts as a warning.
 */
using UnityEngine;

public class RoundInstancePyramid : RoundInstance
{
    public bool isCenter;
    public bool isTop;

    public override float ScoreRound()
    {
        // isTop is checked before isCenter, so a round with both set uses the top scoring.
        if (isTop)
        {
            return GetTopScore();
        }
        else if(isCenter)
        {
            return GetCenterScore();
        }
        else
        {
            // A period is the angle after which the object counts as matching again; 360 means
            // only a full turn matches.
            float periodSpin = 360f;
            float periodTilt = 360f;
            Pushed pushed = activePushedObject;
            Vector3 pushedPosition = pushed.transform.position;
            Vector3 pushedRotation = pushed.transform.rotation.eulerAngles;

            Vector3 targetPoint = targetPosition.transform.position;
            Vector3 targetRotation = targetPosition.transform.rotation.eulerAngles;

            Vector3 pointDiff = pushedPosition - targetPoint;
            // Euler angles are subtracted per axis, and each difference is reduced with its period
            // below.
            Vector3 rotationDiff = pushedRotation - targetRotation;

            float distanceMagnitude = pointDiff.magnitude;

            // combine distance and rotation score into one weighted score

            distanceMagnitude = Mathf.Max(0f, -graceDistance + distanceMagnitude);

            // C# % keeps the sign, so Abs is taken before folding into the nearest half period.
            // Example: a spin difference of -350 gives 350, which folds to 10 degrees.
            float spinDistance = Mathf.Abs(rotationDiff.y % periodSpin);
            if (spinDistance > periodSpin / 2f)
            {
                spinDistance = periodSpin - spinDistance;
            }

            // Tilt error is the sum of the folded x and z differences, so tiltSum can reach a full
            // period.
            float tiltDistance = Mathf.Abs(rotationDiff.x % periodTilt);
            if (tiltDistance > periodTilt / 2f)
            {
                tiltDistance = periodTilt - tiltDistance;
            }

            float tiltSum = tiltDistance;

            tiltDistance = Mathf.Abs(rotationDiff.z % periodTilt);
            if (tiltDistance > periodTilt / 2f)
            {
                tiltDistance = periodTilt - tiltDistance;
            }

            tiltSum += tiltDistance;

            float distanceScore = 0f;
            if (distanceMagnitude < nearDistance)
            {
                // Inside nearDistance the score falls linearly from 1 to
                // nearDistanceScoreThreshold. Example: nearDistance 2, threshold 0.6 and a
                // distance of 1 give 0.6 + 0.5 * 0.4 = 0.8.
                distanceScore = nearDistanceScoreThreshold + ((1f - (distanceMagnitude / nearDistance)) * (1 - nearDistanceScoreThreshold));
            }
            else if (distanceMagnitude < farDistance)
            {
                // Between nearDistance and farDistance the eased remainder is scaled by the
                // threshold; beyond farDistance the score stays 0.
                distanceScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearDistance) / (farDistance - nearDistance))) * nearDistanceScoreThreshold;
            }

            // The division runs left to right, so the error is divided by twice the period. With
            // period 360, a spin of 180 gives 1 - 180 / 720 = 0.75, the lowest spinScore;
            // tiltScore likewise ranges from 1 down to 0.75.
            float spinScore = 1f - (Mathf.Min(periodSpin / 2f, spinDistance) / periodSpin / 2f);
            float tiltScore = 1f - (Mathf.Min(periodTilt / 2f, tiltSum) / periodTilt / 2f);

            // verticalHorizontalRotationSplit weights tilt against spin.
            float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore
                + (1f - verticalHorizontalRotationSplit) * spinScore;
            float rotationScore = 0f;
            // Rotation counts fully only inside nearRotation, fades with the eased factor up to
            // farRotation, and counts as 0 beyond.
            if (distanceMagnitude < nearRotation)
            {
                rotationScore = combinedRotationalValue;
            }
            else if (distanceMagnitude < farRotation)
            {
                rotationScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearRotation) / (farRotation - nearRotation))) * combinedRotationalValue;
            }

            Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + distanceScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore + ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotationScore);

            // Example: distanceRotationSplit 0.5, distanceScore 0.8 and rotationScore 0.9 give 40
            // + 45 = 85.
            float distanceScoreResult = distanceRotationSplit * 100f * distanceScore;
            float rotationScoreResult = (1f - distanceRotationSplit) * 100f * rotationScore;
            float combinedScore = distanceScoreResult + rotationScoreResult;
            return combinedScore;
        }
    }

    /// <summary>
    /// Same scoring as the default case, but spin repeats every 90 degrees, so a 90 degree
    /// difference folds to 0 and 45 degrees is the worst case.
    /// </summary>
    private float GetTopScore()
    {
        float periodSpin = 90f;
        float periodTilt = 360f;
        Pushed pushed = activePushedObject;
        Vector3 pushedPosition = pushed.transform.position;
        Vector3 pushedRotation = pushed.transform.rotation.eulerAngles;

        Vector3 targetPoint = targetPosition.transform.position;
        Vector3 targetRotation = targetPosition.transform.rotation.eulerAngles;

        Vector3 pointDiff = pushedPosition - targetPoint;
        Vector3 rotationDiff = pushedRotation - targetRotation;

        float distanceMagnitude = pointDiff.magnitude;

        // combine distance and rotation score into one weighted score

        distanceMagnitude = Mathf.Max(0f, -graceDistance + distanceMagnitude);

        // Example with period 90: a spin difference of 100 gives 10, and 60 folds to 30.
        float spinDistance = Mathf.Abs(rotationDiff.y % periodSpin);
        if (spinDistance > periodSpin / 2f)
        {
            spinDistance = periodSpin - spinDistance;
        }

        float tiltDistance = Mathf.Abs(rotationDiff.x % periodTilt);
        if (tiltDistance > periodTilt / 2f)
        {
            tiltDistance = periodTilt - tiltDistance;
        }

        float tiltSum = tiltDistance;

        tiltDistance = Mathf.Abs(rotationDiff.z % periodTilt);
        if (tiltDistance > periodTilt / 2f)
        {
            tiltDistance = periodTilt - tiltDistance;
        }

        tiltSum += tiltDistance;

        float distanceScore = 0f;
        if (distanceMagnitude < nearDistance)
        {
            distanceScore = nearDistanceScoreThreshold + ((1f - (distanceMagnitude / nearDistance)) * (1 - nearDistanceScoreThreshold));
        }
        else if (distanceMagnitude < farDistance)
        {
            distanceScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearDistance) / (farDistance - nearDistance))) * nearDistanceScoreThreshold;
        }

        // With period 90 the worst spinScore is 1 - 45 / 180 = 0.75.
        float spinScore = 1f - (Mathf.Min(periodSpin / 2f, spinDistance) / periodSpin / 2f);
        float tiltScore = 1f - (Mathf.Min(periodTilt / 2f, tiltSum) / periodTilt / 2f);

        float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore
            + (1f - verticalHorizontalRotationSplit) * spinScore;
        float rotationScore = 0f;
        if (distanceMagnitude < nearRotation)
        {
            rotationScore = combinedRotationalValue;
        }
        else if (distanceMagnitude < farRotation)
        {
            rotationScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearRotation) / (farRotation - nearRotation))) * combinedRotationalValue;
        }

        Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + distanceScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore + ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotationScore);

        float distanceScoreResult = distanceRotationSplit * 100f * distanceScore;
        float rotationScoreResult = (1f - distanceRotationSplit) * 100f * rotationScore;
        float combinedScore = distanceScoreResult + rotationScoreResult;
        return combinedScore;
    }

    /// <summary>
    /// Same scoring again, with spin repeating every 90 degrees and tilt every 180, so an
    /// upside-down object can still match.
    /// </summary>
    private float GetCenterScore()
    {
        float periodSpin = 90f;
        float periodTilt = 180f;
        Pushed pushed = activePushedObject;
        Vector3 pushedPosition = pushed.transform.position;
        Vector3 pushedRotation = pushed.transform.rotation.eulerAngles;

        Vector3 targetPoint = targetPosition.transform.position;
        Vector3 targetRotation = targetPosition.transform.rotation.eulerAngles;

        Vector3 pointDiff = pushedPosition - targetPoint;
        Vector3 rotationDiff = pushedRotation - targetRotation;

        float distanceMagnitude = pointDiff.magnitude;

        // combine distance and rotation score into one weighted score

        distanceMagnitude = Mathf.Max(0f, -graceDistance + distanceMagnitude);

        float spinDistance = Mathf.Abs(rotationDiff.y % periodSpin);
        if (spinDistance > periodSpin / 2f)
        {
            spinDistance = periodSpin - spinDistance;
        }

        // Example with period 180: an x difference of 180 folds to 0, and 100 folds to 80.
        float tiltDistance = Mathf.Abs(rotationDiff.x % periodTilt);
        if (tiltDistance > periodTilt / 2f)
        {
            tiltDistance = periodTilt - tiltDistance;
        }

        float tiltSum = tiltDistance;

        tiltDistance = Mathf.Abs(rotationDiff.z % periodTilt);
        if (tiltDistance > periodTilt / 2f)
        {
            tiltDistance = periodTilt - tiltDistance;
        }

        tiltSum += tiltDistance;

        float distanceScore = 0f;
        if (distanceMagnitude < nearDistance)
        {
            distanceScore = nearDistanceScoreThreshold + ((1f - (distanceMagnitude / nearDistance)) * (1 - nearDistanceScoreThreshold));
        }
        else if (distanceMagnitude < farDistance)
        {
            distanceScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearDistance) / (farDistance - nearDistance))) * nearDistanceScoreThreshold;
        }

        float spinScore = 1f - (Mathf.Min(periodSpin / 2f, spinDistance) / periodSpin / 2f);
        // Each folded tilt is at most 90 here and the sum is capped at 90, so tiltScore stays
        // between 1 and 0.75.
        float tiltScore = 1f - (Mathf.Min(periodTilt / 2f, tiltSum) / periodTilt / 2f);

        float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore
            + (1f - verticalHorizontalRotationSplit) * spinScore;
        float rotationScore = 0f;
        if (distanceMagnitude < nearRotation)
        {
            rotationScore = combinedRotationalValue;
        }
        else if (distanceMagnitude < farRotation)
        {
            rotationScore = Easing.Quadratic.Out(1f - ((distanceMagnitude - nearRotation) / (farRotation - nearRotation))) * combinedRotationalValue;
        }

        Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + distanceScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore + ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotationScore);

        float distanceScoreResult = distanceRotationSplit * 100f * distanceScore;
        float rotationScoreResult = (1f - distanceRotationSplit) * 100f * rotationScore;
        float combinedScore = distanceScoreResult + rotationScoreResult;
        return combinedScore;
    }
}
