using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>A volume a building piece needs free (NeededSpace) or takes once placed (SpacesToOccupy).</summary>
    public class BuildingSpace : MonoBehaviour
    {
    }
}
