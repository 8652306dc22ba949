/*
 * Draws the map camera with fog off and with its own light on. Unity calls OnPreCull, OnPreRender
 * and OnPostRender on the camera's object in that order each frame, so the light and the fog
 * change last only while this camera renders. The scene's fog setting is restored afterwards. The
 * class also places and moves a separate noise object above the map.
 */
using UnityEngine;
using UltimateSurvival;
using UnityEngine.Rendering;

namespace Evlemex.OccupyMars.Minimap
{
    public class BaseMapCamera : MonoBehaviour
    {
        [SerializeField] protected Light cameraLight = null;
        /// <summary>
        /// Reference to the camera attached.
        /// </summary>
        [SerializeField] protected Camera mapCamera;

        [SerializeField] protected GameObject noise = null;
        public Camera Camera
        {
            get { return mapCamera; }
        }

        private float noisePositionOnStart = 600f;

        private int oldMask;

        private bool previousFogState;

        private void OnPreRender()
        {
            // Fog is a global render setting, so its value is saved here and put back in
            // OnPostRender; without that, cameras that render later would draw without fog.
            previousFogState = RenderSettings.fog;
            RenderSettings.fog = false;
        }

        private void OnPreCull()
        {
            cameraLight.enabled = true;
        }

        private void OnPostRender()
        {
            cameraLight.enabled = false;
            RenderSettings.fog = previousFogState;
        }

        public void SetNoisePosition(Vector3 noisePosition)
        {
            noise.transform.SetNullParent();
            // Example: noisePosition (10, 0, 20) puts the noise at (510, 600, 520). The input y is
            // ignored.
            noise.transform.position = new Vector3(noisePosition.x + 500, noisePositionOnStart, noisePosition.z + 500);
            noise.transform.eulerAngles = new Vector3(270, 0, 0);
        }

        public void ChangeNoisePosition(Vector3 offset)
        {
            // Adds the offset to each axis of the current world position.
            noise.transform.position = new Vector3(noise.transform.position.x + offset.x, noise.transform.position.y + offset.y, noise.transform.position.z + offset.z);
        }
    }
}
