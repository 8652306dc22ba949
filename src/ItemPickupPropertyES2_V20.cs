using UltimateSurvival;

public class ItemPickupPropertyES2_V20 : ItemPickupES2_V28
{
    public string[] propertyName;
    public string[] propertyValue;

    public ItemPickupPropertyES2_V20() { }
    /// <summary>
    /// The name and value arrays are stored by reference, not copied.
    /// </summary>
    public ItemPickupPropertyES2_V20(ItemPickup itemPickup, string[] propertyName, string[] propertyValue) : base(itemPickup)
    {
        this.propertyName = propertyName;
        this.propertyValue = propertyValue;
    }

    /// <summary>
    /// Converts the older pickup save form. questItem is always false for converted data, and the
    /// arrays are shared with the old object.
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
