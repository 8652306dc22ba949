/*
 * Turns a compass each frame to follow the camera's yaw while keeping its tilt within a fixed
 * range. The camera is taken from MouseLook.Instance in Start, and if it is later gone the
 * component disables itself.
 */
using UnityEngine;
using UltimateSurvival;


public class RotateCompasByCamera : MonoBehaviour
{
    public GameObject cameraObj;

    public void Start()
    {
        cameraObj = MouseLook.Instance.gameObject;
    }

    private void LateUpdate()
    {
        if (cameraObj == null)
        {
            enabled = false;
            return;
        }

        // The camera yaw goes into z, y is zeroed and x keeps the current local tilt.
        transform.eulerAngles = new Vector3(
            transform.localEulerAngles.x, 0, 
            cameraObj.transform.eulerAngles.y);
        
        // Local x is clamped to 65–89.9 degrees, so a tilt of 30 becomes 65.
        transform.localEulerAngles = new Vector3(Mathf.Clamp(transform.localEulerAngles.x, 65, 89.9f), transform.localEulerAngles.y, transform.localEulerAngles.z);
    }
}
