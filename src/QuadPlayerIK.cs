/*
 * Poses a humanoid seated at SitPos. Each physics step it pulls the body toward SitPos and turns
 * it toward LookAtPos within small angle limits. In the IK pass it pins both feet and both hands
 * to their target transforms, with the helper transforms steering the knees and elbows. Update
 * forces a zero-time animator evaluation, so the pose and IK are also applied in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuadPlayerIK : MonoBehaviour
{
    /// <summary>
    /// Vector3.Slerp and Quaternion.Slerp clamp t to the range 0..1. Any value of 1 or more,
    /// including this default, moves straight to the target each step.
    /// </summary>
    public float Smoothnes = 9.1f;

    public Transform RFoot;
    public Transform LFoot;
    public Transform RHand;
    public Transform LHand;

    public Transform RFootHelper;
    public Transform LFootHelper;
    public Transform RHandHelper;
    public Transform LHandHelper;
    public Transform LookAtPos;
    public Transform SitPos;
    public Transform LookHeadPos;
    public Transform RotatePalyerPos;
    public Animator animator;

    private Transform m_Transform;
    private float RotateX;
    private float RotateY;
    private float RotateZ;


    void Start()
    {
        m_Transform = transform;
    }

    private void Update()
    {
        // A zero-delta update evaluates the animator, and with it OnAnimatorIK, without advancing
        // time. This matters in edit mode, where the animator does not tick by itself.
        animator.Update(0f);
    }

    private void FixedUpdate()
    {
        if (SitPos != null)
        {
            // Height follows LookAtPos but stays within 0.2 above SitPos. For example, with
            // SitPos.y = 1 and LookAtPos.y = 1.5, ypos = 1.2.
            float ypos = Mathf.Clamp(LookAtPos.position.y, SitPos.position.y, SitPos.position.y + 0.2f);
            m_Transform.position = Vector3.Slerp(m_Transform.position, new Vector3(SitPos.position.x, ypos, SitPos.position.z), Smoothnes);
        }

        if (RotatePalyerPos != null)
        {
            // RotatePalyerPos acts as a probe. It is aimed at the look target only so its local
            // Euler angles can be read.
            RotatePalyerPos.LookAt(LookAtPos.position);

            RotateX = CalcAngle(RotateX, RotatePalyerPos.localRotation.eulerAngles.x, 3, 357);
            RotateY = CalcAngle(RotateY, RotatePalyerPos.localRotation.eulerAngles.y, 13, 347);
            RotateZ = CalcAngle(RotateZ, RotatePalyerPos.localRotation.eulerAngles.z, 10, 350);

            m_Transform.localRotation = Quaternion.Slerp(m_Transform.localRotation, Quaternion.Euler(RotateX, RotateY, RotateZ), Smoothnes);
        }
    }



    /// <summary>
    /// Eases angle toward playerangle, kept within startAngle degrees of zero. Anything from
    /// startAngle up to 180 - startAngle eases toward +startAngle. Anything from there up to
    /// finishAngle eases toward finishAngle (that is, -startAngle). For the Y axis: 40 eases toward
    /// 13, 300 eases toward 347, and 5 eases toward 5. Each step moves fixedDeltaTime * 4.5 of the
    /// way, which is 0.09 at a 0.02 s step.
    /// </summary>
    private float CalcAngle(float angle, float playerangle, int startAngle, int finishAngle)
    {
        if (playerangle <= startAngle || playerangle > finishAngle)
        {
            return Mathf.LerpAngle(angle, playerangle, Time.fixedDeltaTime * 4.5f);
        }

        if (playerangle > 180 - startAngle && playerangle < finishAngle - 180)
        {
            return Mathf.LerpAngle(angle, playerangle + 180, Time.fixedDeltaTime * 4.5f);
        }

        if (playerangle <= 180 - startAngle && playerangle > startAngle)
        {
            return Mathf.LerpAngle(angle, startAngle, Time.fixedDeltaTime * 4.5f);
        }

        return Mathf.LerpAngle(angle, finishAngle, Time.fixedDeltaTime * 4.5f);
    }

    /// <summary>
    /// Unity calls this only for animator layers with IK Pass enabled.
    /// </summary>
    void OnAnimatorIK()
    {
        // Arguments are weight, body, head, eyes, clamp. Only the last weight and position set
        // here take effect, so the final call drives both body and head toward LookHeadPos.
        animator.SetLookAtWeight(1, 0.5f, 0, 0, 1);
        animator.SetLookAtPosition(LookAtPos.position);
        animator.SetLookAtWeight(1, 0.5f, 1, 0, 1);
        animator.SetLookAtPosition(LookHeadPos.position);

        // Feet are pinned in both position and rotation. The knee hints set which way each leg
        // bends.
        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
        animator.SetIKPosition(AvatarIKGoal.RightFoot, RFoot.position);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
        animator.SetIKPosition(AvatarIKGoal.LeftFoot, LFoot.position);

        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
        animator.SetIKRotation(AvatarIKGoal.RightFoot, RFoot.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
        animator.SetIKRotation(AvatarIKGoal.LeftFoot, LFoot.rotation);

        animator.SetIKHintPositionWeight(AvatarIKHint.RightKnee, 1);
        animator.SetIKHintPosition(AvatarIKHint.RightKnee, RFootHelper.position);
        animator.SetIKHintPositionWeight(AvatarIKHint.LeftKnee, 1);
        animator.SetIKHintPosition(AvatarIKHint.LeftKnee, LFootHelper.position);


        // Hands use the same scheme, with elbow hints from the hand helper transforms.
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
        animator.SetIKPosition(AvatarIKGoal.RightHand, RHand.position);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
        animator.SetIKPosition(AvatarIKGoal.LeftHand, LHand.position);

        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
        animator.SetIKRotation(AvatarIKGoal.RightHand, RHand.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, LHand.rotation);

        animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, 1);
        animator.SetIKHintPosition(AvatarIKHint.RightElbow, RHandHelper.position);
        animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, 1);
        animator.SetIKHintPosition(AvatarIKHint.LeftElbow, LHandHelper.position);
    }
}
