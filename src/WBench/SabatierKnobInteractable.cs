/*
 * Knob that changes a Sabatier station setting while the player's ray rests on it. Awake picks a
 * step size for the knob type. The raycast hit and exit callbacks track hovering. Update sends one
 * positive step on an interact press or one negative step on a cancel press to the station's
 * ChangeSetting.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class SabatierKnobInteractable : BaseInteractableWorkbench
    {
        #region Fields

        [SerializeField]
        private SabatierStationChemlab sabatierStation;

        public SabatierStationChemlab SabatierStation { get { return sabatierStation; } }

        [SerializeField]
        private ChemlabEnums.KnobType knobType;

        public ChemlabEnums.KnobType KnobType { get { return knobType; } }

        private float changeValue;

        private bool isHitted;

        #endregion

        #region Methods

        private void Awake()
        {
            // Picked once in Awake. A temperature knob uses the temperature step and any other
            // type uses the pressure step.
            changeValue = knobType == ChemlabEnums.KnobType.Temperature ? Values.ChemlabValues.KNOB_TEMPERATURE_CHANGE_VALUE : Values.ChemlabValues.KNOB_PRESSURE_CHANGE_VALUE;
        }

        /// <summary>
        /// entered raycast
        /// </summary>
        public override void OnRaycastHit()
        {
            base.OnRaycastHit();
            isHitted = true;
        }

        /// <summary>
        /// exit from raycast
        /// </summary>
        public override void OnRaycastExit()
        {
            base.OnRaycastExit();
            isHitted = false;
        }

        /// <summary>
        /// interact or cancel pressed on hit, change setting
        /// </summary>
        private void Update()
        {
            if (!isHitted)
                return;

            // Interact is checked first, so if both presses land on the same frame only the
            // increase is applied.
            if(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.interactDown)
            {
                sabatierStation.ChangeSetting(changeValue, knobType);
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarWorkbench.cancelDown)
            {
                sabatierStation.ChangeSetting(-changeValue, knobType);
            }
        }

        #endregion
    }

}
