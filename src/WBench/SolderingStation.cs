/*
 * A soldering station whose player interaction does nothing. After base Start locks the rods,
 * ProcessTurnOn sets both switches from the current switch angles and raises the overlay alpha
 * only if isTurnedOn. It then unlocks every rod regardless of that flag, so the rods are usable
 * from the start.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace WBench
{
public class SolderingStation : BaseStation
    {
        [SerializeField]
        private TextMeshProUGUI hotairText;
        public TextMeshProUGUI HotairText { get { return hotairText; } }
        [SerializeField]
        private TextMeshProUGUI solderText;
        public TextMeshProUGUI SolderText { get { return solderText; } }

        [SerializeField]
        private List<GameObject> switches;
        public List<GameObject> Switches { get { return switches; } }

        public Image overlayImage;

        BaseInteractableWorkbench interactable;

        public override void Start()
        {
            base.Start();
            interactable = GetComponent<BaseInteractableWorkbench>();
            // This runs once from Start, while both switch angles are still 0 and isTurnedOn is
            // false. The switches therefore end at 0 and the overlay alpha is left unchanged.
            ProcessTurnOn();
        }

        public override void OnInteraction()
        {
        }

        public override void TurnOnStation()
        {
            startSwithcRot = 0f;
            // Switch angles are in degrees about the local y axis.
            targetSwitchRot = -30f;
            base.TurnOnStation();
        }

        public override void TurnOffStation()
        {
            startSwithcRot = -30f;
            targetSwitchRot = 0f;
            base.TurnOffStation();
        }

        public void ProcessTurnOn()
        {
            switches[0].transform.localRotation = Quaternion.Euler(0, Mathfx.Sinerp(startSwithcRot, targetSwitchRot, 1), 0);
            switches[1].transform.localRotation = Quaternion.Euler(0, Mathfx.Sinerp(startSwithcRot, targetSwitchRot, 1), 0);
            Color objColor = overlayImage.color;
            if (isTurnedOn)
			{
                objColor.a = 1;
			}

            overlayImage.color = objColor;
            foreach (ToolInteractableWorkbench rod in StationRods)
            {
                rod.canInteract = true;
                rod.canGrab = true;
            }
        }
    }
}
