/*
 * Plain snapshots of a semi-trailer's cargo, keyed by trailer type: a container's items and name,
 * a tipper's five amounts, or a tank's substance and fill. Each subclass builds a snapshot from a
 * live trailer object or from saved data. Each also has setToDeploying, which writes the snapshot
 * back onto a live object. Capture then deploy moves cargo from one trailer instance to another.
 */
using System.Collections.Generic;
using DG.Tweening;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UnityEngine;

[System.Serializable]
public class ShredderSemiTrailer
{
    /// <summary>
    /// Fixed by each subclass constructor to match the subclass: Container, Tipper or Tank.
    /// </summary>
    public Trailer.SemiTruckType semiType;

    public ShredderSemiTrailer(Trailer.SemiTruckType semiType)
    {
        this.semiType = semiType;
    }
}

public class ShredderSemiContainer : ShredderSemiTrailer
{
    public string containerName;

    /// <summary>
    /// Holds only occupied slots, so slot positions are not kept: items in slots 0 and 3 become
    /// entries 0 and 1.
    /// </summary>
    public List<SavableItem> items = new List<SavableItem>();

    public ShredderSemiContainer(ContainerData data, ConteinerData conteinerData)
        : base(Trailer.SemiTruckType.Container)
    {
        // Empty drag elements are skipped.
        for (int i = 0; i < data._cointainer.DragElements.Count; i++)
        {
            if (data._cointainer.DragElements[i].HasItem)
            {
                items.Add(data._cointainer.DragElements[i].CurrentItem);
            }
        }

        // If the name text is empty, the localized default container name is used instead.
        if (conteinerData.ContenerName.textComponent.text == "")
        {
            containerName = Language.Get(KeyTranslation.RVRSemiTruckContainer);
        }
        else
        {
            containerName = conteinerData.ContenerName.textComponent.text;
        }
    }

    public void setFromPanelToContainer(List<ItemHolder> holders)
    {
        // Replaces the current items with the occupied holders, in holder order.
        items.Clear();
        for (int i = 0; i < holders.Count; i++)
        {
            if (holders[i].HasItem)
            {
                items.Add(holders[i].CurrentItem);
            }
        }
    }

    /// <summary>
    /// An empty container with the localized default name.
    /// </summary>
    public ShredderSemiContainer()
        : base(Trailer.SemiTruckType.Container)
    {
        containerName = Language.Get(KeyTranslation.RVRSemiTruckContainer);
    }

    public ShredderSemiContainer(ShredderPrinterES2 fromES2, int index)
        : base(Trailer.SemiTruckType.Container)
    {
        // semiIdRef maps the snapshot index to a record in containerInfo. For example,
        // semiIdRef[2] = 5 reads containerInfo[5].
        containerName = fromES2.containerInfo[fromES2.semiIdRef[index]].containerName;
        ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
        // containerItemId, containerItemStack and containerItemPropertyId are parallel arrays
        // indexed by item.
        for (int i = 0; i < fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemId.Length; i++)
        {
            database.FindItemById(fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemId[i], out var itemData);
            // Stack size comes from the saved stack count for the same item index.
            SavableItem item = new SavableItem(itemData, fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemStack[i]);
            // -1 marks an item with no saved property overrides. Any other value indexes
            // propertyList.
            if (fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i] != -1)
            {
                // Property names and values are parallel string arrays. Entry j of the name array
                // pairs with entry j of the value array.
                for (int j = 0; j < fromES2.containerInfo[fromES2.semiIdRef[index]].propertyList[fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i]].containerItemPropertyName.Length; j++)
                {
                    ItemPropertyListES2 itemPropertyListES = fromES2.containerInfo[fromES2.semiIdRef[index]].propertyList[fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i]];
                    // The item's own property type decides how the saved string is parsed. Types
                    // not listed here are left unchanged.
                    switch (item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Type)
                    {
                        case UltimateSurvival.ItemProperty.Type.Float:
                            {
                                UltimateSurvival.ItemProperty.Float @float = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Float;
                                // The property struct is read, its Current value changed, and the
                                // struct written back with SetValue. A saved "0.5" sets Current to
                                // 0.5.
                                @float.Current = float.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Float, @float);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.FloatRange:
                            {
                                UltimateSurvival.ItemProperty.FloatRange floatRange = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).FloatRange;
                                floatRange.Current = float.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.FloatRange, floatRange);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.Int:
                            {
                                UltimateSurvival.ItemProperty.Int @int = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Int;
                                // The same read, change and write-back pattern for integers: "3"
                                // sets Current to 3.
                                @int.Current = int.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Int, @int);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.IntRange:
                            {
                                UltimateSurvival.ItemProperty.IntRange intRange = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).IntRange;
                                intRange.Current = int.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.IntRange, intRange);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.String:
                            {
                                string @string = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).String;
                                @string = itemPropertyListES.containerItemPropertyValue[j];
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.String, @string);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.Bool:
                            {
                                bool @bool = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Bool;
                                // The saved text is parsed with bool.Parse, so it must read "True"
                                // or "False", in any letter case.
                                @bool = bool.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Bool, @bool);
                                break;
                            }
                    }
                }
            }
            // Added whether or not any properties were restored.
            items.Add(item);
        }
        Debug.Log(items.Count);
    }

    /// <summary>
    /// Same loading steps as the constructor above, reading the ShredderPrinterES2_V23 save layout
    /// instead.
    /// </summary>
    public ShredderSemiContainer(ShredderPrinterES2_V23 fromES2, int index)
        : base(Trailer.SemiTruckType.Container)
    {
        containerName = fromES2.containerInfo[fromES2.semiIdRef[index]].containerName;
        ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
        for (int i = 0; i < fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemId.Length; i++)
        {
            database.FindItemById(fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemId[i], out var itemData);
            SavableItem item = new SavableItem(itemData, fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemStack[i]);
            // -1 again means no property overrides for this item.
            if (fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i] != -1)
            {
                for (int j = 0; j < fromES2.containerInfo[fromES2.semiIdRef[index]].propertyList[fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i]].containerItemPropertyName.Length; j++)
                {
                    ItemPropertyListES2 itemPropertyListES = fromES2.containerInfo[fromES2.semiIdRef[index]].propertyList[fromES2.containerInfo[fromES2.semiIdRef[index]].containerItemPropertyId[i]];
                    switch (item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Type)
                    {
                        case UltimateSurvival.ItemProperty.Type.Float:
                            {
                                UltimateSurvival.ItemProperty.Float @float = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Float;
                                @float.Current = float.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Float, @float);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.FloatRange:
                            {
                                UltimateSurvival.ItemProperty.FloatRange floatRange = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).FloatRange;
                                floatRange.Current = float.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.FloatRange, floatRange);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.Int:
                            {
                                UltimateSurvival.ItemProperty.Int @int = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Int;
                                @int.Current = int.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Int, @int);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.IntRange:
                            {
                                UltimateSurvival.ItemProperty.IntRange intRange = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).IntRange;
                                intRange.Current = int.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.IntRange, intRange);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.String:
                            {
                                string @string = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).String;
                                @string = itemPropertyListES.containerItemPropertyValue[j];
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.String, @string);
                                break;
                            }
                        case UltimateSurvival.ItemProperty.Type.Bool:
                            {
                                bool @bool = item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).Bool;
                                @bool = bool.Parse(itemPropertyListES.containerItemPropertyValue[j]);
                                item.GetPropertyValue(itemPropertyListES.containerItemPropertyName[j]).SetValue(UltimateSurvival.ItemProperty.Type.Bool, @bool);
                                break;
                            }
                    }
                }
            }
            // Items keep their save order.
            items.Add(item);
        }
        Debug.Log(items.Count);
    }

    public void setToDeploying(ContainerData data, ConteinerData conteinerData)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Adds items one by one into the deployed container through TryAddItem, whose result
            // is not read.
            data._cointainer.TryAddItem(items[i]);
        }

        // Writes the stored name, default or custom, back into the name field.
        conteinerData.ContenerName.text = containerName;
    }
}

