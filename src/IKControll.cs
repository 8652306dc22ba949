/*
 * Each frame, after animation has posed the hands, turns each humanoid hand bone toward its
 * optional target and then applies a per-hand Euler offset.
 */
using UnityEngine;

public class IKControll : MonoBehaviour
{
    public Transform TargetHandRight;
    public Transform TargetHandLeft;

    public Vector3 offsetHandR;
    public Vector3 offsetHandL;

    private Transform handL;
    private Transform handR;

    private Animator animator;
    void Awake()
    {
        animator = GetComponent<Animator>();

        handR = animator.GetBoneTransform(HumanBodyBones.RightHand);
        handL = animator.GetBoneTransform(HumanBodyBones.LeftHand);
    }

    private void LateUpdate()
    {
        if (TargetHandRight != null)
        {
            // LateUpdate runs after the Animator writes the bones, so this rotation replaces the
            // animated one for the frame. LookAt aims the bone's local Z axis at the target. The
            // offset is multiplied on the right, so it turns about the bone's own axes.
            handR.LookAt(TargetHandRight.position);
            handR.rotation = handR.rotation * Quaternion.Euler(offsetHandR);
        }
        if (TargetHandLeft != null)
        {
            handL.LookAt(TargetHandLeft.position);
            handL.rotation = handL.rotation * Quaternion.Euler(offsetHandL);
        }
    }

}
