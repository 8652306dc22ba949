/*
 * Turns a world object into a grindable source of loot. Repeated RemoveComponent calls wear down a
 * durability value and release generated items into the inventory at fixed durability steps. As
 * parts come off, the model is shrunk and moved through its stages, and at the end it is destroyed
 * with a dust effect. Start builds the component list and totals from m_ResourceInfo and loads
 * saved state. The first accepted RemoveComponent call runs GenerateLoot, which fixes durability,
 * the item list and the step per item for all later calls. State is saved through ES2 under a
 * position-based key, or through PickableItemsManager for dynamic sources, whose Rigidbody
 * explosions push and a coroutine later freezes.
 */
using Cloud.Utils;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections;
using System.Collections.Generic;
using TNRD;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

public class ResourcesSourcue : MonoBehaviour, IExplosionEffect
{
    [field: SerializeField]
    public bool IsDistractable { get; set; } = true;

    private bool isDynamic;

    public BuldingStages m_ResourceInfo;

    /// <summary>
    /// Minimum number of seconds between repeated full-inventory notifications.
    /// </summary>
    [SerializeField] private float stepToAlert = 5;
    [SerializeField] private bool useSave = true;

    /// <summary>
    /// Cleared by the first accepted RemoveComponent call, which is the call that generates loot.
    /// </summary>
    private bool firstremove = true;

    [SerializeField] private bool isScalable;

    [SerializeField]
    List<ItemData> GeneratedItems = new List<ItemData>();
    /// <summary>
    /// A value of 100 marks that no loot count has been generated or loaded yet. GenerateLoot
    /// replaces it with the item count, and Load replaces it with saved data.
    /// </summary>
    public int generatedparts = 100;
    public float progresbar = 100;

    [SerializeField] private MeshRenderer dustParticleMeshRenderer;

    [SerializeField] private GameObject dustParticle;

    /// <summary>
    /// Percentage of the summed component amounts that GenerateLoot turns into durability and loot
    /// count.
    /// </summary>
    [Range(0, 100)]
    [SerializeField]
    int GetChance = 30;

    List<BuildingRequiredComponents> cur_ComponentAdded = new List<BuildingRequiredComponents>();

    public int ID;

    /// <summary>
    /// Starts as the sum of the required component amounts and drops by one for each removed part.
    /// completMax keeps the starting total for the stage and scale ratios.
    /// </summary>
    public int Progres = 0;
    public int completMax = 0;
    public int BuildingID = 0;

    bool exploded = false;

    private float lastAlertTime;

    [SerializeField] private ObjectType objectType = ObjectType.None;

    [SerializeField] private bool getDurability = default;
    [SerializeField] private float durability = default;
    [SerializeField] private float startDurability = default;

    public enum ObjectType
    {
        None,
        Building,
        Machines
    }

    public UnityEvent DoOnDestroy;

    bool destroyonload;

    float tempScale;

    Vector3 temporaryScale;

    public string DebugSaveString;

    void Start()
    {
        // Only static sources with saving enabled load state. The handler is subscribed so that
        // later load passes reapply it, and OnDestroy removes it.
        if (useSave && !isDynamic)
        {
            // Loading Data.
            DataManager.OnLoadDataAfterBuildings += Load;
            Load();
        }

        // Builds the per-instance list of component and amount pairs that GenerateLoot uses for
        // its totals and drop table.
        for (int i = 0; i < m_ResourceInfo.m_RequiredComponents.Count; i++)
        {
            cur_ComponentAdded.Add(new BuildingRequiredComponents(m_ResourceInfo.m_RequiredComponents[i].m_Components, m_ResourceInfo.m_RequiredComponents[i].m_ComonentsAmmount));
        }



        for (int i = 0; i < m_ResourceInfo.m_RequiredComponents.Count; i++)
        {
            Progres += m_ResourceInfo.m_RequiredComponents[i].m_ComonentsAmmount;
        }

        // Starts at the stage count. RemoveParts moves it to the last valid stage index on the
        // first removal.
        BuildingID = m_ResourceInfo.BuildingStages.Count;

        completMax = Progres;

        DebugSaveString = "EnviroData?tag=ResourcesSource" + StandardCords.GetSaveString(this.transform.position);
    }

    public Rigidbody Rigid
    {
        get { return rigid; }
        set
        {
            rigid = value;
        }
    }

    bool canRemove = true;

    bool showUpgradeGrinderMessange = true;

