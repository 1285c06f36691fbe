/*
 * Reparents the backpack and blades onto the animator's chest bone while keeping their world
 * placement, so they follow the animated chest. The object's own Animator is used when none is
 * assigned.
 */
using UnityEngine;

public class HelicopterAnimatorHelper : MonoBehaviour {
    public GameObject backPack;
    public GameObject blades;

    public Animator animator;

    void Awake() {
        if (animator == null) {
            animator = GetComponent<Animator>();
        }
        Transform boneTransform = animator.GetBoneTransform(HumanBodyBones.Chest);
        backPack.transform.SetParent(boneTransform, true);
        blades.transform.SetParent(boneTransform, true);
    }
}
