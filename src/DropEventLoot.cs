/*
 * A ScriptableObject asset that holds one event loot set: item stacks in items and their
 * definitions in itemsData at matching indices. It also holds a vehicle flag and name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine.UI;

[Serializable]
[CreateAssetMenu(fileName = "DropEventLoot", menuName = "MapEvents/DropEventLoot")]
public class DropEventLoot : ScriptableObject
{
    public ItemDatabase database;
    public List<SavableItem> items;
    public List<ItemData> itemsData;

    public bool IsVehicle = false;
    public string VehicleName;

    /// <summary>
    /// Looks the definition up by name and builds a stack of stackvalue. It sets the named float
    /// property only when its value is nonzero. Both lists grow by one, so their indices stay
    /// paired.
    /// </summary>
    void AddIttemByName(string name, int stackvalue, string property1, float propertyvalue1)
    {
        ItemData it;
        database.FindItemByName(name, out it);
        SavableItem s = new SavableItem(it, 1);
        s.CurrentInStack = stackvalue;
        if (propertyvalue1 != 0)
        {
            s.GetPropertyValue(property1).SetValue(ItemProperty.Type.Float, propertyvalue1);
        }
        items.Add(s);

        ItemData it1;
        database.FindItemByName(name, out it1);
        itemsData.Add(it1);
    }

}
