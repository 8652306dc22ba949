/*
 * Each frame, snaps thiscamera's position and rotation to targetcamera's. Other methods switch the
 * profile view, model camera and importer camera on or off.
 */
using UnityEngine;

public class camera123 : MonoBehaviour
{

    public GameObject thiscamera;
    public GameObject targetcamera;
    public GameObject Profile;
    public GameObject ModelCamera;
    public GameObject focus;

    public GameObject ImporterCamera;
    public GameObject ImporterFocus;

    void Update()
    {
        // Copying in Update means the follow can lag by a frame if targetcamera moves later in the
        // same frame.
        Vector3 targetPosition = targetcamera.transform.position;
        Quaternion targetRotation = targetcamera.transform.rotation;
        thiscamera.transform.position = targetPosition;
        thiscamera.transform.rotation = targetRotation;
    }

    public void invokeProfile()
    {
        // Invoke looks up loadProfile by its string name, so renaming that method silently breaks
        // this two-second delayed call.
        Invoke("loadProfile", 2f);
    }

    public void loadProfile()
    {
        Profile.SetActive(true);
        ModelCamera.SetActive(true);
    }

    public void OffCamera()
    {
        ModelCamera.SetActive(false);
    }

    public void ImporterCameraON()
    {
        ImporterCamera.SetActive(true);
    }

    public void ImporterCameraOFF()
    {
        ImporterCamera.SetActive(false);
    }
}
