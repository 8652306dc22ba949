/*
 * Keeps a save record for every dropped item, rubble resource source and drag-built object in the
 * ES2 "ItemsData" file, and rebuilds those objects when a game loads. Each object is stored under
 * its own tag, built from its name or item name, its Unity instance ID and an optional suffix; the
 * tag's last character later tells Load which loader to use. The Add and Remove overloads write
 * and delete these entries while play goes on, but do nothing while DataManager.isLoadData is set.
 * Load walks every stored tag and spreads the work over several frames. Each loader reads the
 * record, deletes the old tag, spawns the object and saves the record again under a tag made from
 * the new instance ID.
 */
using System.Diagnostics;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Scripts.Core.DATA;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Debug = UnityEngine.Debug;

namespace UltimateSurvival
{
using System;
using System.Collections;
using ES2Types;
    using UnityEngine;

/// <summary>
/// Static save/load service; every member is static, so the MonoBehaviour base is never used for
/// per-instance state here.
/// </summary>
public class PickableItemsManager : MonoBehaviour
{
    /// <summary>
    /// Time budget in milliseconds that Load may spend on entries before it yields to the next
    /// frame.
    /// </summary>
    private static int maxTimePerFrame = 10;
    /// <summary>
    /// Shared stopwatch that Load restarts at its start and after each yield; running two Load
    /// coroutines at once would make them share it.
    /// </summary>
    private static Stopwatch timer = new Stopwatch();

    /// <summary>
    /// Saves a ResourcesSourcesDynamic under "ItemsData?tag=" plus its name without "(Clone)", its
    /// instance ID and "RSD", so a "Rock(Clone)" with ID -1234 gets the tag "Rock-1234RSD".
    /// </summary>
    public static void Add(ResourcesSourcesDynamic item)
    {
        // While DataManager.isLoadData is set, none of the Add or Remove methods touch the save
        // file; during loading the Load* routines write the entries themselves.
        if (DataManager.isLoadData)
        {
            return;
        }
        
        // The tag ends in 'D', which is how Load sends it to LoadResourcesSourcesDynamicES2; the
        // name and instance ID keep tags unique per live object.
        ES2.Save(new ResourcesSourcesDynamicES2(item),
            "ItemsData" +
            "?tag=" +
            item.gameObject.name.Replace("(Clone)", "") +
            item.gameObject.GetInstanceID() + "RSD");
    }

