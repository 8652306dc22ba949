/*
 * Component that stays disabled until SetToolTransform is called, and tracks the active camera
 * type through CameraTypeToggler.OnCameraChange.
 */
using UltimateSurvival;
using UnityEngine;

public class IKHolder : MonoBehaviour
{
    [Header("Ray")]
    public float distance;
    public LayerMask maskCollision;
    public float radius;

    private Transform toolTransform;
    private CameraTypeToggler.CameraType currentCam;

    void Start()
    {
        CameraTypeToggler.OnCameraChange += ChangeCamera;
        // Disabling the component stops FixedUpdate from running until SetToolTransform turns it
        // back on.
        enabled = false;
    }

    public void SetToolTransform(float blockDistance) 
    {
        enabled = true;
    }

    void FixedUpdate()
    {
        if(currentCam == CameraTypeToggler.CameraType.FPP)
        {
            transform.localPosition = Vector3.zero;
            return;
        }
        // Outside first-person view, with no tool transform the component disables itself again.
        if (toolTransform == null)
        {
            enabled = false;
            return;
        }

    }

    private void ChangeCamera(CameraTypeToggler.CameraType _type)
    {
        currentCam = _type;
    }

    void OnDestroy()
    {
        CameraTypeToggler.OnCameraChange -= ChangeCamera;
    }
}
