/*
 * Tab strip that selects one vehicle reset button at a time. Init replaces the button list and, if
 * a rover is built or any light vehicle is unlocked, selects the first tab. Selecting a tab clears
 * all highlights, highlights its Button, runs its OnClicked, shows its title and plays an
 * interface sound. The left and right switches step through the list with wrap-around.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class TabGroupHangarGantryVehicles : MonoBehaviour
    {
        [SerializeField]
        private List<SelectVehicleToResetButton> SelectVehicleToResetButtons;
        [SerializeField]
        private SelectVehicleToResetButton selectedTab;
        [SerializeField]
        private TextMeshProUGUI selectedTabTitle;
        [SerializeField]
        private ButtonKeepSelectedStatus buttonKeepSelectedStatus;
        

        public void Init(List<SelectVehicleToResetButton> selectVehicleToResetButtons)
        {
            SelectVehicleToResetButtons.Clear();
            SelectVehicleToResetButtons.AddRange(selectVehicleToResetButtons);
            // When this condition holds, the given list must be non-empty, since index 0 is read.
            if (MonoSingleton<VehiclesSpawner>.Instance.RoverBuilded||MonoSingleton<GameControllerSecond>.Instance.VehiclesManager.GetUnlockedLightVehicles().Count>0)
            {
                OnTabSelected(SelectVehicleToResetButtons[0]);
            }
        }

        public void OnTabSelected(SelectVehicleToResetButton button)
        {
            selectedTab = button;
            ResetTabs();
            buttonKeepSelectedStatus.ChangeToSelected(button.GetComponent<Button>());
            selectedTab.OnClicked();
            selectedTabTitle.text = selectedTab.Title;
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 0, false);
        }

        public void ResetTabs()
        {
            buttonKeepSelectedStatus.DeselectAll();
            
        }

        [ContextMenu("Left")]
        public void SwitchCategoryLeft()
        {
            // Wraps to the last tab: with 3 tabs, index 0 goes to -1 and then to 2. If selectedTab
            // is not in the list, IndexOf gives -1, which becomes -2 and then Count - 1.
            int selectedIndex = SelectVehicleToResetButtons.IndexOf(selectedTab);
            selectedIndex--;
            if (selectedIndex < 0)
                selectedIndex = SelectVehicleToResetButtons.Count - 1;
            SwitchCategory(selectedIndex);

        }

        [ContextMenu("Right")]
        public void SwitchCategoryRight()
        {
            // Wraps to the first tab: with 3 tabs, index 2 goes to 3 and then to 0. An unlisted
            // selectedTab gives -1 and lands on 0.
            int selectedIndex = SelectVehicleToResetButtons.IndexOf(selectedTab);
            selectedIndex++;
            if (selectedIndex > SelectVehicleToResetButtons.Count - 1)
                selectedIndex = 0;
            SwitchCategory(selectedIndex);
        }

        public void SwitchCategory(int index)
        {
            // index must already lie within the list, since no wrapping happens here.
            ResetTabs();
            OnTabSelected(SelectVehicleToResetButtons[index]);
        }
    }
}
