/*
 * Switches the helmet HUD canvases on and off and tilts the bottom message entries.
 * RefreshAllViewCanvases works out visibility from the camera mode and the interface settings,
 * then applies it through EnableCanvases. After that it hides the first canvas while the player is
 * in a vehicle. One ChangeMessagesRotation overload sets the left messages to a given angle. The
 * other applies the first-person or third-person inspector rotations to all three message groups.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.UI
{
    public class HelmetGUIAllViews : MonoBehaviour
    {
        [SerializeField]
        private CountDownClockManager countdownTimerManager;
        public CountDownClockManager CountdownTimerManager
        {
            get
            {
                return countdownTimerManager;
            }
        }

        [SerializeField]
        private Core.SpecialEventTimer specialEventTimer;
        public Core.SpecialEventTimer SpecialEventTimer
        {
            get
            {
                return specialEventTimer;
            }
        }

        [SerializeField]
        private Transform leftBottomMessages;
        [SerializeField]
        private Transform rightBottomMessages;
        [SerializeField]
        private Transform rightBottomMessagesSecond;

        [SerializeField]
        private Vector3 tppRotation;
        [SerializeField]
        private Vector3 fppRotationLeftPanels;
        [SerializeField]
        private Vector3 fppRotationRightPanels;

        [Space]
        [SerializeField]
        private List<Canvas> allViewCanvases;

        /// <summary>
        /// This auto-property has its own storage, separate from the serialized allViewCanvases
        /// field that the methods here read.
        /// </summary>
        public List<Canvas> AllViewCanvases { get; set; }

        public void EnableCanvases(bool isOn)
        {
            foreach (var item in allViewCanvases)
            {
                item.enabled = isOn;
            }

            // Visible HUD puts the left messages level. A hidden HUD tilts them to -12 degrees
            // around Z.
            if (isOn)
            {
                ChangeMessagesRotation(Vector3.zero);
            }
            else
            {
                ChangeMessagesRotation(new Vector3(0, 0, -12));
            }
        }

        public void RefreshAllViewCanvases()
        {
            bool _isActive;

            // In third person, both the messages-in-TPP setting and the HUD setting must be on.
            // Any other camera mode depends on the HUD setting alone.
            if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
            {
                _isActive = GameSettings.Values.Interface.ENABLE_MESSAGES_TPP && GameSettings.Values.Interface.ENABLE_HUD;
            }
            else
            {
                _isActive = GameSettings.Values.Interface.ENABLE_HUD;
            }

            EnableCanvases(_isActive);

            // This runs after EnableCanvases, so only canvas 0 is forced off in a vehicle; the
            // others keep the settings-based value. The list must have at least one element.
            if (UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            {
                _isActive = false;
            }

            allViewCanvases[0].enabled = _isActive;
        }

        public void ChangeMessagesRotation(Vector3 newRotation)
        {
            // Iterating a Transform visits its direct children, and each child must have a
            // RectTransform.
            foreach (Transform item in leftBottomMessages)
            {
                item.GetComponent<RectTransform>().localRotation = Quaternion.Euler(newRotation);
            }
        }

        public void ChangeMessagesRotation(bool isRotated)
        {
            Vector3 leftRotation;
            Vector3 rightRotation;

            // In first person the left and right groups get separate angles. In third person all
            // three groups share tppRotation.
            if (isRotated)
            {
                leftRotation = fppRotationLeftPanels;
                rightRotation = fppRotationRightPanels;
            }
            else
            {
                leftRotation = tppRotation;
                rightRotation = tppRotation;
            }

            foreach (Transform item in leftBottomMessages)
            {
                item.GetComponent<RectTransform>().localRotation = Quaternion.Euler(leftRotation);
            }

            foreach (Transform item in rightBottomMessages)
            {
                item.GetComponent<RectTransform>().localRotation = Quaternion.Euler(rightRotation);
            }

            foreach (Transform item in rightBottomMessagesSecond)
            {
                item.GetComponent<RectTransform>().localRotation = Quaternion.Euler(rightRotation);
            }
        }
    }
}
