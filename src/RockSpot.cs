/*
 * Marker component with no members; RocksForCampaign places a rock at each one's local position
 * under a terrain chunk.
 */
using UnityEngine;

public class RockSpot : MonoBehaviour
{
}
