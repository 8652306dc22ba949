/*
 * Turns on a UI screen in one call. It enables the assigned GraphicRaycaster and, if that object
 * also has a Canvas, the Canvas as well. It then enables the assigned ChangePanel as master and
 * asks the assigned ChangePanelGroup to switch to the group named by changePanelGroupToEnableName.
 * Each step is skipped when its reference is unset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class ChangePanelActivator : MonoBehaviour
    {
        [SerializeField] private GraphicRaycaster canvasToEnableRaycast;
        [SerializeField] private ChangePanel changePanelToEnable;
        [SerializeField] private ChangePanelGroup changePanelGroupToEnable;
        [SerializeField] private string changePanelGroupToEnableName = "Main";

        public string ChangePanelGroupToEnableName
        {
            get => changePanelGroupToEnableName;
            set => changePanelGroupToEnableName = value;
        }
        

        /// <summary>
        /// The ContextMenu attribute also lets this run from the component's Inspector menu.
        /// </summary>
        [ContextMenu("Activate")]
        public void Activate()
        {
            if (canvasToEnableRaycast)
            {
                canvasToEnableRaycast.enabled = true;
                if (canvasToEnableRaycast.TryGetComponent<Canvas>(out var canvasComponent))
                {
                    canvasComponent.enabled = true;
                }
            }

            if (changePanelToEnable)
            {
                changePanelToEnable.Enable(true);
            }
                

            if (changePanelGroupToEnable)
                changePanelGroupToEnable.EnableGroup(changePanelGroupToEnableName);
        }
    }
}
