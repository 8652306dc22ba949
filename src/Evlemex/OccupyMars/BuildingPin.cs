/*
 * Pins the resource list of the building shown in a details window onto the helmet's
 * required-resources panel, and keeps that list current while the player's items change. Start
 * registers this pin with the panel and subscribes updateValues to every hotbar and main-inventory
 * slot. PinResources builds the requirement list from the details window and draws it. After that,
 * each slot change reruns UpdateResources while pinned is true. Pinning the building that is
 * already pinned unpins it and hides the panel instead.
 */
using UltimateSurvival.Building;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingsUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars
{
    public class BuildingPin : MonoBehaviour
    {
        /// <summary>
        /// Supplies the building being pinned: its buildable object, its name text and its list of
        /// required components.
        /// </summary>
        [SerializeField] private BuildingDetailsWindow buildingDetails;
        /// <summary>
        /// Requirement list of the pinned building. It survives rebuilds so UpdateResources can
        /// recount it, and only a complete unpin clears it.
        /// </summary>
        private List<BuildingRequiredComponents> currentBuildingComponents = new List<BuildingRequiredComponents>();
        /// <summary>
        /// Latest snapshot for each component: name, icon, owned and required counts. Its order
        /// matches the panel rows that LightUpRequestedBuilding addresses by index.
        /// </summary>
        private List<BuildingInfoState> currentBuildingInfo = new List<BuildingInfoState>();
        /// <summary>
        /// When set, pinning makes the panel's canvas group ignore its parent groups, so their
        /// alpha or interactivity no longer applies to it; unpinning restores the normal behaviour.
        /// </summary>
        [SerializeField] private bool blockHidingPanel;
        private CanvasGroup resourcesGroupFPP;
        /// <summary>
        /// Compared with the details window's object to decide whether a pin request targets the
        /// building already pinned, which toggles the pin off.
        /// </summary>
        private BuildingPiece lastPinnedObject;
        /// <summary>
        /// Gate for updateValues: slot changes refresh the panel only while this is true.
        /// </summary>
        private bool pinned;
        private string pinnedBlueprintName;

        public bool Pinned => pinned;
        public BuildingPiece LastPinnedObject => lastPinnedObject;

        private void Start()
        {
            // The panel is initialised with this pin, and its canvas group is cached here for
            // Enable/DisablePinedCanvas. Slots are subscribed from lists copied at this moment, so
            // slots that appear later get no listener.
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.Init(this);
            resourcesGroupFPP = UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.CanvasGroup;
            var hotbarItems = new List<UltimateSurvival.ItemHolder>(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.hotbar.m_HotbarContainer.ItemHolders);
            var inventoryItems = new List<UltimateSurvival.ItemHolder>(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.ItemHolders);
            
            foreach (var item in hotbarItems)
            {
                item.Updated.AddListener(updateValues);
            }

            foreach (var item in inventoryItems)
            {
                item.Updated.AddListener(updateValues);
            }
        } 

        /// <summary>
        /// Builds a fresh requirement list and snapshot and shows them. Each row gets the panel's
        /// error colour when the player owns fewer items than needed, otherwise its base colour.
        /// </summary>
        public void PinResources()
        {
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.DetachBuildingName(false);
            if (lastPinnedObject == buildingDetails.BuildableObject)
            {
                UnPinResources();
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
                return;
            }
            currentBuildingComponents = new List<BuildingRequiredComponents>(buildingDetails.GetBuildingRequiredComponents());
            currentBuildingInfo = new List<BuildingInfoState>(GetRequierComponenetListItemsFromInv(currentBuildingComponents));
            // While this is false, updateValues ignores slot changes, so nothing refreshes from a
            // half-built state; it turns true again at the end.
            pinned = false;
            
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(currentBuildingInfo.ToArray(), 0f);
            
            pinnedBlueprintName = buildingDetails.BuildingName.text;
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.AttachBuildingName(pinnedBlueprintName, false);
            for (int i = 0; i < currentBuildingInfo.Count; i++)
            {
                // Example: RequiredAmount 5 with currAmmount 3 takes the error colour; an owned
                // count of 5 or more takes the base colour.
                if (currentBuildingInfo[i].currAmmount < currentBuildingInfo[i].RequiredAmount)
                {
                    UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                        UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.ErrorColor, 1f);
                }
                else
                {
                    UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                        UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1f);
                }
            }

            if(blockHidingPanel)
            {
                EnablePinedCanvas();
            }

          
            lastPinnedObject = buildingDetails.BuildableObject;
            pinned = true;
        }

        /// <summary>
        /// With completeUnpin false, only the pin flag, the building name and the canvas override
        /// are dropped. The requirement list and the last pinned building are kept.
        /// </summary>
        public void UnPinResources(bool completeUnpin = true)
        {
            pinned = false;
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.DetachBuildingName(false);
            if (completeUnpin)
            {
                currentBuildingComponents.Clear();
                lastPinnedObject = null;
            }
            if(blockHidingPanel)
            {
                DisablePinedCanvas();
            }
        }

        /// <summary>
        /// Recounts the stored requirement list against the inventory and repaints the panel.
        /// Unlike PinResources, it passes true when reattaching the name. It ends with pinned set
        /// to true, so calling it after an unpin turns live updates back on.
        /// </summary>
        public void UpdateResources()
        {
            pinned = false;
            currentBuildingInfo = new List<BuildingInfoState>(GetRequierComponenetListItemsFromInv(currentBuildingComponents));
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(currentBuildingInfo.ToArray(), 0f);
            for (int i = 0; i < currentBuildingInfo.Count; i++)
            {
                if (currentBuildingInfo[i].currAmmount < currentBuildingInfo[i].RequiredAmount)
                {
                    UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                        UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.ErrorColor, 1f);
                }
                else
                {
                    UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequestedBuilding(i,
                        UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.BaseColor, 1f);
                }
            }
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.AttachBuildingName(pinnedBlueprintName, true);
            if(blockHidingPanel)
            {
                EnablePinedCanvas();
            }
            pinned = true;
        }

        /// <summary>
        /// Listener on every hotbar and inventory slot. Unity's overloaded equality makes this ==
        /// null true once the component is destroyed, so a leftover listener removes itself from
        /// the slot that fired.
        /// </summary>
        public void updateValues(UltimateSurvival.ItemHolder holder)
        {
            if (this == null)
            {
                holder.Updated.RemoveListener(updateValues);
                return;
            }
            if (!pinned)
            {
                return;
            }
            UpdateResources();
        }

        public void EnablePinedCanvas()
        {
            resourcesGroupFPP.ignoreParentGroups = true;
        }

        public void DisablePinedCanvas()
        {
            resourcesGroupFPP.ignoreParentGroups = false;
        }

        /// <summary>
        /// Builds one entry per required component, in list order; an empty list gives an empty
        /// array. The name falls back from the translation to a prefixed raw item name, then to
        /// fixed text if even that throws. currAmmount adds counts by name from the main inventory
        /// and the second controller's hotbar. InInventory separately adds counts by id across the
        /// containers returned for InventoryHotbar.
        /// </summary>
        BuildingInfoState[] GetRequierComponenetListItemsFromInv(List<BuildingRequiredComponents> buildingRequiredComponents)
        {
            var info = new BuildingInfoState[buildingRequiredComponents.Count];
            for (int i = 0; i < info.Length; i++)
            {
                info[i] = new BuildingInfoState();
                try
                {
                    info[i]._Name = Language.Get(buildingRequiredComponents[i].m_Components.TranslationName);
                }
                catch
                {
                    try
                    {
                        info[i]._Name = "No Translation Key" + buildingRequiredComponents[i].m_Components.Name;
                    }
                    catch
                    {
                        info[i]._Name = "No ItemSetting Key";
                    }
                }
                info[i].Icon = buildingRequiredComponents[i].m_Components.Icon;
                info[i].currAmmount = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.GetItemCount(buildingRequiredComponents[i].m_Components.Name) +
                    UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount(buildingRequiredComponents[i].m_Components.Name);
                info[i].RequiredAmount = buildingRequiredComponents[i].m_ComonentsAmmount;
                int NumberOfItemsInInventory = 0;
                foreach (UltimateSurvival.GUISystem.ItemContainer item in UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.ItemContainers(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.InventoryHotbar))
                {
                    NumberOfItemsInInventory += item.GetItemCount(buildingRequiredComponents[i].m_Components.Id);
                }
                info[i].InInventory = NumberOfItemsInInventory;
            }
              
            return info;
        }

        /// <summary>
        /// Pins only when the event system's selected UI object carries a PinResourceTrigger. With
        /// nothing selected it does nothing.
        /// </summary>
        public void CheckForInput()
        {
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }
            if (EventSystem.current.currentSelectedGameObject.GetComponent<PinResourceTrigger>())
            {
                PinResources();
            }
        }
    }
}
