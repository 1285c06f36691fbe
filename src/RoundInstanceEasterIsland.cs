/*
 * Scores how close the pushed object ended up to its target in position and rotation, on a 0 to
 * 100 scale when the split weights lie between 0 and 1. Distance and rotation each give a value
 * from 0 to 1, and rotation counts only while the object is within farRotation of the target.
 */
using UnityEngine;

public class RoundInstanceEasterIsland : RoundInstance
{
    public override float ScoreRound()
    {
        float spinAngle = 360;
        float tiltAngle = 360;

        Pushed activePushed = activePushedObject;

        Vector3 posActivePushed = activePushed.transform.position;
        Vector3 rotActivePushed = activePushed.transform.rotation.eulerAngles;

        Vector3 posTarget = targetPosition.transform.position;
        Vector3 rotTarget  = targetPosition.transform.rotation.eulerAngles;

        Vector3 posDiff = posActivePushed - posTarget;
        Vector3 rotDiff = rotActivePushed - rotTarget;

        //first check for distance
        float distanceMagnitude = posDiff.magnitude;

        //make it zero if below grace
        distanceMagnitude = Mathf.Max(0, -graceDistance + distanceMagnitude);

        // Euler differences lie between -360 and 360. The remainder and abs give 0 to 360, and
        // values above 180 are folded, so a yaw difference of -350 becomes 10 degrees. Tilt adds
        // the folded x and z differences, so it can reach 360.
        float tempSpinAngle = Mathf.Abs(rotDiff.y % spinAngle);
        if (tempSpinAngle > spinAngle / 2)
            tempSpinAngle = spinAngle - tempSpinAngle;

        float tempTiltAngle = Mathf.Abs(rotDiff.x % tiltAngle);
        if (tempTiltAngle > tiltAngle / 2)
            tempTiltAngle = tiltAngle - tempTiltAngle;

        float combinedAngle = tempTiltAngle;

        tempTiltAngle = Mathf.Abs(rotDiff.z % tiltAngle);
        if (tempTiltAngle > tiltAngle / 2)
            tempTiltAngle = tiltAngle - tempTiltAngle;
        
        combinedAngle += tempTiltAngle;

        //next calculate pos value (1 is all the way there, 0 is nice)
        float posScore = 0f;

        // Inside nearDistance the score rises linearly from nearDistanceScoreThreshold at the edge
        // to 1 on the target. Between near and far it falls from the threshold to 0 with a
        // quadratic ease-out, and beyond far it stays 0.
        if (distanceMagnitude < nearDistance)
            posScore = nearDistanceScoreThreshold + ((1 - (distanceMagnitude/nearDistance)) * (1-nearDistanceScoreThreshold));
        else if(distanceMagnitude < farDistance)
        {
            posScore = Easing.Quadratic.Out(1 - (distanceMagnitude - nearDistance)/(farDistance - nearDistance)) * nearDistanceScoreThreshold; //so returns 0 to 0.5
        }

        // Division runs left to right, so the angle is divided by 720: a 90 degree spin scores
        // 0.875, and the worst case of 180 still scores 0.75.
        float spinScore = 1 - (Mathf.Min(spinAngle/2, tempSpinAngle)/spinAngle/2);//the /2 thing is a fudge
        float tiltScore = 1 - (Mathf.Min(tiltAngle/2, combinedAngle)/tiltAngle/2);//the /2 thing is a fudge
        
        float combinedRotationalValue = verticalHorizontalRotationSplit * tiltScore + (1 - verticalHorizontalRotationSplit) * spinScore;

        float rotScore = 0f;
        if (distanceMagnitude < nearRotation)
            rotScore = combinedRotationalValue;
        else if(distanceMagnitude < farRotation)
        {
            rotScore = Easing.Quadratic.Out(1 - (distanceMagnitude - nearRotation)/(farRotation - nearRotation)) * combinedRotationalValue;
        }

        Debug.LogWarning("Score compsoed by distanceMagnitude: " + distanceMagnitude + ", posScore: " + posScore + ", spinScore: " + spinScore + ", tiltScore: " + tiltScore + ", combinedRotationalValue: " + combinedRotationalValue + ", rotScore: " + rotScore);

        //final score
        float score = distanceRotationSplit * 100.0f * posScore + (1 - distanceRotationSplit) * 100.0f * rotScore;

        return score;
    }
}
