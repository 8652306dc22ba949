/*
 * Pairs an item name with a ResourcesSourceES2 record so a saved source is stored under the item
 * it names.
 */
using System;

[Serializable]
public class ResourcesSourceVersionDynamicES2
{
    public string itemName;
    public ResourcesSourceES2 RSES2;

    public ResourcesSourceVersionDynamicES2()
    {
    }

    public ResourcesSourceVersionDynamicES2(string itemName, ResourcesSourceES2 RSES2)
    {
        this.itemName = itemName;
        this.RSES2 = RSES2;
    }
}