public class ShredderSemiTipper : ShredderSemiTrailer
{
    /// <summary>
    /// Five slots; the constructors assume the bucket and saved rows have at most five.
    /// </summary>
    public float[] currAmmount = new float[5];

    public ShredderSemiTipper()
        : base(Trailer.SemiTruckType.Tipper)
    {
    }

    public ShredderSemiTipper(RoverBucket bucket)
        : base(Trailer.SemiTruckType.Tipper)
    {
        // Copies as many entries as the bucket has, so the bucket's array length must not exceed
        // five.
        for (int i = 0; i < bucket.CurrAmmount.Length; i++)
        {
            currAmmount[i] = bucket.CurrAmmount[i];
        }
    }

    public void setToDeploying(RoverBucket bucket)
    {
        for (int i = 0; i < bucket.CurrAmmount.Length; i++)
        {
            // Rounds each amount to a whole number, so 2.6 becomes 3 and 2.4 becomes 2. The
            // rounded value is added onto ActualRB rather than replacing it.
            bucket.CurrAmmount[i] = Mathf.RoundToInt(currAmmount[i]);
            bucket.ActualRB += bucket.CurrAmmount[i];
        }

        // Tweens the bucket material's _Progress to the fill percentage over one second.
        bucket.Bucket.material.DOFloat(bucket.GetFillProcentage(), "_Progress", 1f);
        // Height is 0.26 plus _Progress times 2.14, using the value the material holds when this
        // line runs. A _Progress of 0.5 gives 1.33.
        bucket.transform.localPosition = new Vector3(0f, 0.26f + bucket.Bucket.material.GetFloat("_Progress") * 2.14f, 0f);
    }

    /// <summary>
    /// Reads row index of the saved two-dimensional array, columns 0 to 4.
    /// </summary>
    public ShredderSemiTipper(float[,] fromES2, int index)
        : base(Trailer.SemiTruckType.Tipper)
    {
        for (int i = 0; i < 5; i++)
        {
            currAmmount[i] = fromES2[index, i];
        }
    }
}

public class ShredderSemiTank : ShredderSemiTrailer
{
    public SubstanceType substance;

    public float value;

    /// <summary>
    /// An empty tank: substance Undef and a value of 0.
    /// </summary>
    public ShredderSemiTank()
        : base(Trailer.SemiTruckType.Tank)
    {
        substance = SubstanceType.Undef;
        value = 0f;
    }

    public ShredderSemiTank(SingleWaterDevice waterDevice)
        : base(Trailer.SemiTruckType.Tank)
    {
        substance = waterDevice.substanceType;
        // Captures the device's substance type and current stored amount.
        value = waterDevice.getActualStore();
    }

    public void setToDeploying(SingleWaterDevice waterDevice)
    {
        // Sets the substance before the stored amount.
        waterDevice.setSubstance(substance);
        waterDevice.setActualStore(value);
    }

    /// <summary>
    /// The saved substance is kept as an int and cast back to SubstanceType.
    /// </summary>
    public ShredderSemiTank(int substance, float value)
        : base(Trailer.SemiTruckType.Tank)
    {
        this.substance = (SubstanceType)substance;
        this.value = value;
    }
}