    /// <summary>
    /// Deletes the entry that Add(ResourcesSourcesDynamic) wrote, rebuilding the same tag, so both
    /// methods must build the key the same way.
    /// </summary>
    public static void Remove(ResourcesSourcesDynamic item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        // The Exists check means removing an object that was never saved, or was already removed,
        // does nothing.
        if (ES2.Exists("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") + item.gameObject.GetInstanceID().ToString() + "RSD"))
        {
            ES2.Delete("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") + item.gameObject.GetInstanceID().ToString() + "RSD");
        }
    }

    /// <summary>
    /// Saves a ResourcesSourcue as a versioned record that holds the name without "(Clone)" and the
    /// object's own data from GetRSES2; the name is what the loader later uses to find the prefab
    /// under "Rubble/".
    /// </summary>
    public static void Add(ResourcesSourcue item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        // The suffix "RS_DV" ends in 'V', which sends this tag to
        // LoadResourcesSourcesDynamicVersionES2.
        ES2.Save(new ResourcesSourceVersionDynamicES2(item.gameObject.name.Replace("(Clone)", ""), item.GetRSES2()),
            "ItemsData" +
            "?tag=" +
            item.gameObject.name.Replace("(Clone)", "") +
            item.gameObject.GetInstanceID() + "RS_DV");
    }

    /// <summary>
    /// Mirrors Add(ResourcesSourcue): the tag must match character for character, or the old entry
    /// stays in the file.
    /// </summary>
    public static void Remove(ResourcesSourcue item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        if (ES2.Exists("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") +
                       item.gameObject.GetInstanceID().ToString() + "RS_DV"))
        {
            ES2.Delete("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") +
                       item.gameObject.GetInstanceID().ToString() + "RS_DV");
        }
    }

    /// <summary>
    /// Saves a DragBuilder through GetES2Object; its tag ends in "DB", whose last letter 'B' sends
    /// it to LoadDragBuilderES2.
    /// </summary>
    public static void Add(DragBuilder item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        ES2.Save(GetES2Object(item),
            "ItemsData" +
            "?tag=" +
            item.gameObject.name.Replace("(Clone)", "") +
            item.gameObject.GetInstanceID() + "DB");
    }
    
    /// <summary>
    /// Removes a DragBuilder's entry with the same tag that Add(DragBuilder) built.
    /// </summary>
    public static void Remove(DragBuilder item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        if (ES2.Exists("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") + item.gameObject.GetInstanceID().ToString() + "DB"))
        {
            ES2.Delete("ItemsData" + "?tag=" + item.gameObject.name.Replace("(Clone)", "") + item.gameObject.GetInstanceID().ToString() + "DB");
        }
    }
    /// <summary>
    /// Saves a dropped item; unlike the other overloads the tag uses the item's Name, not the
    /// GameObject name, followed by the instance ID.
    /// </summary>
    public static void Add(ItemPickup item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }

        // IsNormalPickupSave also fills the shared MemoryBuffer lists, which the property branch
        // below reads right away, so no other call may change them in between.
        if (IsNormalPickupSave(item))
        {
            ES2.Save(new ItemPickupES2_V28(item),
                "ItemsData" +
                "?tag=" +
                item.ItemToAdd.Name +
                item.gameObject.GetInstanceID());
            return;
        }
      
        // When any property differs from its default, the item is saved with parallel arrays of
        // property names and string values under a tag ending in "p", which Load sends to
        // LoadItemPickupPropertyES2.
        ES2.Save(new ItemPickupPropertyES2_V20(item, GameControllerSecond.MemoryBuffer.PropertyNameToSave.ToArray(), GameControllerSecond.MemoryBuffer.PropertyValueToSave.ToArray()),
            "ItemsData" +
            "?tag=" +
            item.ItemToAdd.Name +
            item.gameObject.GetInstanceID() +"p");
    }

    /// <summary>
    /// Returns true when every property of the item still has its default value, and as a side
    /// effect leaves the names and string forms of all changed properties in
    /// MemoryBuffer.PropertyNameToSave and PropertyValueToSave, in the same order.
    /// </summary>
    private static bool IsNormalPickupSave(ItemPickup item)
    {
        bool isNormal = true;
        // Both lists are cleared first, so they hold only the result of this call; an item with no
        // properties returns true with empty lists.
        GameControllerSecond.MemoryBuffer.PropertyNameToSave.Clear();
        GameControllerSecond.MemoryBuffer.PropertyValueToSave.Clear();
        // i tracks the position in CurrentPropertyValues and is used to index
        // ItemData.PropertyValues, so both collections must list properties in the same order.
        int i = -1;
        // Inside the switch, continue moves to the next property when a value is unchanged, while
        // break leaves the switch after a changed value has been recorded.
        foreach (var currentPropertyValue in item.ItemToAdd.CurrentPropertyValues)
        {
            i++;
            switch (currentPropertyValue.Type)
            {
                case ItemProperty.Type.Float : 
                    // Float and Int compare against the property's own Default;
                    // Mathf.Approximately ignores tiny float differences, so 0.1f+0.2f still
                    // counts as equal to 0.3f.
                    if (Mathf.Approximately(currentPropertyValue.Float.Current, currentPropertyValue.Float.Default))
                    {
                        continue;
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.Float.Current.ToString());
                    break;
                case ItemProperty.Type.FloatRange :

                    // FloatRange, IntRange, String, Bool and both Random types compare against the
                    // item definition's value at the same index rather than a Default field.
                    if (Mathf.Approximately(currentPropertyValue.FloatRange.Current, item.ItemToAdd.ItemData.PropertyValues[i].FloatRange.Current))
                    {
                        continue;
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.FloatRange.Current.ToString());
                    break;
                case ItemProperty.Type.Int :
                    
                    // Example: an Int property with Current 3 and Default 5 sets isNormal to false
                    // and adds its name and "3" to the lists.
                    if (currentPropertyValue.Int.Current == currentPropertyValue.Int.Default)
                    {
                        continue;
                    }
                    
                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.Int.Current.ToString());
                    break;
                case ItemProperty.Type.IntRange :

                    // Only the Current part of the range is compared and saved; the range limits
                    // come from the item definition when it is loaded.
                    if (currentPropertyValue.IntRange.Current == item.ItemToAdd.ItemData.PropertyValues[i].IntRange.Current)
                    {
                        continue;
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.IntRange.Current.ToString());
                    break;
                case ItemProperty.Type.String :

                    // String equality here is ordinal; a null on both sides also counts as
                    // unchanged.
                    if (currentPropertyValue.String == item.ItemToAdd.ItemData.PropertyValues[i].String)
                    {
                        continue;
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.String);
                    break;
                case ItemProperty.Type.Bool :
                    
                    if (currentPropertyValue.Bool == item.ItemToAdd.ItemData.PropertyValues[i].Bool)
                    {
                        continue;
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.Bool.ToString());
                    break;
                case ItemProperty.Type.RandomInt :
                    
                    // A RandomInt counts as unchanged only when both min and max equal the
                    // definition's; either one differing records the property.
                    if (currentPropertyValue.RandomInt.getMin() == item.ItemToAdd.ItemData.PropertyValues[i].RandomInt.getMin())
                    {
                        if (currentPropertyValue.RandomInt.getMax() == item.ItemToAdd.ItemData.PropertyValues[i].RandomInt.getMax())
                        {
                            continue;
                        }
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    // Saved as "min;max", so min 2 and max 6 becomes "2;6"; the loader splits on
                    // ';' to read the two parts back.
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.RandomInt.getMin().ToString() + ";" + currentPropertyValue.RandomInt.getMax());
                    break;
                case ItemProperty.Type.RandomFloat :
                    // Same rule as RandomInt, with approximate float comparison of min and max.
                    if (Mathf.Approximately(currentPropertyValue.RandomFloat.getMin(), item.ItemToAdd.ItemData.PropertyValues[i].RandomFloat.getMin()))
                    {
                        if (Mathf.Approximately(currentPropertyValue.RandomFloat.getMax(), item.ItemToAdd.ItemData.PropertyValues[i].RandomFloat.getMax()))
                        {
                            continue;
                        }
                    }

                    isNormal = false;
                    GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(currentPropertyValue.Name);
                    GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(currentPropertyValue.RandomFloat.getMin() + ";" + currentPropertyValue.RandomFloat.getMax());
                    break;
                // Property types not listed here are never saved and do not make the item
                // non-normal.
                default :
                    continue;
            }
        }

        // True means the plain record is enough; false means the lists hold every changed
        // property.
        return isNormal;
    }

    /// <summary>
    /// Tries the plain tag first and then the "p" tag, because an item may have been saved in
    /// either form.
    /// </summary>
    public static void Remove(ItemPickup item)
    {
        if (DataManager.isLoadData)
        {
            return;
        }
        
        // Without ItemToAdd no tag can be built, so nothing is removed.
        if (item.ItemToAdd == null)
        {
            return;
        }
        // Once the plain entry is found and deleted the method returns and does not look for a "p"
        // entry.
        if (ES2.Exists("ItemsData" + "?tag=" + item.ItemToAdd.Name + item.gameObject.GetInstanceID().ToString()))
        {
            ES2.Delete("ItemsData" + "?tag=" + item.ItemToAdd.Name + item.gameObject.GetInstanceID().ToString());
            return;
        }
      
        // Property-form entries carry the extra "p" suffix written by Add(ItemPickup).
        if (ES2.Exists("ItemsData" + "?tag=" + item.ItemToAdd.Name + item.gameObject.GetInstanceID().ToString() + "p"))
        {
            ES2.Delete("ItemsData" + "?tag=" + item.ItemToAdd.Name + item.gameObject.GetInstanceID().ToString() + "p");
        }
    }

    /// <summary>
    /// Builds the record Add(ItemPickup) would save without writing it; the property variant is
    /// returned through the ItemPickupES2_V28 type it converts to.
    /// </summary>
    public static ItemPickupES2_V28 GetES2Object(ItemPickup item)
    {
        if (IsNormalPickupSave(item))
        {

            return new ItemPickupES2_V28(item);
        }
        else
        {
            // Reads the lists that IsNormalPickupSave has just filled for this item.
            return new ItemPickupPropertyES2_V20(item, GameControllerSecond.MemoryBuffer.PropertyNameToSave.ToArray(), GameControllerSecond.MemoryBuffer.PropertyValueToSave.ToArray());
        }
    }

    /// <summary>
    /// DragBuilder records need no property check; the whole state goes into one
    /// DragBuilderES2_V20.
    /// </summary>
    public static DragBuilderES2_V20 GetES2Object(DragBuilder item)
    {
        return new DragBuilderES2_V20(item);
    }

    #region LoadAll
    /// <summary>
    /// Rebuilds a ResourcesSourcesDynamic from its saved tag: loads the record, removes the old
    /// entry, spawns the prefab "Rubble/" plus the saved itemID, and saves the record again under
    /// the new object's tag.
    /// </summary>
    public static void LoadResourcesSourcesDynamicES2(ItemDatabase database, string tags)
    {
        ResourcesSourcesDynamicES2 dataLoaded = ES2.Load<ResourcesSourcesDynamicES2>("ItemsData" + "?tag=" + tags );
        // The old tag is deleted before the prefab is looked up, so if the prefab is missing the
        // record is gone and not written again.
        ES2.Delete("ItemsData" + "?tag=" + tags );
        // Resources.Load returns null when no asset exists at that path, and the if below then
        // skips the spawn.
        UnityEngine.Object rubblePrefab = Resources.Load("Rubble/" + dataLoaded.itemID);
        if (rubblePrefab)
        {
            GameObject itemPickup = Instantiate(rubblePrefab as GameObject);
                        itemPickup.transform.position = StandardCords.GetRelativePosition(dataLoaded.position);

                        itemPickup.transform.rotation = Quaternion.Euler(dataLoaded.euler);
                        ResourcesSourcesDynamic resourcesSourcesDynamic =
                            itemPickup.GetComponent<ResourcesSourcesDynamic>();
                        // resourcesValue holds pairs, item ID then amount: [12, 5, 30, 2] gives
                        // two required components, item 12 with 5 and item 30 with 2; the loop
                        // steps by 2 and reads i+1, so the array length must be even.
                        for (int i = 0; i < dataLoaded.resourcesValue.Length; i += 2)
                        {
                            ItemData item;
                            database.FindItemById(dataLoaded.resourcesValue[i], out item);
                            BuildingRequiredComponents requiredComponents = new
                                BuildingRequiredComponents(item, dataLoaded.resourcesValue[i + 1]);
                            resourcesSourcesDynamic.m_RequiredComponents.Add(requiredComponents);
                        }
                        // setStart runs only after all required components have been added, so it
                        // sees the full list.
                        resourcesSourcesDynamic.setStart();
                        // The instance ID of the spawned object is new, so the record is stored
                        // under a freshly built tag rather than the old one.
                        ES2.Save(dataLoaded,
                            "ItemsData" +
                            "?tag=" +
                            itemPickup.gameObject.name.Replace("(Clone)", "") +
                            itemPickup.gameObject.GetInstanceID() + "RSD");
        }
    }
    /// <summary>
    /// Versioned form of the rubble loader: finds the prefab by the saved itemName and hands the
    /// object's own saved data to the ResourcesSourcue component.
    /// </summary>
    public static void LoadResourcesSourcesDynamicVersionES2(ItemDatabase database, string tags)
    {
        ResourcesSourceVersionDynamicES2 dataLoaded =
            ES2.Load<ResourcesSourceVersionDynamicES2>("ItemsData" + "?tag=" + tags);
        ES2.Delete("ItemsData" + "?tag=" + tags);
        UnityEngine.Object rubblePrefab = Resources.Load("Rubble/" + dataLoaded.itemName);
        if (rubblePrefab)
        {
            GameObject itemPickup = Instantiate(rubblePrefab as GameObject);
            // Position goes through StandardCords.GetRelativePosition, as in every loader here,
            // while the rotation is stored as a Quaternion rather than Euler angles.
            itemPickup.transform.position = StandardCords.GetRelativePosition(dataLoaded.RSES2.Position);

            itemPickup.transform.rotation = dataLoaded.RSES2.Rotation;
            ResourcesSourcue resourcesSourcesDynamic =
                itemPickup.GetComponent<ResourcesSourcue>();
            // SetDynamic is called before Load, so the component is already in its dynamic mode
            // when its data is applied.
            resourcesSourcesDynamic.SetDynamic();
            resourcesSourcesDynamic.Load(dataLoaded.RSES2);
            ES2.Save(dataLoaded,
                "ItemsData" +
                "?tag=" +
                itemPickup.gameObject.name.Replace("(Clone)", "") +
                itemPickup.gameObject.GetInstanceID() + "RS_DV");
        }
    }

    /// <summary>
    /// Loads a dropped item saved with changed properties; files saved before version 20 hold the
    /// older ItemPickupPropertyES2 layout, which is converted into the V20 type.
    /// </summary>
    public static void LoadItemPickupPropertyES2(ItemDatabase database, string tags)
    {
        ItemPickupPropertyES2_V20 dataLoaded;
        // A null SaveVersion fails the pattern match and falls to the current-format branch.
        if (DataManager.Instance.SaveFileManager.SaveVersion is {} version && version < 20)
        {
            dataLoaded = new ItemPickupPropertyES2_V20(ES2.Load<ItemPickupPropertyES2>("ItemsData" + "?tag=" + tags));
        }
        else
        {
            dataLoaded = ES2.Load<ItemPickupPropertyES2_V20>("ItemsData" + "?tag=" + tags );
        }
        // The old entry is removed before spawning, and the record is saved again below under the
        // new object's tag.
        ES2.Delete("ItemsData" + "?tag=" + tags );
        
        // The returned pickup is used without a null check, unlike in LoadItemPickupES2.
        ItemPickup itemPickup = LoadItemPickupPropertyES2(database, dataLoaded);
        
        // The tag gets the "p" suffix again so that later loads still send it to this loader.
        ES2.Save(dataLoaded,
            "ItemsData" + "?tag=" + itemPickup.ItemToAdd.Name + itemPickup.gameObject.GetInstanceID() + "p");

        // DoAfterDrop runs last, after the object is placed, attached and saved.
        if (itemPickup.DoAfterDrop != null)
        {
            itemPickup.DoAfterDrop.Invoke();
        }
    }
    /// <summary>
    /// Spawns the item's WorldObject at the saved position and rotation, sets stack and quest
    /// state, then applies each saved property by name.
    /// </summary>
    public static ItemPickup LoadItemPickupPropertyES2(ItemDatabase database, ItemPickupPropertyES2_V20 dataLoaded)
    {
        // FindItemById fills item through its out parameter; item.WorldObject is then used
        // directly.
        database.FindItemById(dataLoaded.itemID, out var item);
        GameObject itemPickup = Instantiate(item.WorldObject);
                            itemPickup.transform.position = StandardCords.GetRelativePosition(dataLoaded.position);
                            itemPickup.transform.rotation = Quaternion.Euler(dataLoaded.euler);


                // The ItemPickup may sit on the root or on a child of the prefab, so the children
                // are searched when the root has none.
                var itemPickupComponent = itemPickup.GetComponent<ItemPickup>();
                if (!itemPickupComponent)
                {
                    itemPickupComponent = itemPickup.GetComponentInChildren<ItemPickup>();
                }

                // Attaches the pickup to the saved building, if any, before its item state is set.
                AttachAfterSave(ref itemPickupComponent, dataLoaded.connectedBuildingId);
                SavableItem itemToAdd = itemPickupComponent.ItemToAdd;
                        // QuestItem is written both to the item and to QuestItemForInitialize on
                        // the component.
                        itemToAdd.CurrentInStack = dataLoaded.stackValue;
                        itemToAdd.QuestItem = dataLoaded.questItem;
                        itemPickupComponent.QuestItemForInitialize = dataLoaded.questItem;
                        
                        // Saves older than version 35 take the branch that limits
                        // RoverPowerExtension values; newer saves and saves without a version take
                        // the else branch, which applies values as stored.
                        if (DataManager.Instance.SaveFileManager.SaveVersion is {} version1 && version1 < 35)
                        {
                            // propertyName and propertyValue are parallel arrays written by
                            // IsNormalPickupSave, so index i pairs a name with its value.
                            for (int i = 0; i < dataLoaded.propertyName.Length; i++)
                            {
                                var value = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]);
                        // Each property is parsed inside its own try, so one bad value is logged
                        // and the rest still load.
                        try
                        {
                            switch (value.Type)
                            {
                                case ItemProperty.Type.Float:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Float;

                                    // For "RoverPowerExtension" the saved value is capped at the
                                    // property's Default: saved 150 with Default 100 loads as 100,
                                    // saved 60 stays 60.
                                    if (item.Name.Equals("RoverPowerExtension"))
                                    {
                                        typedValue.Current = Math.Min(ItemDataParser.ParseFloat(dataLoaded.propertyValue[i]),
                                            typedValue.Default);
                                    }
                                    else
                                    {
                                        typedValue.Current = ItemDataParser.ParseFloat(dataLoaded.propertyValue[i]);
                                    }

                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Float, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.FloatRange:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).FloatRange;
                                    typedValue.Current = ItemDataParser.ParseFloat(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.FloatRange, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.Int:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Int;

                                    if (item.Name.Equals("RoverPowerExtension"))
                                    {
                                        typedValue.Current = Math.Min(int.Parse(dataLoaded.propertyValue[i]), typedValue.Default);
                                    }
                                    else
                                    {
                                        typedValue.Current = int.Parse(dataLoaded.propertyValue[i]);
                                    }

                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Int, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.IntRange:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).IntRange;
                                    typedValue.Current = int.Parse(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.IntRange, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.String:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).String;
                                    // A String property takes the saved text as is, with no
                                    // parsing.
                                    typedValue = dataLoaded.propertyValue[i];
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.String, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.Bool:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Bool;
                                    typedValue = bool.Parse(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Bool, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.RandomInt:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).RandomInt;
                                    // "2;6" splits into ["2", "6"], giving min 2 and max 6; a
                                    // value with no ';' has no data[1] and goes to the catch.
                                    string[] data = dataLoaded.propertyValue[i]
                                        .Split(';');
                                    typedValue.setMin(int.Parse(data[0]));
                                    typedValue.setMax(int.Parse(data[1]));
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.RandomInt, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.RandomFloat:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).RandomFloat;
                                    // Float pairs are split the same way and parsed by
                                    // ItemDataParser.ParseDataFloat.
                                    float[] data = ItemDataParser.ParseDataFloat(dataLoaded.propertyValue[i]
                                        .Split(';'));
                                    typedValue.setMin(data[0]);
                                    typedValue.setMax(data[1]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.RandomFloat, typedValue);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            // The log names the item and the property type but not the property,
                            // and loading carries on with the next property.
                            Debug.LogError("BROKEN PICKUP ITEM PROPERTY ----- " + itemToAdd.Name + " " + value.Type);
                        }
                            }
                        
                        }else
                        {
                            // Same property handling as above, but every value is applied as
                            // saved, with no cap for any item.
                            for (int i = 0; i < dataLoaded.propertyName.Length; i++)
                            {
                                var value = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]);
                        try
                        {
                            switch (value.Type)
                            {
                                case ItemProperty.Type.Float:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Float;

                                    {
                                        typedValue.Current = ItemDataParser.ParseFloat(dataLoaded.propertyValue[i]);
                                    }

                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Float, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.FloatRange:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).FloatRange;
                                    typedValue.Current = ItemDataParser.ParseFloat(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.FloatRange, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.Int:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Int;

                                    {
                                        typedValue.Current = int.Parse(dataLoaded.propertyValue[i]);
                                    }

                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Int, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.IntRange:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).IntRange;
                                    typedValue.Current = int.Parse(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.IntRange, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.String:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).String;
                                    typedValue = dataLoaded.propertyValue[i];
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.String, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.Bool:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).Bool;
                                    typedValue = bool.Parse(dataLoaded.propertyValue[i]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.Bool, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.RandomInt:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).RandomInt;
                                    string[] data = dataLoaded.propertyValue[i]
                                        .Split(';');
                                    typedValue.setMin(int.Parse(data[0]));
                                    typedValue.setMax(int.Parse(data[1]));
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.RandomInt, typedValue);
                                    break;
                                }
                                case ItemProperty.Type.RandomFloat:
                                {
                                    var typedValue = itemToAdd.GetPropertyValue(dataLoaded.propertyName[i]).RandomFloat;
                                    float[] data = ItemDataParser.ParseDataFloat(dataLoaded.propertyValue[i]
                                        .Split(';'));
                                    typedValue.setMin(data[0]);
                                    typedValue.setMax(data[1]);
                                    itemToAdd.GetPropertyValue(dataLoaded.propertyName[i])
                                        .SetValue(ItemProperty.Type.RandomFloat, typedValue);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            Debug.LogError("BROKEN PICKUP ITEM PROPERTY ----- " + itemToAdd.Name + " " + value.Type);
                        }
                            }
                        }

                        // Always returns the component found above, even when some properties
                        // failed to parse.
                        return itemPickupComponent;
    }

    /// <summary>
    /// Loads a drag-built object; saves before version 20 hold DragBuilderES2, converted into the
    /// V20 type.
    /// </summary>
    public static void LoadDragBuilderES2(ItemDatabase database, string tags)
    {
        DragBuilderES2_V20 dataLoaded;
        // As in the property loader, a missing SaveVersion is treated as the current format.
        if (DataManager.Instance.SaveFileManager.SaveVersion is { } version && version < 20)
        {
            dataLoaded = new DragBuilderES2_V20(ES2.Load<DragBuilderES2>("ItemsData" + "?tag=" + tags));
        }
        else
        {
            dataLoaded = ES2.Load<DragBuilderES2_V20>("ItemsData" + "?tag=" + tags);
        }

        ES2.Delete("ItemsData" + "?tag=" + tags );
        
        // The object is fully spawned and loaded before its record is saved again.
        DragBuilder dragBuilder = LoadDragBuilderES2(database, dataLoaded);
        // The new tag uses the GameObject name without "(Clone)" and ends in "DB", matching
        // Add(DragBuilder).
        ES2.Save(dataLoaded, "ItemsData" + "?tag=" + dragBuilder.gameObject.name.Replace("(Clone)", "") + dragBuilder.gameObject.GetInstanceID() + "DB");
        if (dragBuilder.DoAfterDrop != null)
        {
            dragBuilder.DoAfterDrop.Invoke();
        }
    }

    /// <summary>
    /// Spawns the item's WorldObject, attaches any ItemPickup to its saved building, and passes the
    /// record to the DragBuilder component through OnLoad.
    /// </summary>
    public static DragBuilder LoadDragBuilderES2(ItemDatabase database, DragBuilderES2_V20 dataLoaded)
    {
        database.FindItemById(dataLoaded.itemID, out var item);
        GameObject itemPickup = Instantiate(item.WorldObject);
        itemPickup.transform.position = StandardCords.GetRelativePosition(dataLoaded.position);
        itemPickup.transform.rotation = Quaternion.Euler(dataLoaded.euler);

        var itemPickupComponent = itemPickup.GetComponent<ItemPickup>();
        if (!itemPickupComponent)
        {
            itemPickupComponent = itemPickup.GetComponentInChildren<ItemPickup>();
        }

        // The pickup is attached before OnLoad runs, so the DragBuilder loads while already under
        // its building.
        AttachAfterSave(ref itemPickupComponent, dataLoaded.connectedBuildingId);
        var dragBuilder = itemPickup.GetComponent<DragBuilder>();
        // GetComponent is used on the root only; the DragBuilder must be on the prefab's root
        // object.
        dragBuilder.OnLoad(dataLoaded);
        // This runs the pickup's DoAfterDrop; LoadDragBuilderES2(database, tags) also runs the
        // DragBuilder's DoAfterDrop afterwards.
        if (itemPickupComponent.DoAfterDrop != null)
        {
            itemPickupComponent.DoAfterDrop.Invoke();
        }
        return dragBuilder;
    }
    
    /// <summary>
    /// Loads a plain dropped item, choosing the stored layout by save version: below 20, from 20 up
    /// to 27, or 28 and later.
    /// </summary>
    public static void LoadItemPickupES2(ItemDatabase database, string tags )
        {
            ItemPickupES2_V28 dataLoaded;
            // Example: version 25 fails the first test and passes version < 28, so the V20 layout
            // is read and converted to V28.
            if (DataManager.Instance.SaveFileManager.SaveVersion is {} version)
            {
                if (version < 20)
                {
                    // Older layouts are wrapped by the ItemPickupES2_V28 constructor so the rest
                    // of the method handles only one type.
                    dataLoaded = new ItemPickupES2_V28(ES2.Load<ItemPickupES2 >("ItemsData" + "?tag=" + tags));
                } else if (version < 28)
                {
                    dataLoaded = new ItemPickupES2_V28(ES2.Load<ItemPickupES2_V20 >("ItemsData" + "?tag=" + tags));
                }
                else
                {
                    dataLoaded = ES2.Load<ItemPickupES2_V28 >("ItemsData" + "?tag=" + tags);
                }
            }
            else
            {
                // No recorded version means the file is read as the newest layout.
                dataLoaded = ES2.Load<ItemPickupES2_V28>("ItemsData" + "?tag=" + tags );
            }

            // The old tag is deleted even when the spawn below fails, so an item whose definition
            // is gone drops out of the save.
            ES2.Delete("ItemsData" + "?tag=" + tags );
            
            // Returns null when the item ID is unknown or the item has no WorldObject.
            ItemPickup itemPickup = LoadItemPickupES2(database, dataLoaded);
            // Nothing is saved again and no callback runs for an item that could not be spawned.
            if (itemPickup == null)
            {
                return;
            }
            
            // No suffix is added, so the tag ends with the instance ID's last digit and Load sends
            // it here next time.
            ES2.Save(dataLoaded, "ItemsData" + "?tag=" + itemPickup.ItemToAdd.Name + itemPickup.gameObject.GetInstanceID());

            if (itemPickup.DoAfterDrop != null)
            {
                itemPickup.DoAfterDrop.Invoke();
            }
        }

    /// <summary>
    /// Spawns a plain dropped item from a V28 record and returns its ItemPickup, or null when it
    /// cannot be spawned.
    /// </summary>
    public static ItemPickup LoadItemPickupES2(ItemDatabase database, ItemPickupES2_V28 dataLoaded)
    {

        database.FindItemById(dataLoaded.itemID, out var item);

        // An unknown item ID is logged and skipped rather than thrown, so one missing definition
        // does not stop the load.
        if (item == null)
        {
            Debug.LogError($"Item with ID {dataLoaded.itemID} couldn't be loaded! Ignoring...");
            return null;
        }

        // Items without a world object are skipped with no log.
        if (item.WorldObject == null)
        {
            return null;
        }
        GameObject itemPickup = Instantiate(item.WorldObject);
        itemPickup.transform.position = StandardCords.GetRelativePosition(dataLoaded.position);
        itemPickup.transform.rotation = Quaternion.Euler(dataLoaded.euler);

        var itemPickupComponent = itemPickup.GetComponent<ItemPickup>();
        if (!itemPickupComponent)
        {
            itemPickupComponent = itemPickup.GetComponentInChildren<ItemPickup>();
        }

        AttachAfterSave(ref itemPickupComponent, dataLoaded.connectedBuildingId);
        itemPickupComponent.ItemToAdd.CurrentInStack = dataLoaded.stackValue;
        itemPickupComponent.ItemToAdd.QuestItem = dataLoaded.questItem;
        itemPickupComponent.QuestItemForInitialize = dataLoaded.questItem;
        // Loot items get a kinematic Rigidbody so physics does not move them; every other item
        // gets its snap physics settings.
        itemPickupComponent.ItemToAdd.LootItem = dataLoaded.lootItem;
        // GetComponent<Rigidbody> is read on the spawned root, so the prefab's root must carry the
        // Rigidbody when lootItem is set.
        if (dataLoaded.lootItem)
        {
            itemPickup.GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            itemPickupComponent.ApplySnapPhysicsSettings();
        }

        return itemPickupComponent;
    }

    /// <summary>
    /// Puts a loaded pickup under the building with the saved ID; pickupToAttach is passed by ref
    /// but never replaced.
    /// </summary>
    private static void AttachAfterSave(ref ItemPickup pickupToAttach, int buildingId)
    {
        // An ID of -1 means the item was not attached to any building.
        if (buildingId == -1)
        {
            return;
        }
        // If no building with that ID exists, the pickup stays where it was spawned, unattached.
        var building = GameControllerSecond.Instance.SaveIDManager.TryGetBuildingOfID(buildingId);
        if (building != null)
        {
            pickupToAttach.AttachParent(building.pieceParameters);
        }
    }
    #endregion

    /// <summary>
    /// Coroutine that rebuilds every saved object; the caller runs it with StartCoroutine and can
    /// read GetProgress while it works.
    /// </summary>
    public static IEnumerator Load()
    {
        // Without an ItemsData file there is nothing to load, and progress goes straight to 1.
        if (ES2.Exists ("ItemsData") == true)
        {
            ES2Data myData = ES2.LoadAll("ItemsData");
            // The tag list is taken once here; tags written again during the loop are not in this
            // array, so no object is loaded twice.
            string[] tagsBD = myData.GetTags();
            
            ItemDatabase database = InventoryController.Instance.Database;
            // The stopwatch starts just before the first entry so the first frame gets the full
            // budget.
            timer.Restart();
            for (int i = 0; i < tagsBD.Length; i++)
            {
                try
                {

                    // The loader is chosen by the tag's last character: 'p' for property items,
                    // 'D' for "RSD", 'V' for "RS_DV", 'B' for "DB"; plain item tags end in an
                    // instance-ID digit and reach the final else.
                    if (tagsBD[i][tagsBD[i].Length - 1].Equals('p'))
                    {
                        LoadItemPickupPropertyES2(database, (tagsBD[i]));
                    }
                    else if (tagsBD[i][tagsBD[i].Length - 1].Equals('D'))
                    {
                        // Resource source entries, written by Add(ResourcesSourcesDynamic).
                        LoadResourcesSourcesDynamicES2(database, (tagsBD[i]));
                    }
                    else if (tagsBD[i][tagsBD[i].Length - 1].Equals('V'))
                    {
                        // Versioned resource source entries, written by Add(ResourcesSourcue).
                        LoadResourcesSourcesDynamicVersionES2(database, (tagsBD[i]));
                    }
                    else if (tagsBD[i][tagsBD[i].Length - 1].Equals('B'))
                    {
                        // Drag-builder entries, written by Add(DragBuilder).
                        LoadDragBuilderES2(database, (tagsBD[i]));
                    }
                    else
                    {
                        // Any other last character, normally a digit, is read as a plain dropped
                        // item.
                        LoadItemPickupES2(database, (tagsBD[i]));
                    }
                }
                catch ( Exception e ) {
                    // Any exception from one entry, including an empty tag whose last-character
                    // index is -1, is logged and the loop moves on to the next tag.
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }

                // After each entry, once more than 10 ms have passed, the coroutine waits one
                // frame and restarts the clock; a single slow entry can still run past the budget.
                if (timer.ElapsedMilliseconds > maxTimePerFrame)
                {
                    yield return null;
                    timer.Restart();
                }

                // Fraction of tags processed: with 4 tags, progress reads 0.25, 0.5, 0.75 and 1
                // after each one.
                progress = (i + 1f) / (tagsBD.Length);
            }
        }

        // Set to 1 at the end, whether or not the file existed.
        progress = 1f;
    }

    /// <summary>
    /// Static, so it keeps the last run's value until Load changes it again.
    /// </summary>
    private static float progress;

    /// <summary>
    /// Returns the fraction between 0 and 1 that Load last stored.
    /// </summary>
    public static float GetProgress()
    {
        return progress;
    }
}
}
