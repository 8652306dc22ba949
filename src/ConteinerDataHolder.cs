using UltimateSurvival.GUISystem;
using UnityEngine;

/// <summary>
/// Sits on a cargo container (a semi-trailer or a rover's container): its inventory panel, the
/// item container that holds its cargo, and the rover panel it is hitched to (null while not).
/// </summary>
public class ConteinerDataHolder : MonoBehaviour
{
    /// <summary>The container's inventory panel (its ContainerData is on the same object).</summary>
    public ConteinerInventoryPanel conInvPanel;

    /// <summary>The items in the container.</summary>
    public ItemContainer IC;

    /// <summary>The rover panel this container is connected to; set by the inventory panel.</summary>
    public RoverPanelController connectedRover;
}
