/*
 * Controls a separate UI camera alongside the Camera on this same object. In third-person mode,
 * switching the UI camera on removes the UI layer from this camera's culling mask, and switching
 * it off adds the layer back, so only one of the two draws UI. RefreshUICamera turns the UI camera
 * off for one frame and then on again. refreshCor holds the running refresh, so a new call
 * replaces the one in progress.
 */
using System.Collections;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Cameras
{
    public class WorldCamera : MonoBehaviour
    {
        [SerializeField] private Camera uiCamera;
        [SerializeField] private GameObject MinerSonarOperatorStencil;

        protected Coroutine refreshCor;

        public Camera UiCamera => uiCamera;

        public void EnableUICamera()
        {
            uiCamera.gameObject.SetActive(true);
            if(UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                DisableUIMask();
        }

        public void DisableUICamera()
        {
            uiCamera.gameObject.SetActive(false);
            if(UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                EnableUIMask();
        }
      
        public void EnableUIMask()
        {
            // Sets only the UI layer bit with OR. For a layer index of 5, the bit is 1 << 5 = 32,
            // and a mask of 7 becomes 39.
            GetComponent<Camera>().cullingMask = GetComponent<Camera>().cullingMask | 1 << Values.LayerValue.UI;
        }

        public void DisableUIMask()
        {
            // Clears only the UI layer bit, because AND with the inverted bit keeps every other
            // layer. For layer 5, a mask of 39 becomes 7.
            GetComponent<Camera>().cullingMask = GetComponent<Camera>().cullingMask & ~(1 << Values.LayerValue.UI);
        }

        public void SetUICameraDeepth(int value)
        {
            uiCamera.depth = value;
        }

        public void SetUICameraFOV(float value)
        {
            uiCamera.fieldOfView = value;
        }

        /// <summary>
        /// Stopping the earlier refresh first means the camera is switched back on only by the
        /// newest coroutine.
        /// </summary>
        public void RefreshUICamera()
        {
            if (refreshCor != null)
            {
                StopCoroutine(refreshCor);
            }

            refreshCor = StartCoroutine(RefreshUICameraEnumerator());
        }

        /// <summary>
        /// Clearing refreshCor at the end marks that no refresh is pending, so the next call has
        /// nothing to stop.
        /// </summary>
        protected IEnumerator RefreshUICameraEnumerator()
        {
            uiCamera.enabled = false;
            yield return null;
            uiCamera.enabled = true;
            refreshCor = null;
        }
        
        public void ToggleMinerSonarOperatorStencil(bool value)
        {
            MinerSonarOperatorStencil.SetActive(value);
        }      
    }
}
