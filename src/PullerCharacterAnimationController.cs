using UnityEngine;

/// <summary>
/// Puller animator: besides WalkSpeed it gets the walk direction relative to the body, forward
/// (-1 backwards to 1) and sideways (-1 left to 1 right), to blend pulling walks.
/// </summary>
public class PullerCharacterAnimationController : PusherCharacterAnimationControllerScript
{
    public void SetMultiSpeed(float forwardSpeed, float sidewaysSpeed)
    {
        animator.SetFloat("ForwardSpeed", forwardSpeed);
        animator.SetFloat("SidewaysSpeed", sidewaysSpeed);
    }
}
