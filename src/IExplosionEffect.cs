/*
 * A callback for reacting to an explosion effect that hits a collider.
 */
using Evlemex.OccupyMars.Explosions;
using UnityEngine;

public interface IExplosionEffect
{
    void OnExplosion(ExplosionEffect exp, Collider hit);
}
