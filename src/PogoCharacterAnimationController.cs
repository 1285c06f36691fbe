/*
 * Animation controller for a pogo rider: IK pins both feet and the left hand to marker objects at
 * full weight, and the right hand too while the inherited handIKWeight is under 0.1.
 * SetCharacterSpeed, called once per frame with the current velocity, turns the parent toward the
 * motion and tilts it forward while speeding up.
 */
using UnityEngine;

public class PogoCharacterAnimationController : PusherCharacterAnimationControllerScript
{
    public GameObject leftFootPos;
    public GameObject rightFootPos;

    public GameObject leftHandPos;
    public GameObject rightHandPos;

    private float leanAmount;
    private float maxLean = 10;
    private Vector3 speedLastFrame = Vector3.zero;
    private float leanSpeed = 2.5f;
    private float rotSpeed = 5;

    protected override void OnAnimatorIK()
    {
        base.OnAnimatorIK();

        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
        animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootPos.transform.position);
        animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootPos.transform.rotation);

        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
        animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootPos.transform.position);
        animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootPos.transform.rotation);

        // At handIKWeight 0.1 or more the right hand keeps whatever the base call set.
        if (handIKWeight < 0.1f)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandPos.transform.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandPos.transform.rotation);
        }

        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandPos.transform.position);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandPos.transform.rotation);
    }

    public void SetCharacterSpeed(Vector3 speed)
    {
        // Lean rises 2.5 per second while speed grows and falls otherwise, kept in 0..1, then maps
        // to up to maxLean 10 degrees of tilt around local x.
        if (speed.sqrMagnitude > speedLastFrame.sqrMagnitude)
        {
            leanAmount += leanSpeed * Time.deltaTime;
        }
        else
        {
            leanAmount -= leanSpeed * Time.deltaTime;
        }

        leanAmount = Mathf.Max(0, Mathf.Min(leanAmount, 1));
        Quaternion quat;
        if (speed.sqrMagnitude > 0.01f)
        {
             quat = Quaternion.LookRotation(speed, Vector3.up);            
        }
        else {
            // Below about 0.1 speed the current yaw is held so a stopped rider keeps facing where
            // it was.
            quat = Quaternion.Euler(new Vector3(0, base.transform.parent.localRotation.eulerAngles.y, 0));
        }

        quat *= Quaternion.AngleAxis(leanAmount * maxLean, Vector3.right);
        // Moves rotSpeed * deltaTime of the way each frame: at 5 and 0.02 s, 10% toward the
        // target.
        base.transform.parent.localRotation = Quaternion.Lerp(base.transform.parent.localRotation, quat, rotSpeed * Time.deltaTime);

        speedLastFrame = speed;
    }
}
