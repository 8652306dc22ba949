/// <summary>
/// Saved inventory item with property names and values in parallel arrays.
/// </summary>
public class ItemPropertyES2 : ItemNormalES2
{
    public string[] propertyName;
    public string[] propertyValue;
}
