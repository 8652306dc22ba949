/// <summary>
/// Newer save record for an inventory item with parallel property name and value arrays. It is
/// built either from explicit values, including a quest flag, or from an older ItemPropertyES2
/// whose arrays it shares by reference. ItemPropertyListES2 holds a container's property name and
/// value arrays.
/// </summary>
public class ItemPropertyES2_V20 : ItemNormalES2_V20
{
    public string[] propertyName;
    public string[] propertyValue;

    public ItemPropertyES2_V20() { }
    public ItemPropertyES2_V20(ItemPropertyES2 oldData)
    {
        this.itemID = oldData.itemID;
        this.amountInStack = oldData.amountInStack;
        this.position = oldData.position;
        this.propertyName = oldData.propertyName;
        this.propertyValue = oldData.propertyValue;
    }

    public ItemPropertyES2_V20(int itemID, int amountInStack, int positon, string[] propertyName, string[] propertyValue, bool questItem)
        : base(itemID, amountInStack, positon, questItem)
    {
        this.propertyName = propertyName;
        this.propertyValue = propertyValue;
    }
}

public class ItemPropertyListES2 //(for container)
{
    public string[] containerItemPropertyName;
    public string[] containerItemPropertyValue;
}
