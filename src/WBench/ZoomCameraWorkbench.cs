/*
 * Drives a magnification camera and its on-screen monitor. Init must run first: it builds the mode
 * messages, takes the main camera from the table, selects profile 0 and sets the culling mask.
 * ProcessMove places the monitor and camera along the line from a default position to a target, or
 * slides the monitor toward its hide position. OnScroll chooses a new zoom value and look
 * sensitivity, and ZoomCamera eases toward it. ChangeProfile cycles the post-processing profiles
 * along with their messages and culling masks.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.PostProcessing;
using TMPro;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
public class ZoomCameraWorkbench : MonoBehaviour
    {
        [SerializeField]
        private PostProcessingBehaviour currentProfile;
        public PostProcessingBehaviour CurrentProfile { get { return currentProfile; } }
        [SerializeField]
        private GameObject camScreen;
        public GameObject CamScreen { get { return camScreen; } }
        [SerializeField]
        private List<PostProcessingProfile> cameraProfiles;
        public List<PostProcessingProfile> CameraProfiles { get { return cameraProfiles; } }
        [SerializeField]
        private List<ArmRotationWorkbench> computerArms;
        public List<ArmRotationWorkbench> ComputerArms { get { return computerArms; } }

        [SerializeField]
        private Transform cameraHidePos;
        public Transform CameraHidePos { get { return cameraHidePos; } }

        [SerializeField]
        private TextMeshPro cameraModeMessage;
        public TextMeshPro CameraModeMessage { get { return cameraModeMessage; } }

        [HideInInspector]
        public Camera mainCamera;
        [HideInInspector]
        public Camera magnificationCamera;
        public GameObject cameraFollowPos;

        private Dictionary<int, string> monitorDescription;

        [HideInInspector]
        public float magCamValue;

        private const float maxSlowCam = 1f;
        private const float minSlowCam = 0.05f;
        [HideInInspector]
        public int currentProfileNumber;

        private float newCamValue;
        private float forwardDistanceFromRoot;
        private float sideDistanceFromRoot;

        public bool hideCamera;

        public float monitorForwardPlus;
        public float monitorForwardMinus;

        public float monitorSidePlus;
        public float monitorSideMinus;

        public void Init(WorkbenchTable controller)
        {
            SetDictionaryMessages();

            // Current and requested zoom start out equal, so ZoomCamera does nothing until
            // OnScroll changes the request.
            magCamValue = 0.7f;
            newCamValue = 0.7f;
            // These are the monitor's distance from defaultPos along the line to the target, and
            // its sideways x offset.
            forwardDistanceFromRoot = 0.65f;
            sideDistanceFromRoot = 0.25f;
            magnificationCamera = GetComponent<Camera>();
            mainCamera = controller.cam;
            currentProfileNumber = 0;

            // Profile numbers index both cameraProfiles and monitorDescription, whose keys are 0
            // to 2.
            currentProfile.profile = cameraProfiles[currentProfileNumber];
            hideCamera = false;
            cameraModeMessage.text = monitorDescription[currentProfileNumber];
            ChangeCullingMaskSetting();
        }

        public void SetDictionaryMessages()
        {
            monitorDescription = new Dictionary<int, string>();
            monitorDescription.Add(0, Language.Get("NormalMode"));
            monitorDescription.Add(1, Language.Get("ToolMode"));
            monitorDescription.Add(2, Language.Get("FittingMode"));
        }

        public void ProcessMove(Vector3 defaultPos, Vector3 targetPos, WorkbenchTable controller)
        {
            // The monitor eases toward the hide position while hideCamera is set, or when the
            // follow cube's local x exceeds 0.5 or its y exceeds 0.1. Both repositions are skipped
            // in that case.
            if (controller.cubeToFollow.transform.localPosition.x > 0.5f || hideCamera || controller.cubeToFollow.transform.localPosition.y > 0.1f)
            {
                Vector3 pos = camScreen.transform.localPosition;
                camScreen.transform.localPosition = Vector3.Lerp(pos, CameraHidePos.localPosition, Time.deltaTime * 2f);
                return;
            }
            // Both methods aim 0.05 above the target, and RepositionCamera removes that offset
            // again when choosing its look direction.
            RepositionMonitor(defaultPos, targetPos + new Vector3(0, 0.05f, 0), controller);
            RepositionCamera(defaultPos, targetPos + new Vector3(0, 0.05f, 0), controller);
        }

        public void RepositionMonitor(Vector3 defaultPos, Vector3 targetPos, WorkbenchTable controller)
        {
            float currDis = Vector3.Distance(targetPos, defaultPos);
            // This equals forwardDistanceFromRoot / distance, so the point lands that far from
            // defaultPos. With a distance of 1.3 and 0.65 the factor is 0.5, the midpoint.
            // Vector3.Lerp clamps the factor, so a target closer than 0.65 puts the point on the
            // target.
            float posX = 1f - (currDis - forwardDistanceFromRoot) / currDis;


            Vector3 newPzosition = Vector3.Lerp(defaultPos, targetPos, posX);
            // The point is shifted sideways by sideDistanceFromRoot, then kept within local x
            // 0.1–0.6 and y −0.1–0.4.
            newPzosition.x = Mathf.Clamp(newPzosition.x + sideDistanceFromRoot, 0.1f, 0.6f);
            newPzosition.y = Mathf.Clamp(newPzosition.y, -0.1f, 0.4f);

            cameraFollowPos.transform.localPosition = newPzosition;

            Vector3 pos = camScreen.transform.localPosition;
            // The screen chases the follow point at 1.5 × deltaTime per frame and faces away from
            // defaultPos.
            camScreen.transform.localPosition = Vector3.Lerp(pos, newPzosition, Time.deltaTime * 1.5f);
            Vector3 relativePos = camScreen.transform.localPosition - defaultPos;
            Quaternion rotation = Quaternion.LookRotation(relativePos);
            camScreen.transform.localRotation = rotation;
        }

        public void RepositionCamera(Vector3 defaultPos, Vector3 targetPos, WorkbenchTable controller)
        {
            float currDis = Vector3.Distance(targetPos, defaultPos);
            // This uses the same construction with the zoom value. With a distance of 1.4 and
            // magCamValue 0.7 the camera sits halfway, so a larger value moves it closer to the
            // target.
            float poz = 1f - (currDis - magCamValue / 1) / currDis;

            Vector3 newPzosition = Vector3.Lerp(defaultPos, targetPos, poz);
            transform.localPosition = newPzosition;

            Vector3 relativePos = targetPos - new Vector3(0f, 0.05f, 0f) - transform.localPosition;
            Quaternion rotation = Quaternion.LookRotation(relativePos);
            transform.localRotation = rotation;
        }

        public void OnScroll(float value, JoyLook joyLook)
        {

            // Each scroll unit changes the zoom by 1/15, so at 0.7 a value of 1.5 requests 0.8.
            // The request is applied only when it falls strictly inside the zoom limits; otherwise
            // the scroll is ignored.
            if ((magCamValue + value / 15) > Values.WorkbenchValues.ZOOM_CAMERA_MIN_ZOOM && (magCamValue + value / 15) < Values.WorkbenchValues.ZOOM_CAMERA_MAX_ZOOM)
            {
                newCamValue = Mathf.Clamp(magCamValue + value / 15, Values.WorkbenchValues.ZOOM_CAMERA_MIN_ZOOM, Values.WorkbenchValues.ZOOM_CAMERA_MAX_ZOOM);

                if (newCamValue > Values.WorkbenchValues.ZOOM_CAMERA_MAX_ZOOM)
                {
                    newCamValue = Values.WorkbenchValues.ZOOM_CAMERA_MAX_ZOOM;
                }
                if (newCamValue < Values.WorkbenchValues.ZOOM_CAMERA_MIN_ZOOM)
                {
                    newCamValue = Values.WorkbenchValues.ZOOM_CAMERA_MIN_ZOOM;
                }
                // A positive scroll lowers the look sensitivity by the scroll value, kept within
                // 0.05–1, and both axes share the result.
                joyLook.slowsensitivityX = Mathf.Clamp(joyLook.slowsensitivityX + (-value / 1), minSlowCam, maxSlowCam);

                if (joyLook.slowsensitivityX < minSlowCam)
                {
                    joyLook.slowsensitivityX = minSlowCam;
                }
                if (joyLook.slowsensitivityX > maxSlowCam)
                {
                    joyLook.slowsensitivityX = maxSlowCam;
                }
                joyLook.slowsensitivityY = joyLook.slowsensitivityX;
            }
        }

        public void ZoomCamera()
        {
            if (newCamValue != magCamValue)
            {
                // Each call moves 5 × deltaTime of the remaining gap, so the zoom eases toward the
                // request.
                magCamValue = Mathf.Lerp(magCamValue, newCamValue, Time.deltaTime * 5f);
            }
        }

        /// <summary>
        /// The default of 5 advances to the next profile, and any other number selects that profile
        /// directly.
        /// </summary>
        public void ChangeProfile(int nr = 5)
        {
            if (nr == 5)
            {
                currentProfileNumber++;
            }
            else
            {
                currentProfileNumber = nr;
            }
            
            // Going past the last profile wraps back to 0.
            if (currentProfileNumber >= cameraProfiles.Count) 
            {
                currentProfileNumber = 0;
            }

            cameraModeMessage.text = monitorDescription[currentProfileNumber];
            currentProfile.profile = cameraProfiles[currentProfileNumber];
            ChangeCullingMaskSetting();
        }

        public void ChangeMonitorForwardPosition(float value)
        {
            // Adds the value, then clamps the result to the range set by monitorForwardMinus and
            // monitorForwardPlus.
            forwardDistanceFromRoot = Mathf.Clamp(forwardDistanceFromRoot += value, monitorForwardMinus, monitorForwardPlus);
        }

        public void ChangeMonitorSidePosition(float value)
        {
        }

        public void ChangeCullingMaskSetting()
        {
            // Profile 0 hides both workbench layers, 1 shows only pathWorkbench and 2 shows only
            // placePosWorkbench. Any other number leaves the mask unchanged.
            switch (currentProfileNumber)
            {
                case 0:
                    {
                        magnificationCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("pathWorkbench"));
                        magnificationCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("placePosWorkbench"));
                        break;
                    }
                case 1:
                    {
                        magnificationCamera.cullingMask |= 1 << LayerMask.NameToLayer("pathWorkbench");
                        magnificationCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("placePosWorkbench"));
                        break;
                    }
                case 2:
                    {
                        magnificationCamera.cullingMask |= 1 << LayerMask.NameToLayer("placePosWorkbench");
                        magnificationCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("pathWorkbench"));
                        break;
                    }
            }
        }

    }
}
