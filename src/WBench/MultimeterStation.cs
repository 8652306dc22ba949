/*
 * A multimeter station with a two-phase switch animation run from Update. OnInteraction toggles
 * the station only when no phase is running and the linked interactable allows it. The first phase
 * turns the dial between 0 and 90 degrees and the second fades the overlay. Only after that does
 * isTurnedOn flip and the rods become usable or locked. The voltage methods write fixed readout
 * strings.
 */
using UnityEngine;
using UltimateSurvival;
using TMPro;
using UnityEngine.UI;

namespace WBench
{
public class MultimeterStation : BaseStation
    {
        [SerializeField]
        private GameObject dial;
        public GameObject Dial { get { return dial; } }
        [SerializeField]
        private TextMeshProUGUI voltageAmmount;
        public TextMeshProUGUI VoltageAmmount { get { return voltageAmmount; } }

        [SerializeField]
        private TextMeshProUGUI currentAmmount;
        public TextMeshProUGUI CurrentAmmount { get { return currentAmmount; } }

        [SerializeField]
        private Image overlay;
        public Image Overlay { get { return overlay; } }

        public MeshRenderer lightSphere;
        public BaseInteractableWorkbench interactable;

        public override void Start()
        {
            base.Start();
        }

        public void Update()
        {
            ProcessTurnOn();
        }

        public override void TurnOnStation()
        {
            // Dial angles are in degrees about the local x axis, used by the first phase of
            // ProcessTurnOn.
            startSwithcRot = 0f;
            targetSwitchRot = 90f;
            base.TurnOnStation();
        }

        public override void TurnOffStation()
        {
            startSwithcRot = 90f;
            targetSwitchRot = 0f;
            base.TurnOffStation();
        }

        public void SetProperVoltage()
        {
            voltageAmmount.text = "Voltage : 9V";
            currentAmmount.text = "Current : 6A";
        }

        public void SetInvalidVoltage()
        {
            voltageAmmount.text = "Voltage : ~~V";
            currentAmmount.text = "Current : ~~A";
        }

        public void ResetVoltage()
        {
            voltageAmmount.text = "Voltage : 0V";
            currentAmmount.text = "Current : 0A";
        }

        public override void OnInteraction()
        {
            // Presses are ignored while either phase is still running, so a second press cannot
            // restart the animation midway.
            if(procesTurnFirst || procesTurnSecond || !interactable.canInteract)
            {
                return;
            }
            if (isTurnedOn)
            {
                TurnOffStation();
                return;
            }
            TurnOnStation();
        }

        public void ProcessTurnOn()
        {
            if (procesTurnFirst)
            {
                // Each phase lasts turningOnDuration / 2, which is 1 s by default, so 0.5 s after
                // the start firstTurn is 0.5.
                float firstTurn = (Time.time - startTime) / (turningOnDuration / 2);
                dial.transform.localRotation = Quaternion.Euler(Mathfx.Sinerp(startSwithcRot, targetSwitchRot, firstTurn), 0, 0);

                if (firstTurn >= 1f)
                {
                    procesTurnFirst = false;
                    startTime = Time.time;
                    procesTurnSecond = true;
                }
            }

            if (procesTurnSecond)
            {
                float secondTurn = (Time.time - startTime) / (turningOnDuration / 2);
                Color objColor = overlay.color;
                // isTurnedOn still holds the old state here. Switching off fades the overlay in
                // (alpha 0 to 1), and switching on fades it out.
                if (isTurnedOn)
				{
                    objColor.a = secondTurn;
				}
				else
				{
                    objColor.a = 1f - secondTurn;
                }
                overlay.color = objColor;

                if (secondTurn >= 1f)
                {
                    procesTurnSecond = false;
                    // The state flips only at the end of the second phase, and the rods follow it.
                    isTurnedOn = !isTurnedOn;
                    foreach (ToolInteractableWorkbench rod in StationRods)
                    {
                        rod.canInteract = isTurnedOn;
                        rod.canGrab = isTurnedOn;
                    } 
                }
            }
        }
    }
}
