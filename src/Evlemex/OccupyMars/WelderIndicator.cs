/*
 * Screen-space marker that follows a world Transform and shows one building-requirement row for
 * the rover welder. Init sets the target and shows the object, Deinit hides it, and LateUpdate
 * projects the target through the world camera each frame.
 */
using Evlemex.OccupyMars.BuildingsUI;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public class WelderIndicator : MonoBehaviour
    {
        [SerializeField]
        private BuildingRequiredPanelRow row;

        private Transform target;
        private bool initialized = false;

        public bool Initialized { get => initialized; }

        public void Init(Transform mTarget)
        {
            target = mTarget;
            gameObject.SetActive(true);
            initialized = true;
        }

        public void Deinit()
        {
            gameObject.SetActive(false);
            initialized = false;
        }

        public void SetInfo(BuildingInfoState requriedComponent)
        {
            // The amount reads as current over required, so 3 and 5 give "3/5".
            row.SetInfoRoverWelder(requriedComponent.Icon, requriedComponent._Name, requriedComponent.currAmmount.ToString() + "/" + requriedComponent.RequiredAmount.ToString());
        }

        void LateUpdate()
        {
            if (target == null)
                return;

            Vector3 pos = GameController.WorldCamera.WorldToScreenPoint(target.position);
            // A positive z means the target is in front of the camera; the row is hidden when the
            // point is behind it or outside the screen rectangle.
            if (pos.z > 0 && pos.x > 0 && pos.x < Screen.width && pos.y > 0 && pos.y < Screen.height)
            {
                if (!row.gameObject.activeSelf)
                    row.gameObject.SetActive(true);

                transform.position = new Vector3(pos.x, pos.y, 0);
                if (transform.localEulerAngles != Vector3.zero)
                    transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                if (row.gameObject.activeSelf)
                    row.gameObject.SetActive(false);
            }
        }
    }
}