    /// <summary>
    /// Target of the Invoke calls in RemoveComponent that reopen grinding after the delay.
    /// </summary>
    private void CanRemove() { canRemove = true; }

    float timeNeeded = 10;
    /// <summary>
    /// Seconds that must pass between accepted RemoveComponent calls.
    /// </summary>
    float delay = 1;

    public float ItemsAdded
    {
        get
        {
            return itemsAdded;
        }
    }
    public float ItemsProgress
    {
        get
        {
            return itemsProgress;
        }
    }

    [SerializeField] private float itemAddDelta = 1.0f;

    public void SetDynamic() { isDynamic = true; }

    /// <summary>
    /// Sums the component amounts, derives durability and item count, then fills GeneratedItems by
    /// weighted random draws. Example with 40 components and GetChance 30: integer math gives 40 *
    /// 30 / 100 = 12, and items = round(12 * Efectivity), clamped to 1..1000. Durability then
    /// becomes 12 * 5 = 60, inside the 20..1000 clamp. grindingSpeed is not read here.
    /// </summary>
    void GenerateLoot(float Efectivity, float grindingSpeed = 0.5f)
    {
        ItemDatabase database = MonoSingleton<UltimateSurvival.InventoryController>.Instance.Database;

        int componentAmmount = 0;

        foreach (BuildingRequiredComponents buildingRequiredComponent in cur_ComponentAdded)
            componentAmmount += buildingRequiredComponent.m_ComonentsAmmount;

        int items;

        if (!getDurability)
        {
            durability = componentAmmount * GetChance / 100;
            items = Mathf.RoundToInt(Mathf.Clamp(durability * Efectivity, 1, 1000));

            durability = Mathf.Clamp(durability * 5, 20, 1000);
        }
        else
        {
            // With a preset durability, the item count scales from it directly and durability
            // keeps its set value.
            items = Mathf.Clamp(Mathf.RoundToInt(durability * Efectivity), 1, 1000);
        }

        // Both start values are taken after the adjustment, so progress ratios begin at 1.
        startDurability = durability;

        previousItemAddedDurability = durability;

        itemsAdded = items;


        GeneratedItems.Clear();
        GeneratedItems = new List<ItemData>();

        dropProbability = new List<float>();

        // Builds a cumulative percentage table. Amounts 30 and 10 out of 40 give 75 and 100, so
        // rolls 1..74 pick the first component and 75..99 pick the second.
        for (int i = 0; i < cur_ComponentAdded.Count; i++)
        {
            float chanceToDrop = (cur_ComponentAdded[i].m_ComonentsAmmount / (float)componentAmmount) * 100;
            dropProbability.Add(i == 0 ? chanceToDrop : chanceToDrop + dropProbability[i - 1]);
        }

        // Each pass rolls 1..100 and uses up one item count. A roll that is not below any entry
        // adds nothing for that pass.
        while (items > 0)
        {
            // informacje jak generowaæ
            int wyrzucenie = UnityEngine.Random.Range(1, 101);

            foreach (float chance in dropProbability)
            {


                if (wyrzucenie < chance && database.FindItemByName(cur_ComponentAdded[dropProbability.IndexOf(chance)].m_Components.Name, out var dataItem))
                {
                    // With a level 1 tool, a draw that lands on either of these two items is
                    // dropped instead of added.
                    if(FPManager.Instance.GetToolAttributs()._level == ToolLevels.Level_1)
                    {
                        if (dataItem.Name == "Ogniwo sloneczne") break;
                        if (dataItem.Name == "Wyswietlacz") break;
                    }

                    GeneratedItems.Add(dataItem);
                    break;
                }

            }

            items--;
        }

        // Any value other than 100 means saved counts exist. Items are dropped from the front
        // until generatedparts - progresbar of them are gone, so 10 and 7 remove 3.
        if (generatedparts != 100)
        {

            // Calculation how many should be deleted
            for (int i = 0; generatedparts - progresbar > i; i++)
            {
                GeneratedItems.RemoveAt(0);
            }
        }
        else
        {
            // On first generation, the count is recorded and progresbar starts at durability /
            // startDurability. That ratio is 1, since both were just set equal.
            generatedparts = GeneratedItems.Count;
            progresbar = durability / startDurability;
        }

        // Durability lost per released item. For example, 60 durability over 12 items gives one
        // item every 5 points.
        itemAddDelta = startDurability / GeneratedItems.Count;
    }

