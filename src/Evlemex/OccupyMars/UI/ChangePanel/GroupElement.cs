/*
 * Describes one switchable group: a name, a master ChangePanel enabled as master, further panels
 * enabled alongside it without master duties, and the buttons that open it. The buttons are
 * recoloured from the owning ChangePanelGroup's colours when the group is locked or unlocked. The
 * lock flag only blocks ChangePanelGroup.EnableGroup; closing is governed by the master panel's
 * AdditionalDisableCondition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public partial class ChangePanelGroup
    {
        [Serializable]
        public class GroupElement
        {
            [SerializeField] private ChangePanelGroup changePanelGroup;
            [SerializeField] private string name;
            [SerializeField] private ChangePanel masterPanels;
            [SerializeField] private List<ChangePanel> panels = new List<ChangePanel>();
            [SerializeField] private List<PanelGroupButton> buttonsToEnableGroup = new List<PanelGroupButton>();
            [SerializeField] private bool isLocked;

            public bool IsLocked => isLocked;

            /// <summary>
            /// Passes lockedButtonColor for both colour arguments. Needs changePanelGroup to be
            /// assigned, for example by AssignGroupToGroupElements.
            /// </summary>
            public void LockGroup()
            {
                isLocked = true;

                foreach (var button in buttonsToEnableGroup)
                    button.ToggleButtonLock(changePanelGroup.lockedButtonColor, changePanelGroup.lockedButtonColor, true);
            }

            /// <summary>
            /// Passes unlockedButtonColor together with white.
            /// </summary>
            public void UnlockGroup()
            {
                isLocked = false;

                foreach (var button in buttonsToEnableGroup)
                    button.ToggleButtonLock(changePanelGroup.unlockedButtonColor, Color.white, false);
            }

            public GroupElement(ChangePanel masterPanel)
            {
                this.masterPanels = masterPanel;
            }

            public string Name => name;

            public ChangePanelGroup ChangePanelGroup
            {
                get => changePanelGroup;
                set => changePanelGroup = value;
            }

            /// <summary>
            /// A group with no master panel or no condition can always close; otherwise the
            /// condition decides.
            /// </summary>
            public bool CanDisable()
            {
                return masterPanels == null || masterPanels.AdditionalDisableCondition == null ||
                       masterPanels.AdditionalDisableCondition.CanDisable();
            }

            /// <summary>
            /// The master panel goes first, so it takes the MasterChangePanel slot and the
            /// selection before the side panels show. Unlike CanDisable, Enable, Disable,
            /// BackFromRemote and OnAction require masterPanels to be set.
            /// </summary>
            public void Enable()
            {
                masterPanels.Enable(true);

                foreach (var changePanel in panels)
                    changePanel.Enable(false);
            }

            public void Disable()
            {
                masterPanels.Disable(true);

                foreach (var changePanel in panels)
                    changePanel.Disable(false);
            }

            /// <summary>
            /// Forced cancel on the master panel: its top stack entry is popped and a regular
            /// cancel is passed on, or its cancel events fire when nothing is open.
            /// </summary>
            public void BackFromRemote()
            {
                masterPanels.OnCancelForce();
            }

            /// <summary>
            /// Tells the master panel's condition that leaving was attempted; EnableGroup calls
            /// this when CanDisable is false.
            /// </summary>
            public void OnAction()
            {
                if (masterPanels.AdditionalDisableCondition != null)
                    masterPanels.AdditionalDisableCondition.OnTryToExit();
            }
        }
    }
}
