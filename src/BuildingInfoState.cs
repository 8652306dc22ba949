using UnityEngine;

/// <summary>
/// Class to store additional information on how many components a state requires.
/// </summary>
public class BuildingInfoState
{
    /// <summary>
    /// Icon representing the state.
    /// </summary>
    public Sprite Icon;
    /// <summary>
    /// Name of the state.
    /// </summary>
    public string _Name;
    /// <summary>
    /// Current amount of resources.
    /// </summary>
    public int currAmmount;

    /// <summary>
    /// Required amount of resources.
    /// </summary>
    public int RequiredAmount;

    /// <summary>
    /// Amount of resources in the inventory.
    /// </summary>
    public int InInventory;

    /// <summary>
    /// Flag indicating whether to use inventory items.
    /// </summary>
    public bool ShouldUseInventoryItems;
}
