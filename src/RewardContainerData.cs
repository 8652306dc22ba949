/*
 * Persists the uncollected rewards of a container through ES2 and restores them after loading.
 * OneRewardData is one UI row that shows an item's icon, name, description and stack count and
 * tracks whether the item was collected. RewardContainerData reacts to DataManager's save and load
 * events. On save it reads rows either from a RewardsSetupUI or from a snapshot given to
 * SetDataToSave, splits the uncollected items into plain records and records with changed
 * properties, and writes both under keys ending in the container's id. On load it rebuilds
 * SavableItems from those records and either hands them to the RewardsSetupUI or keeps them for
 * GetSavedItems.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Evlemex.OccupyMars.Scripts.Core.DATA;
using UltimateSurvival;
using UltimateSurvival.Building;

/// <summary>
/// One reward row in the container UI; the collected flag marks that its item is left out when the
/// container is saved.
/// </summary>
public class OneRewardData : MonoBehaviour
{
    [SerializeField]
    private Image itemIcon;

    [SerializeField]
    private TMP_Text itemName;

    [SerializeField]
    private TMP_Text itemDescription;

    [SerializeField]
    private TMP_Text itemQuantity;

    private SavableItem item;

    private bool collected;

    /// <summary>
    /// Fills the row's texts from the item data and shows the stack as, for example, x3 for three
    /// items. It also resets the collected flag, so a reused row starts uncollected.
    /// </summary>
    public void Init(SavableItem item)
    {
        itemIcon.sprite = item.ItemData.Icon;
        itemName.text = Language.Get(item.ItemData.TranslationName);
        itemDescription.text = Language.Get(item.ItemData.TranslationDescription);
        itemQuantity.text = ("x" + item.CurrentInStack);
        collected = false;

        this.item = item;
    }

    public SavableItem GetItem()
    {
        return item;
    }

    public void CollectItem()
    {
        collected = true;
    }

    /// <summary>
    /// Takes part of a stack. With 5 in the stack, an amount of 3 leaves 2 and shows x2. An amount
    /// of 5 or more marks the whole row collected and leaves the count as it was.
    /// </summary>
    public void CollectAmountOfItem(int amount)
    {
        if (item.CurrentInStack <= amount)
        {
            collected = true;
        }
        else
        {
            item.CurrentInStack -= amount;
            itemQuantity.text = ("x" + item.CurrentInStack);
        }
        
    }

    public bool IsItemCollected()
    {
        return collected;
    }
}

public class RewardContainerData : MonoBehaviour
{
    [SerializeField]
    private RewardsSetupUI rewardsSetup;
    [SerializeField]
    private BuildingPiece buildingPiece;

    [SerializeField]
    private MinigameObject minigameObject;
    [SerializeField]
    private bool getDataFromMinigame;

    /// <summary>
    /// Snapshot of rows from SetDataToSave, read by Save only when getDataFromMinigame is set.
    /// </summary>
    private List<OneRewardData> rewardDataOnLeave = new List<OneRewardData>();
    /// <summary>
    /// Items rebuilt from the save in minigame mode, or copies of uncollected rows from
    /// SetDataToSave; ItemsLoaded and GetSavedItems both return this list.
    /// </summary>
    private List<SavableItem> itemsLoaded = new List<SavableItem>();

    public List<SavableItem> ItemsLoaded
    {
        get { return itemsLoaded; }
    }

    /// <summary>
    /// Subscribes to the static DataManager events; OnDestroy removes both handlers so the save
    /// system does not call into a destroyed container.
    /// </summary>
    private void Awake()
    {
        DataManager.OnSaveData += Save;
        DataManager.OnLoadFinish += Load;
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= Save;
        DataManager.OnLoadFinish -= Load;
    }

    /// <summary>
    /// Captures the minigame's reward rows so Save can write them later. The list is copied, but
    /// its entries are the same OneRewardData objects, so collecting one afterwards still changes
    /// what Save writes. A null argument leaves both earlier lists as they were.
    /// </summary>
    public void SetDataToSave(List<OneRewardData> rewardData)
    {
        if (rewardData == null)
        {
            return;
        }

        rewardDataOnLeave = new List<OneRewardData>(rewardData);
        itemsLoaded = new List<SavableItem> ();

        foreach (OneRewardData data in rewardDataOnLeave)
        {
            if (!data.IsItemCollected())
            {
                SavableItem item = data.GetItem();
                // Each uncollected row becomes a new SavableItem built from its item data, quest
                // flag, stack count and property values, so itemsLoaded reflects right away what
                // is left.
                itemsLoaded.Add(new SavableItem(item.ItemData, item.QuestItem, item.CurrentInStack, item.CurrentPropertyValues));
            }
        }
    }

    /// <summary>
    /// Writes the container's uncollected rewards. Items whose properties all match their
    /// comparison values go into an array of plain records; the rest go into a second array that
    /// carries parallel name and value strings. Both arrays are written even when empty, so a
    /// container whose rows are all collected overwrites its earlier save with nothing. A null or
    /// empty row list skips writing altogether.
    /// </summary>
    private void Save()
    {
        List<OneRewardData> rewardData = null;
        if (!getDataFromMinigame)
        {
            rewardData = rewardsSetup.GetRewardData();
        }
        else
        {
            rewardData = rewardDataOnLeave;
        }

        if (rewardData == null || rewardData.Count == 0)
        {
            return;
        }

        // The id chosen here must match the one Load picks with the same flag, because it becomes
        // the suffix of both save keys.
        int id;
        if (getDataFromMinigame)
            id = minigameObject.MinigameObjectNotMono.ID;
        else
            id = buildingPiece.ID;
        
        List<ItemPropertyES2_V20> itemPropertyES2_V20 = new List<ItemPropertyES2_V20>();
        List<ItemNormalES2_V20> itemNormalES2_V20 = new List<ItemNormalES2_V20>();
        for (int i = 0; i < rewardData.Count; i++)
        {
            if (!rewardData[i].IsItemCollected())
            {
                try
                {
                    bool normal = true;
                    // These shared buffers collect one item's changed property names and values;
                    // clearing them for each item keeps one item's entries out of the next.
                    UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Clear();
                    UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Clear();
                    // j walks the item's property list in step with ItemData.PropertyValues, so
                    // most cases below compare each property with the entry at the same position
                    // in the item data.
                    int j = 0;
                    foreach (var property in rewardData[i].GetItem().CurrentPropertyValues)
                    {
                        switch (property.Type)
                        {
                            case ItemProperty.Type.Float:
                                // Each case has its own try, so a failing property is logged and
                                // skipped while the rest of the item is still checked and saved.
                                try
                                {
                                    // Float and Int properties compare against their own Default;
                                    // the other kinds compare against the item data's value at
                                    // index j. Values are stored as ToString text.
                                    if (!Mathf.Approximately(property.Float.Current, property.Float.Default))
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((property.Float.Current).ToString());
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.FloatRange:
                                try
                                {
                                    if (!Mathf.Approximately(property.FloatRange.Current, rewardData[i].GetItem().ItemData.PropertyValues[j].FloatRange.Current))
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((property.FloatRange.Current).ToString());
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.Int:
                                try
                                {
                                    if (property.Int.Current != property.Int.Default)
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((property.Int.Current).ToString());
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.IntRange:
                                try
                                {
                                    if (property.IntRange.Current != rewardData[i].GetItem().ItemData.PropertyValues[j].IntRange.Current)
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((property.IntRange.Current).ToString());
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.String:
                                try
                                {
                                    if (property.String != rewardData[i].GetItem().ItemData.PropertyValues[j].String)
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(property.String);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.Bool:
                                try
                                {
                                    if (property.Bool != rewardData[i].GetItem().ItemData.PropertyValues[j].Bool)
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((property.Bool).ToString());
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.RandomInt:
                                try
                                {
                                    // Random ranges are saved as min and max joined by a
                                    // semicolon, for example 2;5, which Load splits apart again.
                                    if (property.RandomInt.getMin()
                                            != rewardData[i].GetItem().ItemData.PropertyValues[j].RandomInt.getMin() ||
                                        property.RandomInt.getMax()
                                            != rewardData[i].GetItem().ItemData.PropertyValues[j].RandomInt.getMax())
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((
                                                property.RandomInt.getMin().ToString() + ";" +
                                                property.RandomInt.getMax().ToString()));
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                            case ItemProperty.Type.RandomFloat:
                                try
                                {
                                    if (!Mathf.Approximately(property.RandomFloat.getMin(),
                                            rewardData[i].GetItem().ItemData.PropertyValues[j].RandomFloat.getMin()) ||
                                        !Mathf.Approximately(property.RandomFloat.getMax(),
                                            rewardData[i].GetItem().ItemData.PropertyValues[j].RandomFloat.getMax()))
                                    {
                                        normal = false;
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(property.Name);
                                        UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add((
                                                property.RandomFloat.getMin().ToString() + ";" + property.RandomFloat.getMax()
                                                    .ToString()));
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                }
                                break;
                        }

                        // j advances for every property, including types no case handles, so it
                        // stays aligned with the item data's list.
                        j++;
                    }

                    // normal means no property differed, so only the id, stack count, position i
                    // and quest flag are kept. Otherwise the buffers are copied out with ToArray
                    // before the next item clears them.
                    if (normal)
                    {
                        ItemNormalES2_V20 itemNormal = new ItemNormalES2_V20(rewardData[i].GetItem().Id,
                            rewardData[i].GetItem().CurrentInStack, i, rewardData[i].GetItem().QuestItem);
                        itemNormalES2_V20.Add(itemNormal);
                    }
                    else
                    {
                        ItemPropertyES2_V20 item = new ItemPropertyES2_V20(rewardData[i].GetItem().Id,
                            rewardData[i].GetItem().CurrentInStack, i,
                            UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.ToArray(),
                            UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.ToArray(),
                            rewardData[i].GetItem().QuestItem);
                        itemPropertyES2_V20.Add(item);
                    }
                }
                catch (System.Exception e)
                {

                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }
        }

        // The keys end in the id, so a container with id 12 writes RewardContainerData12 and
        // RewardContainerDataPro12, the same two keys Load reads.
        ES2.Save(itemNormalES2_V20.ToArray(), "GameData?tag=RewardContainerData" + id);
        ES2.Save(itemPropertyES2_V20.ToArray(), "GameData?tag=RewardContainerDataPro" + id);
    }

    /// <summary>
    /// Rebuilds items from the two saved arrays. Plain records become SavableItems with null
    /// property values. Property records then overwrite each saved property by name, parsing the
    /// string that Save wrote. A record whose item id is not in the database is logged and dropped.
    /// </summary>
    private void Load()
    {
        ItemDatabase itemDataBase = InventoryController.Instance.Database;
        int id;
        if (getDataFromMinigame)
            id = minigameObject.MinigameObjectNotMono.ID;
        else
            id = buildingPiece.ID;
        

        // Starting empty means a missing key yields no records, so a container with no save, or
        // one saved with nothing left, skips the branch below and leaves the RewardsSetupUI
        // untouched.
        ItemNormalES2_V20[] itemNormal = new ItemNormalES2_V20[0];
        ItemPropertyES2_V20[] itemProperty = new ItemPropertyES2_V20[0];

        List<SavableItem> savableItems = new List<SavableItem>();

        if (ES2.Exists("GameData?tag=RewardContainerData" + id))
        {
            itemNormal = ES2.LoadArray<ItemNormalES2_V20>("GameData?tag=RewardContainerData" + id);
        }
        if (ES2.Exists("GameData?tag=RewardContainerDataPro" + id))
        {
            itemProperty = ES2.LoadArray<ItemPropertyES2_V20>("GameData?tag=RewardContainerDataPro" + id);
        }

        if (itemNormal.Length != 0 || itemProperty.Length != 0)
        {
            ItemData itemData;

            for (int i = 0; i < itemNormal.Length; i++)
            {
                if (!itemDataBase.FindItemById(itemNormal[i].itemID, out itemData))
                {
                    Debug.LogError("No item found");
                    continue;
                }
                savableItems.Add(new SavableItem(itemData, itemNormal[i].questItem, itemNormal[i].amountInStack, null));
            }

            for (int i = 0; i < itemProperty.Length; i++)
            {
                if (!itemDataBase.FindItemById(itemProperty[i].itemID, out itemData))
                {
                    Debug.LogError("No item found");
                    continue;
                }

                SavableItem savableItem = new SavableItem(itemData, itemProperty[i].questItem, itemProperty[i].amountInStack, null);

                for (int j = 0; j < itemProperty[i].propertyName.Length; j++)
                {
                    // Properties are looked up by the saved name, not by position, so the order of
                    // saved names does not matter.
                    ItemProperty.Value value = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]);

                    try
                    {
                        // A parse failure is logged with the item's name, and the loop moves on to
                        // the next property; the item is still added with its remaining values.
                        switch (value.Type)
                        {
                            case ItemProperty.Type.Float:
                                ItemProperty.Float myFloat = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).Float;
                                myFloat.Current = ItemDataParser.ParseFloat(itemProperty[i].propertyValue[j]);
                                // A parsed NaN falls back to the property's Default.
                                if (float.IsNaN(myFloat.Current))
                                {
                                    Debug.LogError("NaN float while loading " + savableItem.Name);
                                    myFloat.Current = myFloat.Default;
                                }
                        
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.Float, myFloat);
                                break;
                            case ItemProperty.Type.FloatRange:
                                ItemProperty.FloatRange myFloatRange = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).FloatRange;
                                myFloatRange.Current = ItemDataParser.ParseFloat(itemProperty[i].propertyValue[j]);
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.FloatRange, myFloatRange);
                                break;
                            case ItemProperty.Type.Int:
                                ItemProperty.Int myInt = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).Int;
                                myInt.Current = int.Parse(itemProperty[i].propertyValue[j]);
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.Int, myInt);
                                break;
                            case ItemProperty.Type.IntRange:
                                ItemProperty.IntRange myIntRange = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).IntRange;
                                myIntRange.Current = int.Parse(itemProperty[i].propertyValue[j]);
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.IntRange, myIntRange);
                                break;
                            case ItemProperty.Type.String:
                                string myString = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).String;
                                myString = itemProperty[i].propertyValue[j];
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.String, myString);
                                break;
                            case ItemProperty.Type.Bool:
                                bool myBool = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).Bool;
                                myBool = bool.Parse(itemProperty[i].propertyValue[j]);
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.Bool, myBool);
                                break;
                            case ItemProperty.Type.RandomInt:
                                ItemProperty.RandomInt myRandomInt = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).RandomInt;
                                // Expects min;max as written by Save; reading index 1 fails if the
                                // separator is missing, and the catch below reports that.
                                string[] randomIntString = itemProperty[i].propertyValue[j].Split(';');
                                myRandomInt.setMin(int.Parse(randomIntString[0]));
                                myRandomInt.setMax(int.Parse(randomIntString[1]));
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.RandomInt, myRandomInt);
                                break;
                            case ItemProperty.Type.RandomFloat:
                                ItemProperty.RandomFloat myRandomFloat = savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).RandomFloat;
                                float[] randomFloatString = ItemDataParser.ParseDataFloat(itemProperty[i].propertyValue[j].Split(';'));
                                myRandomFloat.setMin(randomFloatString[0]);
                                myRandomFloat.setMax(randomFloatString[1]);
                                savableItem.GetPropertyValue(itemProperty[i].propertyName[j]).SetValue(ItemProperty.Type.RandomFloat, myRandomFloat);
                                break;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("Exception caught: " + e.Message);
                        Debug.LogError("Stack Trace: " + e.StackTrace);
                        Debug.LogError("Broken item load: " + savableItem.Name);
                        continue;
                    }
                }

                savableItems.Add(savableItem);
            }

            // In minigame mode the items are kept for GetSavedItems; otherwise they go straight to
            // the RewardsSetupUI.
            if (getDataFromMinigame)
            {
                itemsLoaded = savableItems;
            }
            else
            {
                rewardsSetup.Init(savableItems);
            }
        }
    }

    public List<SavableItem> GetSavedItems()
    {
        return itemsLoaded;
    }
}
