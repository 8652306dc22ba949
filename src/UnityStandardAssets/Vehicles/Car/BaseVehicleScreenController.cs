/*
 * Drives a vehicle's dashboard UI: it shows or hides the screen canvas and buttons when the quad
 * is activated or deactivated, and it redraws the battery, speed, lights and charge indicators
 * from callbacks. Button presses are forwarded to the LightVehicleEnabler. Activation subscribes
 * to CameraTypeToggler.OnCameraChange so the buttons follow the camera type, and deactivation and
 * OnDestroy remove that handler. While noBoardSprite is active, activation and deactivation return
 * at once. This keeps the screen in the no-board state that OnBoardInitialized set.
 */
using TMPro;

using UltimateSurvival;

using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.Vehicles.Car
{
    public class BaseVehicleScreenController : MonoBehaviour, IVehicleScreen
    {
        #region variables

        [Header("Button Images References")]
        [SerializeField] private Image differentialButton;

        [SerializeField] private Image lightsButton;

        [Header("Button Sprites")]
        [SerializeField] private Sprite inactiveSprite;

        [SerializeField] private Sprite activeSprite;
        [Space]
        [SerializeField] protected PELLANOR.VehiclePhysics2.VehicleController vehicleController;

        [SerializeField] protected LightVehicleEnabler vehicleEnabler;

        [SerializeField] private GameObject buttonsContainer;

        #endregion variables

        #region UI variables

        public Canvas screenCanvas;
        public TextMeshProUGUI speedText;
        public Text batteryLevelOnCharge;
        public TextMeshProUGUI batteryLevelValueText;
        public Image batterySlider;
        public Image lightsBasic;
        public Image lightsLong;
        public GameObject standbySprite;
        public GameObject noBoardSprite;
        public GameObject chargeScreen;

        #endregion UI variables

        #region keyboard methods

        public virtual void OnQuadActivation()
        {
            // With no board installed the screen must keep showing only the no-board sprite, so
            // neither the canvas nor the standby sprite is touched.
            if (noBoardSprite.activeSelf)
            {
                return;
            }
            screenCanvas.gameObject.SetActive(true);
            standbySprite.SetActive(false);
            ToggleButtons(true);

            // From now on the buttons are shown or hidden by camera type until OnQuadDeactivation
            // or OnDestroy unsubscribes.
            CameraTypeToggler.OnCameraChange += OnCameraTypeChanged;
        }

        public virtual void OnQuadDeactivation()
        {
            if (noBoardSprite.activeSelf)
            {
                return;
            }
            screenCanvas.gameObject.SetActive(false);
            standbySprite.SetActive(true);
            ToggleButtons(false);

            CameraTypeToggler.OnCameraChange -= OnCameraTypeChanged;
        }

        #endregion keyboard methods

        #region Events OnUIChange

        public void OnBatteryChange(float value)
        {
            // The fill is clamped to 0..1 and the text is truncated to whole percent, so 0.456
            // shows 45% and 1.2 shows 100%.
            batterySlider.fillAmount = Mathf.Clamp01(value);
            int result = Mathf.Clamp((int)(value * 100), 0, 100);
            batteryLevelValueText.text = result.ToString() + "%";
            batteryLevelOnCharge.text = result.ToString();
        }

        public void OnLightsChange(bool turnOn)
        {
            OnButtonChange(turnOn, lightsButton);
            if (turnOn)
            {
                // Lights on draws the basic-lights icon fully opaque; lights off dims it to alpha
                // 0.22 without changing its RGB.
                Color c = lightsBasic.color;
                c.a = 1f;
                lightsBasic.color = c;
            }
            else
            {
                Color c = lightsBasic.color;
                c.a = 0.22f;
                lightsBasic.color = c;
            }
        }

        /// <summary>
        /// Shared sprite swap used by the lights, differential and, in subclasses, other indicator
        /// images.
        /// </summary>
        public void OnButtonChange(bool turnOn, Image buttonImage)
        {
            if (turnOn)
            {
                buttonImage.sprite = activeSprite;
            }
            else
            {
                buttonImage.sprite = inactiveSprite;
            }
        }

        public void OnSecondLightsChange(bool turnOn)
        {
            // Applies the same lightsButton sprite and lightsBasic alpha as OnLightsChange.
            OnButtonChange(turnOn, lightsButton);
            if (turnOn)
            {
                Color c = lightsBasic.color;
                c.a = 1f;
                lightsBasic.color = c;
            }
            else
            {
                Color c = lightsBasic.color;
                c.a = 0.22f;
                lightsBasic.color = c;
            }
        }

        public void OnSpeedChange(int speed, int maxSpeed)
        {
            speedText.text = speed.ToString();
        }

        public void OnProcessCharge(bool started)
        {
            chargeScreen.SetActive(started);
        }

        public void OnBoardInitialized(bool isInstalled)
        {
            // The no-board and standby sprites are always set to opposite states.
            noBoardSprite.SetActive(!isInstalled);
            standbySprite.SetActive(isInstalled);
        }

        #endregion Events OnUIChange

        #region UI methods

        public void ToggleDifferential()
        {
            // The toggle reads the enabler's current state and requests the opposite. The button
            // sprite is then taken from the enabler's resulting state, and is skipped when no
            // differential button is assigned.
            vehicleEnabler.ToggleDifferentials(!vehicleEnabler.IsDifferentialOn);
            if(differentialButton != null)
            {
                OnButtonChange(vehicleEnabler.IsDifferentialOn, differentialButton);
            }
        }

        public void ToggleLight()
        {
            vehicleEnabler.SetLights(!vehicleEnabler.lightsTurnedOn);
        }

        public void ToggleButtons(bool value)
        {
            buttonsContainer.SetActive(value);
        }

        #endregion UI methods

        private void OnCameraTypeChanged(CameraTypeToggler.CameraType cameraType)
        {
            // Buttons are visible only in the first-person camera, and are hidden for every other
            // camera type.
            ToggleButtons(cameraType == CameraTypeToggler.CameraType.FPP);
        }

        private void OnDestroy()
        {
            CameraTypeToggler.OnCameraChange -= OnCameraTypeChanged;
        }
    }
}
