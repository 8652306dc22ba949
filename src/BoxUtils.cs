using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

/// <summary>
/// Boxes are items with the "Box" property that carry other items (circuit boards). A box's
/// contents are kept in the String of its "Box" property as "itemId:count" pairs joined by ';'.
/// </summary>
public static class BoxUtils
{
    public const string BOX_PROPERTY = "Box";

    /// <summary>The contents of a box as item id -> count (empty for a non-box).</summary>
    public static Dictionary<int, int> GetBoxContents(SavableItem box)
    {
        var contents = new Dictionary<int, int>();
        if (box == null || !box.FindPropertyValue(BOX_PROPERTY, out ItemProperty.Value value) || string.IsNullOrEmpty(value.String))
            return contents;

        foreach (string pair in value.String.Split(';'))
        {
            string[] parts = pair.Split(':');
            if (parts.Length == 2 && int.TryParse(parts[0], out int id) && int.TryParse(parts[1], out int count))
            {
                contents.TryGetValue(id, out int existing);
                contents[id] = existing + count;
            }
        }
        return contents;
    }

    /// <summary>How many items with id the box holds.</summary>
    public static int GetItemCountInBox(int itemId, SavableItem box)
    {
        return GetBoxContents(box).TryGetValue(itemId, out int count) ? count : 0;
    }

    /// <summary>
    /// How many of item the boxes in the player's inventory and hotbar hold; only items with the
    /// component property (the kind boxes carry) are looked for.
    /// </summary>
    public static int GetItemCountFromBoxesInPlayerInventory(ItemData item, string component)
    {
        if (item == null || (!string.IsNullOrEmpty(component) && !item.HasProperty(component)))
            return 0;

        int count = 0;
        InventoryController inventory = MonoSingleton<InventoryController>.Instance;
        foreach (ItemContainer container in inventory.ItemContainers(inventory.InventoryHotbar))
        {
            foreach (SavableItem box in container.GetItemsWithProperty(BOX_PROPERTY))
            {
                count += GetItemCountInBox(item.Id, box);
            }
        }
        return count;
    }

    /// <summary>A box takes circuit boards only, never another box.</summary>
    public static bool CanPutInBox(SavableItem box, SavableItem item)
    {
        return box != null && item != null && box != item
            && box.HasProperty(BOX_PROPERTY)
            && !item.HasProperty(BOX_PROPERTY)
            && item.HasProperty("Board");
    }
}
