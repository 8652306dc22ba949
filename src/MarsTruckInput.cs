using UnityEngine;

/// <summary>
/// Marks the truck's input component, which MarsTruckEnabler requires on its object; the truck's
/// controls are read through the player's rewired input while driving.
/// </summary>
public class MarsTruckInput : MonoBehaviour
{
}
