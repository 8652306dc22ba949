/*
 * Holds hand targets and IK weights for a screwdriving pose and zeroes three Animator layers on
 * wake. Once disableIK is set, it winds both weights down a little each frame.
 */
using UnityEngine;

public class IKScrewdriving : MonoBehaviour
{
    public GameObject handTarget;
    public GameObject handTargetSecond;
    public Vector3 rotationOffset1;
    public Vector3 rotationOffset2;
    public GameObject handPlace;
    public GameObject item;
    public GameObject handLeftTarget;
    public GameObject handLeftTargetSecond;
    public float positionWeight = 0.3f;
    public float rotationWeight = 1f;
    public bool disableIK;

    private bool disabledIK;
    private float positionWeightFactor;
    private float rotationWeightFactor;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        animator.SetLayerWeight(1, 0);//ik
        animator.SetLayerWeight(2, 0);//uv
        animator.SetLayerWeight(3, 0);//left hand ik

        // Each step is one fortieth of the starting weight. With the default 0.3, each step
        // removes 0.0075, so the weights reach zero after about 40 frames.
        positionWeightFactor = positionWeight / 40;
        rotationWeightFactor = rotationWeight / 40;
    }

    public void Update()
    {
        if (disableIK)
        {
            if (!disabledIK)
            {
                disabledIK = true;
            }

            // Only the position weight is tested, so the rotation weight falls in lockstep with it
            // and stops at the same step. The rate follows the frame rate, not elapsed time.
            if (positionWeight > 0)
            {
                positionWeight -= positionWeightFactor;
                rotationWeight -= rotationWeightFactor;
            }
        }
    }

    private void OnAnimatorIK()
    {
        if (positionWeight > 0 && !disableIK)
        {

        }
    }
}
