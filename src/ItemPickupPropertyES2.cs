/// <summary>
/// Saved pickup whose property names and values sit in parallel arrays at matching indices.
/// </summary>
public class ItemPickupPropertyES2 : ItemPickupES2
{
    public string[] propertyName;
    public string[] propertyValue;
}
