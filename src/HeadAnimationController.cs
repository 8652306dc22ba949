/*
 * Mirrors a source skeleton onto this head rig every frame, pins both eyes to stored local
 * positions, drives the talking Animator flag and applies eyes-only look-at IK toward LookTarget.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]

public class HeadAnimationController : MonoBehaviour {
    protected Animator animator;

    readonly string isTALKING = "isTalking";

    public Transform[] BonesToCopy;
    public Transform[] BonesMine;
    public Transform Eye_left;
    public Transform Eye_right;


    [SerializeField]
    public Transform LookTarget;


    bool LookingIK = false;
    float LookingIKinfluence;

    [SerializeField]
    public Vector3 EyePosition_L;
    [SerializeField]
    public Vector3 EyePosition_R;

    bool isTakling = false;

    void Awake() {
        animator = GetComponent<Animator>();  
    }

    /// <summary>
    /// Looks up each eye bone by name only when it is not already assigned.
    /// </summary>
    void FindFields()
    {
        if (Eye_left == null)
        {
            Eye_left = transform.FindDeepChild("CC_Base_L_Eye");
        }

        if (Eye_right == null)
        {
            Eye_right = transform.FindDeepChild("CC_Base_R_Eye");
        }
    }


    void LateUpdate()
    {
        // проверка по кости
        for (int i = 0; i < BonesToCopy.Length; i++)
        {
            BonesMine[i].position = BonesToCopy[i].position;
            BonesMine[i].rotation = BonesToCopy[i].rotation;
            BonesMine[i].localScale = BonesToCopy[i].localScale;
        }
        updateEyes();
    }

    public void SetTalking(bool start = true)
    {
        isTakling = start;
        animator.SetBool(isTALKING, isTakling);
    }

    public void EnableLookingIK(bool enable = true,float progress = 1)
    {
        LookingIKinfluence = progress;
        LookingIK = enable;
        // Disabling also zeroes the local position and rotation of the first mirrored bone.
        if (!LookingIK)
        {
            BonesMine[0].localPosition = new Vector3(0,0,0);
            BonesMine[0].localEulerAngles = new Vector3(0,0,0);
        }
    }

    public void updateEyes()
    {
        Eye_left.localPosition = EyePosition_L;
        Eye_right.localPosition = EyePosition_R;
    }

    void OnAnimatorIK()
    {
        if (LookingIK)
        {
	        // Overall weight is 0.5 times progress, body and head 0, eyes 1, clamp 0.7, so only
	        // the eyes turn; progress 1 gives 0.5.
	        animator.SetLookAtWeight(0.5f*LookingIKinfluence, 0, 0, 1, 0.7f);
		    animator.SetLookAtPosition(LookTarget.position);

        }
        
    }

    public void SetEyePositions(Vector3 Eye_L,Vector3 Eye_R)
    {
        EyePosition_L = Eye_L;
        EyePosition_R = Eye_R;
        updateEyes();
    }

}
