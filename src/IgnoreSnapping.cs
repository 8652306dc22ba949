using UnityEngine;

/// <summary>
/// Marks an object that a dropped item does not snap onto: the item is put down at the player's feet instead.
/// </summary>
public class IgnoreSnapping : MonoBehaviour
{
}
