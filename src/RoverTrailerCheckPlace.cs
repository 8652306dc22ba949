using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Trigger que detecta se o trailer do rover está caindo em algum objeto que não é o terreno ou outro trailer
/// </summary>
public class RoverTrailerCheckPlace : MonoBehaviour
{
    [SerializeField]
    private Trailer trailer;

    void OnTriggerStay(Collider other)
    {
        // Any solid collider not on layer 22 and not under a root tagged "Semi Trailer" calls
        // BreakDroopHook.
        if (!other.isTrigger && other.gameObject.layer != Values.LayerValue.MAPMAGIC && !other.transform.root.CompareTag("Semi Trailer"))
        {
            trailer.BreakDroopHook();
        }
    }
}
