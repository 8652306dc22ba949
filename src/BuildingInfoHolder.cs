using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Resource definition class for a building.
/// </summary>
[CreateAssetMenu(fileName = "InfoResources", menuName = "InfoPanels/Building",order=2)]
public class BuildingInfoHolder : ScriptableObject
{
    /// <summary>
    /// Name of the building.
    /// </summary>
    public KeyTranslation Name;

    /// <summary>
    /// Visual representation of the building.
    /// </summary>
    public Sprite InfoGrafic;

    /// <summary>
    /// Description of the building.
    /// </summary>
    public KeyTranslation Opis;

    /// <summary>
    /// Energy resource usage.
    /// </summary>
    public float EnergyUsage;

    /// <summary>
    /// Energy resource storage.
    /// </summary>
    public float EnergyStorage;

    /// <summary>
    /// Water resource usage.
    /// </summary>
    public float WaterUsage;

    /// <summary>
    /// Water resource storage.
    /// </summary>
    public float WaterStorage;

    /// <summary>
    /// Oxygen resource usage.
    /// </summary>
    public float OxygenUsage;

    /// <summary>
    /// Oxygen resource storage.
    /// </summary>
    public float OxygenStorage;

    /// <summary>
    /// Methane resource usage.
    /// </summary>
    public float MetanUsage;

    /// <summary>
    /// Methane resource storage.
    /// </summary>
    public float MetanStorage;
}
