/// <summary>
/// Kind of a navigation target. Indicator and TargetManager pick the marker's look and list by it;
/// only MapPin targets carry their own colour.
/// </summary>
[System.Serializable]
public enum TargetType
{
    Mission,
    Knowledge,
    Danger,
    MapPin,
    WaterSpot
}
