/*
 * Exposes hand, helper and look-target transforms, an Animator and look and head weight values as
 * inspector fields for animator inverse kinematics.
 */
using UnityEngine;

public class PipboyIK : MonoBehaviour
{
    public Transform RHand;
    public Transform LHand;
    public Transform RHandHelper;
    public Transform LHandHelper;

    public Transform LookAtPos;
    public Transform LookHeadPos;

    public Animator animator;
    public float lookWeight = 1;
    public float lookBodyWeight = .5f;
    public float headWeight = 1;
    public float headHeadWeight = 1;
    public float lookHeadWeight;
    public float lookEyeWeight;
    public float headBodyWeight;
    public float headEyeWeight;

    /// <summary>
    /// Unity calls this during the IK pass of each animator layer that has IK enabled.
    /// </summary>
    void OnAnimatorIK()
    {
    }
}
