/*
 * Moves the camera along local paths when the local player starts or stops crouching. It also lets
 * other code switch the camera's parent to ragdollParent and back to the parent it had at Start.
 */
using DG.Tweening;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.AI;

public class CameraTweenAtPath : MonoBehaviour
{
    [SerializeField] private float crouchCameraSpeed = 1f;

    [SerializeField] private Vector3[] crouchStartPath;
    [SerializeField] private Vector3[] crouchBackPath;

    private CameraTypeToggler cameraType;

    private Transform idleParent;

    [SerializeField]
    private Transform ragdollParent;

    void Start()
    {
        // Start needs GameController.LocalPlayer; the parent saved below is what
        // ChangeParetnAfterStandUp restores.
        GameController.LocalPlayer.Crouch.AddStartListener(StartCrouch);
        GameController.LocalPlayer.Crouch.AddStopListener(StopCrouch);
        
        cameraType = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();

        idleParent = transform.parent;
    }

    private void CameraChange(CameraTypeToggler.CameraType type)
    {
        
    }
    
    void StartCrouch()
    {
        // crouchCameraSpeed is passed as the tween duration in seconds, so a larger value makes
        // the movement slower.
        transform.DOLocalPath(crouchStartPath, crouchCameraSpeed);
    }

    void StopCrouch()
    {
        transform.DOLocalPath(crouchBackPath, crouchCameraSpeed);
    }

    public void ChangeParetnBeforeStandUp()
    {
        transform.SetParent(ragdollParent);
    }

    public void ChangeParetnAfterStandUp()
    {
        transform.SetParent(idleParent);
    }

    private void OnDestroy()
    {

    }
}
