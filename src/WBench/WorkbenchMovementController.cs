/*
 * Handles the workbench seat and magnifier from the workbench input values on each frame.
 * UpdatePlayerPosition first repositions and zooms the magnification camera from the root and
 * follow-cube positions. It then applies scroll, profile change, chair movement, the monitor
 * toggle and monitor offsets. Init must run first so the controller, look component and camera are
 * set.
 */
using UnityEngine;

namespace WBench
{
    [System.Serializable]
    public class WorkbenchMovementController
    {
        /// <summary>
        /// Assigned through serialization; Init and every update call it directly.
        /// </summary>
        [SerializeField] private ZoomCameraWorkbench magnificationCamera;

        private JoyLook joyLook;
        public float maxChairPosition;
        public float minChairPosition;
        private Vector3 beforeZoomInPosition;
        public float baseCameraStep = 0.17f;
        public int maxScrollCount = 5;
        public ZoomCameraWorkbench MagnificationCamera
        {
            get
            {
                return magnificationCamera;
            }
        }

        WorkbenchTable controller;

        public bool duringScroll;
        public int scrollCounter;
        public bool zoomingIn;
        public bool previousZoomingIn;

        float startTime;

        /// <summary>
        /// duringScroll is reset and then set to true, so after Init it reads true and
        /// scrollCounter is zero.
        /// </summary>
        public void Init(WorkbenchTable controller, GameObject root, JoyLook joyLook)
        {
            this.controller = controller;
            this.joyLook = joyLook;
            duringScroll = false;
            scrollCounter = 0;
            magnificationCamera.Init(controller);
            duringScroll = true;
        }

        private void ProcessScroll(float scrollVal)
        {
            magnificationCamera.OnScroll(scrollVal, joyLook);
        }

        public void RepositionCamera(GameObject root)
        {
            magnificationCamera.ProcessMove(root.transform.localPosition, controller.cubeToFollow.transform.localPosition, controller);
        }

        public void UpdatePlayerPosition(GameObject root, Camera cam)
        {
            // The camera is repositioned before zooming, so the zoom works from this frame's root
            // and cube positions.
            RepositionCamera(root);
            magnificationCamera.ZoomCamera();
            // Any nonzero scroll value, positive or negative, is passed on unchanged; zero skips
            // the call.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.scroll > 0)
            {
                ProcessScroll(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.scroll);
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.scroll < 0)
            {
                ProcessScroll(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.scroll);
            }

            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.changeCameraProfileDown)
            {
                magnificationCamera.ChangeProfile(5);
            }
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.moveChair > 0)
            {
                // The chair moves 0.25 units per second along the root's own z axis while it is
                // inside the limits. At 60 frames per second, that is about 0.004 units per frame.
                // Because the limit is checked before moving, the chair can pass it by one step.
                if (root.transform.localPosition.z < maxChairPosition)
                {
                    root.transform.Translate(0f, 0f, 0.25f * Time.deltaTime);
                }
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.moveChair < 0)
            {
                if (root.transform.localPosition.z > minChairPosition)
                {
                    root.transform.Translate(0f, 0f, -0.25f * Time.deltaTime);
                }
            }

            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.hideMonitorDown)
            {
                // Each press flips the monitor state. WorkbenchInputController reads hideCamera to
                // leave or refuse zoom mode.
                magnificationCamera.hideCamera = !magnificationCamera.hideCamera;
            }
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.monitorForward > 0)
            {
                // The monitor shifts by 0.1 units per second in either direction, scaled by frame
                // time like the chair.
                magnificationCamera.ChangeMonitorForwardPosition(.1f * Time.deltaTime);
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.monitorForward < 0)
            {
                magnificationCamera.ChangeMonitorForwardPosition(-.1f * Time.deltaTime);
            }
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.monitorSide > 0)
            {
                magnificationCamera.ChangeMonitorSidePosition(.1f * Time.deltaTime);
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.monitorSide < 0)
            {
                magnificationCamera.ChangeMonitorSidePosition(-.1f * Time.deltaTime);
            }
        }
    }
}
