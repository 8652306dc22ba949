/*
 * Turns a solid rock into a chain of breakable pieces and tracks its health as damage arrives from
 * tools and explosions. The first hit hides the intact model (child 0), shows the piece container
 * (child 1) and starts settings, which attaches RockStats to every piece and sums their health
 * over several frames. After that, applyDamage drains the current piece, passes overflow damage to
 * the next one and, after the last piece, shows child 2. Explosions that land while no piece is
 * current are queued and replayed once settings finishes. Progress is stored through the parent's
 * MapMagicIdPooler as the index of the current piece and restored in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Example;
using UnityEngine;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Core;
using Zenject;

public class RockDestroyer : MonoBehaviour, IExplosionEffect
{
    public float maxHP;
    public float HP;
    public RockResources resources;
    public string id;

    /// <summary>
    /// Explosion hits queued while _currDestroyer is still null; handleExplosion replays them in
    /// order, and the list is cleared when the last piece dies.
    /// </summary>
    private List<explosionEffectParams> expToHandle = new List<explosionEffectParams>();
    /// <summary>
    /// Stays true until the first hit on the intact model; setData leaves it true, which has no
    /// effect once child 0 is hidden.
    /// </summary>
    private bool doInit = true;
    /// <summary>
    /// Index within child 1 of the piece now taking damage; this is also the value saved for the
    /// rock, where childCount means fully broken.
    /// </summary>
    int _destroyerIndex = 0;
    RockStats _currDestroyer;
    RockStats _canDamage;
    MapMagicIdPooler MMIdPooler;

    public LootItem[] m_Loot = null;

    bool needSave = false;
    bool _wasExploration = false;
    KeyTranslation translateKey;

    void Awake()
    {
        // Starting health comes from mass: a 1000 kg body gives 0.3*1000+500 = 800 in campaign and
        // 550 in other modes. settings later adds the pieces on top of this.
        if (DataManager.Instance.GetMode() == GameMode.Campaign)
            maxHP = (int)(GetComponent<Rigidbody>().mass * 0.3f + 500);
        else
        {
            var tempMode = 250;
            maxHP = (int)(GetComponent<Rigidbody>().mass * 0.3f + tempMode);
        }
        HP = maxHP;
    }

    IEnumerator Start()
    {
        // Waits one frame before reading the parent's pooler and ID. Any failure while loading is
        // swallowed, so the coroutine still reaches the translation lookup.
        yield return null;
        try
        {
            MMIdPooler = transform.parent.GetComponent<MapMagicIdPooler>();
            id = MMIdPooler.GetID();

            // _wasExploration makes the saved state load at most once.
            if (MMIdPooler.HasRockData(id) && !_wasExploration)
            {
                _wasExploration = true;
                LoadRock();
            }
        }
        catch
        {

        }
        yield return null;
        // Until this second frame, translateKey holds its enum default, which GetTranslationName
        // would use.
        this.translateKey = this.resources.GetKeyTranslationByRockResource();
    }


    public class explosionEffectParams
    {
        public float damage;
        public float expRadius;
        public Vector3 expPosition;

        public explosionEffectParams(float damage, float expRadius, Vector3 expPosition)
        {
            this.damage = damage;
            this.expRadius = expRadius;
            this.expPosition = expPosition;
        }
    }
    public void setDamagable(RockStats rs)
    {
        if (_currDestroyer != rs)
            _currDestroyer = rs;
    }

    /// <summary>
    /// Replays queued hits oldest first. A hit that kills the last piece clears the list, which
    /// ends the loop.
    /// </summary>
    private void handleExplosion()
    {
        while (expToHandle.Count > 0)
        {
            var temp = expToHandle[0];
            expToHandle.RemoveAt(0);
            applyDamage(temp.damage, EntityEventHandler.DamageType.Explosion, temp.expRadius, temp.expPosition);
        }
    }

    public void applyDamage(float _damage, EntityEventHandler.DamageType damageType, float expRadius = 0f, Vector3 expPosition = default)
    {
        // While the intact model is shown, a hit only opens the rock and its damage is not
        // subtracted. Further hits during the two fixed steps before child 0 hides do nothing.
        if (transform.GetChild(0).gameObject.activeSelf)
        {
            // wybij dziure
            if (doInit)
            {

                doInit = false;
                // firstTouch hides child 0 while settings(0) prepares the pieces and makes piece 0
                // current.
                StartCoroutine(firstTouch());
                StartCoroutine(settings(0));

                this.GetComponentInChildren<ShowInMap>().Show();

                transform.GetChild(1).gameObject.SetActive(true);
                if (!needSave)
                    needSave = true;
            }

        }
        else
        {
            // A fully broken rock ignores further damage.
            if (HP <= 0)
                return;

            if (_currDestroyer != null)
            {
                // The rock loses at most what the piece has left, while the piece takes the full
                // hit. With 300 damage on a piece at 200 HP, the rock loses 200 and the piece
                // falls to -100.
                HP -= Mathf.Clamp(_damage, 0, _currDestroyer.HP);
                _currDestroyer.HP -= _damage;

                if (_currDestroyer.HP <= 0)
                {
                    if (_destroyerIndex == transform.GetChild(1).childCount - 1)
                    {
                        // The last piece receives the overflow (100 in the example) and the queued
                        // explosions. The index saved is childCount, which setData reads as fully
                        // broken.
                        _currDestroyer.Dead(damageType, expRadius, expPosition, -_currDestroyer.HP, expToHandle);
                        _currDestroyer = null;
                        StartCoroutine(lastChildTouch(_destroyerIndex));

                        transform.GetChild(2).gameObject.SetActive(true);
                        MMIdPooler.AddRockData(id, transform.GetChild(1).childCount);

                        this.GetComponentInChildren<ShowInMap>().Hide();
                        expToHandle.Clear();
                    }
                    else
                    {
                        RockStats _tempDes = _currDestroyer;
                        _currDestroyer.Dead(damageType, expRadius, expPosition, 0, null);
                        // The next piece becomes current before the dead one is hidden, and its
                        // container is activated just below.
                        _currDestroyer = transform.GetChild(1).GetChild(_destroyerIndex + 1).GetChild(0).GetComponent<RockStats>();
                        StartCoroutine(childTouch(_destroyerIndex));

                        transform.GetChild(1).GetChild(_destroyerIndex + 1).gameObject.SetActive(true);
                        _destroyerIndex++;
                        MMIdPooler.AddRockData(id, _destroyerIndex);
                        // Overflow carries into the new piece by recursion. One hit of 300 on
                        // pieces of 200 and 50 HP kills both and leaves 50 for the third.
                        if (_tempDes.HP < 0)
                        {
                            applyDamage(-_tempDes.HP, damageType, expRadius, expPosition);
                        }
                    }

                }
            }
            else
            {
                // With no current piece (settings still running), explosion hits are queued and
                // unlock the achievement on each call; other damage types are dropped.
                if (damageType == EntityEventHandler.DamageType.Explosion)
                {
                    explosionEffectParams _tempPara = new explosionEffectParams(_damage, expRadius, expPosition);
                    expToHandle.Add(_tempPara);
                    GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_EXPLOSIVE_MINER);
                }
            }
        }
    }
    /// <summary>
    /// Moves the model to layer 8 and waits two physics steps before hiding it.
    /// </summary>
    IEnumerator firstTouch()
    {

        transform.GetChild(0).gameObject.layer = 8;
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        transform.GetChild(0).gameObject.SetActive(false);

    }
    /// <summary>
    /// Uses the same two-step delay as firstTouch on one dead piece; lastChildTouch also hides the
    /// whole container.
    /// </summary>
    IEnumerator childTouch(int id)
    {
        transform.GetChild(1).GetChild(id).GetChild(0).gameObject.layer = 8;
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        transform.GetChild(1).GetChild(id).gameObject.SetActive(false);
    }
    IEnumerator lastChildTouch(int id)
    {
        transform.GetChild(1).GetChild(id).GetChild(0).gameObject.layer = 8;
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        transform.GetChild(1).GetChild(id).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
    }
    /// <summary>
    /// Each piece needs a child 0 with a Collider. Pieces with a Rigidbody add their mass to HP and
    /// become mineable with m_Loot; the others add 100. Only one piece is handled per frame, so N
    /// pieces take N frames, and _currDestroyer stays null meanwhile.
    /// </summary>
    IEnumerator settings(int which)
    {
        int temp = transform.GetChild(1).childCount;
        for (int j = 0; j <= temp - 1; j++)
        {
            Transform t = transform.GetChild(1).GetChild(j).GetChild(0);
            RockStats rs = t.gameObject.AddComponent<RockStats>();
            t.gameObject.GetComponent<Collider>().enabled = true;
            rs.init(this);

            Rigidbody t_r = t.GetComponent<Rigidbody>();
            if (t_r)
            {
                HP += t_r.mass;
                t.gameObject.AddComponent<MineableObject>().init(FPTool.ToolPurpose.BreakRocks, m_Loot);
            }
            else
                HP += 100;
            yield return null;
        }
        // maxHP includes Awake's base: a base of 550 plus pieces of 50 and 70 kg gives 670.
        maxHP = HP;

        Transform tx = transform.GetChild(1).GetChild(which).GetChild(0);

        // A piece can only become current once every piece has RockStats, so the queued explosions
        // are replayed here.
        _currDestroyer = tx.GetComponent<RockStats>();

        if (expToHandle.Count > 0)
        {
            handleExplosion();
        }
    }
    [ContextMenu("load")]
    void LoadRock()
    {
        // setData must run first so that settings starts from the saved index.
        setData();
        StartCoroutine(settings(_destroyerIndex));
    }

    void setData()
    {
        // A saved index equal to childCount restores the broken state. An index from 1 to
        // childCount-1 restores a partly broken rock with the earlier pieces hidden. An index of 0
        // changes nothing.
        _destroyerIndex = MMIdPooler.GetRockData(id);
        if (_destroyerIndex == transform.GetChild(1).childCount)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
        }
        else if (_destroyerIndex > 0 && _destroyerIndex < transform.GetChild(1).childCount)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(true);
            this.GetComponentInChildren<ShowInMap>().Show();

            for (int i = 0; i < _destroyerIndex; i++)
            {
                transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    private void OnDestroy()
    {
    }

    public void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        // The push goes to the Rigidbody on this object or a parent; the damage below is applied
        // even when there is none.
        Rigidbody temp = GetComponentInParent<Rigidbody>();
        if (temp != null)
        {
            if (exp.byAngle)
            {

                // Gets the horizontal direction from the blast to the rock, measured as a signed
                // angle about the up axis against the blast's forward.
                Vector3 difference = this.transform.position - exp.transform.position;
                difference = new Vector3(difference.x, 0, difference.z);
                Vector3 forward = exp.transform.forward;
                float angle = Vector3.SignedAngle(difference, forward, Vector3.up);

                // The first explosion range that contains the angle pushes the rock away. The
                // first implosion range then pulls it, and both can apply to one hit.
                foreach (ExplosionEffect.MinMax tempMinMax in exp.explosionMinMax)
                {
                    if (angle <= tempMinMax.max && angle >= tempMinMax.min)
                    {
                        temp.AddExplosionForce(exp.radius * 600f * exp.forceModifier, exp.transform.position, exp.radius);
                        break;
                    }

                }
                foreach (ExplosionEffect.MinMax tempMinMax in exp.implosionMinMax)
                {
                    if (angle <= tempMinMax.max && angle >= tempMinMax.min)
                    {
                        // Placing the origin at the point mirrored through the body makes the
                        // force point back toward the blast.
                        Vector3 _tempExpPos = exp.transform.position + 2 * (temp.transform.position - exp.transform.position);
                        temp.AddExplosionForce(exp.radius * 600f * exp.forceModifier, _tempExpPos, exp.radius);
                        break;
                    }
                }
            }
            else
            {
                if (exp.implode)
                {
                    Vector3 _tempExpPos = exp.transform.position + 2 * (temp.transform.position - exp.transform.position);
                    temp.AddExplosionForce(exp.radius * 600f * exp.forceModifier, _tempExpPos, exp.radius);
                }
                else
                {
                    temp.AddExplosionForce(exp.radius * 600f * exp.forceModifier, exp.transform.position, exp.radius);
                }
            }
        }

        float dist = Vector3.Distance(exp.transform.position, this.transform.position);
        if (dist < exp.radius)
        {
            // Damage falls off linearly and is scaled by radius and 360: radius 5 at distance 2
            // gives (1-0.4)*5 = 3, so 1080 damage. This uses the full 3D distance, unlike the
            // angle above.
            float damage = (1f - dist / exp.radius) * exp.radius;
            applyDamage(damage * 360, EntityEventHandler.DamageType.Explosion, exp.radius, exp.transform.position);
        }


    }

    /// <summary>
    /// Returns the localized resource name followed by the lowercase word for ore.
    /// </summary>
    public string GetTranslationName()
    {
        return Language.Get(this.translateKey) + " " + Language.Get(KeyTranslation.Ore).ToLower();
    }
}
