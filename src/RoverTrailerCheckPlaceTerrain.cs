using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Trigger que detecta se o trailer do rover está caindo no terreno
/// </summary>
public class RoverTrailerCheckPlaceTerrain : MonoBehaviour
{
    [SerializeField]
    private Trailer trailer;

    void OnTriggerStay(Collider other)
    {
        // Only solid colliders on layer 22 call BreakDroopHook here.
        if (!other.isTrigger && other.gameObject.layer == Values.LayerValue.MAPMAGIC)
        {
            trailer.BreakDroopHook();
        }
    }
}
