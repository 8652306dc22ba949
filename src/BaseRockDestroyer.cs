/*
 * Models a rock stage that breaks into its next-stage prefab and carries its ore type and scan
 * state across that split and across save sessions. Start records the grid cell used as the save
 * key, loads or rolls the ore, and, if a saved fact says the stage was already broken, spawns the
 * next stage straight away. Every damage entry point here, including explosions queued by
 * OnExplosion, ends in ApplyBaseDMG. That method spawns the next stage once, saves facts and hands
 * its own removal to the co-op rock manager when one exists.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Languages;
using Evlemex.OccupyMars.MarsCoop;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Random = UnityEngine.Random;

public class BaseRockDestroyer : InteractableObject, IExplosionEffect, IIdentifyable
{
    [SerializeField]
    protected float explosionBaseDamage = 8000f;

    /// <summary>
    /// When set, a rock with no saved ore keeps the resources value assigned in the inspector
    /// instead of rolling one in Start.
    /// </summary>
    [SerializeField]
    protected bool definiteResources = false;
    [SerializeField]
    protected bool notDestroyToPickables = false;

    /// <summary>
    /// When set, RandResources leaves resources untouched, and the spawned next stage keeps its own
    /// resources and notDestroyToPickables rather than inheriting these.
    /// </summary>
    [SerializeField]
    protected bool useSelectedResources = false;

    public RockResources resources;
    [SerializeField]
    private bool useSave = true;

    public LootItem[] m_Loot;

    public GameObject NextLevelRock;
    public GameObject NextLevelRockCoop;
    [SerializeField]
    public RockType rockType;
    public float maxHP;
    public float HP;

    private GameObject newRock;

    /// <summary>
    /// Grid cell captured in Start; it is null before then, and GetSaveIdentifier and the co-op
    /// callbacks fall back to the live position.
    /// </summary>
    protected StandardCords.Cords? startingPosition;

    /// <summary>
    /// Guards ApplyBaseDMG so the next stage is instantiated at most once, even if damage keeps
    /// arriving before this object is gone.
    /// </summary>
    private bool spawned;
    [SerializeField] 
    protected bool isRed;
    /// <summary>
    /// Set once removal has been handed to the co-op rock manager; later ApplyBaseDMG calls return
    /// at once while this object still exists.
    /// </summary>
    protected bool setToDestroy;
    private bool spawnedOnServer;
    public bool WasScanned { get; protected set; }
    public bool ResourcesWereSaved { get; protected set; }

    public bool UseSave
    {
        get { return useSave; }
        set { useSave = value; }
    }

    public StandardCords.Cords? StartingPosition => startingPosition;

    /// <summary>
    /// Save keys; subclasses can override them so each stage type stores its facts under its own
    /// names.
    /// </summary>
    protected virtual string ChangeIntoNextLevelRockSaveIdentifier => "RockFinal";
    protected virtual string ResourcesSaveIdentifier => "BaseRockResources";
    protected virtual string WasScannedSaveIdentifier => "BaseRockWasScanned";

    protected KeyTranslation translateKey = KeyTranslation.Unknown;

    public RockDestroyerController ChildSpawnedRock { get; private set; }
    public bool NotDestroyToPickables { get => notDestroyToPickables; set => notDestroyToPickables = value; }

    public bool limitedRbVelocity = true;
    public bool SpawnedOnServer { get => spawnedOnServer; set => spawnedOnServer = value; }

    public event Action<GameObject> OnRockSpawned;
    public event Action<RockDamageData> OnRockDamaged;

    private void Start()
    {
        startingPosition = StandardCords.GetCordsPosition(transform.position, false);


        // Only a rock with a next stage loads anything; a final stage just records its cell.
        if (NextLevelRock != null)
        {
            // Without the game controller there is no save helper, so the rock skips loading,
            // rolling and restoring and keeps its inspector values.
            if (MonoSingleton<GameControllerSecond>.Instance == null)
            {
                return;
            }

            if (MarsCoopManager.CoopActive && NextLevelRock != null)
            {
                MarsCoopManager.Instance.RockManagerCoop.OnSpawnedRock(this);
            }

            // Ore comes from the save first; a roll happens only when nothing was saved and the
            // inspector value isn't marked definite.
            LoadResources(out var saveExists);

            if (!saveExists && !definiteResources)
            {
                RandResources();
            }

            // Recording that the ore came from the save stops SaveResourcesIfNotSaved from writing
            // it again.
            ResourcesWereSaved = saveExists;
            WasScanned = MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(this, WasScannedSaveIdentifier);

            SetupTranslation();

            // The saved fact means this stage was broken in an earlier session. The next stage is
            // spawned at once with the same scan state (and, unless useSelectedResources, the same ore
            // and pickable rule), and this one is removed.
            // WasDamagedBefore = true marks it as a restore rather than a new hit.
            if (MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(this, ChangeIntoNextLevelRockSaveIdentifier) && useSave)
            {
                newRock = Instantiate(NextLevelRock, transform.position, transform.rotation);
                newRock.transform.localScale = transform.localScale;
                var contr = newRock.GetComponent<RockDestroyerController>();
                ChildSpawnedRock = contr;
                if (!useSelectedResources)
                {
                    contr.notDestroyToPickables = notDestroyToPickables;
                    contr.resources = resources;
                }
                contr.WasScanned = this.WasScanned;
                contr.limitedRbVelocity = this.limitedRbVelocity;
                contr.Init(GetSaveIdentifier());

                RockDamageData damageData = new RockDamageData
                {
                    WasDamagedBefore = true
                };
                OnRockDamaged?.Invoke(damageData);
                
                if(MarsCoopManager.Instance.RockManagerCoop != null)
                    MarsCoopManager.Instance.RockManagerCoop.OnDestroyedRockSelf(this, 
                        startingPosition != null ? startingPosition.Value.position : transform.position);

                Destroy(gameObject);
            }
        }

    }

    /// <summary>
    /// Builds the key from the cell captured in Start rather than the current position, so a rock
    /// that later moves keeps the same key; the child stage receives this key through Init. Falls
    /// back to an empty string when the cell gives no save string.
    /// </summary>
    public virtual string GetSaveIdentifier()
    {
        return (startingPosition != null ? startingPosition.Value : StandardCords.GetCordsPosition(transform.position, false)).GetSaveString() ?? "";
    }

    private void LoadResources(out bool saveExists)
    {
        // The saved int is cast back to the enum, matching the (int) cast used when saving.
        if (MonoSingleton<GameControllerSecond>.Instance != null && MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Exists(this, ResourcesSaveIdentifier))
        {
            saveExists = true;
            this.resources =
                (RockResources)MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.Load<int>(this, ResourcesSaveIdentifier);
        }
        else
        {
            saveExists = false;
        }
    }

    private void RandResources()
    {
        if (!useSelectedResources)
        {
            // Random.Range with ints excludes the upper bound, so rand runs from 0 to 99 and each
            // band width is its percentage. Ordinary rock: None 70, Calcium 5, Iron 15, Aluminium
            // 10. Red rock: None 10 plus 1 at rand 99, Calcium 5, Iron 40, Aluminium 44; for
            // example, rand 60 gives Aluminium.
            var rand = Random.Range(0, 100);
            if (!isRed)
            {
                if (rand < 70)
                    resources = RockResources.None;
                else if (rand < 75)
                    resources = RockResources.Calcium;
                else if (rand < 90)
                    resources = RockResources.Iron;
                else
                    resources = RockResources.Aluminium;
            }
            else
            {
                if (rand < 10)
                    resources = RockResources.None;
                else if (rand < 15)
                    resources = RockResources.Calcium;
                else if (rand < 55)
                    resources = RockResources.Iron;
                else if (rand < 99)
                    resources = RockResources.Aluminium;
                else            
                    resources = RockResources.None;
            }
        }
    }

    public void SaveResourcesIfNotSaved()
    {
        // Writes the ore once per rock. It runs on both break and scan, so whichever comes first
        // fixes the rolled value in the save.
        if (!ResourcesWereSaved && UseSave && MonoSingleton<GameControllerSecond>.Instance != null)
        {
            MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.SaveValueFor(this, ResourcesSaveIdentifier, (int) resources);
            ResourcesWereSaved = true;
        }
    }

    public virtual void applyDamage(float _damage, EntityEventHandler.DamageType damageType, IRockDamager rockDamager, float expRadius = 0, Vector3 expPosition = default)
    {
        // The explosion notice goes to the damager only in single player and only when the
        // new-game-started tag is 1; damage is applied either way.
        if (damageType == EntityEventHandler.DamageType.Explosion
            && !MarsCoopManager.CoopActive && DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 1 && rockDamager != null)
        {
            rockDamager.OnExplosionAppliedToRock();
        }

        ApplyBaseDMG(_damage, damageType, rockDamager);
    }

    [ContextMenu("Apply damage to rock")]
    public void ApplyDmgToRock()
    {
        // Both this inspector action and MoveToNextStage pass maxHP as natural damage from the
        // player manager, which breaks the rock like any other hit.
        ApplyBaseDMG(maxHP, EntityEventHandler.DamageType.Natural, FPManager.Instance);
    }

    public virtual void MoveToNextStage() =>
        ApplyBaseDMG(maxHP, EntityEventHandler.DamageType.Natural, FPManager.Instance);

    /// <summary>
    /// The damage amount is not compared with HP here: any call that gets past setToDestroy on a
    /// rock with a next stage breaks it.
    /// </summary>
    protected virtual void ApplyBaseDMG(float _damage, EntityEventHandler.DamageType damageType, IRockDamager rockDamager)
    {
        if (setToDestroy)
            return;

        if (NextLevelRock != null)
        {        
            if (!spawned)
            {
                spawned = true;
                GameObject newRock = Instantiate(NextLevelRock, transform.position, transform.rotation);
                newRock.transform.localScale = transform.localScale;
                newRock.transform.rotation = transform.rotation;
                var contr = newRock.GetComponent<RockDestroyerController>();
                ChildSpawnedRock = contr;
                // The child takes the same save setting, so its own ore saving and restore follow
                // this rock's rule.
                contr.useSave = useSave;

                if (!useSelectedResources)
                {
                    contr.notDestroyToPickables = notDestroyToPickables;
                    contr.resources = resources;
                }

                contr.WasScanned = this.WasScanned;
                contr.limitedRbVelocity = this.limitedRbVelocity;
                contr.Init(GetSaveIdentifier());

                // Explosions gathered by OnExplosion are handed to the new stage, and then the
                // queue is emptied.
                if (damageType == EntityEventHandler.DamageType.Explosion)
                {
                    contr.HandleExplosionsOnRockBreak(explosionsToHandle);
                    explosionsToHandle.Clear();
                }

                if (MonoSingleton<GameControllerSecond>.Instance != null)
                { 
                    // This fact makes Start restore the next stage on the next load, with the ore saved here.
                    SaveResourcesIfNotSaved();
                    MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.SaveFact(this, ChangeIntoNextLevelRockSaveIdentifier);
                }

                OnRockSpawned?.Invoke(newRock);

                RockDamageData damageData = new RockDamageData
                {
                    WasDamagedBefore = false
                };
                OnRockDamaged?.Invoke(damageData);

                // In co-op with a co-op prefab, the co-op manager is asked to spawn the shared
                // stage, with the ore sent as an int. The local copy made above is destroyed after
                // the events have already received it.
                if (MarsCoopManager.CoopActive && NextLevelRockCoop != null)
                {
                    MarsCoopManager.Instance.RockManagerCoop.RequestRockSpawnClient(rockType, transform.position,
                        transform.rotation,
                        transform.localScale, (int) resources);
                    Destroy(newRock);
                }
            }

            // The damager is told about every hit that reaches this point, not only the first one.
            if (rockDamager != null)
            {
                rockDamager.OnDamageAppliedToRock(damageType);
            }

            // With a co-op rock manager, removal is left to it and setToDestroy blocks further
            // hits meanwhile; otherwise the object destroys itself.
            if (MarsCoopManager.Instance.RockManagerCoop != null)
            {
                setToDestroy = true;
                MarsCoopManager.Instance.RockManagerCoop.OnDestroyedRockSelf(this, 
                    startingPosition != null ? startingPosition.Value.position : transform.position);
            }
            else
            {
                Destroy(gameObject);
            }
        } 
    }

    public string GetTranslationName()
    {
        // Language index 3 keeps the ore word's casing; every other language lowercases it after
        // the resource name.
        if (Language.Instance.LocalIndex == 3)
        {
            return $"{Language.Get(translateKey)} {Language.Get(KeyTranslation.Ore)}";
        }
        return $"{Language.Get(translateKey)} {Language.Get(KeyTranslation.Ore).ToLower()}";
    }

    public void SetupTranslation()
    {
        // Until the rock is scanned, the key stays Unknown, so GetTranslationName reports that
        // instead of the ore.
        if (!WasScanned)
        {
            translateKey = KeyTranslation.Unknown;
            return;
        }

        translateKey = resources.GetKeyTranslationByRockResource();
    }

    /// <summary>
    /// Explosions that hit this rock, kept until the next stage is spawned.
    /// </summary>
    Queue<ExplosionEffectParams> explosionsToHandle = new Queue<ExplosionEffectParams>();
    public virtual void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        // Distance is measured to the nearest point of the collider's bounds, so a large rock is
        // hit if any part of its box lies within the radius.
        var distFromCenterOfRock = (exp.transform.position -
                                    hit.ClosestPointOnBounds(exp.transform.position)).magnitude;
        if (distFromCenterOfRock < exp.radius)
        {
            // Damage falls linearly from full at the bounds to zero at the radius. Example: radius
            // 10, distance 4 and forceModifier 1 give a multiplier of 0.6, so damage is 1 × 8000 ×
            // 0.6 = 4800.
            var forceMultiplier =
                (exp.radius - distFromCenterOfRock) / exp.radius;
            var allExplosionDamage = exp.forceModifier * explosionBaseDamage * forceMultiplier;

            // Enqueued before applyDamage, so the explosion that breaks the rock is in the queue
            // handed to the next stage.
            explosionsToHandle.Enqueue(new ExplosionEffectParams(allExplosionDamage, exp));
            applyDamage(allExplosionDamage, EntityEventHandler.DamageType.Explosion, exp.ExplosionInstantatior,
                exp.radius, exp.transform.position);
        }
    }

    public class ExplosionEffectParams
    {
        public readonly float damage;
        public readonly ExplosionEffect effect;

        public ExplosionEffectParams(float damage, ExplosionEffect explosion)
        {
            this.damage = damage;
            // A null explosion is rejected at once because Position and Radius read from it on
            // every access.
            this.effect = explosion ?? throw new ArgumentNullException(nameof(explosion));
        }

        /// <summary>
        /// Read live, so they follow the effect if it moves after the hit.
        /// </summary>
        public Vector3 Position => effect.transform.position;
        public float Radius => effect.radius;
    }

    internal virtual void OnScanned()
    {
        // Scanning saves the ore so the revealed type survives reloads; the saved fact then
        // restores WasScanned in Start.
        WasScanned = true;
        SaveResourcesIfNotSaved();

        if (MonoSingleton<GameControllerSecond>.Instance != null)
        {
            MonoSingleton<GameControllerSecond>.Instance.EnvironmentDataSaveHelper.SaveFact(this, WasScannedSaveIdentifier);
        }

        SetupTranslation();
    }

    internal virtual void SaveAsDestroyed()
    {
    }

    public struct RockDamageData
    {
        public bool WasDamagedBefore;
    }
}
