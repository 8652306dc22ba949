/*
 * Keeps at most one GroupElement active, tracked in lastGroup, and switches between the named
 * groups in its list. A switch disables the current group before enabling the next, unless the
 * current master panel refuses to close. Locked groups cannot be entered through EnableGroup, and
 * groups from outside the list can be activated directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public partial class ChangePanelGroup : MonoBehaviour
    {
        [SerializeField] private Color unlockedButtonColor;
        [SerializeField] private Color lockedButtonColor;
        [SerializeField] private List<GroupElement> groups;

        private GroupElement lastGroup;

        /// <summary>
        /// Gives each listed element its back-reference, which LockGroup and UnlockGroup need in
        /// order to read the button colours.
        /// </summary>
        public void AssignGroupToGroupElements()
        {
            foreach (var element in groups)
                element.ChangePanelGroup = this;
        }

        /// <summary>
        /// A name not in the list still disables the current group and leaves no group active.
        /// </summary>
        public void EnableGroup(string groupName)
        {
            var group = GetGroup(groupName);

            if (group != null && group.IsLocked)
                return;

            // When the active group's AdditionalDisableCondition blocks closing, the group is told
            // of the exit attempt and the switch is abandoned.
            if (lastGroup != null && !lastGroup.CanDisable())
            {
                lastGroup.OnAction();
                return;
            }

            DisableLastGroup();

            if (group != null)
            {
                lastGroup = group;
                group.Enable();
            }
        }

        public GroupElement GetGroup(string groupName)
        {
            foreach (var element in groups)
                if (element.Name == groupName)
                    return element;

            return null;
        }

        /// <summary>
        /// A last group missing from the list was set through EnableGroupNotInList; its master
        /// panel gets a forced cancel before the group is disabled.
        /// </summary>
        public void DisableLastGroupCheckIsRemote()
        {
            if (lastGroup != null && !groups.Contains(lastGroup))
                lastGroup.BackFromRemote();

            DisableLastGroup();
        }

        public void DisableLastGroup()
        {
            if (lastGroup != null)
            {
                lastGroup.Disable();
                lastGroup = null;
            }
        }

        public GroupElement GetLastGroup()
        {
            return lastGroup;
        }

        /// <summary>
        /// Skips both the lock check and the CanDisable check that EnableGroup makes; a null
        /// argument just disables the current group.
        /// </summary>
        public void EnableGroupNotInList(GroupElement notInListGroup)
        {
            DisableLastGroup();
            if (notInListGroup != null)
            {
                lastGroup = notInListGroup;
                notInListGroup.Enable();
            }
        }

        /// <summary>
        /// Unknown names are ignored.
        /// </summary>
        public void ToggleLockGroup(string groupName, bool isLock)
        {
            var group = GetGroup(groupName);
            if (group == null)
                return;

            if (isLock)
                group.LockGroup();
            else
                group.UnlockGroup();
        }
    }
}
