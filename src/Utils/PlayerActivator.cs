/*
 * Switches the local player's control on and off, for example around UI or scripted moments. Awake
 * caches the components from GameController.LocalPlayer and publishes this object as the static
 * instance. ActivatePlayer and DeactivatePlayer then enable or disable the same set of components.
 */
namespace Utils
{
    using UltimateSurvival;
    using UltimateSurvivalMod;
    using UnityEngine;
    using UnityEngine.UI;
    using Evlemex.OccupyMars.Utils.Keys;

    public class PlayerActivator : MonoBehaviour
    {
        public static PlayerActivator instance;
        private CameraTypeToggler cameraToogler;

        private PlayerInputHandler playerInput;
        private CharacterController charController;
        private CCDrivenController ccController;
        private HelmetGUI helmetGUI;

        private GameObject playerMesh;
        
        public void Awake()
        {
            // Any later PlayerActivator replaces this static reference. Awake needs the local
            // player and the helmet GUI to exist already.
            instance               = this;
            PlayerEventHandler player = GameController.LocalPlayer;
            helmetGUI              = GameControllerSecond.helmetGUI;
            cameraToogler          = player.GetComponent<CameraTypeToggler>();
            playerInput            = player.GetComponent<PlayerInputHandler>();
            charController         = player.GetComponent<CharacterController>();
            ccController           = player.GetComponent<CCDrivenController>();
            // Searches the player's hierarchy for a child named "spacesuit", and throws if none is
            // found.
            playerMesh = player.transform.FindDeepChild("spacesuit").gameObject;
        }

        /// <summary>
        /// Re-enables camera switching and input, and refreshes the camera position. It also
        /// changes the suit mesh's layer, but only when the camera is third-person and the mesh is
        /// still on the default layer.
        /// </summary>
        public void ActivatePlayer()
        {
            cameraToogler.canChangeCamera = true;
            cameraToogler.RefreshPosition();
            playerInput.enabled = true;
            charController.enabled = true;
            ccController.enabled = true;

            if (cameraToogler.cameraType == CameraTypeToggler.CameraType.TPP && playerMesh.layer == Values.LayerValue.DEFAULT)
            {
                playerMesh.layer = 10;
            }
        }
        
        /// <summary>
        /// Stops input, movement and camera switching, and turns off all helmet modes. It also
        /// zeroes the controller's stored velocity so no leftover momentum applies on reactivation.
        /// </summary>
        public void DeactivatePlayer()
        {
            cameraToogler.canChangeCamera = false;
            playerInput.enabled = false;
            charController.enabled = false;
            helmetGUI.DisableAllMods();
            ccController.enabled = false;
            ccController.m_CurrentVelocity = new Vector3(0,0,0);

            // Resetting the trigger-area counters is skipped when no GameControllerSecond instance
            // exists.
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.ResetPlayerTriggerAreasCounter();
            }
                        
        }
        
    }
}
