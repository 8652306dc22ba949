/*
 * Handles one piece of a larger rock: it holds links to neighbouring pieces, tracks HP and mined
 * or detached state in saves, and reacts to damage, explosions and scanning. Damage has two
 * stages. The first time HP runs out the piece is "mined": neighbours are told, unlinked groups
 * are split through the controller, and the piece gets its own rigidbody. After that, running out
 * again destroys it or turns it into pickables. In coop, damage and destruction go through the
 * coop rock managers with IndexOfParent as the piece's address. Resource, loot and ore colour
 * setup is delayed one frame after Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.RockCollectibles;
using Evlemex.OccupyMars.Signal.Conditions;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class RockDestroyerFinal : BaseRockDestroyer
{
    /// <summary>
    /// Links to adjacent pieces. They are meant to point both ways (ConnectNeighbours adds missing
    /// reverse links). Mining removes links, and DetachFromRock clears them all.
    /// </summary>
    [SerializeField]
    public List<RockDestroyerFinal> neighbors = new List<RockDestroyerFinal>();
    /// <summary>
    /// Distance-to-radius ratio below which an explosion mines the piece. With radius 8 and a hit
    /// point 3 away, 0.375 is under 0.5.
    /// </summary>
    [SerializeField]
    private float splittingFromRockOnExplosionDistanceTreshold01 = 0.5f;
    [SerializeField]
    private float forceOnExplosion = 100000;
    /// <summary>
    /// Speed at which a detached piece moves straight away from the controller's centre.
    /// </summary>
    [SerializeField]
    private float detachVelocity = 2;
    [SerializeField]
    public bool initDropResources = true;
    /// <summary>
    /// Set once by OnMined. After that, damage goes through the destroy branch of ApplyBaseDMG.
    /// </summary>
    [SerializeField]
    public bool mined = false;

    /// <summary>
    /// Stays -1 until the controller's PrepareChildren sets it. It is part of the save identifier
    /// and the network index.
    /// </summary>
    public int IndexOfParent { get; set; } = -1;
    public RockDestroyerController controller;
    public RockStats rockStats;
    public MineableObject mineableObject;
    /// <summary>
    /// Set only by DetachFromRock. HandleSplittingOnExplosion treats a non-null value as a loose
    /// piece. Bodies added by the controller are not stored here.
    /// </summary>
    protected Rigidbody rigidbody;
    protected GameObject partParent;

    #region Saving

    public bool WasScanned
    {
        get => base.WasScanned;
        set => base.WasScanned = value;
    }
        
    protected string MinedSaveIdentifier => "RockFinalPart";
        
    /// <summary>
    /// Ore colours chosen per resource in SetMaterialOreParameters.
    /// </summary>
    private static Color colorAluminium = new Color(183f / 255f, 183f / 255f, 183f / 255f);
    private static Color colorCalcium = new Color(255f / 255f, 218f / 255f, 177f / 255f);
    private static Color colorIron = new Color(192f / 255f, 85f / 255f, 55f / 255f);
    private static Color colorUranium = new Color(93f / 255f, 255f / 255f, 111f / 255f);
    private static Color colorBase = new Color(1f, 116f / 255f, 0f);

    /// <summary>
    /// Outlined and enabled once the piece is mined, and given the piece's rigidbody at the end of
    /// OnMined.
    /// </summary>
    private PickableRock rock;

    private void Awake()
    {
        if (rockStats == null)
        {
            rockStats = GetComponent<RockStats>();
        }

        if (mineableObject == null)
        {
            mineableObject = GetComponent<MineableObject>();
        }

        if (TryGetComponent(out PickableRock rock))
        {
            Debug.Log(rock);
            this.rock = rock;
        }
    }

    /// <summary>
    /// The starting position is recorded before saves are read, because the coop destroy report in
    /// HandleLoadingSaveOnStart uses it.
    /// </summary>
    private void Start()
    {
        startingPosition = StandardCords.GetCordsPosition(this.transform.position, false);
        HandleLoadingSaveOnStart();
        if(MonoSingleton<GameControllerSecond>.Instance != null)
            WasScanned = MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(this, WasScannedSaveIdentifier);
        
        SetupTranslation();
    }

    /// <summary>
    /// For index 3 the tag is "RockFinalPart", then "3" plus the base identifier, then "_Detached".
    /// </summary>
    protected string GetDetachedSaveTag()
    {
        return MinedSaveIdentifier + GetSaveIdentifier() + "_Detached";
    }
    
    /// <summary>
    /// The index prefix gives each piece of the same rock a separate save key.
    /// </summary>
    public override string GetSaveIdentifier()
    {
        return $"{IndexOfParent}{base.GetSaveIdentifier()}";
    }

    protected virtual void HandleLoadingSaveOnStart()
    {
        if (MonoSingleton<GameControllerSecond>.Instance == null)
        {
            return;
        }
        
        // A saved detached state restores the piece as mined and loose.
        if (MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(GetDetachedSaveTag()))
        {
            OnMined(EntityEventHandler.DamageType.Natural);
        }
        
        // A saved destroyed state mines the piece, reports it to coop if active, and removes its
        // GameObject.
        if (MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(this, MinedSaveIdentifier))
        {
            OnMined(EntityEventHandler.DamageType.Natural);

            if (MarsCoopManager.CoopActive)
            {
                MarsCoopManager.Instance.RockManagerCoop.OnDestroyedRockSelf(this, startingPosition != null ? ((StandardCords.Cords)startingPosition).position : this.transform.position);
            }

            Destroy(gameObject);
        }
    }

    #endregion

    private int ActiveNeighbors => neighbors.Count;

    public GameObject PartParent
    {
        get { return partParent; }
        set { partParent = value; }
    }

    /// <summary>
    /// Scan state is applied at once, while resource and loot setup waits one frame in
    /// InitResources.
    /// </summary>
    public void Init(bool wasScanned)
    {
        if (wasScanned)
        {
            OnScanned();
        }

        // we make it a little bit sooner
        StartCoroutine(InitResources());
        SetupTranslation();
    }

    /// <summary>
    /// Waits one frame before RockStats, loot and ore colour read this piece's data.
    /// </summary>
    private IEnumerator InitResources()
    {
        yield return null;
        
        rockStats.Init(this);

        if (mineableObject != null && initDropResources)
        {
            mineableObject.InitLootFromRDF(this);
        }

        SetMaterialOreParameters();
    }

    /// <summary>
    /// Deals maxHP damage, so an unmined piece becomes mined and an already mined piece goes
    /// through the destroy branch.
    /// </summary>
    public override void MoveToNextStage()
    {
        ApplyBaseDMG(maxHP, EntityEventHandler.DamageType.Natural, FPManager.Instance);
    }

    public virtual void OnMined(EntityEventHandler.DamageType damageType, IRockDamager rockDamager = null)
    {
        if (mined)
        {
            return;
        }

        if (rockDamager != null)
        {
            rockDamager.OnRockMined(this, damageType);
        }

        if(rock != null)
        {
            rock.AddOutline();
            rock.enabled = true;
        }

        // Marked before neighbours are told, so a neighbour whose own OnMined runs in that cascade
        // skips this piece instead of recursing back into it.
        mined = true;
        // HP is reset here, and ApplyBaseDMG subtracts the hit afterwards. With maxHP 100 and a 40
        // hit, HP ends at 60.
        this.HP = maxHP;
        if (neighbors.Contains(this))
        {
            neighbors.Remove(this);
        }

        // A little bit unnecessary, but just to make sure
        neighbors.RemoveAll(rock => rock == null);

        // inform neighbors
        for (int i = 0; i < neighbors.Count; i++)
        {
            var item = neighbors[i];
            if (!item.mined)
            {
                item.OnNearbornMined(this, damageType, rockDamager);
            }
        }

        // first detach (a piece mined by losing its last link has no neighbour to split off)
        if (!controller.WasAnySplit && neighbors.Count > 0)
        {
            controller.SplitRock(neighbors[0], neighbors[0]);
        }

        //check if any should be detached form the rest of rock
        foreach (var neigb in neighbors)
        {
            foreach (var neigb2 in neighbors)
            {
                if (neigb != neigb2)
                {
                    if (neigb2.transform.parent == neigb.transform.parent // One in last split
                        && neigb.transform.parent != null // Its not rock Part
                        && !controller.AreConnected(neigb, neigb2) // There is no another connection
                        )
                    {
                        controller.SplitRock(neigb, neigb2);
                    }
                }
            }
        }

        // With saving on, the detached tag is written first, so a reload restores the piece as
        // mined.
        if (controller.UseSave)
        {
            SaveAndDetachFromRockPart();
        }
        else
        {
            DetachFromRock();
        }

        if (controller != null)
        {
            controller.OnSmallRockMined(this);
        }

        if(rock != null)
        {
            rock.rigid = this.GetComponent<Rigidbody>();
        }
    }

    /// <summary>
    /// Explosions hitting a new game outside coop are reported to the damager. On a server-spawned
    /// rock with HP left, damage is sent to the server by controller object, index and the local
    /// player's netId. Otherwise it is applied locally.
    /// </summary>
    public override void applyDamage(float _damage, EntityEventHandler.DamageType damageType, IRockDamager rockDamager, float expRadius = 0, Vector3 expPosition = default)
    {
        if (damageType == EntityEventHandler.DamageType.Explosion
            && !MarsCoopManager.CoopActive
            && DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 1
            && rockDamager != null)
        {
            rockDamager.OnExplosionAppliedToRock();
        }
        
        if (SpawnedOnServer && HP > 0 && this.gameObject != null)
        {
            MarsCoopManager.Instance.RockManagerCoop.ApplyDmgToRockChildCMD(controller.gameObject,
                IndexOfParent, _damage, (int) damageType, MarsCoopManager.Instance.LocalPlayer.NetworkPlayer.netId);
        }
        else ApplyBaseDMG(_damage, damageType, rockDamager);
    }

    /// <summary>
    /// The first time HP would reach zero, the piece is mined. After that, reaching zero destroys
    /// it. For example, a mined piece with HP 20 hit for 25 drops loot, spawns particles and is
    /// hidden or reported.
    /// </summary>
    protected override void ApplyBaseDMG(float _damage, EntityEventHandler.DamageType damageType, IRockDamager rockDamager)
    {
        if (!mined)
        {
            if (HP - _damage <= 0)
            {
                OnMined(damageType, rockDamager);
            }
        }
        else
        {
            if (HP - _damage <= 0)
            {
                // Returns before HP is reduced, so such a piece keeps its HP.
                if (notDestroyToPickables)
                    return;

                if (rockDamager != null)
                {
                    rockDamager.OnRockMined(this, damageType);
                }

                GetComponent<MineableObject>()?.Spown(2, 1);
                SpawnParticles();
                if (controller.UseSave)
                    SaveAsDestroyed();

                // A coop client with a non-server rock reports the loss, single player hides the
                // piece and checks the rock, and any other case, such as batch mode or a
                // server-spawned rock, has the server disable the piece.
                if (MarsCoopManager.CoopActive && MarsCoopManager.Instance.RockManagerCoop != null && !controller.SpawnedOnServer)
                {
                    MarsCoopManager.Instance.RockManagerCoop.OnDestroyedRockSelf(this, startingPosition != null ? ((StandardCords.Cords)startingPosition).position : this.transform.position);
                }
                else if (Application.isBatchMode == false && !MarsCoopManager.CoopActive)
                {
                    gameObject.SetActive(false);
                    controller.CheckSmallRocksActivity();
                }
                else
                {
                    MarsCoopServerManager.Instance.RockManagerCoop.DisableRockChild(controller.gameObject, IndexOfParent);
                    gameObject.SetActive(false);
                    controller.CheckSmallRocksActivity();
                }
            }
        }

        // Applied in both stages, after any mining, so a freshly mined piece keeps maxHP minus
        // this hit.
        HP -= _damage;
    }

    private void SpawnParticles()
    {
        if (Application.isBatchMode)
        {
            return;
        }

        if (transform.GetComponent<RockParticleSpawner>() != null )
        {
            transform.GetComponent<RockParticleSpawner>().SpawnParticles();
        }
    }

    /// <summary>
    /// Drops the link to the mined neighbour and mines this piece too once it has no links left.
    /// </summary>
    public void OnNearbornMined(RockDestroyerFinal neighbor, EntityEventHandler.DamageType damageType, IRockDamager damager)
    {
        neighbors.Remove(neighbor);

        if (ActiveNeighbors <= 0)
        {
            OnMined(damageType, damager);
        }
    }

    /// <summary>
    /// When splitting rock parts, please do not use this method directly unless for tests!
    /// </summary>
    public virtual void SaveAndDetachFromRockPart()
    {
        // Any exception is logged and swallowed, so a failure here can leave the piece attached.
        try
        {
            if (MonoSingleton<GameControllerSecond>.Instance != null
                && !MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(GetDetachedSaveTag()))
            {
                // I'am not sure, is this necessary
                MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Save(GetDetachedSaveTag(), true);
            }

            DetachFromRock();
        }
        catch (Exception e)
        {
            Debug.LogError($"Something went wrong with splitting rocks! Check below for exception details\n{e}");
        }
    }

    /// <summary>
    /// When splitting rock parts, please do not use this method directly unless for tests!
    /// </summary>
    public void DetachFromRock()
    {
        // Links are cleared and the piece is moved under the controller before the batch-mode
        // return, so a headless server still updates the graph but makes no physics.
        neighbors.Clear();

        // Moved up to avoid an error
        if (controller != null && transform.parent != controller.transform)
        {
            transform.parent = controller.transform;
        }

        if (Application.isBatchMode)
        {
            return;
        }

        if (rigidbody == null)
        {
            rigidbody = gameObject.AddComponent<Rigidbody>();
        }

        // Body setup: heavy, never sleeping, optionally speed-limited, and pushed outward. A piece
        // at (3,0,4) from a controller at the origin, with detachVelocity 2, moves at (1.2,0,1.6).
        rigidbody.mass = 10000f;
        rigidbody.drag = 1;
        if (controller.limitedRbVelocity)
        {
            rigidbody.maxDepenetrationVelocity = 1f;
            rigidbody.maxAngularVelocity = 15f;
        }
        
        rigidbody.sleepThreshold = 0;
        rigidbody.velocity = (Vector3.Normalize(transform.position - controller.transform.position)) * detachVelocity;

        if (rockStats == null)
        {
            rockStats = GetComponent<RockStats>();
        }

        rockStats.Init(this);
    }
    
    public override void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        base.OnExplosion(exp, hit);
        
        // The point on the collider bounds closest to the explosion is used as the hit point.
        var hitPoint = hit.ClosestPointOnBounds(exp.transform.position);
        this.HandleSplittingOnExplosion(exp, hitPoint);
    }

    /// <summary>
    /// Factor is hit distance over radius. Radius 10 and a hit 3 away gives 0.3, which is under
    /// 0.5, so a still-linked piece is mined. A piece with its own body is then made non-kinematic,
    /// pushed, and watched so it can freeze again.
    /// </summary>
    public void HandleSplittingOnExplosion(ExplosionEffect exp, Vector3 hitPoint)
    {
        var factor = (exp.transform.position - hitPoint).magnitude / exp.radius;
        if (neighbors.Count > 0 && (factor < splittingFromRockOnExplosionDistanceTreshold01))
        {
            OnMined(EntityEventHandler.DamageType.Explosion, exp.ExplosionInstantatior);
        }

        if (rigidbody != null) // split piece
        {
            rigidbody.isKinematic = false;
            exp.ApplyForceToRigidbody(rigidbody, forceOnExplosion);
            rockStats.startFreezeCoroutine();
        }
    }

    /// <summary>
    /// Saves resources and spreads the scan through the controller before saving this piece's
    /// scanned fact.
    /// </summary>
    internal override void OnScanned()
    {
        this.WasScanned = true;
        if (controller != null)
        {
            controller.SaveResourcesIfNotSaved();
            controller.OnRockScanned(this);
        }

        if (MonoSingleton<GameControllerSecond>.Instance != null)
            MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.SaveFact(this, WasScannedSaveIdentifier);
        
        SetupTranslation();
    }

    /// <summary>
    /// Editor helper that only adds missing reverse links and never removes any.
    /// </summary>
    [ContextMenu("Connect Neighbors")]
    public void ConnectNeighbours()
    {
        foreach (var item in neighbors)
        {
            if (!item.neighbors.Contains(this))
            {
                item.neighbors.Add(this);
                Debug.Log($"Neighbor {gameObject.name} was missing from {item.gameObject.name}. Fixed connection.");
            }
        }
    }

    /// <summary>
    /// This fact is what HandleLoadingSaveOnStart reads to destroy the piece on load.
    /// </summary>
    internal override void SaveAsDestroyed()
    {
        if (MonoSingleton<GameControllerSecond>.Instance != null)
            MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.SaveFact(this, MinedSaveIdentifier);
    }
    
    /// <summary>
    /// RPC will be sent by rigidbody damagers and refund money and xp for mining (if any)
    /// </summary>
    public void AwardForMining(int damageType)
    {
        // The int from the network is cast back to DamageType.
        FPManager.Instance.OnRockMined(this, (EntityEventHandler.DamageType) damageType);
    }
    
    /// <summary>
    /// Because all the rocks have the same material, we can set the particular color without a problem
    /// </summary>
    private void SetMaterialOreParameters()
    {
        // Resource values without a case keep their current colour.
        switch (resources)
        {
            case RockResources.Aluminium:
                SetColor(colorAluminium);
                return;
            case RockResources.Calcium:
                SetColor(colorCalcium);
                return;
            case RockResources.Iron:
                SetColor(colorIron);
                return;
            case RockResources.Uranium:
                SetColor(colorUranium);
                return;
            case RockResources.None:
                SetColor(colorBase);
                return;
        }
    }

    /// <summary>
    /// Set only the color of the ore if rock is ore
    /// </summary>
    private void SetColor(Color newColor)
    {
        // A property block changes this colour on each child MeshRenderer without creating
        // separate material copies.
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        props.SetColor("_OreColor", newColor);

        foreach (var item in GetComponentsInChildren<MeshRenderer>())
        {
            item.SetPropertyBlock(props);
        }
    }
}
