/*
 * Rotates this object about X so that it follows the compass, using half of the resulting local
 * angle.
 */
using UnityEngine;

namespace Evlemex.UI
{
    public class SlotRotation : MonoBehaviour
    {
        [SerializeField]
        private Transform compass;
        
        private float currentAngle;

        /// <summary>
        /// Turns itself off when no compass is assigned. Changes of 0.1 degrees or less are
        /// ignored, which avoids rewriting the rotation every frame.
        /// </summary>
        private void Update()
        {
            if(compass == null)
            {
                enabled = false;
                return;
            }

            if (Mathf.Abs(currentAngle - compass.transform.eulerAngles.x) > 0.1f)
            {
                currentAngle = compass.transform.eulerAngles.x;
                transform.eulerAngles = new Vector3(compass.transform.eulerAngles.x, 0, 0);
                // Halves the local X angle produced by the previous line; for example, a local
                // angle of 40 becomes 20.
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x / 2f, 0, 0);
            }
        }
    }
}
