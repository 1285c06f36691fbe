/*
 * Hover version of the character animation. SetCharacterSpeed turns and tilts the parent toward
 * the movement direction, and OnAnimatorIK pins both feet to the foot marker objects and turns
 * head look-at off.
 */
using UnityEngine;

public class PusherHoverAnimationController : PusherCharacterAnimationControllerScript 
{
    private float leanAmount = 0f;
    private float maxLean = 20;
    private float leanSpeed = 2.5f;
    private float rotSpeed = 5f;

    private Vector3 speedLastFrame = Vector3.zero;

    public GameObject leftFootPos;
    public GameObject  rightFootPos;

    /// <summary>
    /// Lean rises at 2.5 per second while speed grows between calls and falls otherwise, kept
    /// within 0–1 and turned into up to 20 degrees of tilt about the local x axis.
    /// </summary>
    public void SetCharacterSpeed( Vector3 speed)
    {
        if (speed.sqrMagnitude > speedLastFrame.sqrMagnitude)
        {
            leanAmount += leanSpeed * Time.deltaTime;
        }
        else
        {
            leanAmount -= leanSpeed * Time.deltaTime;   
        }

        leanAmount = Mathf.Max(0, Mathf.Min( leanAmount, 1));

        Quaternion rot;
        // Below a speed of 0.1 the current yaw is kept, which avoids LookRotation of a near-zero
        // vector.
        if (speed.sqrMagnitude > 0.01f)
        {
            rot = Quaternion.LookRotation(speed, Vector3.up);
        }
        else
        {
            rot = Quaternion.Euler( new Vector3(0, transform.parent.localRotation.eulerAngles.y, 0) );
        }

        rot *= Quaternion.AngleAxis( leanAmount*maxLean, Vector3.right);

        // Moves a fraction of 5 × deltaTime toward the target per call, e.g. 10% at 0.02 s.
        transform.parent.localRotation = Quaternion.Lerp( transform.parent.localRotation, rot, rotSpeed*Time.deltaTime);

        speedLastFrame = speed;
    }

    protected override void OnAnimatorIK()
    {
        base.OnAnimatorIK();

        //right
        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
        // A zero rotation weight pins only the foot positions, so the rotations set below have no
        // effect.
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);  

        animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootPos.transform.position);
        animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootPos.transform.rotation); 

        //left
        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);  

        animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootPos.transform.position);
        animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootPos.transform.rotation); 

        // Overrides the look weight set by the base pass, so head tracking never shows on this
        // character.
        animator.SetLookAtWeight(0);
    }
}
