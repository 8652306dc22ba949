/*
 * Keeps the hit points of a rock piece and decides what happens when they run out. The piece is
 * marked dead and hidden, and depending on which destroyer set it up, it either frees dormant
 * child fragments or spawns new fragment rocks that carry on any overflow damage. The init
 * overloads copy the setup data into a params object, derive HP from the rigidbody mass and, for
 * fragment rocks, arm their physics. A coroutine freezes the rigidbody once the rock rests slowly
 * on terrain, using collision flags and a downward ray. Explosions push nearby rigidbodies and
 * turn distance into damage, and a scan flag kept in the environment save decides whether the ore
 * name is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using System;
using UltimateSurvivalMod;
using static UltimateSurvival.EntityEventHandler;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using System.Linq;
using Evlemex.OccupyMars.Utils.Keys;

public class RockStats : InteractableObject, IExplosionEffect, IIdentifyable
{
    /// <summary>
    /// Both thresholds are compared with squared magnitudes, so 0.01 here means a speed below 0.1
    /// units per second.
    /// </summary>
    private const float VELOCITY_FREEZE_TRESHOLD = 0.01f;
    private const float ANGULAR_VELOCITY_FREEZE_TRESHOLD = 0.0174532924f * 1f;

    private const int TERRAIN_LAYER = Values.LayerValue.MAPMAGIC;
    /// <summary>
    /// Spawned rocks are in the mask, so a ray that meets another rock before the terrain fails the
    /// terrain check in CanBeFreezed.
    /// </summary>
    private const int FREEZE_RAYCAST_LAYER_MASK = (1 << TERRAIN_LAYER) | (1 << SPAWNED_ROCK_LAYER);
    /// <summary>
    /// Layer given to a piece as soon as it dies, in rockStatsTouch.
    /// </summary>
    private const int DEAD_ROCK_LAYER = 8;
    private const int SPAWNED_ROCK_LAYER = Values.LayerValue.SKALY;
    private const int COLLIDER_HELPER_LAYER = Values.LayerValue.EXPLOSION_EFFECT;

    /// <summary>
    /// Set in Start from a RockDestroyerFinal on the same object; when present, maxHP reports its
    /// value instead of MaxHP.
    /// </summary>
    private RockDestroyerFinal RDF;

    public float MaxHP;
    public float maxHP { get
        {
            if (RDF != null)
            {
                return RDF.maxHP;
            }
            return MaxHP;
        }
    }
    public float HP;
    public bool _canDead;
    /// <summary>
    /// Stores the starting HP value, which CreateNewRock later writes into the rigidbody mass.
    /// </summary>
    float realMass;

    /// <summary>
    /// Key used by GetTranslationName; SetupTranslation sets it to Unknown until the rock is
    /// scanned.
    /// </summary>
    KeyTranslation translateKey;

    float expRadius;
    Vector3 expPosition;

    public RockDestroyerParams RDParams;

    /// <summary>
    /// Fragment names read from the rock holder prototype; SpownNewRock instantiates one rock per
    /// name, and an empty list marks a piece with no further fragments.
    /// </summary>
    public List<string> SpawnRockName = new List<string>();

    /// <summary>
    /// Multiplier from mass to HP for rocks without params; the RockDestroyer3 init overloads
    /// overwrite it.
    /// </summary>
    public float rBHPDivider = 0.3f; //default value

    public RockResources rockResources;
    public bool WasScanned { get; set; }
    private string wasScannedSaveIdentifier = "RockWasScanned";

    private Rigidbody rigidbody;
    /// <summary>
    /// Looks the Rigidbody up lazily and caches it; a destroyed component compares equal to null in
    /// Unity, so the lookup is repeated then.
    /// </summary>
    private Rigidbody RigidbodyDynamicCaching
    {
        get
        {
            if (rigidbody == null)
            {
                rigidbody = gameObject.GetComponent<Rigidbody>();
            }
            return rigidbody;
        }
    }

    /// <summary>
    /// Set and cleared only by terrain collisions; it is a single flag, so leaving any terrain
    /// collider clears it.
    /// </summary>
    bool isCollidingWithGround = false;

    #region Init

    /// <summary>
    /// Both RockDestroyer1 overloads copy the source into fresh params and share initRD1Sub.
    /// </summary>
    public void init(RockDestroyer _rd)
    {
        RDParams = new RockDestroyer1Params(_rd);
        initRD1Sub();
    }

    public void init(RockDestroyer1Params _rd)
    {
        RDParams = new RockDestroyer1Params(_rd);
        initRD1Sub();
    }

    public void initRD1Sub()
    {

        // HP is mass times the divider plus 500, truncated: mass 1000 with divider 0.3 gives 800.
        // RockDestroyer1Params never sets its divider, so it stays at the 0.3 default.
        HP = (int)(RigidbodyDynamicCaching.mass * RDParams.rBHPDivider + 500);
        MaxHP = HP;

        // Gives each grandchild fragment its own RockStats with the same params, so the pieces
        // that Dead frees can be damaged.
        checkChild();
        realMass = HP;

        translateKey = RDParams.getResources().GetKeyTranslationByRockResource();
    }


    //RockDestroyer2 impliment
    public void init(RockDestroyer2 _rd2)
    {
        RDParams = new RockDestroyer2Params(_rd2);

        HP = (int)(RigidbodyDynamicCaching.mass * RDParams.rBHPDivider + 500);
        MaxHP = HP;
        // On this path the mass itself is replaced by HP, unlike the other init paths.
        RigidbodyDynamicCaching.mass = HP;
        GetComponent<UltimateSurvival.MineableObject>().init(FPTool.ToolPurpose.BreakRocks, _rd2.m_Loot);
        _canDead = true;

        translateKey = RDParams.getResources().GetKeyTranslationByRockResource();
    }

    //RockDestroyer3 impliment
    public void init(RockDestroyer3 _rd3, EntityEventHandler.DamageType damageType, float expRadius, Vector3 expPosition)
    {
        RDParams = new RockDestroyer3Params(_rd3);

        // Only the field copy; HP below uses the params' divider, which holds the same value.
        rBHPDivider = _rd3.rBHPDivider;

        initRD3Sub(damageType, expRadius, expPosition);
    }
    public void init(RockDestroyer3Params _rd3, EntityEventHandler.DamageType damageType, float expRadius, Vector3 expPosition)
    {
        RDParams = new RockDestroyer3Params(_rd3);

        rBHPDivider = _rd3.rBHPDivider;

        initRD3Sub(damageType, expRadius, expPosition);
    }

    protected void initRD3Sub(EntityEventHandler.DamageType damageType, float expRadius, Vector3 expPosition)
    {
        // Clears a freeze coroutine that OnEnable may already have started, so freezing restarts
        // only once physics are enabled.
        stopCorFreezeCoroutine();

        if (damageType == EntityEventHandler.DamageType.Explosion)
        {
            this.expRadius = expRadius;
            this.expPosition = expPosition;
            EnablePhisicsExp();
        }
        else
        {
            // Non-explosion fragments are released after 0.75 seconds; rockStatsTouch cancels this
            // call if the piece dies first.
            Invoke("EnablePhisics", 0.75f);
        }
        HP = (int)(RigidbodyDynamicCaching.mass * RDParams.rBHPDivider + 500);
        MaxHP = HP;
        // Fragments get new MineableObject and RockPhysics components, using the params' loot.
        gameObject.AddComponent<MineableObject>().init(FPTool.ToolPurpose.BreakRocks, RDParams.getLoot());
        gameObject.AddComponent<RockPhysics>();

        translateKey = RDParams.getResources().GetKeyTranslationByRockResource();

        // The piece's own name without the clone suffix selects its prototype, whose children name
        // the next level of fragments.
        GameObject rocks = RockHolder.instance.GetRockElement(RDParams.getRockName(), name.Replace("(Clone)", ""));

        for (int i = 0; i < rocks.transform.childCount; i++)
        {
            SpawnRockName.Add(rocks.transform.GetChild(i).name);
        }
        _canDead = true;
    }

    #endregion

    #region Physics

    //Activate physics without pressing key
    void EnablePhisics()
    {
        GetComponent<MeshCollider>().enabled = true;
        RigidbodyDynamicCaching.velocity = Vector3.zero;
        RigidbodyDynamicCaching.angularVelocity = Vector3.zero;
        RigidbodyDynamicCaching.isKinematic = false;
        // Random.Range with int arguments excludes the upper bound, so x and z fall in -3..2 and
        // the upward part is always 1.
        RigidbodyDynamicCaching.AddForce(new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(1, 2), UnityEngine.Random.Range(-3, 3)), ForceMode.Impulse);
        startFreezeCoroutine();
    }

    void EnablePhisicsExp()
    {
        GetComponent<MeshCollider>().enabled = true;
        RigidbodyDynamicCaching.velocity = Vector3.zero;
        RigidbodyDynamicCaching.angularVelocity = Vector3.zero;
        RigidbodyDynamicCaching.isKinematic = false;
        // Force scales with the radius: radius 5 gives 3000 at the centre, fading with distance
        // from expPosition.
        RigidbodyDynamicCaching.AddExplosionForce(expRadius * 600, expPosition, expRadius);
        startFreezeCoroutine();
    }

    /// <summary>
    /// Only leaves kinematic mode; velocity and collider state are left as they are.
    /// </summary>
    public void enablePhysics()
    {
        RigidbodyDynamicCaching.isKinematic = false;
        startFreezeCoroutine();
    }
    #endregion
    void OnEnable()
    {
        // Each activation restarts the check, so a reactivated rock freezes again once it settles.
        startFreezeCoroutine();
    }

    public Coroutine freezeCoroutine;
    public void stopCorFreezeCoroutine()
    {
        if (freezeCoroutine != null)
        {
            StopCoroutine(freezeCoroutine);
            freezeCoroutine = null;
        }
    }

    public void startFreezeCoroutine()
    {
        // Stopping first keeps at most one freeze coroutine per rock.
        stopCorFreezeCoroutine();
        freezeCoroutine = StartCoroutine(FreezeAfterTimeOnGround(checkingTimeInterval: 2, abortIfNoRigidbody: true));
    }

    IEnumerator FreezeAfterTimeOnGround(float checkingTimeInterval, bool abortIfNoRigidbody)
    {
        bool finish = false;
        do
        {
            // A real-time wait, so the 2-second interval ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(checkingTimeInterval);
            Rigidbody cachedRigidbody = RigidbodyDynamicCaching;
            // An already kinematic body also ends the loop and clears freezeCoroutine.
            if (cachedRigidbody && (CanBeFreezed(cachedRigidbody) || cachedRigidbody.isKinematic))
            {
                cachedRigidbody.isKinematic = true;
                freezeCoroutine = null;
                BetterDebug.Log("Rocks", string.Format("Freezed Rigidbody of rock {0} at {1}, {2}: {3}"
                        , gameObject.name
                        , transform.position
                        , nameof(StandardCords), StandardCords.GetDebugString(transform.position)
                        ));
                finish = true;
            }
            else if (abortIfNoRigidbody && cachedRigidbody == null)
            {
                finish = true;
            }
        }
        while (!finish);
    }

    bool CanBeFreezed(Rigidbody cachedRigidbody)
    {
        // Speed and contact are tested first, so the raycast runs only for slow rocks touching the
        // ground.
        bool lowSpeed = isCollidingWithGround && cachedRigidbody.velocity.sqrMagnitude < VELOCITY_FREEZE_TRESHOLD && cachedRigidbody.angularVelocity.sqrMagnitude < ANGULAR_VELOCITY_FREEZE_TRESHOLD;
        if (!lowSpeed)
        {
            return false;
        }
        bool overTerrain = false;
        Ray ray = new Ray(transform.position, Vector3.down);
        RaycastHit rayHit;
        float maxRayDistance = 3f;
        // A 3-unit ray cast down from the rock's pivot, ignoring triggers, must hit terrain first;
        // hitting a spawned rock or nothing leaves the rock unfrozen.
        if (Physics.Raycast(ray, out rayHit, maxDistance: maxRayDistance, layerMask: FREEZE_RAYCAST_LAYER_MASK, queryTriggerInteraction: QueryTriggerInteraction.Ignore)
            && rayHit.collider.gameObject.layer == TERRAIN_LAYER)
        {
            overTerrain = true;
        }
        return lowSpeed && overTerrain;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only a TerrainCollider on the terrain layer counts as ground contact.
        if (collision.collider is TerrainCollider && collision.gameObject.layer == TERRAIN_LAYER)
        {
            isCollidingWithGround = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider is TerrainCollider && collision.gameObject.layer == TERRAIN_LAYER)
        {
            isCollidingWithGround = false;
        }
    }

    #region Handle CordsPosition
    /// <summary>
    /// Coordinates captured in Start, before the rock moves, so GetSaveIdentifier stays stable
    /// afterwards.
    /// </summary>
    private StandardCords.Cords? startingPosition;
    #endregion

    //check and add to children script
    void checkChild()
    {
        // Uses the first child's child count for every child; an index past another child's range
        // throws, and that slot is logged and skipped.
        if (transform.childCount > 0)
        {
            int childs = transform.childCount;
            int child2 = transform.GetChild(0).childCount;
            for (int i = 0; i < childs; i++)
            {
                for (int j = 0; j < child2; j++)
                {
                    try
                    {
                        transform.GetChild(i).GetChild(j).gameObject.AddComponent<RockStats>();
                        transform.GetChild(i).GetChild(j).gameObject.GetComponent<RockStats>().init(RDParams as RockDestroyer1Params);
                    }
                    catch
                    {
                        Debug.LogError("Object is missing. Can't add script: " + name + " : " + i + " : " + j);
                    }
                }
            }
        }
    }

    //sub of dead
    public void CreateNewRock()
    {
        // Turns a dormant grandchild into a live rock: it restores the mass from realMass, makes
        // the rock mineable and damageable, and adds a helper sphere collider.
        RigidbodyDynamicCaching.isKinematic = false;
        RigidbodyDynamicCaching.mass = realMass;

        gameObject.AddComponent<MineableObject>().init(FPTool.ToolPurpose.BreakRocks, RDParams.getLoot());
        _canDead = true;

        // Child object with a sphere collider at the rock's centre, placed on the helper layer.
        GameObject colliders = new GameObject();

        colliders.AddComponent<SphereCollider>();

        colliders.transform.parent = transform;
        colliders.layer = COLLIDER_HELPER_LAYER;
        colliders.transform.localPosition = Vector3.zero;
    }

    //RockDestroyers dead
    public void Dead(DamageType damageType, float expRadius, Vector3 expPosition, float damage = 0, List<RockDestroyer.explosionEffectParams> expToHandle = null)
    {
        if (GameControllerSecond.Instance != null)
        {
            // Wakes the physics of rocks within 7 units, which may rest on this one; hits beyond
            // the shared buffer's size are not returned.
            int hitCount = Physics.OverlapSphereNonAlloc(transform.position, 7f, GameControllerSecond.MemoryBuffer.OverlapCast);
            for (int i = 0; i < hitCount; i++)
            {
                RockDestroyer3 RDTemp = GameControllerSecond.MemoryBuffer.OverlapCast[i].GetComponentInChildren<RockDestroyer3>();
                if (RDTemp)
                {
                    RDTemp.EnablePhysics();
                }
                RockStats rockStatusTemp = GameControllerSecond.MemoryBuffer.OverlapCast[i].GetComponentInChildren<RockStats>();
                if (rockStatusTemp)
                {
                    rockStatusTemp.enablePhysics();
                }
            }
        }

        try
        {
            int childCount = transform.childCount;
            // Walks backwards because each detached child leaves the list, which shifts the
            // indices of later ones.
            for (int i = childCount - 1; i >= 0; i--)
            {
                GameObject obj = transform.GetChild(i).transform.gameObject;

                obj.transform.parent = null;
                int cC = obj.transform.childCount;
                for (int t = 0; t < cC; t++)
                {
                    // Each grandchild becomes a live rock before its group is activated.
                    obj.transform.GetChild(t).GetComponent<RockStats>().CreateNewRock();
                }
                obj.SetActive(true);
                if (damageType == DamageType.Explosion)
                {
                    for (int t = 0; t < cC; t++)
                    {
                        obj.transform.GetChild(t).GetComponent<Rigidbody>().AddExplosionForce(expRadius * 600, expPosition, expRadius);
                    }
                }
                if (damage > 0)
                {
                    for (int t = 0; t < cC; t++)
                    {
                        // Overflow damage is split evenly: 30 over 3 pieces gives 10 each.
                        obj.transform.GetChild(t).GetComponent<RockStats>().applyDamage(damage / cC, damageType, null, expRadius, expPosition);
                    }
                }
                if (expToHandle != null)
                {
                    // Queued explosions are taken from the front of the shared list. With 4
                    // entries and 2 pieces, nextHandleCount is 2, the first piece takes 2 and the
                    // second 1, which leaves 1 for the next group.
                    var nextHandleCount = expToHandle.Count / cC;
                    for (int t = 0; t < cC; t++)
                    {
                        if (expToHandle.Count > 0)
                        {
                            for (int k = 0; k < expToHandle.Count && k <= nextHandleCount;k++)
                            {
                                var v = expToHandle[0];
                                expToHandle.RemoveAt(0);
                                obj.transform.GetChild(t).GetComponent<RockStats>().applyDamage(v.damage, DamageType.Explosion, null, v.expRadius, v.expPosition);
                            }
                        }
                    }
                }
            }
        }
        catch
        {
            // Any exception ends the method, and children not yet reached stay attached.
            return;
        }
    }

    //damaging rocks
    public void applyDamage(float _damage, DamageType damageType, IRockDamager rockDamager, float expRadius=0, Vector3 expPosition=default(Vector3))
    {
        // Damage counts only while the piece can die, still has HP, and is not the object the
        // crane currently holds.
        if (_canDead && HP > 0 && CrainManipulation.Instance.objToParnt != gameObject)
        {
            HP -= _damage;

            if (HP <= 0)
            {
                // The mining event names the hand tool, or the rover when the crane is usable.
                if (!CrainManipulation.Instance.CanUse)
                {
                    GameEvents.Instance.CallOnMineRocks(TreeDestroyRocksRecipe.Tool.Hand.ToString());
                    GameEvents.Instance.CallOnMineRocksType(getResources().ToString());
                }
                else
                {
                    GameEvents.Instance.CallOnMineRocks(TreeDestroyRocksRecipe.Tool.Rover.ToString());
                    GameEvents.Instance.CallOnMineRocksType(getResources().ToString());
                }
                if (damageType == EntityEventHandler.DamageType.Explosion)
                {
                    var mineable = GetComponent<UltimateSurvival.MineableObject>();
                    if (mineable.m_Loot.Length != 0)
                    {
                        // A piece without fragment names drops loot with Spown(1, 1), and a piece
                        // with fragments uses Spown(2, 4).
                        if (SpawnRockName.Count == 0)
                        {
                            mineable.Spown(1, 1);
                        }
                        else
                        {
                            mineable.Spown(2, 4);
                        }
                    }
                    if(rockDamager != null)
                    {
                        rockDamager.OnExplosionAppliedToRock();
                    }
                }
                // Pieces set up only by Start, with no params, simply die and hide.
                if (RDParams == null)//rockStatus component
                {
                    _canDead = false;
                    StartCoroutine(rockStatsTouch());
                }
                else if (RDParams is RockDestroyer3Params)
                {
                    //Spown new rock
                    _canDead = false;
                    StartCoroutine(rockStatsTouch());
                    // SpownNewRock runs its whole loop before its first yield, so the fragments
                    // exist before this piece hides two physics steps later.
                    StartCoroutine(SpownNewRock(damageType, expRadius, expPosition));
                }
                else if (RDParams is RockDestroyer1Params)
                {
                    //destroy rock to pebbles
                    Dead(damageType, expRadius, expPosition, damage: -HP);
                    _canDead = false;
                    StartCoroutine(rockStatsTouch());
                }
                else
                {
                    _canDead = false;
                    StartCoroutine(rockStatsTouch());
                }

            }
        }
    }

    IEnumerator rockStatsTouch()
    {
        // The dead layer is set at once, and hiding waits two physics steps.
        gameObject.layer = DEAD_ROCK_LAYER;
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        // Cancels a delayed physics release still pending from initRD3Sub.
        CancelInvoke("EnablePhisics");
        CancelInvoke("EnablePhisicsExp");

        if (transform.GetComponent<RockParticleSpawner>() != null)
            transform.GetComponent<RockParticleSpawner>().SpawnParticles();

        //destroy object
        gameObject.SetActive(false);
    }

    IEnumerator SpownNewRock(DamageType damageType, float expRadius, Vector3 expPosition)
    {
        for (int i = 0; i < SpawnRockName.Count; i++)
        {


            // Each fragment is instantiated under this rock, so its pose can be copied in local
            // space from the child with the same name; a later match overwrites an earlier one.
            GameObject rockElement = Instantiate(RockHolder.instance.GetRockElement(RDParams.getRockName(), SpawnRockName[i]), transform);
            
            for(int j = 0; j < transform.childCount; j++)
            {
                if(transform.GetChild(j).name == SpawnRockName[i])
                {
                    rockElement.transform.localPosition = transform.GetChild(j).localPosition;
                    rockElement.transform.localEulerAngles = transform.GetChild(j).localEulerAngles;
                }
            }

            RockStats rockTest = rockElement.AddComponent<RockStats>();
            // The fragment gets the same params and hit info, so it reads its own fragments from
            // the holder and can break again.
            rockTest.init(RDParams as RockDestroyer3Params, damageType, expRadius, expPosition);
            
            // Non-explosion fragments wait kinematic with no collider until the delayed
            // EnablePhisics from their init releases them.
            if (damageType != DamageType.Explosion)
            {
                rockElement.GetComponent<Rigidbody>().isKinematic = true;
                rockElement.GetComponent<MeshCollider>().enabled = false;
            }

            rockElement.transform.parent = null;
            rockElement.SetActive(true);

            // Overflow is split over all fragments: HP -60 with 3 names gives 20 each.
            if (HP < 0)
            {
                rockTest.applyDamage(-HP / SpawnRockName.Count, damageType, null, expRadius, expPosition);
            }

            GameObject temp = new GameObject();
            temp.AddComponent<SphereCollider>();

            temp.transform.parent = rockElement.transform;
            temp.layer = COLLIDER_HELPER_LAYER;
            temp.transform.localPosition = Vector3.zero;

            // Spawned rocks use the layer that the freeze raycast treats as rock.
            rockElement.layer = SPAWNED_ROCK_LAYER;
        }
        

        yield return null;
    }

    public string GetTranslationName()
    {
        // Built from translateKey, which SetupTranslation keeps at Unknown until the rock is
        // scanned, followed by the lowercase word for ore.
        return Language.Get(translateKey) + " " + Language.Get(KeyTranslation.Ore).ToLower();
    }

    public void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        // A rock destroyer on the same object handles the explosion itself; otherwise the nearest
        // rigidbody on this object or a parent is pushed, and damage is applied.
        BaseRockDestroyer bRock = GetComponent<BaseRockDestroyer>();
        if (bRock != null)
        {
            bRock.OnExplosion(exp, hit);
        }
        else
        {
            Rigidbody rbFound = GetComponentInParent<Rigidbody>();
            if (rbFound != null)
            {
                enablePhysics();

                if (exp.byAngle)
                {
                    // The flattened direction from the blast to the rock is measured against the
                    // blast's forward around the up axis to choose a sector.
                    Vector3 vExpPos = transform.position - exp.transform.position;
                    vExpPos = new Vector3(vExpPos.x, 0, vExpPos.z);
                    Vector3 fwExp = exp.transform.forward;
                    float angle = Vector3.SignedAngle(vExpPos, fwExp, Vector3.up);
                    foreach (ExplosionEffect.MinMax mm in exp.explosionMinMax)
                    {
                        if (angle <= mm.max && angle >= mm.min)
                        {
                            rbFound.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                            break;
                        }
                    }
                    // An implosion sector pushes from a point mirrored past the rock, so the force
                    // points back toward the blast; one rock can match both lists.
                    foreach (ExplosionEffect.MinMax mm in exp.implosionMinMax)
                    {
                        if (angle <= mm.max && angle >= mm.min)
                        {
                            Vector3 implosionPosition = exp.transform.position + 2 * (rbFound.transform.position - exp.transform.position);
                            rbFound.AddExplosionForce(exp.radius * 600 * exp.forceModifier, implosionPosition, exp.radius);
                            break;
                        }
                    }
                }
                else
                {
                    // Without sectors, the whole blast either pulls in or pushes out.
                    if (exp.implode)
                    {
                        Vector3 implosionPosition = exp.transform.position + 2 * (rbFound.transform.position - exp.transform.position);
                        rbFound.AddExplosionForce(exp.radius * 600 * exp.forceModifier, implosionPosition, exp.radius);
                    }
                    else
                    {
                        rbFound.AddExplosionForce(exp.radius * 600 * exp.forceModifier, exp.transform.position, exp.radius);
                    }
                }

            }
            // Damage is applied even when no rigidbody was found.
            float dist = Vector3.Distance(exp.transform.position, transform.position);
            if (dist < exp.radius)
            {
                // Damage falls linearly to zero at the edge and scales with the radius: radius 4
                // at distance 1 gives 0.75 × 4 × 360 = 1080.
                float dmg = (1 - dist / exp.radius) * exp.radius;
                applyDamage(dmg * 360, DamageType.Explosion, exp.ExplosionInstantatior, exp.radius, exp.transform.position);
            }
        }
    }

    public RockResources getResources()
    {
        // Params take priority over the field set in the inspector or by Init.
        if(RDParams != null)
        {
            return RDParams.getResources();
        }
        return rockResources;
    }

    void Start()
    {
        startingPosition = StandardCords.GetCordsPosition(transform.position);

        if (GameControllerSecond.Instance != null)
        {
            WasScanned = GameControllerSecond.Instance.EnvironmentDataSaveHelper.Exists(this, saveIdentifier: wasScannedSaveIdentifier);
        }
        // Rocks without params compute HP here from their own rBHPDivider; RDF is still unassigned
        // on this line, so maxHP returns the new MaxHP.
        if(RigidbodyDynamicCaching != null && RDParams == null)
        {
            MaxHP = (int)(RigidbodyDynamicCaching.mass*rBHPDivider + 500);
            HP = maxHP;
        }
        RDF = GetComponent<RockDestroyerFinal>();
        if (RDF != null)
        {
            translateKey = RDF.resources.GetKeyTranslationByRockResource();
        }
        else
        {
            translateKey = getResources().GetKeyTranslationByRockResource();
        }
        // SetupTranslation runs last and overwrites translateKey based on the scan state and
        // rockResources.
        SetupTranslation();
    }

    /// <summary>
    /// Copies the final destroyer's resources into rockResources, which SetupTranslation reads, and
    /// starts the freeze checks.
    /// </summary>
    public void Init(RockDestroyerFinal RDF) {
        this.rockResources = RDF.resources;

        translateKey = RDF.resources.GetKeyTranslationByRockResource();
        startFreezeCoroutine();
    }

    public string GetSaveIdentifier()
    {
        // Falls back to the current coordinates when Start has not run yet, and to an empty string
        // when no save string is produced.
        return (startingPosition ?? StandardCords.GetCordsPosition(transform.position)).GetSaveString() ?? "";
    }

    /// <summary>
    /// Saves the scan so Start restores it in a later session, then switches the displayed name.
    /// </summary>
    public void OnScanned()
    {
        WasScanned = true;
        if (GameControllerSecond.Instance != null)
        {
            GameControllerSecond.Instance.EnvironmentDataSaveHelper.SaveFact(this, saveIdentifier: wasScannedSaveIdentifier);
        }
        SetupTranslation();
    }

    public void SetupTranslation()
    {
        if (!WasScanned)
        {
            translateKey = KeyTranslation.Unknown;
        }
        else
        {
            // Reads rockResources rather than getResources, so params resources do not affect the
            // scanned name.
            translateKey = rockResources.GetKeyTranslationByRockResource();
        }
    }

    #region RockDestroyerParams Classes
    /// <summary>
    /// Copy of a destroyer's setup data, which fragments pass on through their copy constructors.
    /// </summary>
    public abstract class RockDestroyerParams
    {
        public float rBHPDivider = 0.3f;

        protected RockResources resources;

        public abstract LootItem[] getLoot();
        public abstract string getRockName();
        public abstract float getLocalScaleX();

        public RockResources getResources()
        {
            return resources;
        }
    }

    /// <summary>
    /// Neither constructor sets rBHPDivider, so it keeps the 0.3 default.
    /// </summary>
    public class RockDestroyer1Params : RockDestroyerParams
    {
        protected LootItem[] m_Loot;

        protected float localScaleX;

        public RockDestroyer1Params(RockDestroyer RD1)
        {
            m_Loot = RD1.m_Loot;
            resources = RD1.resources;
            localScaleX = RD1.transform.localScale.x;
        }

        public RockDestroyer1Params(RockDestroyer1Params RD1)
        {
            m_Loot = RD1.m_Loot;
            resources = RD1.resources;
            localScaleX = RD1.localScaleX;
        }

        public override LootItem[] getLoot()
        {
            return m_Loot;
        }

        public override string getRockName()
        {
            throw new NotImplementedException();
        }

        public override float getLocalScaleX()
        {
            return localScaleX;
        }
    }

    /// <summary>
    /// Carries only the resources.
    /// </summary>
    public class RockDestroyer2Params : RockDestroyerParams
    {
        public RockDestroyer2Params(RockDestroyer2 RD2)
        {
            resources = RD2.resources;
        }

        public RockDestroyer2Params(RockDestroyer2Params RD2)
        {
            resources = RD2.resources;
        }

        public override float getLocalScaleX()
        {
            throw new NotImplementedException();
        }

        public override LootItem[] getLoot()
        {
            throw new NotImplementedException();
        }

        public override string getRockName()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Also carries the divider, so each generation of fragments uses the source's mass-to-HP
    /// factor.
    /// </summary>
    public class RockDestroyer3Params : RockDestroyerParams
    {
        protected string rockName;
        protected LootItem[] m_Loot;

        public RockDestroyer3Params(RockDestroyer3 RD3)
        {
            rockName = RD3.rockName;
            m_Loot = RD3.m_Loot;
            resources = RD3.resources;
            rBHPDivider = RD3.rBHPDivider;
        }

        public RockDestroyer3Params(RockDestroyer3Params RD3)
        {
            rockName = RD3.rockName;
            m_Loot = RD3.m_Loot;
            resources = RD3.resources;
            rBHPDivider = RD3.rBHPDivider;
        }

        public override LootItem[] getLoot()
        {
            return m_Loot;
        }

        public override string getRockName()
        {
            return rockName;
        }

        public override float getLocalScaleX()
        {
            throw new NotImplementedException();
        }
    }
    #endregion
}
