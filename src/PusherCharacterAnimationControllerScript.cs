/*
 * Drives Animator IK for a character. While it touches a Pushed-tagged object, its hands ease onto
 * the nearest points of that object's bounds. While a head target is set, its head eases into
 * looking at it. OnAnimatorIK raises each weight at 2 per second and lowers it at 3 per second, so
 * reaching full takes about half a second and letting go about a third.
 */
using UnityEngine;
using System.Collections.Generic;

public class PusherCharacterAnimationControllerScript : MonoBehaviour 
{
    public Animator animator;

    public Transform leftHandTouchPosition;
    public Transform rightHandTouchPosition;
    public Transform leftShoulder;
    public Transform rightShoulder;

    public GameObject leftShoe;
    public GameObject rightShow;

    public GameObject hat;
    public GameObject hair;

    public SkinnedMeshRenderer characterMesh;

    public List<SoundEnum> characterSounds;

    protected bool performingArmIK = false;
    protected float handIKWeight = 0f;
    protected Collider handTouchedObject = null;

    protected bool performingHeadIK = false;
    protected float headIKWeight = 0f;
    protected Transform headTrackingTransform = null;

    protected virtual void Start()
    {
        
    }

    /// <summary>
    /// Passing null, the default, turns head tracking off and lets the look weight fall back toward
    /// zero.
    /// </summary>
    public void SetHeadTrackingTransform( Transform headTrackingTransform = null)
    {
        this.headTrackingTransform = headTrackingTransform;

        if (headTrackingTransform == null)
        {
            performingHeadIK = false;
        }
        else
        {
            performingHeadIK = true;
        }
    }

    public void SetSpeed( float speed )
    {
        animator.SetFloat("WalkSpeed", speed);
    }

    public virtual void OnCollisionEnter( Collision collision)
    {
        if (collision.gameObject.tag == "Pushed")
        {
            performingArmIK = true;
            // Each new touch restarts the hand blend from zero and aims at the newest collider.
            handIKWeight = 0f;
            handTouchedObject = collision.collider;
        }
    }

    public virtual void OnCollisionExit( Collision collision)
    {
        if (collision.gameObject.tag == "Pushed")
        {
            // Any Pushed collider leaving ends the hand IK, even while another still touches.
            performingArmIK = false;
        }
    }
        
    protected virtual void OnAnimatorIK()
    {
        if (performingArmIK)
        {
            if (handIKWeight < 1)
            {
                handIKWeight += 2f*Time.deltaTime;
            }
            CalculateIKPositions();
            MoveHandsToIKPosition();
        }
        else
        {
            if (handIKWeight > 0)
            {
                handIKWeight -= 3f*Time.deltaTime;
                // Positions are not recalculated while letting go, so the hands fade away from the
                // last touch points.
                MoveHandsToIKPosition();
            }
        }

        if (performingHeadIK && (headTrackingTransform != null) )
        {
            if (headIKWeight < 1)
            {
                headIKWeight += 2f*Time.deltaTime;
            }

            SetHeadIKPositions();
        }
        else
        {
            if (headIKWeight > 0)
            {
                headIKWeight -= 3f*Time.deltaTime;
            }

            // Still called while letting go, so the falling weight reaches the animator on every
            // pass.
            SetHeadIKPositions();
        }
    }

    protected virtual void SetHeadIKPositions()
    {
        animator.SetLookAtWeight( headIKWeight );

        if (headTrackingTransform != null)
        {
            animator.SetLookAtPosition( headTrackingTransform.position );
        }
    }

    protected virtual void CalculateIKPositions()
    {
        if (handTouchedObject == null)
            return;

        // The aim is half a unit ahead of and one unit above each shoulder; ClosestPointOnBounds
        // uses the collider's axis-aligned box, so the hand goes to that box's surface, or to the
        // aim point itself when it lies inside.
        leftHandTouchPosition.position = handTouchedObject.ClosestPointOnBounds( leftShoulder.position + 0.5f * transform.forward + Vector3.up );
        rightHandTouchPosition.position = handTouchedObject.ClosestPointOnBounds( rightShoulder.position + 0.5f * transform.forward + Vector3.up ); 
    }

    protected virtual void MoveHandsToIKPosition()
    {
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, handIKWeight);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, handIKWeight);  

        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandTouchPosition.position);
        animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandTouchPosition.rotation); 

        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, handIKWeight);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, handIKWeight);  

        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTouchPosition.position);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandTouchPosition.rotation); 
    }
}
