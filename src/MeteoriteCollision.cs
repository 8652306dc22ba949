/*
 * Handles the end of a storm meteorite's flight and exposes the meteorite as a rocket target.
 * OnEnable resets its particles under particleHolder and registers it with RocketTargetController.
 * A collision or a rocket hit runs EffectEnabler, which leaves the fly and impact particles in the
 * operator's shared holder and spawns an explosion; falling below y = 0 runs EffectDisabler with
 * no effects. Both paths deactivate the object and call MeteorStorm.MeteorDestroyed on the
 * spawner. A collision also looks for a player within radiusToGetAchievement to grant an
 * achievement and to check for a death a second later.
 */
using System;
using System.Collections;
using LYUnityCommand;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.UI.View;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class MeteoriteCollision : MonoBehaviour , IRocketAimTarget
{

    public GameObject meteoriteRoot;
    public GameObject spawner;
    public GameObject particleFly, particleFire, ParticleImpact, explosionEffect;
    public GameObject particleHolder;
    GameObject MeteorParticleHolder;
    /// <summary>
    /// Two-step timer for the fall check: one frame stores the time, then after more than 1 s the
    /// height is tested once and the cycle restarts.
    /// </summary>
    bool checker;
    float timeStart;
    Rigidbody _rigidbody;
    public Vector3 velo;
    [SerializeField] private float radiusToGetAchievement = 4f;
    /// <summary>
    /// Reused buffer for the overlap query; any overlapping colliders beyond 10 are not seen.
    /// </summary>
    Collider[] hitColliders = new Collider[10];

    public bool IsAimed { get; set; }

    public bool IsActive
    {
        get => gameObject.activeSelf;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, radiusToGetAchievement);
    }

    public Transform Transform
    {
        get => gameObject.transform;
    }

    void OnEnable()
    {
      
        checker = false;

        particleFly.transform.SetParent(particleHolder.transform);
        particleFly.transform.localPosition = Vector3.zero;
        particleFly.GetComponent<ParticleSystem>().Play();
        particleFire.GetComponent<ParticleSystem>().Play();
        MeteorParticleHolder = meteoriteRoot.GetComponent<MeteoriteOperator>().MeteorParticleHolder;

        ParticleImpact.transform.SetParent(particleHolder.transform);
        ParticleImpact.transform.localPosition = Vector3.zero;
        ParticleImpact.transform.localRotation = Quaternion.Euler(Vector3.zero);
        ParticleImpact.SetActive(false);

        AddTargetToList();
        _rigidbody = GetComponent<Rigidbody>();
        velo = _rigidbody.velocity;
    }

    private void Update()
    {
        if (checker)
        {
            if (Time.time - timeStart > 1f)
            {
                if (transform.position.y < 0)
                {
                    EffectDisabler();
                }
                else
                {
                    checker = false;
                }
            }
        }
        else
        {
            timeStart = Time.time;
            checker = true;
        }
    }


    private void OnCollisionEnter(Collision collision)
    {
        EffectEnabler();
        // OverlapSphereNonAlloc leaves old entries past the count it returns, and the loop walks
        // the whole buffer, so the buffer is cleared first.
        Array.Clear(hitColliders, 0, hitColliders.Length);
        // A mask with only bit 24 set, so only colliders on layer 24 are found.
        Physics.OverlapSphereNonAlloc(transform.position, radiusToGetAchievement, hitColliders,  1<<24);

        foreach (var characterC in hitColliders)
        {
            if(characterC == null) continue;
            if(characterC.transform.root == null)continue;
            if (characterC.transform.root.GetComponent<PlayerEventHandler>())
            {
                GameControllerSecond.Achievements.UnlockAchievement( Achievement.NEW_ACHIEVEMENT_BULLS_EYE );
                // The coroutine runs on the spawner because EffectEnabler has just deactivated
                // this object, and Unity does not start coroutines on inactive objects.
                spawner.GetComponent<MeteorStorm>().StartCoroutine(CheckPlayerHP(characterC.transform.root.GetComponent<PlayerEventHandler>()));
            }
        }
    }

    private IEnumerator CheckPlayerHP(PlayerEventHandler handler)
    {
        yield return new WaitForSeconds(1f);
        // One second after the impact, a player at zero health or below counts as killed by the
        // meteor.
        if (handler.Health.Get() <= 0)
        {
            GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.Meteor);
        }
    }


    void EffectEnabler()
    {
        spawner.GetComponent<MeteorStorm>().MeteorDestroyed();
        particleFly.transform.SetParent(MeteorParticleHolder.transform);
        // Stop without children; by default this halts emission and lets the live particles
        // finish.
        particleFly.GetComponent<ParticleSystem>().Stop(false);
        particleFire.GetComponent<ParticleSystem>().Stop(false);

        GameObject imp = Instantiate(explosionEffect);
        // The explosion copy is placed at the template's current position with no rotation.
        imp.transform.position = explosionEffect.transform.position;
        imp.transform.rotation = Quaternion.identity;
        imp.gameObject.SetActive(true);

        ParticleImpact.transform.SetParent(MeteorParticleHolder.transform);
        // Zero local rotation lines the impact effect up with the holder, whose yaw the operator
        // sets to the main meteor's yaw plus 180 degrees.
        ParticleImpact.transform.localEulerAngles = Vector3.zero;
        ParticleImpact.SetActive(true);
        gameObject.SetActive(false);

    }

    void EffectDisabler()
    {
        // Falling out of the world reports to the spawner like an impact but shows no effects.
        spawner.GetComponent<MeteorStorm>().MeteorDestroyed();
        checker = false;
        gameObject.SetActive(false);

    }

    public void OnRocketDamage()
    {
        EffectEnabler();
        IsAimed = false;
        MonoSingleton<RocketTargetController>.Instance.DisableTarget();
    }

    private void AddTargetToList()
    {
        IsAimed = false;
        MonoSingleton<RocketTargetController>.Instance.AddTarget(this);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        
        Gizmos.DrawRay(_rigidbody.position, _rigidbody.velocity);
        Gizmos.DrawCube(_rigidbody.position + _rigidbody.velocity, 10f * Vector3.one);
    }

}
