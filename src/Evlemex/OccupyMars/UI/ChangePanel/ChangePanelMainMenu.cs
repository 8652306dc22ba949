/*
 * A main-menu change panel that keeps the global master panel, the menu manager's panel reference,
 * the info-panel device hook and the selection in step. Enabling as master registers it,
 * subscribes the info text to device changes and restores the last selection after a short
 * real-time delay. Disabling as master force-cancels the selectable queue and reverses that
 * registration. Cancel unwinds the queue entry by entry and raises OnCancelEvents once the queue
 * is empty. OptionDisableCondition reports whether the options may be closed and opens the options
 * pop-up on an exit attempt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.Soundy;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Evlemex.UI;
using Evlemex.OccupyMars.GameSettings;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class ChangePanelMainMenu : global::Evlemex.OccupyMars.UI.ChangePanel.ChangePanel
    {
        [SerializeField]
        private UIMenuManager mainMenuManager;
        [SerializeField]
        private Evlemex.MainMenu mainMenu;
        public override void Enable(bool asMaster)
        {
            // This runs before the master check. When asMaster is false, the menu manager receives
            // whichever panel already holds the master role, possibly null.
            mainMenuManager.changePanel = UltimateSurvivalMod.GameControllerSecond.MasterChangePanel;

            gameObject.SetActive(true);

            if (asMaster)
            {
                //set this as only master
                UltimateSurvivalMod.GameControllerSecond.MasterChangePanel = this;

                //UIMenuManager uses MasterChangePanel property - that's why it must be updated
                mainMenuManager.changePanel = UltimateSurvivalMod.GameControllerSecond.MasterChangePanel;

                // The info text is set for the current device right away and then kept updated by
                // subscription. ForceDisable removes the same method when disabling as master.
                SetTextInfoPanel(PadDetector.Instance.GetLastUsedDevice());
                PadDetector.Instance.OnControllerLastUseChange = PadDetector.Instance.OnControllerLastUseChange + SetTextInfoPanel;
            }

            // WhenEnable runs after master registration but before any selection is restored.
            if (WhenEnable != null)
                WhenEnable.Invoke();

            if (asMaster)
            {
                // disableNextSelection is a one-shot flag: one master Enable skips selection and
                // clears the flag for the next time.
                if (disableNextSelection)
                {
                    //dont select but only disable this time
                    disableNextSelection = false;
                }
                else
                {
                    //activate last selected button or first button if not met conditions
                    SelectLastSelected();   
                }
            }

            this.enabled = true;
        }

        /// <summary>
        /// Disable delegates unconditionally to ForceDisable.
        /// </summary>
        public override void Disable(bool asMaster)
        {
            ForceDisable(asMaster);
        }

        public void ForceDisable(bool asMaster)
        {
            if (asMaster)
            {
                // The queue is walked from last to first, calling OnCancelForce on each entry. The
                // Count check skips RemoveAt when a callback already shrank the list, and the
                // Clear afterwards drops anything the callbacks added.
                for (int i = selectableQueue.Count - 1; i >= 0; i--)
                {
                    selectableQueue[i].OnCancelForce();
                    if (selectableQueue.Count > i)
                        selectableQueue.RemoveAt(i);
                }
                selectableQueue.Clear();

                UltimateSurvivalMod.GameControllerSecond.MasterChangePanel = null;

                //UIMenuManager uses ChangePanel property - that's why it must be updated
                mainMenuManager.changePanel = UltimateSurvivalMod.GameControllerSecond.MasterChangePanel;

                PadDetector.Instance.OnControllerLastUseChange = PadDetector.Instance.OnControllerLastUseChange - SetTextInfoPanel;

                // The info-panel coroutine is stopped, the info canvas is hidden and the icon
                // canvas is left fully visible.
                if (infoPanelCor != null)
                {
                    StopCoroutine(infoPanelCor);
                    infoPanelCor = null;
                }

                if (infoPanelCanvas)
                {
                    infoPanelCanvas.alpha = 0;
                    infoPanelIconCanvas.alpha = 1;
                }
            }

            if (WhenDisable != null)
                WhenDisable.Invoke();

            // The action element's progress is reset whether or not this is a master disable.
            if (actionElement != null)
            {
                if (actionElementCor != null)
                {
                    StopCoroutine(actionElementCor);
                    actionElementCor = null;
                }

                actionElement.ResetProgress();
            }

            this.enabled = false;
        }

        public override void OnCancel()
        {
            // Cancel is ignored while a menu transition runs, and also while no profile has been
            // created.
            if (!mainMenuManager.IsTransitionCorutineRunning)
            {
                if (mainMenu != null && mainMenu.isProfileCreated() == false)
                {
                    return;
                }

                if (selectableQueue.Count > 0)
                {
                    bool lastStepInCancel;

                    // The topmost entry handles the cancel. lastStepInCancel says it has finished
                    // and is popped. A false result means the step back did not land on a menu, so
                    // OnCancel recurses to handle the next entry in the same call.
                    bool res = selectableQueue[selectableQueue.Count - 1].OnCancel(out lastStepInCancel);

                    if (lastStepInCancel)
                    {
                        if (selectableQueue.Count > selectableQueue.Count - 1)
                        {
                            selectableQueue.RemoveAt(selectableQueue.Count - 1);
                        }

                        //call again if back contoller is not menu (can also back to no ui controller)
                        if (res == false)
                        {
                            OnCancel();
                        }
                    }
                }
                else
                {
                   // With an empty queue, cancel leaves the panel's own level through
                   // OnCancelEvents.
                   if(OnCancelEvents != null)
                        OnCancelEvents.Invoke();
                }
            }
        }

        /// <summary>
        /// The choice goes: an active lastSelected, then firstSelected, then null, which clears the
        /// selection. With neither field set, nothing is scheduled. The coroutine runs on
        /// DataManager, so it is not stopped when this object is deactivated.
        /// </summary>
        public override void SelectLastSelected()
        {
            if (lastSelected)
            {
                if (lastSelected.gameObject.activeSelf)
                {
                    DataManager.Instance.StartCoroutine(SelectContinueButtonLater(lastSelected));
                }
                else
                {
                    if (firstSelected)
                    {
                        DataManager.Instance.StartCoroutine(SelectContinueButtonLater(firstSelected));
                    }
                    else
                    {
                        DataManager.Instance.StartCoroutine(SelectContinueButtonLater(null));
                    }
                }
            }
            else
            {
                if (firstSelected)
                {
                    DataManager.Instance.StartCoroutine(SelectContinueButtonLater(firstSelected));
                }
            }
        }

        protected override IEnumerator SelectContinueButtonLater(GameObject what)
        {
            // Real-time waiting keeps working when timeScale is zero. The selection is applied
            // only if input is still enabled after the wait.
            yield return new WaitForSecondsRealtime(0.1f);

            if (InputEnabled)
                EventSystem.current.SetSelectedGameObject(what);
        }

        public override void OnSwitchCategoryLeft()
        {
            if (InputEnabled == false)
                return;

            // The check is on the global master panel's GameObject, not on this one.
            if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.gameObject.activeSelf == false)
            {
                return;
            }

            if (OnSwitchCategoryLeftEvent != null)
                OnSwitchCategoryLeftEvent.Invoke();
        }

        public override void OnSwitchCategoryRight()
        {
            if (InputEnabled == false)
                return;

            if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.gameObject.activeSelf == false)
            {
                return;
            }
                
            if (OnSwitchCategoryRightEvent != null)
                OnSwitchCategoryRightEvent.Invoke();
        }
    }

    [System.Serializable]
    public class OptionDisableCondition : AdditionalDisableCondition
    {
        [SerializeField]
        private MainMenuOptions options;

        /// <summary>
        /// Returns false only when settings were changed and not saved; unchanged or saved settings
        /// return true.
        /// </summary>
        public override bool CanDisable()
        {
            if (options.SettingsWereChanged())
            {
                if (options.SettingsWereSaved)
                    return true;

                else
                    return false;
            }
            else
                return true;
        }

        public override void OnTryToExit()
        {
            options.ActivatePopUp();
        }
    }
}
