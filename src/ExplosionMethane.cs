/*
 * Spawns an explosion effect at this object with this object's radius. It also chains: when
 * another explosion's OnExplosion hits within half that explosion's radius, this object explodes
 * too. One second after each explosion it checks the local player's health and counts a methane
 * death toward an achievement.
 */
using System.Collections;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Explosions;

public class ExplosionMethane : MonoBehaviour, IExplosionEffect
{
    public GameObject explosionPrefab;
    public float radius;

    [ContextMenu("InvokeExplosion")]
    public void Explode()
    {
        // The radius is written onto the prefab asset itself before instancing, so the spawned
        // copy inherits it.
        explosionPrefab.GetComponent<ExplosionEffect>().radius = radius;
        GameObject explosion = Instantiate(explosionPrefab, this.transform);
        explosion.transform.localPosition = Vector3.zero;
        explosion.transform.localEulerAngles = Vector3.zero;
        // The explosion is unparented after being placed here, so it stays in world space and does
        // not move with this object.
        explosion.transform.parent = null;
        StartCoroutine(CheckPlayerHP(GameController.LocalPlayer));
    }

    public void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        // For example, an explosion of radius 10 triggers this only if its centre is closer than 5
        // units.
        if(Vector3.Distance(exp.transform.position, transform.position) < exp.radius / 2)
        {
            Explode();
        }
    }

    private IEnumerator CheckPlayerHP(PlayerEventHandler handler)
    {
        // Health is read once, one second later; a death after that moment is not counted.
        yield return new WaitForSeconds(1);
        if (handler.Health.Get() <= 0)
        {
            GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.MethaneExplosion);
        }
    }
}