    /// <summary>
    /// Generates temp durability, this can be
    /// used for calculating progress Bar.
    /// </summary>
    public float GetGeneratedStartDurability()
    {

        // Repeats the GenerateLoot durability formula without changing any state, so it can be
        // called before the first grind.
        float durabilityT = durability;
        int componentAmmount = 0;

        foreach (BuildingRequiredComponents buildingRequiredComponent in cur_ComponentAdded)
            componentAmmount += buildingRequiredComponent.m_ComonentsAmmount;

        if (!getDurability)
        {
            durabilityT = componentAmmount * GetChance / 100;
            durabilityT = Mathf.Clamp(durabilityT * 5, 20, 1000);
        }

        return durabilityT;
    }

    public float ProgressBarValue { get { return progressBarValue; } }

    /// <summary>
    /// Called for each grinding hit or explosion. The checks run in this order: destructibility,
    /// tool presence, tool level (only when useToolInfo is set), then the delay lock. After that, a
    /// hit at zero durability destroys the source. Otherwise it subtracts grindingSpeed and
    /// releases or discards items once durability has fallen by itemAddDelta since the last
    /// release.
    /// </summary>
    public void RemoveComponent(IRockDamager expExplosionInstantatior, float Efectivity, int grindingSpeed = 5, bool useToolInfo = false)
    {
        if (!IsDistractable)
            return;

        var FPTool = FPManager.Instance.GetToolAttributs();

        if (FPTool == null)
            return;

        if (useToolInfo)
        {
            // Buildings accept only Level_3 tools and machines reject Level_1. Other object types
            // skip the level check.
            switch (objectType)
            {
                case ObjectType.Building:
                    if(FPTool._level != ToolLevels.Level_3) // Je¿eli narzedzie jest mniejsze niz level 3, to wyswietl komunikat
                    {
                        TryShowUpgradeGringerMessange();
                        return;
                    }
                    break;
                case ObjectType.Machines:
                    if (FPTool._level == ToolLevels.Level_1) // Je¿eli narzedzie jest mniejsze niz level 2, to wyswietl komunikat
                    {
                        TryShowUpgradeGringerMessange();
                        return;
                    }
                    break;
            }
        }

        if (!canRemove) return;

        // The first accepted hit generates loot and starts the delay, then still falls through and
        // applies its own grinding.
        if (firstremove) { GenerateLoot(FPTool.Efficiency, grindingSpeed); canRemove = false; Invoke("CanRemove", delay); firstremove = false; }

        // Destruction happens on the hit after durability reaches zero, not on the hit that brings
        // it there. destroyonload is saved first, so the source stays gone after loading.
        if (durability <= 0)
        {
            destroyonload = true;
            Save();

            // Only hits that come with an explosion source count toward the achievement.
            if (expExplosionInstantatior != null)
            {
                GameControllerSecond.Achievements.AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);
            }

            MonoSingleton<GameEvents>.Instance.CallOnDestroyResourceSource(m_ResourceInfo.BuildingName);
            showDustParticle();

            PickableItemsManager.Remove(this);

            Destroy(this.gameObject);

            return;
        }

        durability -= grindingSpeed;

        progressBarValue = durability / startDurability;


