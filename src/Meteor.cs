/*
 * A meteor physics object that registers itself as a rocket target when launched and is pushed by
 * a large impulse. On collision it checks nearby players for achievements, swaps to its impact
 * visuals and schedules removal seven seconds later. Removal through Disable or OnRocketDamage
 * unregisters it from RocketTargetController and destroys it. OnHit is raised on impact and again
 * when the object is destroyed.
 */
using System.Collections;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class Meteor : MonoBehaviour, IRocketAimTarget
{
    public GameObject GroupPicableRocks;
    public Rigidbody _rb;
    public Light lightPoint;
    public Transform mesh;
    [SerializeField] private float radiusToGetAchievement = 4;
    private Collider[] hitColliders = new Collider[10];
    private WeatherEventSystem m_WES;
    private AudioSource _as;

    public Transform Transform => transform;
    public bool IsAimed { get; set; }
    public bool IsActive => gameObject.activeSelf;
    public Vector3 Velocity
    {
        get
        {
            // The body is fetched lazily, because Velocity may be read before Awake has run.
            if(_rb == null)
            {
                _rb = GetComponent<Rigidbody>();
            }
            return _rb.velocity;
        }
    }

    public event System.Action OnHit;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // Below world height 100, the meteor is destroyed without going through
        // RocketTargetController, though OnDestroy still raises OnHit.
        if(transform.position.y < 100)
        {
            Destroy(gameObject);
        }
    }
    private void OnDestroy()
    {
        OnHit?.Invoke();
    }

    public void StartMeteor(WeatherEventSystem _wes)
    {
        _as = GetComponent<AudioSource>();
        m_WES = _wes;
        _rb = GetComponent<Rigidbody>();
        // The impulse is fixed along world +Z, whatever the meteor's position.
        _rb.AddForce(0, 0, 40000f, ForceMode.Impulse);
        AddTargetToList();
    }

    public void StartMeteorTarget(WeatherEventSystem _wes, Vector3 target)
    {
        _as = GetComponent<AudioSource>();
        m_WES = _wes;
        _rb = GetComponent<Rigidbody>();
        // Y is zeroed, so the push is horizontal with magnitude 40000. For example, a meteor at
        // (0, 500, 0) aimed at (30, 0, 40) gets (24000, 0, 32000). A target straight below gives a
        // zero vector and no push.
        Vector3 direction = new Vector3(target.x - transform.position.x, 0, target.z - transform.position.z).normalized * 40000;
        _rb.AddForce(direction, ForceMode.Impulse);
        AddTargetToList();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Fills the reused ten-slot buffer with colliders on layer 24 within
        // radiusToGetAchievement. Empty slots hold null and are skipped.
        Physics.OverlapSphereNonAlloc(transform.position, radiusToGetAchievement, hitColliders, 1 << 24);
        foreach(Collider c in hitColliders)
        {
            if (c == null) continue;
            if (c.transform.root == null) continue;
            // A PlayerEventHandler on the root marks a player. Each match unlocks the achievement
            // and starts its own death check.
            if ((bool)c.transform.root.GetComponent<PlayerEventHandler>())
            {
                GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_BULLS_EYE);
                StartCoroutine(CheckPlayerHp(c.transform.root.GetComponent<PlayerEventHandler>()));
            }
        }
        // Impact visuals are found by child index, so the prefab's child order must match. A
        // fourth child is optional and, when present, is shown and detached.
        transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Stop();
        if(transform.childCount > 3)
        {
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).SetNullParent();
        }
        _rb.isKinematic = true;
        GroupPicableRocks.transform.SetParent(null);
        GetComponent<Collider>().enabled = false;
        lightPoint.gameObject.SetActive(false);
        Invoke("Disable", 7);
        OnHit?.Invoke();
    }

    private IEnumerator CheckPlayerHp(PlayerEventHandler handler)
    {
        // The one-second wait lets the impact's damage land before health is read.
        yield return new WaitForSeconds(1.0f);
        if (handler.Health.Get() <= 0)
        {
            GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.Meteor);
        }
    }

    private void Disable()
    {
        OnRocketDamage();
    }

    public void OnRocketDamage()
    {
        RocketTargetController.Instance.RemoveTarget(this);
        RocketTargetController.Instance.DisableTarget();
        Destroy(gameObject);
    }

    private void AddTargetToList()
    {
        IsAimed = false;
        RocketTargetController.Instance.AddTarget(this);
    }
}
