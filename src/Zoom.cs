/*
 * Moves its own object up and down along local y with the mouse scroll wheel, within a band around
 * its starting position. Start records that position; each frame, zoomByScrollValue either pulls
 * an out-of-band y back to the band edge and skips input, or shifts y by speed.
 */
using UnityEngine;

public class Zoom : MonoBehaviour
{
    public GameObject cameraObject;
    /// <summary>
    /// Local position at Start; both limits are measured from its y.
    /// </summary>
    public Vector3 standard;
    public float minDistance = 0.1f;
    public float maxDistance = 0.8f;
    public float speed = 0.01f;

    // Use this for initialization
    void Start()
    {
        cameraObject = gameObject;
        standard = cameraObject.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        zoomByScrollValue();
    }

    public void zoomByScrollValue()
    {
        // Example: with standard.y 1.0, maxDistance 0.8 and minDistance 0.1, the band is 0.9 to
        // 1.8. A y of 1.81 is reset to 1.8, and since clamping precedes a step, y can overshoot by
        // up to speed for one frame.
        if(cameraObject.transform.localPosition.y - standard.y > maxDistance)
        {
            cameraObject.transform.localPosition = new Vector3(cameraObject.transform.localPosition.x, maxDistance + standard.y, cameraObject.transform.localPosition.z);
            return;
        }
        else if(cameraObject.transform.localPosition.y - standard.y < -minDistance)
        {
            cameraObject.transform.localPosition = new Vector3(cameraObject.transform.localPosition.x, -minDistance + standard.y, cameraObject.transform.localPosition.z);
            return;
        }

        // Only the sign of the axis counts; each frame with scroll input moves y by exactly speed.
        float axes = Input.GetAxis("Mouse ScrollWheel");
        if(axes != 0)
        {
            if ( axes < 0f )
            {
                //zoom out
                cameraObject.transform.localPosition = new Vector3(cameraObject.transform.localPosition.x, cameraObject.transform.localPosition.y + speed, cameraObject.transform.localPosition.z);
               
            }
            else
            {
                //zoom in
                cameraObject.transform.localPosition = new Vector3(cameraObject.transform.localPosition.x, cameraObject.transform.localPosition.y - speed, cameraObject.transform.localPosition.z);
            }
        }

    }
}
