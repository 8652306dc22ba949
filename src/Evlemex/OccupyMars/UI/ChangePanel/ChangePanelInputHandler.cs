/*
 * Routes each frame's UI input from the second game controller's Rewired input variables to the
 * object that should react. Targets are the handler interfaces on the EventSystem's selected
 * object (hold, double submit, split, drop), the parent of a selected Slot (tab switching and
 * vertical scroll first), or the current master change panel (category, cancel, actions, info,
 * scroll). The checks run one after another in a fixed order within a single call, so several
 * actions can fire in the same frame. Category switching is edge-triggered through two latch
 * fields kept between calls, while tab switching is not.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Rewired;
using Evlemex.UI;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class ChangePanelInputHandler : MonoBehaviour
    {
        /// <summary>
        /// When true, Update polls input itself; when false, nothing in this class calls
        /// ManageInput, so another caller has to.
        /// </summary>
        [SerializeField]
        private bool selfMode;

        /// <summary>
        /// Latches that make category switching fire once per push of the axis. A direction's latch
        /// is set when its event fires, and both latches are cleared only when the axis returns to
        /// exactly zero.
        /// </summary>
        private bool lastSwitchCategoryLeft, lastSwitchCategoryRight;

        private void Update()
        {
            // During rebinding all UI input is skipped, including the device refresh below.
            if (DataManager.Instance.IsRebinding)
                return;

            if (selfMode)
            {
                // The last-used device is refreshed before the input is handled, and only while
                // the detector singleton exists.
                if (PadDetector.Instance)
                    PadDetector.Instance.UpdateLastDevice();

                ManageInput();
            }
        }
        public void ManageInput()
        {
            // On the call where submitLongPress is also set, the handler gets OnSubmitHoldDown
            // followed by OnSubmitHold, which lets it tell the start of a long press apart. While
            // the hold continues, it gets only OnSubmitHold.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.submitHold)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    ISubmitHoldHandler icomponent = EventSystem.current.currentSelectedGameObject.GetComponent<ISubmitHoldHandler>();
                    if (icomponent != null)
                    {     
                        if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.submitLongPress)
                        {
                            icomponent.OnSubmitHoldDown();
                            icomponent.OnSubmitHold();
                        }                                           
                        else
                            icomponent.OnSubmitHold();
                    }
                }
            }

            // Double submit reaches only a selected object implementing ISubmitDoubleHandler;
            // there is no fallback to the master panel.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.submitDouble)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {    
                    ISubmitDoubleHandler icomponent = EventSystem.current.currentSelectedGameObject.GetComponent<ISubmitDoubleHandler>();                       
                    if (icomponent != null)
                    {
                        icomponent.OnSubmitDouble();
                    }
                }
            }

            // Split and drop follow the same pattern: they are delivered only to the selected
            // object's matching handler and are ignored otherwise.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.splitButton)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    ISplitHandler icomponent = EventSystem.current.currentSelectedGameObject.GetComponent<ISplitHandler>();
                    if (icomponent != null)
                    { 
                        icomponent.OnSplit();
                    }
                }                              
            }

            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.dropButton)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    IUIDropHandler icomponent = EventSystem.current.currentSelectedGameObject.GetComponent<IUIDropHandler>();
                    if (icomponent != null)
                    {
                        icomponent.OnDrop();
                    }
                }
            }

            // The tab axis must pass a dead zone of ±0.8, and values in between do nothing. It is
            // not latched, so for example a steady -0.9 calls SwitchTabLeft on every call while
            // held.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.switchTabs < -0.8f)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    UltimateSurvival.GUISystem.Slot slotphone = EventSystem.current.currentSelectedGameObject.GetComponent<UltimateSurvival.GUISystem.Slot>();
                    if (slotphone != null)
                    {
                        slotphone.Parent.SwitchTabLeft();
                    }
                }
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.switchTabs > 0.8f)
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    UltimateSurvival.GUISystem.Slot slotphone = EventSystem.current.currentSelectedGameObject.GetComponent<UltimateSurvival.GUISystem.Slot>();
                    if (slotphone != null)
                    {
                        slotphone.Parent.SwitchTabRight();
                    }
                }
            }

            // Any nonzero value counts here. Tracing it: -1 sets the left latch and fires left; a
            // further -1 does nothing; 0 clears both latches. A direct flip from -1 to +1 fires
            // right at once, because firing left had cleared the right latch.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.switchCategory < 0f)
            {
                if (lastSwitchCategoryLeft == false)
                {
                    lastSwitchCategoryLeft = true;
                    lastSwitchCategoryRight = false;

                    // The latch is set before this null check, so a push made while there is no
                    // master panel is still consumed.
                    if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                    {
                        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnSwitchCategoryLeft();
                    }
                }
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.switchCategory > 0f)
            {
                if (lastSwitchCategoryRight == false)
                {
                    lastSwitchCategoryRight = true;
                    lastSwitchCategoryLeft = false;

                    if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                    {
                        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnSwitchCategoryRight();
                    }
                }
            }
            else
            {
                lastSwitchCategoryLeft = false;
                lastSwitchCategoryRight = false;
            }

            // Besides blocking the cancel, the return during touchscreen adjustment ends
            // ManageInput early. Reselection, actions, scrolling and info input are then skipped
            // for this call.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.cancel)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    //don't cancel while the touchscreen is being adjusted
                    if (UltimateSurvival.MonoSingleton<Touchscreen>.Instance != null && UltimateSurvival.MonoSingleton<Touchscreen>.Instance.IsAdjusting)
                        return;                    

                    else
                        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnCancel();

                }
            }

            // With nothing selected, any submit or directional input asks the master panel to
            // restore its selection, giving gamepad navigation a target again.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.submit ||
                    UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.horizontal != 0 ||
                    UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.vertical != 0)
                {
                    if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                    {
                        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RestoreSelected();
                    }
                }
            }

            // If both are set on the same call, actionUp wins and actionDown is not sent.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.actionUp)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnActionButtonUp();
                }
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.actionDown)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnActionButtonDown();
                }
            }

            // The alternate action is checked on its own, so it can fire alongside the action
            // buttons.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.altAction)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnAltActionButtonDown();
                }
            }

            // Vertical scroll is first offered to the selected Slot's parent. It goes to the
            // master panel only when that call returns false, when the selection is not a Slot, or
            // when nothing is selected.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical != 0)
            {
                //slot

                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    UltimateSurvival.GUISystem.Slot slotphone = EventSystem.current.currentSelectedGameObject.GetComponent<UltimateSurvival.GUISystem.Slot>();
                    if (slotphone != null)
                    {
                        if (!slotphone.Parent.OnScrollVertical(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical))
                        {
                            if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                            {
                                UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnScrollVertical(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical);
                            }
                        }
                    }
                    else
                    {
                        if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                        {
                            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnScrollVertical(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical);
                        }
                    }
                }
                else
                {

                    if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                    {
                        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnScrollVertical(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical);
                    }
                }
            }

            // Horizontal scroll always goes to the master panel and never to a slot.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollHorizontal != 0)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnScrollHorizontal(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollHorizontal);
                }
            }

            // As with the action buttons, up has priority over down when both are set.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.infoButtonUp)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnInfoButtonUp();
                }
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.infoButtonDown)
            {
                if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null)
                {
                    UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnInfoButtonDown();
                }
            }
        }
    }
}
