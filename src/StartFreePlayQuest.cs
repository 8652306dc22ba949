/*
 * Puts the quest controller into free play when the scene starts. The other two methods work as a
 * pair: GetDataFromQuestController totals, over every Build mission, how many of each building
 * component is needed and marks the matching shelf pickups, then SpawnItemsInShelves activates
 * marked pickups with those stack sizes and deactivates the rest, so the totalling must run first.
 */
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Evlemex.OccupyMars.QuestSystem;
using System.Collections.Generic;
using Evlemex.QuestSystem;

public class StartFreePlayQuest : MonoBehaviour
{
    [SerializeField]
    private QuestController questController;

    [SerializeField]
    [Header("Spawn items for missions")]
    private List<SpawnItemDataElement> itemsDataList = new List<SpawnItemDataElement>();

    /// <summary>
    /// One shelf pickup; GetDataFromQuestController overwrites ItemsAmount and IsSpawn, so values
    /// set in the Inspector are replaced.
    /// </summary>
    [System.Serializable]
    public class SpawnItemDataElement
    {
        public ItemPickup Item;
        public int ItemsAmount;
        public bool IsSpawn;
    }


    private void Start()
    {
        questController.StartFreeplay();
    }

    private void SpawnItemsInShelves()
    {
        foreach(var itemData in itemsDataList)
        {
            if(itemData.Item)
            {
                if (itemData.IsSpawn)
                {
                    itemData.Item.gameObject.SetActive(true);
                    itemData.Item.ItemToAdd.CurrentInStack = itemData.ItemsAmount;
                }
                else
                {
                    itemData.Item.gameObject.SetActive(false);
                }
            }
        }
    }

    private void GetDataFromQuestController()
    {
        // Clears earlier totals so repeated calls do not add up.
        itemsDataList.ForEach(x => x.ItemsAmount = 0);
        itemsDataList.ForEach(x => x.IsSpawn = false);

        foreach (var mission in questController.GetAllMission())
        {
            if(mission.completionType == WayOfCompletion.Build)
            {
                for(int i = 0; i < mission.buildName.Count; i++)
                {
                    // buildName and buildingValue are read by the same index i, pairing each
                    // building with how many of it the mission asks for.
                    List<BuildingRequiredComponents> buildElements = GetRequiredItems(mission.buildName[i]);

                    foreach(var requiredItem in buildElements)
                    {
                        List<SpawnItemDataElement> itemsFromList = itemsDataList.Where(x => x.Item && requiredItem.m_Components.Name == x.Item.ItemName).ToList();

                        for (int j = 0; j < itemsFromList.Count; j++)
                        {
                            // Example: a component needed 3 times per building with buildingValue
                            // 2 adds 6; several missions needing it sum together.
                            itemsFromList[j].ItemsAmount += requiredItem.m_ComonentsAmmount * mission.buildingValue[i];
                            itemsFromList[j].IsSpawn = true;
                        }
                    }
                }
            }
        }
    }

    // get list of required items from pipboy by building name
    private List<BuildingRequiredComponents> GetRequiredItems(string buildingName)
    {
        // Looks up the pipboy and its building pieces, inactive ones included, on every call.
        PipboyGUI pipboy = FindObjectOfType<PipboyGUI>();
        BuildingPiece[] buildElements = pipboy.GetComponentsInChildren<BuildingPiece>(true);

        BuildStepByStep stepByStepBuilding = buildElements.Where(element => element.PieceName == buildingName).FirstOrDefault().BuildableObject.GetComponent<BuildStepByStep>();

        return stepByStepBuilding.m_BuildStage.m_RequiredComponents;
    }
}
