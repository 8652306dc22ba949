/*
 * Models a breakable rock that takes damage, splits into fragments and keeps its state in save
 * data. Start applies any saved state, and rocks named with "Kutable" become first level and get
 * HP from their template's mass. The first damage taken while the first child is active starts
 * Settings, which reads the fragment names from the RockHolder template. Only after that does
 * damage lower HP, and explosions queued meanwhile are replayed. At zero HP, Dead reports the
 * mining event, wakes nearby rocks and saves. It then spawns one fragment per name, gives each a
 * share of leftover damage and queued explosions, and destroys the rock.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Explosions;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class RockDestroyer3 : InteractableObject, IExplosionEffect
{
    /// <summary>
    /// Key into RockHolder's rockToSpown list; it names the template whose child elements are this
    /// rock's fragments.
    /// </summary>
    public string rockName;
    /// <summary>
    /// Set false by the first applyDamage that finds the first child active, so Settings starts at
    /// most once.
    /// </summary>
    private bool doInit = true;

    /// <summary>
    /// Replaced by SetHPValue, Init or Load. HP counts down from it, and Save skips an undamaged
    /// first-level rock by comparing the two.
    /// </summary>
    public float maxHP = 100;
    public float HP;

    public RockResources resources;

    /// <summary>
    /// Passed to MineableObject on fragments, and copied item by item into RockES2 when saving.
    /// </summary>
    public LootItem[] m_Loot;

    /// <summary>Tag of this rock's entry in "RocksData", as last saved or loaded; null until then.</summary>
    [HideInInspector]
    public string id;

    MapMagicIdPooler MMIdPooler;


    /// <summary>
    /// Names of the template's child elements, filled one per frame by Settings; Dead spawns one
    /// fragment per entry.
    /// </summary>
    List<string> SpawnRockName = new List<string>();

    KeyTranslation translateKey;

    /// <summary>
    /// True for objects named with "Kutable", or as restored by Load. When true, the rock uses the
    /// "00" template, the EnviroData save key and RockDestroyer3 fragments; when false, it uses
    /// RocksData keys and RockStats fragments.
    /// </summary>
    public bool firstLevel;
    /// <summary>
    /// Name of the template element this fragment came from; saved as RockES2._name.
    /// </summary>
    public string rockspawnID;

    /// <summary>
    /// Scales rigidbody mass into HP; Dead copies it to each first-level fragment before calling
    /// Init.
    /// </summary>
    public float rBHPDivider = 0.3f;

    /// <summary>
    /// False until Settings has read the fragment names; until then applyDamage does not lower HP.
    /// </summary>
    bool settingComplete;

    /// <summary>
    /// Set by Load when a saved entry exists, so Start keeps the loaded HP instead of calling
    /// SetHPValue.
    /// </summary>
    bool loaded = false;
    /// <summary>
    /// Explosions that hit before settingComplete, kept in arrival order for handleExplosion or for
    /// Dead to hand to fragments.
    /// </summary>
    List<ExplosionEffectParams> expToHandle = new List<ExplosionEffectParams>();

    /// <summary>
    /// Stored by Init and used by EnablePhysicsExp to push a fragment away from the blast.
    /// </summary>
    float expRadius;
    Vector3 expPosition;

    /// <summary>
    /// Assigned only in Init; DisablePhysics does nothing while it is null.
    /// </summary>
    Rigidbody rigidbdy;

    /// <summary>
    /// Drains the queue oldest first. If an explosion kills the rock, Dead runs inside that
    /// applyDamage call up to its first yield and hands the explosions still queued to the
    /// fragments. Any left over are applied here to the dead rock, where isDead stops a second
    /// Dead.
    /// </summary>
    void handleExplosion()
    {
        while (expToHandle.Count > 0)
        {
            var ex = expToHandle[0];
            expToHandle.RemoveAt(0);
            applyDamage(ex.damage,
                EntityEventHandler.DamageType.Explosion, ex.expRadius, ex.expPosition);
        }
    }

    /// <summary>
    /// Ensures the parent, if any, carries a MapMagicIdPooler, adding one only when absent.
    /// </summary>
    private void Awake()
    {
        if(transform.parent != null)
            if (!transform.parent.GetComponent<MapMagicIdPooler>())
            {
                transform.parent.gameObject.AddComponent<MapMagicIdPooler>();
            }

    }


    IEnumerator Start()
    {
        // Subscribing makes Load run again on that event. Calling it here applies any save at the
        // current position at once, which destroys this rock when its saved HP is 0 or less.
        DataManager.OnLoadDataAfter2xBuildings += Load;
        Load();

        if (this.name.Contains("Kutable"))
        {
            // Only rocks whose object name contains "Kutable" become first level here; a saved
            // entry can also have set firstLevel in Load.
            firstLevel = true;

            if(!loaded)
                SetHPValue();
            // translateKey stays unset for two frames, and stays unset for rocks without "Kutable"
            // in the name.
            yield return null;
            yield return null;
            translateKey = resources.GetKeyTranslationByRockResource();
        }
    }

    /// <summary>
    /// HP is the mass of the "00" element's rigidbody, or its parent's, times rBHPDivider, plus a
    /// base of 500 in Campaign and 250 otherwise, truncated to an integer. Example: mass 2000,
    /// divider 0.3, Campaign gives 600 + 500 = 1100. Without a rigidbody the base is multiplied by
    /// 20, giving 10000 or 5000.
    /// </summary>
    void SetHPValue()
    {
        GameObject rockspawn = RockHolder.instance.GetRockElement(rockName, "00");
        var rb = rockspawn.GetComponent<Rigidbody>();
        if (!rb)
        {
            rb = rockspawn.GetComponentInParent<Rigidbody>();
        }

        int customBase;
        if(DataManager.Instance.GetMode() == GameMode.Campaign)
        {
            customBase = 500;
        }
        else
            customBase = 250;
        if (rb)
        {
            maxHP = (int)((rb.mass * rBHPDivider) + customBase);
            HP = maxHP;
        }
        else
        {
            maxHP = customBase * 20;
            HP = maxHP;
        }
    }

    /// <summary>
    /// Damage entry point for tools and explosions; expRadius and expPosition matter only for
    /// explosions and for the fragments Dead spawns.
    /// </summary>
    public void applyDamage(float _damage,
        EntityEventHandler.DamageType damageType, float expRadius = 0, Vector3 expPosition = new Vector3())
    {
        // GetChild(0) must exist. Settings starts only while the first child is active, and until
        // it completes damage is not counted.
        if (doInit && transform.GetChild(0).gameObject.activeSelf)
        {
            doInit = false;
            StartCoroutine(Settings());
        }

        if (settingComplete)
        {
            HP -= _damage;
            // isDead stops a second Dead when more damage lands before this object is destroyed.
            if (HP <= 0 && !isDead)
            {
                isDead = true;
                StartCoroutine(Dead(damageType, expRadius, expPosition));
            }
        }
        else if (damageType == EntityEventHandler.DamageType.Explosion)
        {
            // Non-explosion damage taken before Settings finishes is dropped; explosions are kept
            // and applied once it does.
            expToHandle.Add(new ExplosionEffectParams(_damage, expRadius, expPosition));
            // The achievement unlocks on an early explosion hit only when the new-game tag is 1.
            if (DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 1)
            {
                GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_EXPLOSIVE_MINER);
            }
        }
    }

    /// <summary>
    /// Waits a frame and picks the template: the "00" element for first level, otherwise the
    /// element named like this object without "(Clone)". It then records its children's names one
    /// per frame, so a template with n children takes n + 2 frames. Only then does damage count,
    /// Save join OnSaveData and queued explosions run.
    /// </summary>
    IEnumerator Settings()
    {
        yield return null;

        GameObject tmpMainRock;
        if (firstLevel)
        {
            tmpMainRock = RockHolder.instance.GetRockElement(rockName, "00");
            // The map marker appears once a first-level rock is first damaged; Dead hides it when
            // fragments spawn.
            GetComponentInChildren<ShowInMap>().Show();
        }
        else
        {
            tmpMainRock = RockHolder.instance.GetRockElement(rockName, name.Replace("(Clone)", ""));
        }

        yield return null;
        for (int i = 0; i < tmpMainRock.transform.childCount; i++)
        {
            SpawnRockName.Add(tmpMainRock.transform.GetChild(i).name);
            yield return null;
        }
        settingComplete = true;
        DataManager.OnSaveData += Save;
        handleExplosion();
    }



    /// <summary>
    /// One queued explosion: its damage, plus the radius and centre passed on to applyDamage.
    /// </summary>
    public class ExplosionEffectParams
    {
        public float damage;
        public float expRadius;
        public Vector3 expPosition;

        public ExplosionEffectParams(float damage, float expRadius, Vector3 expPosition)
        {
            this.damage = damage;
            this.expRadius = expRadius;
            this.expPosition = expPosition;
        }
    }

    /// <summary>
    /// Sets up a first-level fragment from its parent rock: copies name, resources and loot, and
    /// makes it minable with BreakRocks. HP is its own mass times rBHPDivider plus a fixed 500 in
    /// every mode, e.g. mass 1000 and divider 0.3 give 800, so rBHPDivider must be set before this
    /// call. Explosions push it at once; other damage frees it after 0.75 s.
    /// </summary>
    public void Init(RockDestroyer3 _rockDestroyer, EntityEventHandler.DamageType damageType, float expRadius, Vector3 expPosition)
    {
        rigidbdy = GetComponent<Rigidbody>();

        rockName = _rockDestroyer.rockName;
        maxHP = (int)((this.GetComponent<Rigidbody>().mass * rBHPDivider) + 500f);
        HP = maxHP;
        resources = _rockDestroyer.resources;
        m_Loot = _rockDestroyer.m_Loot;
        var rock = gameObject.AddComponent<MineableObject>();
        rock.init(FPTool.ToolPurpose.BreakRocks, m_Loot);


        gameObject.AddComponent<RockPhysics>();

        if (damageType == EntityEventHandler.DamageType.Explosion)
        {
            this.expRadius = expRadius;
            this.expPosition = expPosition;
            EnablePhysicsExp();
        }
        else
        {
            // Invoke finds the method by its name string, so renaming EnablePhysics silently
            // breaks this delay.
            Invoke("EnablePhysics", 0.75f);
        }

    }


    /// <summary>
    /// Four seconds after physics is enabled, freezes the rock if its squared speed is under 0.5,
    /// i.e. speed below about 0.71. A rock still moving then stays dynamic.
    /// </summary>
    IEnumerator DisablePhysics()
    {
        yield return new WaitForSeconds(4);
        if (rigidbdy != null)
        {
            if (rigidbdy.velocity.sqrMagnitude < 0.5)
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Each physics step that this trigger overlaps a Terrain-tagged collider lifts the rock 0.2
    /// units, until it no longer overlaps.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Terrain"))
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);
        }
    }

    /// <summary>
    /// Wakes a rock from rest with zero velocity so gravity and contacts move it; Dead calls this
    /// on neighbours and Init after its delay. Returns early without a rigidbody.
    /// </summary>
    public void EnablePhysics()
    {

        var rb = GetComponent<Rigidbody>();
        if (rb == null)
        {
            return;
        }
        else
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = false;

            StartCoroutine(DisablePhysics());
        }
    }

    /// <summary>
    /// Unlike EnablePhysics, this expects a rigidbody and schedules no DisablePhysics. Force is 600
    /// per unit of radius, e.g. radius 5 gives 3000, fading to nothing at the radius.
    /// </summary>
    void EnablePhysicsExp()
    {
        var rb = GetComponent<Rigidbody>();

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.isKinematic = false;
        rb.AddExplosionForce(expRadius * 600, expPosition, expRadius);

    }


    /// <summary>
    /// Set by applyDamage before Dead starts, so Dead runs once.
    /// </summary>
    bool isDead;

    /// <summary>
    /// Everything before the first WaitForFixedUpdate runs inside the applyDamage call that killed
    /// the rock, so fragments spawn and take damage within that call. The old rock is hidden and
    /// destroyed two physics steps later.
    /// </summary>
    IEnumerator Dead(EntityEventHandler.DamageType damageType, float expRadius, Vector3 expPosition)
    {
        // The mining event names the Rover tool when CrainManipulation can be used, otherwise
        // Hand; the resource type is reported either way.
        if (MonoSingleton<CrainManipulation>.Instance.CanUse)
        {
            MonoSingleton<GameEvents>.Instance.CallOnMineRocks(Evlemex.OccupyMars.TechTree.TreeDestroyRocksRecipe.Tool.Rover.ToString());
            MonoSingleton<GameEvents>.Instance.CallOnMineRocksType(resources.ToString());

        }
        else
        {
            MonoSingleton<GameEvents>.Instance.CallOnMineRocks(Evlemex.OccupyMars.TechTree.TreeDestroyRocksRecipe.Tool.Hand.ToString());
            MonoSingleton<GameEvents>.Instance.CallOnMineRocksType(resources.ToString());
        }

        // Layer 8 goes on the first child for first-level rocks, on the object itself otherwise.
        if (firstLevel)
            transform.GetChild(0).gameObject.layer = 8;
        else
            transform.transform.gameObject.layer = 8;

        RockManager.Remove(this);
        // Every collider within 7 units, up to the shared buffer's length, has any RockDestroyer3
        // or RockStats beneath it woken, so rocks resting against this one can move.
        int hitCounts = Physics.OverlapSphereNonAlloc(transform.position, 7f,
            GameControllerSecond.MemoryBuffer.OverlapCast);

        for (int i = 0; i < hitCounts; i++)
        {
            RockDestroyer3 rd3;
            if (rd3 = GameControllerSecond.MemoryBuffer.OverlapCast[i].GetComponentInChildren<RockDestroyer3>())
            {
                rd3.EnablePhysics();
            }

            RockStats rs;
            if (rs = GameControllerSecond.MemoryBuffer.OverlapCast[i].GetComponentInChildren<RockStats>())
            {
                rs.enablePhysics();
            }
        }

        // HP is at or below 0 here, so this save makes Load destroy this rock next session; a
        // fragment's entry is then removed below, so it is not respawned.
        Save();

        // Share of queued explosions per fragment, by integer division: 5 queued over 2 fragments
        // gives 2.
        int exch_divider = expToHandle.Count / SpawnRockName.Count;
        RockManager.Remove(this);

        for (int i = 0; i < SpawnRockName.Count; i++)
        {
            GameObject newRock = null;
            string newRockName = null;
            if (firstLevel)
            {
                // The fragment is parented to the "00" child and copies the local pose of that
                // child's child with the same name, whose name becomes its rockspawnID.
                for (int j = 0; j < this.transform.childCount; j++)
                {
                    if (this.transform.GetChild(j).name == "00")
                    {
                        newRock = Instantiate(
                            RockHolder.instance.GetRockElement(rockName, SpawnRockName[i]),
                            this.transform.GetChild(j));
                        for (int k = 0; k < this.transform.GetChild(j).childCount; k++)
                        {
                            if (this.transform.GetChild(j).GetChild(k).name == SpawnRockName[i])
                            {
                                newRock.transform.localPosition = this.transform.GetChild(j).GetChild(k).localPosition;
                                newRock.transform.localEulerAngles = this.transform.GetChild(j).GetChild(k).localEulerAngles;
                                newRockName = this.transform.GetChild(j).GetChild(k).name;
                            }
                        }
                    }
                }


                // First-level fragments become RockDestroyer3 rocks with firstLevel false.
                // rockspawnID and rBHPDivider are set before Init, which uses the divider.
                RockDestroyer3 rd3 = newRock.AddComponent<RockDestroyer3>();
                newRock.GetComponent<Rigidbody>().isKinematic = true;
                rd3.rockspawnID = newRockName;
                rd3.rBHPDivider = rBHPDivider;
                rd3.Init(this, damageType, expRadius, expPosition);

                GetComponentInChildren<ShowInMap>().Hide();
                // Detaching after the local pose is set keeps the fragment at that world pose.
                newRock.transform.parent = null;
                newRock.SetActive(true);
                // Overkill is split evenly, so HP -90 over 3 fragments deals 30 to each. The
                // fragment has not finished its own Settings yet, so this damage is kept only when
                // it is an explosion.
                if (HP < 0)
                {
                    rd3.applyDamage(-HP / SpawnRockName.Count, damageType, expRadius, expPosition);

                }

                if (expToHandle.Count > 0)
                {
                    // Takes explosions from the front while j is at most exch_divider and below
                    // the shrinking count. With 5 queued and a divider of 2, the first fragment
                    // takes 3 and the second takes 1, and 1 stays queued.
                    for (int j = 0; j < expToHandle.Count && j <= exch_divider; j++)
                    {
                        var ex = expToHandle[0];
                        expToHandle.RemoveAt(0);
                        rd3.applyDamage(ex.damage, EntityEventHandler.DamageType.Explosion, ex.expRadius, ex.expPosition);
                    }
                }


                // The fragment saves itself two seconds later, at its position then.
                rd3.StartCoroutine(rd3.SaveRock(rd3));
            }
            else
            {
                // Deeper fragments are placed from this rock's own children, get RockStats and
                // have their mesh collider off.
                newRock = Instantiate(RockHolder.instance.GetRockElement(rockName,
                    SpawnRockName[i]), this.transform);
                for (int j = 0; j < this.transform.childCount; j++)
                {
                    if (this.transform.GetChild(j).name == SpawnRockName[i])
                    {
                        newRock.transform.localPosition = this.transform.GetChild(j).localPosition;
                        newRock.transform.localEulerAngles = this.transform.GetChild(j).localEulerAngles;
                    }
                }

                RockStats rs = newRock.AddComponent<RockStats>();
                newRock.GetComponent<Rigidbody>().isKinematic = true;
                newRock.GetComponent<MeshCollider>().enabled = false;
                rs.init(this, damageType, expRadius, expPosition );

                newRock.transform.parent = null;
                newRock.SetActive(true);
                if (HP < 0)
                {
                    rs.applyDamage(-HP / SpawnRockName.Count, damageType, null, expRadius, expPosition);
                }
                if(expToHandle.Count > 0)
                {
                    for (int j = 0; j < expToHandle.Count && j <= exch_divider; j++)
                    {
                        var ex = expToHandle[0];
                        expToHandle.RemoveAt(0);
                        rs.applyDamage(ex.damage, EntityEventHandler.DamageType.Explosion, null, ex.expRadius, ex.expPosition);
                    }
                }
            }




            GameObject worldColld = new GameObject();
            worldColld.AddComponent<SphereCollider>();
            worldColld.transform.parent = newRock.transform;
            worldColld.layer = Values.LayerValue.EXPLOSION_EFFECT;
            worldColld.transform.localPosition = Vector3.zero;
            newRock.layer = Values.LayerValue.SKALY;


        }


        // The old rock stays for two physics steps after its fragments appear, then is hidden and
        // destroyed.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        if (firstLevel)
            transform.GetChild(0).gameObject.SetActive(false);
        else
        {
            GetComponent<MeshCollider>().enabled = false;
            gameObject.SetActive(false);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Started on the fragment rather than on the parent, so the wait survives the parent's
    /// destruction two physics steps later.
    /// </summary>
    IEnumerator SaveRock(RockDestroyer3 RD3)
    {
        yield return new WaitForSeconds(2);
        RD3.Save();
    }

    /// <summary>
    /// Translated resource name followed by the lowercased "Ore" text; translateKey is set only by
    /// Start for "Kutable" rocks.
    /// </summary>
    public string GetTranslationName()
    {
        return Language.Get(translateKey) + " " + Language.Get(KeyTranslation.Ore).ToLower();
    }

    /// <summary>
    /// Pushes the rigidbody on this object or a parent, then damages by distance. With byAngle, the
    /// horizontal direction from blast to rock is measured against the blast's forward vector in
    /// signed degrees about the up axis. The first matching explosion range pushes outward, the
    /// first matching implosion range pulls, and both can apply.
    /// </summary>
    public void OnExplosion(ExplosionEffect exp, UnityEngine.Collider hit)
    {
        var rigid = GetComponentInParent<Rigidbody>();

        if (rigid != null)
        {
            if (exp.byAngle)
            {
                Vector3 direction = transform.position - exp.transform.position;
                Vector3 horizontalDirection = new Vector3(direction.x, 0, direction.z);
                Vector3 explosionForward = exp.transform.forward;

                float angle = Vector3.SignedAngle(horizontalDirection, explosionForward, Vector3.up);

                foreach (ExplosionEffect.MinMax minMax in exp.explosionMinMax)
                {
                    if (angle <= minMax.max && angle >= minMax.min)
                    {
                        rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                        break;
                    }
                }
                foreach (ExplosionEffect.MinMax minMax in exp.implosionMinMax)
                {
                    if (angle <= minMax.max && angle >= minMax.min)
                    {
                        // Mirroring the blast through the rock puts the force origin as far beyond
                        // the rock as the blast is before it, so the push points back toward the
                        // blast.
                        var pos = exp.transform.position + 2 * (rigid.transform.position - exp.transform.position);
                        rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, pos, exp.radius);
                        break;
                    }
                }
            }
            else
            {
                if (exp.implode)
                {
                    var pos = exp.transform.position + 2 * (rigid.transform.position - exp.transform.position);
                    rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, pos, exp.radius);
                }
                else
                {
                    rigid.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                }
            }
        }

        // Damage falls linearly to 0 at the radius and scales with the radius: radius 4 at
        // distance 1 gives (1 - 0.25) * 4 * 360 = 1080. A rock at or beyond the radius takes none.
        var dist = Vector3.Distance(exp.transform.position, transform.position);
        if (dist < exp.radius)
        {
            float damage = ((1 - (dist / exp.radius)) * exp.radius);
            applyDamage(damage * 360, EntityEventHandler.DamageType.Explosion, exp.radius, exp.transform.position);
        }
    }


    /// <summary>
    /// Unhooks both handlers, including Save, which only Settings adds; removing a handler that was
    /// never added does nothing.
    /// </summary>
    private void OnDestroy()
    {
        DataManager.OnLoadDataAfter2xBuildings -= Load;
        DataManager.OnSaveData -= Save;
    }

    /// <summary>
    /// Writes a RockES2 under a key built from the current position, deleting any existing entry
    /// first. First-level rocks go to EnviroData only once HP differs from maxHP. Fragments always
    /// go to RocksData, and id records the key. Exceptions are logged and swallowed.
    /// </summary>
    void Save()
    {
        try
        {
            if (!Mathf.Approximately(HP, maxHP) || !firstLevel)
            {

                var r = new RockES2(this, transform);

                if (firstLevel)
                {
                    if (ES2.Exists("EnviroData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK"))
                    {
                        ES2.Delete("EnviroData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK");
                    }
                    ES2.Save(r, "EnviroData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK");
                }
                else
                {
                    // The entry from where the rock was last saved or loaded goes, so a moved rock is kept once.
                    RockManager.Remove(this);
                    if (ES2.Exists("RocksData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK"))
                    {
                        ES2.Delete("RocksData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK");
                    }
                    ES2.Save(r, "RocksData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK");
                    id = StandardCords.GetSaveString(transform.position, false) + "ROCK";
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }

    }

    /// <summary>
    /// Reads only an EnviroData entry at the current position, the key first-level rocks save
    /// under. A saved HP of 0 or less destroys this object. Otherwise HP, name, pose and firstLevel
    /// are restored whether or not RockHolder has the saved element, and loaded is set in both
    /// cases.
    /// </summary>
    void Load()
    {
        try
        {
            if (ES2.Exists("EnviroData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK"))
            {
                var r = ES2.Load<RockES2>("EnviroData?tag=" + StandardCords.GetSaveString(transform.position, false) + "ROCK");
                if (r.HP <= 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    GameObject rock;
                    rock = RockHolder.instance.GetRockElement(r.rockname, r._name);
                    if (rock)
                    {
                        RockDestroyer3 rockD = this;
                        rockD.maxHP = r.maxHP;
                        rockD.HP = r.HP;
                        rockD.rockName = r.rockname;
                        rockD.transform.rotation = r.rotation;
                        rockD.transform.position = StandardCords.GetRelativePosition(r.position);
                        rockD.firstLevel = r.firstlevel;
                    }
                    else
                    {
                        maxHP = r.maxHP;
                        HP = r.HP;
                        rockName = r.rockname;
                        transform.rotation = r.rotation;
                        transform.position = StandardCords.GetRelativePosition(r.position);
                        firstLevel = r.firstlevel;
                    }
                }
                loaded = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }
}
