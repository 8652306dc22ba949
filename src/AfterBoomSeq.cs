/*
 * On start, shakes the camera once with the configured magnitude, roughness and fade values, then
 * passes the afterBoom flag to the animator's afterBoom parameter.
 */
using UnityEngine;

public class AfterBoomSeq : MonoBehaviour
{
    public bool afterBoom;
    public Animator animator;
    public EZCameraShake.CameraShaker cameraShaker;
    public float shakeMag;
    public float shakeRough;
    public float shakeFade;

    void Start () {
       
        cameraShaker.StartShake (shakeMag, shakeRough, shakeFade);
        animator.SetBool("afterBoom",afterBoom);
    }
	
}