        if (durability > 0)
        {
            canRemove = false;
            Invoke("CanRemove", delay);
        }
        // With itemAddDelta 5 and grindingSpeed 5, each accepted hit releases one item. The mark
        // moves by exactly one step, so any leftover loss carries over to the next hit.
        if ((previousItemAddedDurability - durability >= itemAddDelta))
        {
            previousItemAddedDurability -= itemAddDelta;
            // Explosion hits discard items instead of giving them: one item, plus up to
            // round(count / Efectivity) + 1 more. For example, 10 items with Efectivity 5 remove
            // 4.
            if (exploded)
            {
                float exactNum = GeneratedItems.Count / Efectivity;
                if (GeneratedItems.Count > 0)
                {
                    GeneratedItems.RemoveAt(0);
                    RemoveParts();
                }
                for (int i = 0; i <= Mathf.RoundToInt(exactNum) && GeneratedItems.Count > 0; i++)
                {
                    GeneratedItems.RemoveAt(0);
                    RemoveParts();
                }
            }
            else
            {
                // The item leaves the list only if the inventory accepts it, so a full inventory
                // retries the same item on a later hit.
                if (MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(GeneratedItems[0], 1))
                {
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(GeneratedItems[0], 1), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
                    MonoSingleton<GameEvents>.Instance.CallOnResourcefromRSGain(this.gameObject.name, GeneratedItems[0].Name);
                    GeneratedItems.RemoveAt(0);
                    RemoveParts();
                }
                else
                {
                    // Limits the full-inventory message to once per stepToAlert seconds.
                    if (lastAlertTime + stepToAlert < Time.time)
                    {
                        lastAlertTime = Time.time;

                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoMoreSlots), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
                    }
                }
            }
        }

        Save();
    }

    /// <summary>
    /// Shows the upgrade message at most once until a delayed callback, fired after a delay of 2,
    /// re-enables it.
    /// </summary>
    void TryShowUpgradeGringerMessange()
    {
        if (!showUpgradeGrinderMessange) return;
        showUpgradeGrinderMessange = false;

        ExecuteAfter.Delay(2, () =>
        {
            showUpgradeGrinderMessange = true;
        });

        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.UpgradeGrinderMsg), Values.NotificationValue.LOW_PRIORITY, false, Color.red, 16, InfoPanelManager.MType.Info);
    }

    /// <summary>
    /// Called once per removed item. It steps Progres down, picks the model stage for the new ratio
    /// and, when isScalable is set, shrinks the model.
    /// </summary>
    private void RemoveParts()
    {
        if (progresbar <= 0)
        {
            destroyonload = true;
            Save();

            GameControllerSecond.Achievements.AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);

            MonoSingleton<GameEvents>.Instance.CallOnDestroyResourceSource(m_ResourceInfo.BuildingName);
            showDustParticle();

            PickableItemsManager.Remove(this);

            Destroy(this.gameObject);
            return;
        }

        if (m_ResourceInfo.BuildingStages.Count > 0 && Progres > 0)
        {
            if (Progres >= completMax)
                BuildingID = m_ResourceInfo.BuildingStages.Count - 1;

            Progres--;

            // Picks the stage i whose thresholds i-1 and i bracket Progres / completMax. With
            // completMax 40 and Progres 20, the ratio 0.5 falls between thresholds 0.3 and 0.6.
            for (int i = 1; i < m_ResourceInfo.CompletProcentageToNextStage.Count; i++)
            {
                float actual = Progres / (float)completMax;

                if (m_ResourceInfo.CompletProcentageToNextStage[i - 1] < actual && m_ResourceInfo.CompletProcentageToNextStage[i] > actual && BuildingID != i)
                    BuildingID = i;
            }
        }
        else
        {
            Progres--;
        }

        if (isScalable)
        {
            // Target scale fraction. completMax 40 and Progres 20 give 60 / 61, about 0.98 of the
            // current scale per removed part.
            tempScale = (completMax + Progres) / (float)(completMax + Progres + 1);

            temporaryScale = transform.localScale * tempScale;

            StartCoroutine(ScaleDown());
        }

        if (progresbar <= 0)
        {
            destroyonload = true;
            Save();

            DoOnDestroy.Invoke();

            GameControllerSecond.Achievements.AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);

            MonoSingleton<GameEvents>.Instance.CallOnDestroyResourceSource(m_ResourceInfo.BuildingName);
            showDustParticle();

            PickableItemsManager.Remove(this);

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Moves the scale toward the target over 400 fixed updates. Each update closes a
    /// fixedDeltaTime fraction of the remaining gap, so the scale approaches the target but never
    /// takes an exact final step.
    /// </summary>
    private IEnumerator ScaleDown()
    {
        for (int i = 0; i < 400; i++)
        {
            yield return new WaitForFixedUpdate();

            this.transform.localScale = Vector3.Lerp(this.transform.localScale, temporaryScale, Time.fixedDeltaTime);
        }
    }

    public string GetTranslationName()
    {
        return Language.Get(KeyTranslation.Scrap);
    }

    /// <summary>
    /// Dynamic sources are re-registered with PickableItemsManager instead of being written to ES2.
    /// Static sources overwrite the entry keyed by their current position, which Load reads back.
    /// </summary>
    void Save()
    {
        if (isDynamic)
        {
            PickableItemsManager.Remove(this);
            PickableItemsManager.Add(this);
            return;
        }

        if (useSave == false) return;

        ES2.Save<ResourcesSourceES2>(GetRSES2(), "EnviroData?tag=ResourcesSource" + StandardCords.GetSaveString(this.transform.position));
    }

    void Load()
    {
        if (isDynamic) return;

        // The key depends on position, so a source finds its data only if it sits where it was
        // saved. A failed load is logged and the object keeps its current state.
        if (ES2.Exists("EnviroData?tag=ResourcesSource" + StandardCords.GetSaveString(this.transform.position)))
        {
            try
            {
                Load(ES2.Load<ResourcesSourceES2>("EnviroData?tag=ResourcesSource" + StandardCords.GetSaveString(this.transform.position)));
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the fields below are still assigned when
    /// the saved state marks the source destroyed.
    /// </summary>
    public void Load(ResourcesSourceES2 dataFromLoad)
    {
        if (dataFromLoad.isDestoyed) Destroy(this.gameObject);

        if (dataFromLoad.isDestoyed) Destroy(this.gameObject);

        // Restores scale, progress and stage. progresbar and generatedparts later decide in
        // GenerateLoot how many items are trimmed.
        this.transform.localScale = dataFromLoad.Localscale;
        this.progresbar = dataFromLoad.Progres;
        this.generatedparts = dataFromLoad.completMax;
        this.BuildingID = dataFromLoad.BuildingID;
        this.canRemove = dataFromLoad.canRemove;
    }

    public ResourcesSourceES2 GetRSES2()
    {

        ResourcesSourceES2 data = new ResourcesSourceES2(gameObject.transform.position, gameObject.transform.rotation, this.transform.localScale, this, destroyonload);
        return data;
    }

    /// <summary>
    /// Unsubscribes the load handler so the event stops calling into this object. DoOnDestroy fires
    /// on every destruction, including scene unloads.
    /// </summary>
    void OnDestroy()
    {
        DataManager.OnLoadDataAfterBuildings -= Load;

        DoOnDestroy.Invoke();
    }

    /// <summary>
    /// Emits dust shaped like the source's mesh, with the burst count scaled by the mesh bounds.
    /// For example, a bounds diagonal of 2 gives 800 particles.
    /// </summary>
    public virtual void showDustParticle()
    {
        GameObject particleInstantiate = Instantiate(Resources.Load("Particles/DestroyedObjParticle") as GameObject);
        ParticleSystem ps = particleInstantiate.GetComponentInChildren<ParticleSystem>(true);

        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.MeshRenderer;

        MeshRenderer dustParticleMeshRenderer = null;

        if (this.dustParticleMeshRenderer != null)
            dustParticleMeshRenderer = this.dustParticleMeshRenderer;
        else
        {
            // Without an assigned renderer, the first child renderer is used and scales are reset
            // to one, so the dust takes the mesh's unscaled size.
            dustParticleMeshRenderer = transform.GetComponentInChildren<MeshRenderer>();
            transform.localScale = Vector3.one;
            dustParticleMeshRenderer.gameObject.transform.localScale = Vector3.one;
        }

        shape.meshRenderer = dustParticleMeshRenderer;

        var shapeRenderer = shape.meshRenderer;

        var emission = ps.emission;
        var burst = emission.GetBurst(0);
        burst.count = dustParticleMeshRenderer.bounds.size.magnitude * 400f;
        emission.SetBurst(0, burst);

        // The renderer's object is stripped to its mesh filter and transforms, with rendering
        // turned off, so it serves only as the emission shape. It and the particle object are
        // destroyed after 5 seconds.
        shapeRenderer.transform.SetNullParent();
        var allrenderers = new List<Component>();

        shapeRenderer.GetComponents(typeof(Component), allrenderers);
        allrenderers.AddRange(shapeRenderer.GetComponentsInChildren(typeof(Component)));

        foreach (var component in allrenderers)
        {
            if (component is MeshRenderer)
            {
                (component as MeshRenderer).enabled = false;
            }
            else if (!(component is MeshFilter) && !(component is Transform))
            {
                Destroy(component);
            }
        }

        Destroy(particleInstantiate, 5f);
        Destroy(shapeRenderer.gameObject, 5f);
    }

    /// <summary>
    /// Dynamic sources are pushed physically and never ground. Static sources are ground with the
    /// exploded flag set, so their items are discarded, using forceModifier * radius * 100 as the
    /// efficiency.
    /// </summary>
    public void OnExplosion(ExplosionEffect exp, Collider hit)
    {
        if (isDynamic)
        {
            if (rigid != null)
            {
                EnableRigid();
                if (exp.byAngle)
                {
                    // Horizontal direction from the blast to this object, compared with the
                    // blast's forward to get a signed angle around the up axis.
                    Vector3 dirToCow = this.transform.position - exp.transform.position;
                    dirToCow = new Vector3(dirToCow.x, 0, dirToCow.z);
                    Vector3 coneDir = exp.transform.forward;
                    float angle = Vector3.SignedAngle(dirToCow, coneDir, Vector3.up);

                    foreach (var item in exp.explosionMinMax)
                    {
                        if (angle <= item.max && angle >= item.min)
                        {
                            // Force scales with radius and modifier, so radius 3 and modifier 1
                            // give 1800.
                            rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier, exp.transform.position, exp.radius);
                            break;
                        }
                    }

                    foreach (var item in exp.implosionMinMax)
                    {
                        if (angle <= item.max && angle >= item.min)
                        {
                            // The force origin is mirrored to twice the object's distance beyond
                            // the blast, so the push points back toward the blast.
                            var implodePos = exp.transform.position + 2f * (rigid.transform.position - exp.transform.position);

                            rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier, implodePos, exp.radius);
                            break;
                        }
                    }
                }
                else if (exp.implode)
                {
                    var implodePos = exp.transform.position + 2f * (rigid.transform.position - exp.transform.position);

                    rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier, implodePos, exp.radius);
                }
                else
                {
                    rigid.AddExplosionForce(exp.radius * 600f * exp.forceModifier, exp.transform.position, exp.radius);
                }
            }

            if (exp.makeSmog)
            {
                var dist = Vector3.Distance(exp.transform.position, transform.position);

                if (dist < exp.radius)
                {
                    var distance = dist / exp.radius;
                }
            }
        }
        else
        {
            // The flag is set only for the duration of this call, so later grinding hits give
            // items again.
            exploded = true;
            RemoveComponent(exp.ExplosionInstantatior, exp.forceModifier * exp.radius * 100f);
            exploded = false;
        }
    }

    private float progressBarValue = 1;

    #region Rigidbody and physics (if Dynamic)
    // RigidBody for dynamic mesh
    [SerializeField]
    protected Rigidbody rigid;

    protected void DisableRigid()
    {
        if (rigid)
            rigid.isKinematic = true;

        Save();
    }

    /// <summary>
    /// Makes the body simulate, restarts the settling check and saves.
    /// </summary>
    public void EnableRigid()
    {
        CancelInvoke("disableRigid");

        if (rigid)
        {
            rigid.isKinematic = false;

            WaitForCheckingOfMovement();
        }

        Save();
    }

    /// <summary>
    /// Only one settling check runs at a time, and a new one replaces the old.
    /// </summary>
    protected void WaitForCheckingOfMovement()
    {
        if (isChecking != null)
            StopCoroutine(isChecking);

        isChecking = StartCoroutine(WaitForChecking());
    }

    private float beforeCheckingTime = 5;
    private float checkingWaitingDuration = 1;
    private float minimumDifference = 0.5f;
    private float maxCheckingTime = 20;

    private Coroutine isChecking;

    /// <summary>
    /// Waits beforeCheckingTime seconds, then samples the position every second. Moving no more
    /// than minimumDifference between samples freezes and saves the body. Running out of
    /// maxCheckingTime (20 one-second samples) freezes it without saving.
    /// </summary>
    private IEnumerator WaitForChecking()
    {
        yield return new WaitForSeconds(beforeCheckingTime);

        var maxTime = maxCheckingTime;

        Vector3 lastPosition;

        do
        {
            lastPosition = transform.position;

            yield return new WaitForSeconds(checkingWaitingDuration);

            maxTime -= checkingWaitingDuration;

            if (maxTime <= 0)
            {
                if (rigid) rigid.isKinematic = true;
                isChecking = null;
                yield break;
            }

        } while (Vector3.Distance(lastPosition, transform.position) > minimumDifference);

        isChecking = null;
        DisableRigid();
    }

    /// <summary>
    /// Only dynamic sources with a Rigidbody react to touch.
    /// </summary>
    public void EnableRigidOnTouch()
    {
        if (isDynamic && rigid != null)
        {
            EnableRigid();
        }
    }
    #endregion

    [SerializeField] private int itemsAdded = 0;
    [SerializeField] private float itemsProgress = 0;

    /// <summary>
    /// Durability mark of the last release. The next item comes when durability falls itemAddDelta
    /// below it.
    /// </summary>
    [SerializeField]
    private float previousItemAddedDurability = 0.0f;

    /// <summary>
    /// Cumulative percentage thresholds built in GenerateLoot, one per component entry.
    /// </summary>
    [SerializeField]
    List<float> dropProbability;


    #region Progress value via time

    private Coroutine ProgressbyTime;

    #endregion
}
