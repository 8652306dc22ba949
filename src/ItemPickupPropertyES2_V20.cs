/*
 * Save record for a pickup with property names and values kept in parallel arrays. It is built
 * either from a live pickup through the base constructor or from an older ItemPickupPropertyES2
 * record.
 */
using UltimateSurvival;

[System.Serializable]
public class ItemPickupPropertyES2_V20 : ItemPickupES2_V28
{
    public string[] propertyName;
    public string[] propertyValue;

    public ItemPickupPropertyES2_V20() { }
    public ItemPickupPropertyES2_V20(ItemPickup itemPickup, string[] propertyName, string[] propertyValue) : base(itemPickup)
    {
        this.propertyName = propertyName;
        this.propertyValue = propertyValue;
    }

    /// <summary>
    /// The older record writes no quest flag, so questItem is set to false; the arrays are shared
    /// by reference, not copied.
    /// </summary>
    public ItemPickupPropertyES2_V20(ItemPickupPropertyES2 oldData)
    {
        this.propertyName = oldData.propertyName;
        this.propertyValue = oldData.propertyValue;

        this.questItem = false;

        this.itemID = oldData.itemID;
        this.stackValue = oldData.stackValue;

        this.position = oldData.position;
        this.euler = oldData.euler;
        this.connectedBuildingId = oldData.connectedBuildingId;
    }
}
