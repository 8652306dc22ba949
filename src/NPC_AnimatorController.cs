using UnityEngine;

/// <summary>
/// Drives an NPC's animator during dialogues: where its head looks (through its head animator's
/// look IK) and whether its face talks.
/// </summary>
public class NPC_AnimatorController : MonoBehaviour
{
    public Animator animator;

    [SerializeField] private HeadAnimationController headAnimator;

    [SerializeField] private Transform lookTarget;

    public Transform LookTarget => lookTarget;

    /// <summary>The NPC looks at target (the camera while talking, the player's head after).</summary>
    public void SetLookingAtPoint(Transform target)
    {
        lookTarget = target;
        if (headAnimator != null)
        {
            headAnimator.LookTarget = target;
            headAnimator.EnableLookingIK(target != null, target != null ? 1f : 0f);
        }
    }

    public void SetFaceTalking(bool isTalking = true)
    {
        if (headAnimator != null)
        {
            headAnimator.SetTalking(isTalking);
        }
    }
}
