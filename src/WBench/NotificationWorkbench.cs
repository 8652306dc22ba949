/*
 * Shows a colored notification text near a start point. The text is moved slightly toward the
 * camera and turned toward it, and the animator speed sets how fast it plays.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class NotificationWorkbench : MonoBehaviour {
        /// <summary>
        /// Indexed by notification type: 0 for Information, 1 for Instruction, 2 for Warning, so
        /// the list needs at least three entries.
        /// </summary>
        [SerializeField] private List<Color> notificationColors;
        [SerializeField] private TextMeshProUGUI notificationText;
        [SerializeField] private Animator notificationAnimator;
        public Camera cam;
        public float distanceBetweenCamera;
        public bool textTransition;

        public void Init(Transform startPosition, string textToShow, float speed, WorkbenchEnums.NotificationType notificationType)
        {           
            switch (notificationType)
            {
                case WorkbenchEnums.NotificationType.Information:
                    notificationText.color = notificationColors[0];
                    break;
                case WorkbenchEnums.NotificationType.Instruction:
                    notificationText.color = notificationColors[1];
                    break;
                case WorkbenchEnums.NotificationType.Warning:
                    notificationText.color = notificationColors[2];
                    break;
                // Any other type leaves the text's current color unchanged.
                default:
                    break;
            }

            float dist = Vector3.Distance(startPosition.position, cam.transform.position);

            // The Lerp runs from the start point toward the camera by 0.15/dist, which moves the
            // text 0.15 units off the start point; dist 3 gives a factor of 0.05.
            float dragCoef = (dist - 0.15f) / dist;
            float investedCoef = 1 - dragCoef;
            Vector3 changedPos = Vector3.Lerp(startPosition.position, cam.transform.position, investedCoef);
            transform.position = changedPos;
            transform.LookAt(cam.transform);
            notificationAnimator.speed = speed;
            notificationText.text = textToShow;
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
