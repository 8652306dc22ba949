using Evlemex.OccupyMars.Explosions;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Script for the jetpack object. If jetpack gains a lot of damage in explosions, it can break down to pieces (items).
/// </summary>
public class JetpackDestruction : MonoBehaviour, IExplosionEffect
{
    [Header("Components to throw")]
    [SerializeField] private ItemPickupTool item;
    private bool explode = false;

    public void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        if (explode)
            return;
        float distance = Vector3.Distance(gameObject.transform.position, exp.transform.position);

        // Falls linearly from radius × forceModifier at the centre to 0 at the edge. Radius 10,
        // modifier 2 and distance 5 give 10, which passes 0.1 to createPart.
        float force = (1f - (distance / exp.radius)) * exp.radius * exp.forceModifier; //rise damage
        if (force < 5f)
            return;
        // Destroy takes effect only at frame end, so this flag keeps a second blast in the same
        // frame from breaking the jetpack again.
        explode = true;
        item.swapToDragBuilder().createPart(Mathf.Clamp(force / 100f, 0, 1), exp);
        Destroy(gameObject);
    }
}
