/*
 * Pulls both hands toward two target objects during the Animator IK pass, in edit mode as well as
 * in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IKTakeHelm : MonoBehaviour
{
    public GameObject rightHandTarget;
    public GameObject leftHandTarget;
    private Animator animator;
    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.SetLayerWeight(1, 0);
    }

    void OnAnimatorIK()
    {
        // Runs on every IK pass. A position weight of 0.3 moves each hand 30% of the way to its
        // target, and a rotation weight of 1 takes the target's rotation fully. Both targets must
        // be assigned.
        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandTarget.transform.position);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0.3f);
        animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandTarget.transform.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);

        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTarget.transform.position);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0.3f);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandTarget.transform.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
    }
}
