/*
 * Saves and restores the contents of one ItemContainer through ES2, under two keys built from the
 * id string. On a save event, save reads the container's ItemHolder list. An occupied slot whose
 * properties all match their reference values is written as a plain record (item id, stack, slot
 * index, quest flag). Any other occupied slot is written with parallel arrays of changed property
 * names and string values. On load, load activates the object if needed and starts SlowLoadItems,
 * which checks for data and holders and then calls LoadItems. LoadItems converts older save
 * formats, clears the container and puts every record back at its saved slot index. The id must be
 * final before either event handler runs, because both keys are built from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.Scripts.Core.DATA;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace UltimateSurvival
{
    public class ContainerData : MonoBehaviour
    {
        /// <summary>
        /// Source of the ItemHolder slots. Every save and load fetches a fresh list from it.
        /// </summary>
        public ItemContainer _cointainer;
        /// <summary>
        /// Replaced by GetItemHolderList on each save and load. LoadItems indexes it by saved slot
        /// position, so it must hold at least as many holders as the highest saved position.
        /// </summary>
        List<ItemHolder> items = new List<ItemHolder>();
        /// <summary>
        /// When set, SlowLoadItems retries fetching a null holder list once, after two seconds,
        /// before giving up.
        /// </summary>
        [SerializeField] bool retryLoadingItemHoldersOnNullList = false;

        [Header("Jesli mamy zaznaczone pole useDefaultId, to ta wartość jest ignorowana")]
        public string id;
        [Header("Try to not use this")]
        public bool useDefaultId = true;
        public bool loadOnStart = true;
        public bool saveOnSaveEvent = true;
        [SerializeField]
        protected bool useIntId = false;
        /// <summary>
        /// Also set to true when there was nothing to load, so it marks that loading finished, not
        /// that items were restored.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// True only after LoadItems has run or save has forced a FastLoadItems. It keeps save from
        /// pulling stored data in a second time.
        /// </summary>
        bool isReallyLoaded;
        public List<ItemHolder> Items => items;

        int iD;
        ItemData itemData;

        bool isinactive;

        /// <summary>
        /// Only the private setter calls LightVehicleData.ResetCratesUI. The early exits in
        /// SlowLoadItems and FastLoadItems write the field directly, so they do not refresh that
        /// UI.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
            private set
            {
                this.isLoaded = value;
                var carOptions = gameObject.GetComponent<LightVehicleData>();
                if (carOptions != null)
                    carOptions.ResetCratesUI();
            }
        }
        public int ID
        {
            get
            {
                return iD;
            }
            set
            {
                this.iD = value;
            }
        }

        /// <summary>
        /// Picks the key first and then subscribes. With both flags off, an id set in the Inspector
        /// or through SetId is kept.
        /// </summary>
        public void Start()
        {
            if (useDefaultId)
            {
                id = StandardCords.GetSaveString(transform.position, false);
            }
            else if (useIntId)
            {
                id = iD.ToString();
            }
            if (saveOnSaveEvent)
            {
                DataManager.OnSaveData += save;
            }
            if (loadOnStart)
            {
                DataManager.OnLoadDataAfterBuildings += load;
            }
        }
        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so save can be removed
        /// without checking saveOnSaveEvent.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnSaveData -= save;
            if (loadOnStart)
            {
                DataManager.OnLoadDataAfterBuildings -= load;
            }
        }

        /// <summary>
        /// Writes two ES2 arrays: plain records under "ContainerData" + id and property records
        /// under "ContainerDataPro" + id. Both are written even when empty, so an emptied container
        /// replaces what was stored before.
        /// </summary>
        [ContextMenu("save")]
        public void save()
        {
            // Unity's overloaded comparison makes a destroyed component equal null. In that case
            // the handler removes itself from the save event instead of touching the container.
            if (this != null)
            {
                items = _cointainer.GetItemHolderList();

                if (items == null)
                    return;
                // If no load has run yet, the stored contents are pulled into the holders before
                // they are written. Without this, a container whose load never fired would write
                // its current holders over the stored keys. FastLoadItems replaces items with a
                // fresh holder list.
                if (!isReallyLoaded)
                {
                    FastLoadItems();
                    isReallyLoaded = true;
                }

                // Each occupied slot ends up in exactly one of these two lists. Its slot index i
                // is stored with it so load can put it back at the same place.
                List<ItemPropertyES2_V20> itemPropertyES2 = new List<ItemPropertyES2_V20>();
                List<ItemNormalES2_V20> itemsES2 = new List<ItemNormalES2_V20>();
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].HasItem)
                    {
                        try
                        {
                            var normalSave = true;
                            // These lists are static shared scratch buffers, cleared for every
                            // item. ToArray copies them into the record before the next item
                            // clears them again.
                            UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Clear();
                            UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Clear();


                            // Position of the property in CurrentPropertyValues. For every type
                            // except Float and Int, the reference value is ItemData.PropertyValues
                            // at the same position, so both lists must be in the same order.
                            var index = 0;

                            foreach (var propertyValue in items[i].CurrentItem.CurrentPropertyValues)
                            {

                                switch (propertyValue.Type)
                                {
                                    // Float and Int are compared with the property's own Default.
                                    // The other types are compared with the item definition's
                                    // value at the same index.
                                    case ItemProperty.Type.Float:
                                        {
                                            try
                                            {
                                                // Approximately tolerates float rounding, so a value
                                                // that only drifted by rounding still counts as
                                                // unchanged and is not stored.
                                                if (!Mathf.Approximately(propertyValue.Float.Current, propertyValue.Float.Default))
                                                {
                                                    normalSave = false;
                                                    UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                    UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.Float.Current.ToString());
                                                }

                                            }
                                            catch (System.Exception e)
                                            {
                                                // A failure in one property is logged and only that
                                                // property is skipped; the rest of the item is still
                                                // saved.
                                                Debug.LogError("Exception caught: " + e.Message);
                                                Debug.LogError("Stack Trace: " + e.StackTrace);

                                            }
                                        }


                                        break;
                                    case ItemProperty.Type.FloatRange:
                                        try
                                        {
                                            // If the definition lists fewer properties than the
                                            // item, the indexing throws here. The catch then drops
                                            // just this property.
                                            if (!Mathf.Approximately(propertyValue.FloatRange.Current, items[i].CurrentItem.ItemData.PropertyValues[index].FloatRange.Current))
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.FloatRange.Current.ToString());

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
                                            if (propertyValue.Int.Current != propertyValue.Int.Default)
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.Int.Current.ToString());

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
                                            if (propertyValue.IntRange.Current != items[i].CurrentItem.ItemData.PropertyValues[index].IntRange.Current)
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.IntRange.Current.ToString());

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
                                            if (propertyValue.String != items[i].CurrentItem.ItemData.PropertyValues[index].String)
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.String);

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
                                            if (propertyValue.Bool != items[i].CurrentItem.ItemData.PropertyValues[index].Bool)
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.Bool.ToString());

                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            Debug.LogError("Exception caught: " + e.Message);
                                            Debug.LogError("Stack Trace: " + e.StackTrace);

                                        }
                                        break;
                                    // Random ranges count as changed if either bound differs. They
                                    // are stored as "min;max", so bounds 2 and 5 give "2;5", which
                                    // load splits on ';'.
                                    case ItemProperty.Type.RandomInt:
                                        try
                                        {
                                            if (propertyValue.RandomInt.getMin() != items[i].CurrentItem.ItemData.PropertyValues[index].RandomInt.getMin() || propertyValue.RandomInt.getMax() != items[i].CurrentItem.ItemData.PropertyValues[index].RandomInt.getMax())
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.RandomInt.getMin().ToString() + ";" + propertyValue.RandomInt.getMax().ToString());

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
                                            if (!Mathf.Approximately(propertyValue.RandomFloat.getMin(), items[i].CurrentItem.ItemData.PropertyValues[index].RandomFloat.getMin()) || !Mathf.Approximately(propertyValue.RandomFloat.getMax(), items[i].CurrentItem.ItemData.PropertyValues[index].RandomFloat.getMax()))
                                            {
                                                normalSave = false;
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.Add(propertyValue.Name);
                                                UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.Add(propertyValue.RandomFloat.getMin().ToString() + ";" + propertyValue.RandomFloat.getMax().ToString());

                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            Debug.LogError("Exception caught: " + e.Message);
                                            Debug.LogError("Stack Trace: " + e.StackTrace);

                                        }
                                        break;
                                }
                                // Incremented for every property, whatever its type, so the index
                                // stays aligned with the definition's list.
                                index++;
                            }

                            // True only when no property differed. Such items are rebuilt on load
                            // from the definition's values alone.
                            if (normalSave)
                            {
                                ItemNormalES2_V20 itemEs = new ItemNormalES2_V20(items[i].CurrentItem.Id, items[i].CurrentItem.CurrentInStack, i, items[i].CurrentItem.QuestItem);

                                itemsES2.Add(itemEs);
                            }
                            else
                            {
                                // Name and value arrays are parallel: the value at position k
                                // belongs to the name at position k.
                                ItemPropertyES2_V20 itemEs = new ItemPropertyES2_V20(items[i].CurrentItem.Id, items[i].CurrentItem.CurrentInStack, i,
                                   UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyNameToSave.ToArray(),
                                    UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.PropertyValueToSave.ToArray(),
                                    items[i].CurrentItem.QuestItem);
                                itemPropertyES2.Add(itemEs);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // An exception outside the per-property tries drops the whole item
                            // from this save. The other slots are still written.
                            Debug.LogError("Exception caught: " + e.Message);
                            Debug.LogError("Stack Trace: " + e.StackTrace);

                        }
                    }
                }




                ES2.Save(itemsES2.ToArray(), "GameData?tag=ContainerData" + id);

                ES2.Save(itemPropertyES2.ToArray(), "GameData?tag=ContainerDataPro" + id);
            }
            else
            {
                // Unsubscribing here stops a destroyed component from being called on later save
                // events.
                DataManager.OnSaveData -= save;
            }



        }
        /// <summary>
        /// StartCoroutine needs an active GameObject. An inactive object is switched on and
        /// flagged, and whichever path finishes the load switches it off again.
        /// </summary>
        [ContextMenu("load")]
        public void load()
        {
            try
            {
                if (!gameObject.activeSelf)
                {
                    isinactive = true;
                    gameObject.SetActive(true);

                }
                StartCoroutine(SlowLoadItems());
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);

            }
        }



        /// <summary>
        /// Reads both record arrays for the id and rebuilds the container. It expects items to be
        /// filled already, which both SlowLoadItems and FastLoadItems do before calling it.
        /// </summary>
        protected void LoadItems()
        {
            var itemHolderCount = items.Count;

            var database = MonoSingleton<InventoryController>.Instance.Database;
            ItemPropertyES2_V20[] itemProArray;
            ItemNormalES2_V20[] itemNorArray;
            // Saves with a version below 20 are read in the older record types and converted one
            // by one through the V20 constructors. A null version, or 20 and above, reads the V20
            // types directly.
            var saveVer = DataManager.Instance.SaveFileManager.SaveVersion;

            if (saveVer != null)
            {
                if (saveVer < 20)
                {
                    var itemProBefore = ES2.LoadArray<ItemPropertyES2>("GameData?tag=ContainerDataPro" + id);
                    var itemNormalBefore = ES2.LoadArray<ItemNormalES2>("GameData?tag=ContainerData" + id);


                    itemProArray = new ItemPropertyES2_V20[itemProBefore.Length];
                    itemNorArray = new ItemNormalES2_V20[itemNormalBefore.Length];

                    for (int i = 0; i < itemProArray.Length; i++)
                    {
                        itemProArray[i] = new ItemPropertyES2_V20(itemProBefore[i]);
                    }

                    for (int i = 0; i < itemNorArray.Length; i++)
                    {
                        itemNorArray[i] = new ItemNormalES2_V20(itemNormalBefore[i]);
                    }
                }
                else
                {
                    itemProArray = ES2.LoadArray<ItemPropertyES2_V20>("GameData?tag=ContainerDataPro" + id);
                    itemNorArray = ES2.LoadArray<ItemNormalES2_V20>("GameData?tag=ContainerData" + id);
                }




            }
            else
            {
                itemProArray = ES2.LoadArray<ItemPropertyES2_V20>("GameData?tag=ContainerDataPro" + id);
                itemNorArray = ES2.LoadArray<ItemNormalES2_V20>("GameData?tag=ContainerData" + id);
            }





            // When both arrays are empty the container is not cleared and keeps whatever it holds.
            if (itemNorArray.Length != 0 || itemProArray.Length != 0)
            {
                // Clearing first means restored items land in empty slots and are not merged with
                // leftovers.
                _cointainer.RemoveAllItems();

                for (int i = 0; i < itemNorArray.Length; i++)
                {
                    // An id missing from the database is logged and skipped; the slot stays empty.
                    if (!database.FindItemById(itemNorArray[i].itemID, out itemData))
                    {
                        Debug.LogError("No item found");
                        continue;
                    }

                    // Built from the definition, so every property starts at its definition value.
                    // For plain records that is the saved state.
                    SavableItem item = new SavableItem(itemData, itemNorArray[i].amountInStack, null);

                    // The leftover amount from TryAddItem is ignored. The saved slot index picks
                    // the holder directly.
                    items[itemNorArray[i].position].TryAddItem(item.ItemData, item.CurrentInStack, out int remaining, itemNorArray[i].questItem);
                }

                // Property records are restored after plain ones. Each record then has its saved
                // name/value pairs written over the definition values before being placed.
                for (int i = 0; i < itemProArray.Length; i++)
                {
                    if (!database.FindItemById(itemProArray[i].itemID, out itemData))
                    {
                        Debug.LogError("No item found");
                        continue;
                    }

                    SavableItem item = new SavableItem(itemData, itemProArray[i].amountInStack, null);



                    if (saveVer != null)
                    {
                        // Versions below 35 get one extra rule: for a RoverPowerExtension, a
                        // stored Float or Int is capped at its Default. A saved 150 with Default
                        // 100 loads as 100. The other branches are otherwise the same.
                        if (saveVer < 35)
                        {

                            for (int z = 0; z < itemProArray[i].propertyName.Length; z++)
                            {

                                // The property is found by its saved name, not by position, so
                                // reordering definition properties does not move values.
                                ItemProperty.Value itemProp = item.GetPropertyValue(itemProArray[i].propertyName[z]);
                                try
                                {
                                    switch (itemProp.Type)
                                    {

                                        case ItemProperty.Type.Float:
                                            ItemProperty.Float floatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Float;
                                            if (itemData.Name.Equals("RoverPowerExtension"))
                                            {
                                                floatValue.Current = Mathf.Min(ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]), floatValue.Default);
                                            }
                                            else
                                            {
                                                floatValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                            }
                                            // A value that parses to NaN is logged and replaced by
                                            // the Default.
                                            if (float.IsNaN(floatValue.Current))
                                            {
                                                Debug.LogError("NaN float while loading " + item.Name);
                                                floatValue.Current = floatValue.Default;
                                            }
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Float, floatValue);

                                            break;

                                        case ItemProperty.Type.FloatRange:
                                            ItemProperty.FloatRange floatRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).FloatRange;
                                            floatRangeValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.FloatRange, floatRangeValue);

                                            break;
                                        case ItemProperty.Type.Int:
                                            ItemProperty.Int intValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Int;
                                            if (itemData.Name.Equals("RoverPowerExtension"))
                                            {
                                                intValue.Current = Mathf.Min(int.Parse(itemProArray[i].propertyValue[z]), intValue.Default);
                                            }
                                            else
                                            {
                                                intValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                            }
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Int, intValue);

                                            break;
                                        case ItemProperty.Type.IntRange:
                                            ItemProperty.IntRange intRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).IntRange;
                                            intRangeValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.IntRange, intRangeValue);

                                            break;
                                        case ItemProperty.Type.String:
                                            string stringValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).String;
                                            stringValue = itemProArray[i].propertyValue[z];
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.String, stringValue);

                                            break;
                                        case ItemProperty.Type.Bool:
                                            bool boolValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Bool;
                                            boolValue = bool.Parse(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Bool, boolValue);

                                            break;
                                        case ItemProperty.Type.RandomInt:
                                            ItemProperty.RandomInt randomIntValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomInt;
                                            // Reverses the "min;max" form written by save: "2;5"
                                            // gives min 2 and max 5.
                                            string[] values = itemProArray[i].propertyValue[z].Split(';');
                                            randomIntValue.setMin(int.Parse(values[0]));
                                            randomIntValue.setMax(int.Parse(values[1]));
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomInt, randomIntValue);

                                            break;
                                        case ItemProperty.Type.RandomFloat:
                                            ItemProperty.RandomFloat randomFloatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomFloat;
                                            var floatValues = ItemDataParser.ParseDataFloat(itemProArray[i].propertyValue[z].Split(';'));
                                            randomFloatValue.setMin(floatValues[0]);
                                            randomFloatValue.setMax(floatValues[1]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomFloat, randomFloatValue);

                                            break;
                                    }


                                }
                                catch (System.Exception e)
                                {
                                    // A bad stored value is logged with the item name; the item is
                                    // still placed with its remaining properties.
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                    Debug.LogError("Broken item load: " + item.Name);

                                }
                            }



                        }
                        else
                        {
                            for (int z = 0; z < itemProArray[i].propertyName.Length; z++)
                            {

                                ItemProperty.Value itemProp = item.GetPropertyValue(itemProArray[i].propertyName[z]);
                                try
                                {
                                    switch (itemProp.Type)
                                    {

                                        case ItemProperty.Type.Float:
                                            ItemProperty.Float floatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Float;
                                            floatValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                            if (float.IsNaN(floatValue.Current))
                                            {
                                                Debug.LogError("NaN float while loading " + item.Name);
                                                floatValue.Current = floatValue.Default;
                                            }
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Float, floatValue);

                                            break;

                                        case ItemProperty.Type.FloatRange:
                                            ItemProperty.FloatRange floatRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).FloatRange;
                                            floatRangeValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.FloatRange, floatRangeValue);

                                            break;
                                        case ItemProperty.Type.Int:
                                            ItemProperty.Int intValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Int;
                                            intValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Int, intValue);

                                            break;
                                        case ItemProperty.Type.IntRange:
                                            ItemProperty.IntRange intRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).IntRange;
                                            intRangeValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.IntRange, intRangeValue);

                                            break;
                                        case ItemProperty.Type.String:
                                            string stringValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).String;
                                            stringValue = itemProArray[i].propertyValue[z];
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.String, stringValue);

                                            break;
                                        case ItemProperty.Type.Bool:
                                            bool boolValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Bool;
                                            boolValue = bool.Parse(itemProArray[i].propertyValue[z]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Bool, boolValue);

                                            break;
                                        case ItemProperty.Type.RandomInt:
                                            ItemProperty.RandomInt randomIntValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomInt;
                                            string[] values = itemProArray[i].propertyValue[z].Split(';');
                                            randomIntValue.setMin(int.Parse(values[0]));
                                            randomIntValue.setMax(int.Parse(values[1]));
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomInt, randomIntValue);

                                            break;
                                        case ItemProperty.Type.RandomFloat:
                                            ItemProperty.RandomFloat randomFloatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomFloat;
                                            var floatValues = ItemDataParser.ParseDataFloat(itemProArray[i].propertyValue[z].Split(';'));
                                            randomFloatValue.setMin(floatValues[0]);
                                            randomFloatValue.setMax(floatValues[1]);
                                            item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomFloat, randomFloatValue);

                                            break;
                                    }


                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Exception caught: " + e.Message);
                                    Debug.LogError("Stack Trace: " + e.StackTrace);
                                    Debug.LogError("Broken item load: " + item.Name);

                                }
                            }
                        }
                    }
                    else
                    {
                        for (int z = 0; z < itemProArray[i].propertyName.Length; z++)
                        {

                            ItemProperty.Value itemProp = item.GetPropertyValue(itemProArray[i].propertyName[z]);
                            try
                            {
                                switch (itemProp.Type)
                                {

                                    case ItemProperty.Type.Float:
                                        ItemProperty.Float floatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Float;
                                        floatValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                        if (float.IsNaN(floatValue.Current))
                                        {
                                            Debug.LogError("NaN float while loading " + item.Name);
                                            floatValue.Current = floatValue.Default;
                                        }
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Float, floatValue);

                                        break;

                                    case ItemProperty.Type.FloatRange:
                                        ItemProperty.FloatRange floatRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).FloatRange;
                                        floatRangeValue.Current = ItemDataParser.ParseFloat(itemProArray[i].propertyValue[z]);
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.FloatRange, floatRangeValue);

                                        break;
                                    case ItemProperty.Type.Int:
                                        ItemProperty.Int intValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Int;
                                        intValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Int, intValue);

                                        break;
                                    case ItemProperty.Type.IntRange:
                                        ItemProperty.IntRange intRangeValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).IntRange;
                                        intRangeValue.Current = int.Parse(itemProArray[i].propertyValue[z]);
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.IntRange, intRangeValue);

                                        break;
                                    case ItemProperty.Type.String:
                                        string stringValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).String;
                                        stringValue = itemProArray[i].propertyValue[z];
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.String, stringValue);

                                        break;
                                    case ItemProperty.Type.Bool:
                                        bool boolValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).Bool;
                                        boolValue = bool.Parse(itemProArray[i].propertyValue[z]);
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.Bool, boolValue);

                                        break;
                                    case ItemProperty.Type.RandomInt:
                                        ItemProperty.RandomInt randomIntValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomInt;
                                        string[] values = itemProArray[i].propertyValue[z].Split(';');
                                        randomIntValue.setMin(int.Parse(values[0]));
                                        randomIntValue.setMax(int.Parse(values[1]));
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomInt, randomIntValue);

                                        break;
                                    case ItemProperty.Type.RandomFloat:
                                        ItemProperty.RandomFloat randomFloatValue = item.GetPropertyValue(itemProArray[i].propertyName[z]).RandomFloat;
                                        var floatValues = ItemDataParser.ParseDataFloat(itemProArray[i].propertyValue[z].Split(';'));
                                        randomFloatValue.setMin(floatValues[0]);
                                        randomFloatValue.setMax(floatValues[1]);
                                        item.GetPropertyValue(itemProArray[i].propertyName[z]).SetValue(ItemProperty.Type.RandomFloat, randomFloatValue);

                                        break;
                                }


                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("Exception caught: " + e.Message);
                                Debug.LogError("Stack Trace: " + e.StackTrace);
                                Debug.LogError("Broken item load: " + item.Name);

                            }
                        }
                    }
                    // Passes the adjusted CurrentPropertyValues along, so the placed item carries
                    // the restored properties rather than fresh definition values.
                    items[itemProArray[i].position].TryAddItem(item.ItemData, item.CurrentInStack, out int remaining, itemProArray[i].questItem, item.CurrentPropertyValues);
                }

            }
            // Undoes the activation done in load, so an object that started inactive ends
            // inactive.
            if (isinactive)
            {
                gameObject.SetActive(false);
                isinactive = false;
            }
            isReallyLoaded = true;
            // Goes through the property setter, which also refreshes a LightVehicleData crate UI
            // on this object.
            IsLoaded = true;
        }

        /// <summary>
        /// Load as a courutinie
        /// </summary>
        public IEnumerator SlowLoadItems()
        {

            // Coroutine path used by load. It may wait before calling LoadItems, and both early
            // exits restore the inactive state themselves.
            items = _cointainer != null ? _cointainer.GetItemHolderList() : null;
            // Only the plain-record key is checked. Because save always writes both keys together,
            // its presence stands for the pair.
            if (!ES2.Exists("GameData?tag=ContainerData" + id))
            {
                Debug.Log($"{gameObject.name} container data doesnt exists");

                isLoaded = true;
                if (isinactive) { gameObject.SetActive(false); isinactive = false; }
                yield break;
            }

            if (items == null)
            {
                if (retryLoadingItemHoldersOnNullList)
                {
                    if (_cointainer != null)
                    {
                        // A single two-second wait and one retry; the list is not polled
                        // repeatedly.
                        yield return new WaitForSeconds(2f);
                        items = _cointainer.GetItemHolderList();
                    }
                }

            }
            if (items == null)
            {
                Debug.Log($"{gameObject.name} itemsHolder list null");

                isLoaded = true;
                if (isinactive) { gameObject.SetActive(false); isinactive = false; }
                yield break;
            }

            LoadItems();
        }
        /// <summary>
        /// Synchronous version used by save: it has no retry wait and does not touch the activation
        /// flag.
        /// </summary>
        public void FastLoadItems()
        {
            items = _cointainer != null ? _cointainer.GetItemHolderList() : null;
            if (!ES2.Exists("GameData?tag=ContainerData" + id))
            {


                Debug.Log($"{gameObject.name} container data doesnt exists");

                isLoaded = true;
                return;
            }
            if (items == null)
            {
                Debug.Log($"{gameObject.name} itemsHolder list null");

                isLoaded = true;
                return;
            }
            LoadItems();
        }

        /// <summary>
        /// SaveIDManager.GetID is called with this component, and then the numeric iD is copied
        /// into the string key. Returns the numeric value.
        /// </summary>
        public int SetId()
        {

            SaveIDManager manager = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager;
            manager.GetID(this);
            // Copies from the backing field, so whatever iD holds after GetID becomes the ES2 key
            // suffix.
            id = iD.ToString();
            return ID;
        }
        /// <summary>
        /// Stores the given number before GetID sees the component, and then rebuilds the key from
        /// iD as the first overload does.
        /// </summary>
        public int SetId(int id)
        {
            this.ID = id;


            SaveIDManager manager = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager;
            manager.GetID(this);
            this.id = this.iD.ToString();

            return ID;
        }

        /// <summary>
        /// Adds save to the event with no check. If Start has already subscribed it, save runs
        /// twice per save event.
        /// </summary>
        public void SubscribeSaveActions()
        {
            DataManager.OnSaveData += save;
        }
    }
}
