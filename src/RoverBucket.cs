/*
 * Tracks how much rock a rover's tipper bucket holds, as a total plus an amount per resource type,
 * and keeps the bucket's shader, its trigger collider, its full-state colliders and the connected
 * rover's panels in step with that amount. Rocks passed to RockAddMethodBody are split into
 * resource amounts, capped at capacity and then destroyed with effects. Drop and EmergencyDrop
 * open the doors and then drain the bucket tick by tick, into the semi-trailer handler or by
 * simply discarding the amounts, while AddStuffByTime pulls resources from the handler into the
 * bucket. Loading and unloading ticks recompute the fill fraction with GetFillProcentage and pass
 * it to the material, to SetTipperTriggerPosition and to sendStorageInfoToRover.
 */
using Cinemachine;
using DG.Tweening;
using InteractableController;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.SemiTrailer;
using Pyramid.SignalSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;


public class RoverBucket :BaseContainer
{
    #region Variables

    /// <summary>
    /// Capacity in resource units; Awake replaces the inspector value with one scaled by game
    /// conditions.
    /// </summary>
    [SerializeField] private int maxRB = 100000;
    /// <summary>
    /// Current total; the amounts per resource in currAmmount are expected to add up to it, and the
    /// drain and fill coroutines re-sum them into it before they start.
    /// </summary>
    [SerializeField] private int actualRB = 0;

    [SerializeField] private MeshRenderer bucket;
    [SerializeField] private Transform Doors;

    [SerializeField] private ItemRecyclerRoverBucket itemRecycler;

    [Tooltip("Will be assigned automatically if left null")]
    [SerializeField] private Animator _bucketAnimator;

    /// <summary>
    /// Largest amount moved out of one resource type per unloading tick; for example, 250 units of
    /// a single type drain as 100, 100 and 50.
    /// </summary>
    [SerializeField] protected int unloadingTempoRbPerTick = 100;
    [SerializeField] protected float unloadingTempoTickTime = 0.1f;

    /// <summary>
    /// Switched on when the bucket reaches exactly maxRB and switched off again when it is emptied
    /// or reset.
    /// </summary>
    [SerializeField] protected List<GameObject> fullTipperColliders = new List<GameObject>();

    /// <summary>
    /// Unscaled capacity kept so that FromLoad can reapply the condition multiplier to the base
    /// value instead of to an already scaled one.
    /// </summary>
    private int defaultMaxRB;

    #endregion
    
    public int ActualRB 
    {
        get => actualRB;
        // Every write through this property turns the rover's emergency unload question on while
        // the bucket is non-empty and off when it is empty; direct writes to the field, such as
        // the clamp in GetFillProcentage, skip this.
        set { 
            actualRB = value;
            if(ConnectedRover != null)
                ConnectedRover.SetEmergencyUnloadQuestionPanelActive(!IsEmpty());
        }
    }
    public int MaxRB { get => maxRB; set => maxRB = value; }

    protected Animator BucketAniamtor 
    { 
        get 
        {
            // Looked up lazily in the parents on first use when the inspector leaves it unset,
            // then cached.
            if (_bucketAnimator==null)
            {
                _bucketAnimator = GetComponentInParent<Animator>();
            }
            return _bucketAnimator;
        } 
    }
    public MeshRenderer Bucket { get => bucket;  }


    /// <summary>
    /// Moves the bucket up and grows the trigger with the fill fraction: at param 0.5 the local
    /// height is 0.26 + 0.82 = 1.08, the trigger centre drops by 0.5 and its height grows by 1.0.
    /// </summary>
    protected void SetTipperTriggerPosition(float param)
    {
        transform.localPosition = new Vector3(0, 0.26f + param*1.64f, 0);
        tipperTrigger.center = tipperTriggerStartCenter - param*(Vector3.up);
        tipperTrigger.size = tipperTriggerStartSize + param*2f*(Vector3.up);

    }

    public void OnSomethingRecycled()
    {

        // A non-empty bucket tweens its shader progress over one second to at least
        // minResourcesMaterialProgressPropertyOnAdd, so a small load still shows.
        bucket.material.DOFloat(Mathf.Clamp(GetFillProcentage(), minResourcesMaterialProgressPropertyOnAdd, 1f), "_Progress", 1f);
        SetTipperTriggerPosition(GetFillProcentage());
        // Equality is enough here, because additions are capped at the free space and a filled
        // bucket lands exactly on maxRB.
        if (actualRB == maxRB)
        {
            for (int i = 0; i < fullTipperColliders.Count; i++)
            {
                fullTipperColliders[i].SetActive(true);
            }

            // The full-tipper helmet message is raised when no semi-trailer is set, or when the
            // semi-trailer reports a tipper connected.
            if (SemiTrailer == null)
            {
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
            }
            else if (SemiTrailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
            {
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
            }
        }
        // Subclass hook that runs after each recycled addition, before the rover receives the new
        // fill.
        OnMassAdded();
        sendStorageInfoToRover();
    }
    public float GetFillProcentage()
    {
        // Clamps the stored total into 0..maxRB as a side effect, writing the field directly;
        // 25000 of 100000 gives 0.25.
        actualRB = Mathf.Clamp(actualRB, 0, maxRB);
        return actualRB / (float)maxRB;
    }

    public override void connectRover(IVehiclePanelController rover)
    {
        ConnectedRover = rover;
        // Pushes the current fill as soon as a rover is attached, so its storage display starts
        // out correct.
        ConnectedRover.fillStorage(Trailer.SemiTruckType.Tipper, GetFillProcentage());
    }
    public void sendStorageInfoToRover()
    {
        // Without a rover the update is only logged and skipped.
        if (ConnectedRover == null)
        {
            Debug.LogError("No ConnectedRover found.");
            return;
        }
        ConnectedRover.fillStorage(Trailer.SemiTruckType.Tipper, GetFillProcentage());
    }

    private void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
        // The base is stored before scaling, so a later reload recomputes the capacity from it
        // rather than multiplying twice.
        defaultMaxRB = maxRB;
        maxRB = maxRB.MultiplyBucketCapacityByConditions();
    }

    public void FromLoad(IRoverBucketES2 fromES2)
    {
        // fromES2 has to be a RoverBucketES2_V15: the as cast gives null for any other type, and
        // Load_V15 reads its fields.
        Load_V15(fromES2 as RoverBucketES2_V15);

        // The capacity is recomputed after loading, so the fill fraction inside Load_V15 uses the
        // capacity that held before this call.
        maxRB = defaultMaxRB.MultiplyBucketCapacityByConditions();
    }


    [SerializeField] private float minResourcesMaterialProgressPropertyOnAdd;
    protected void Load_V15(RoverBucketES2_V15 fromES2)
    {
        // The saved amount over the capacity; a saved 0 keeps the shader progress at 0, and any
        // other amount is shown at no less than the minimum.
        float fillAmount = fromES2.actualRb / (float)maxRB;
        float curvyFillAmount = 0f;
        if (fillAmount > 0f)
        {
            curvyFillAmount = Mathf.Clamp(fillAmount, minResourcesMaterialProgressPropertyOnAdd, 1f);
        }

        bucket.material.SetFloat("_Progress", curvyFillAmount);
        bucket.material.SetFloat("_DropStart", 0f);
        SetTipperTriggerPosition(fillAmount);

        ActualRB = fromES2.actualRb;

        // Copies the first five resource amounts, so the saved mass array has to hold at least
        // five entries.
        for (int i = 0; i < 5; i++)
        {
            currAmmount[i] = fromES2.mass[i];
        }

        // The full-state colliders are switched on here, but the helmet message is not raised on
        // load.
        if (actualRB == maxRB)
        {
            for (int i = 0; i < fullTipperColliders.Count; i++)
            {
                fullTipperColliders[i].SetActive(true);
            }
        }
        sendStorageInfoToRover();
    }

    public override void Drop()
    {
        base.Drop();
        // Doors rotate to zero over two seconds, and the drain coroutine only starts when that
        // rotation completes; the shader drop tween runs alongside it.
        Debug.Log("DROP");
        // Wywolanie animacji zrzucania
        Doors.DOLocalRotate(Vector3.zero, 2f, RotateMode.Fast).OnComplete(() =>
        {
            StartCoroutine(DropStuffByTime());
        });
        if (bucket)
        {
            bucket.material.DOFloat(1f, "_DropStart", dropStartTime).SetEase(Ease.InSine);
        }
    }

    public override void EmergencyDrop()
    {
        // Vehicle use is disabled before the doors open, and the dust and rock particles start at
        // once instead of waiting for the doors.
        DisableVehicleUsagePossibility();
        Doors.DOLocalRotate(Vector3.zero, 2f, RotateMode.Fast).OnComplete(() =>
        {
            StartCoroutine(DropEmergencyStuffByTime());
        });
        if (oldParticle)
        {
            DustParticl.SetActive(true);
        }
        rocksParticle.Play();
        bucket.material.DOFloat(1f, "_DropStart", dropStartTime).SetEase(Ease.InSine);
    }


    // Enumerator wywolywany przy zrzucanu rockow
    public override IEnumerator DropStuffByTime()
    {
        // Drains the bucket into the semi-trailer handler while the trailer stays on the drop
        // zone, moving up to unloadingTempoRbPerTick from the first non-empty resource type on
        // each tick, because the break leaves the inner loop after one type. An empty bucket skips
        // the loop and goes straight to cleanup.
        m_AudioSource.Play();
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            ActualRB += currAmmount[i];
        }

        bool particleStopped = false;
        int startStuffValue = actualRB;
        semiTrailerHandler.EffectOnAddResources(true);
        while (Trailer.isOnDropZone && (actualRB > 0))
        {
            for (int i = 0; i < currAmmount.Length; i++)
            {
                if (currAmmount[i] > 0)
                {
                    int tickResourceAdd = Mathf.Clamp(currAmmount[i], 0, unloadingTempoRbPerTick);
                    semiTrailerHandler.AddResources((RockResources)i, tickResourceAdd);
                    currAmmount[i] -= tickResourceAdd;
                    ActualRB -= tickResourceAdd;
                    float fillProcentage = GetFillProcentage();
                    bucket.material.SetFloat("_Progress", fillProcentage);
                    SetTipperTriggerPosition(fillProcentage);

                    if (ConnectedRover == null)
                    {
                        connectRover(MonoSingleton<CrainManipulation>.Instance.RPC);
                    }
                    // Progress is 1 − remaining/start, so with 250 units at the start and 150 left
                    // the panel shows 0.4.
                    ConnectedRover.RefreshUnloadProgressPanel(Mathf.Abs(actualRB / (float)startStuffValue - 1f),RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);

                    sendStorageInfoToRover();
                    break;
                }
            }
            
       
            // The rock particles stop once, when the load falls below the stopParticleParam share
            // of capacity.
            if (!particleStopped && actualRB < (stopParticleParam * maxRB))
            {
                rocksParticle.Stop();
                particleStopped = true;
            }
            yield return new WaitForSeconds(unloadingTempoTickTime);
        }

        bucket.material.SetFloat("_Progress", 0f);
        SetTipperTriggerPosition(0f);

        ConnectedRover.RefreshUnloadProgressPanel(1f, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);
        ConnectedRover.SetUnloadProgressPanelActive(false);
        semiTrailerHandler.EffectOnAddResources(false);

        // After the loop everything is zeroed whatever the reason it ended, so amounts not yet
        // moved when the trailer leaves the drop zone are cleared rather than transferred.
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            currAmmount[i] = 0;
        }
        for (int i = 0; i < fullTipperColliders.Count; i++)
        {
            fullTipperColliders[i].SetActive(false);
        }

        m_AudioSource.Stop();
        AnimationOnDropStuff();
        SetKinematicParentRigidbody();
        if (oldParticle)
        {
            DustParticl.SetActive(false);
        }
        rocksParticle.Stop();
        bucket.material.SetFloat("_DropStart", 0f);
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        // The unload quest step ends only when a quest controller exists and reports that the step
        // can end.
        if ((MonoSingleton<QuestController>.Instance) && (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("13 UnloadRocks")))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("13 UnloadRocks");
        }
        OnDropFinished();
        // Reports the amount held when unloading began, not the amount actually transferred.
        MonoSingleton<GameEvents>.Instance.CallOnSemiTrailerUnload(startStuffValue);
    }

    [SerializeField] protected BoxCollider tipperTrigger;
    [SerializeField] protected Vector3 tipperTriggerStartSize;
    [SerializeField] protected Vector3 tipperTriggerStartCenter;

    // Enum wywolywany przy dodawaniu rockow
    public override IEnumerator AddStuffByTime()
    {
        // Resets the three step flags that the progress coroutine advances, then waits on them to
        // order the phases: the trailer start animation, the actual loading, and the stop
        // animation.
        progressStepPassedPoints.Clear();
        progressStepPassedPointsEndValue.Clear();
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);

        m_AudioSource.Play();
        // The total is rebuilt from the per-resource amounts before loading, so the loop starts
        // from a consistent value.
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            ActualRB += currAmmount[i];
        }

        bool particleStopped = false;
        int startStuffValue = actualRB;

        //start progress
        semiTrailerHandler.SetActiveProgress(true);

        float rbSum;
        float rbAdd;
        float endRbAdd;

        rbSum = CalculateSimulatedAddStuffTime();
        rbAdd = semiTrailerHandler.WaitForStartAddResourcesTipper(centralPoint);
        // rbAdd is counted twice, for the start and the stop phase; with rbAdd 2 and rbSum 1.55
        // the total is 5.55, and the step marks fall at about 0.36, 0.64 and 1.
        endRbAdd = rbSum + rbAdd * 2f;

        progressStepPassedPointsEndValue.Add(rbAdd / endRbAdd);
        progressStepPassedPointsEndValue.Add((rbAdd + rbSum) / endRbAdd);
        progressStepPassedPointsEndValue.Add(1f);

        semiTrailerHandler.OnProgressStart(false);
        progressCor = StartCoroutine(ProgressEnumerator(endRbAdd, 0f, 1f, RoverPanelController.ProgressRoverNotification.ProgressType.LOAD));

        //wait for semitrailer start animation
        while (!progressStepPassedPoints[0])
        {
            yield return null;
        }

        semiTrailerHandler.EffectOnAddResources(true);

        // Starts non-zero so the loop runs at least once; the loop ends when the bucket is full,
        // the trailer leaves the drop zone, or the handler returns 0 units.
        int tickRb = 1;
        while (Trailer.isOnDropZone && (actualRB < maxRB && tickRb != 0))
        {
            tickRb = Mathf.Clamp(maxRB - actualRB, 0, loadingTempoRbPerTick);

            RockResources rockType;
            // The handler can give back fewer units than requested, and it chooses the resource
            // type that receives them.
            tickRb = semiTrailerHandler.RemoveResources(out rockType, tickRb);

            currAmmount[(int)rockType] += tickRb;
            ActualRB += tickRb;
            float fillProcentage = GetFillProcentage();
            bucket.material.SetFloat("_Progress", fillProcentage);
            SetTipperTriggerPosition(fillProcentage);
            sendStorageInfoToRover();
            if (!particleStopped && actualRB < (stopParticleParam * maxRB))
            {
                rocksParticle.Stop();
                particleStopped = true;
            }
            yield return new WaitForSeconds(loadingTempoTickTime);
        }

        SetTipperTriggerPosition(GetFillProcentage());

        semiTrailerHandler.EffectOnAddResources(false);

        if (actualRB == maxRB)
        {
            for (int i = 0; i < fullTipperColliders.Count; i++)
            {
                fullTipperColliders[i].SetActive(true);
            }
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
        }

        m_AudioSource.Stop();

        // Matches the fixed 1.25 seconds added by CalculateSimulatedAddStuffTime, so the simulated
        // time covers this pause.
        yield return new WaitForSeconds(1.25f);
        while (!progressStepPassedPoints[1])
        {
            yield return null;
        }
        semiTrailerHandler.WaitForStopAddResourcesTipper(centralPoint);
        while (!progressStepPassedPoints[2])
        {
            yield return null;
        }

        semiTrailerHandler.OnProgressEnd(false);
        semiTrailerHandler.SetActiveProgress(false);

        // Falls back to the crane's panel controller when no rover is attached.
        if (ConnectedRover == null)
        {
            connectRover(MonoSingleton<CrainManipulation>.Instance.RPC);
        }
        if (ConnectedRover != null)
        {
            ConnectedRover.RefreshUnloadProgressPanel(1f, RoverPanelController.ProgressRoverNotification.ProgressType.LOAD);
        }

        AnimationOnDropStuff();

        SetKinematicParentRigidbody();
        if (oldParticle)
        {
            DustParticl.SetActive(false);
        }
        rocksParticle.Stop();
        bucket.material.SetFloat("_DropStart", 0f);
        OnDropFinished();

        // The final steps restore the previous save and load permission and switch off the
        // handler's immortality that loading relies on.
        DataManager.Instance.RestoreLastStateOfCanSaveLoad();

        semiTrailerHandler.SetImortality(false);

        // Reports the amount held before loading started.
        MonoSingleton<GameEvents>.Instance.CallOnSemiTrailerUnload(startStuffValue);
    }

    

    public override float CalculateSimulatedAddStuffTime()
    {
        float inStorageSum = semiTrailerHandler.GetStorageSum();
        // Only what fits is counted: the smaller of the trailer's storage and the free space.
        float addedResources = Mathf.Min(inStorageSum, maxRB - actualRB);

        // Ticks times tick time plus the closing pause; with 100 units per tick and 0.1 s per
        // tick, 350 units give 3·0.1 + 1.25 = 1.55, while 300 units give (3 + 1)·0.1 + 1.25 =
        // 1.65.
        return ((int)(addedResources / loadingTempoRbPerTick)
            + (((addedResources % loadingTempoRbPerTick) == 0) ? 1 : 0)) * (loadingTempoTickTime) + 1.25f;
    }

    /// <summary>
    /// Performs the same end-of-drop cleanup without moving any resources, playing the drop sound,
    /// ending quests or raising the unload event; a rover must already be connected.
    /// </summary>
    public void ResetDropValues()
    {
        bucket.material.SetFloat("_Progress", 0f);
        SetTipperTriggerPosition(0f);
        ConnectedRover.RefreshUnloadProgressPanel(1f,RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);
        ConnectedRover.SetUnloadProgressPanelActive(false);
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            currAmmount[i] = 0;
        }
        for (int i = 0; i < fullTipperColliders.Count; i++)
        {
            fullTipperColliders[i].SetActive(false);
        }
        m_AudioSource.Stop();
        AnimationOnDropStuff();
        SetKinematicParentRigidbody();
        if (oldParticle)
        {
            DustParticl.SetActive(false);
        }
        rocksParticle.Stop();
        bucket.material.SetFloat("_DropStart", 0f);
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        OnDropFinished();
    }


    /// <summary>
    /// Runs the same tick-by-tick drain as DropStuffByTime, but it neither requires the drop zone
    /// nor hands the amounts to the semi-trailer handler, so the contents are discarded.
    /// </summary>
    public IEnumerator DropEmergencyStuffByTime()
    {
        m_AudioSource.Play();
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            ActualRB += currAmmount[i];
        }

        bool particleStopped = false;
        int startStuffValue = actualRB;
        while (actualRB > 0)
        {
            for (int i = 0; i < currAmmount.Length; i++)
            {
                if (currAmmount[i] > 0)
                {
                    int tickResourceAdd = Mathf.Clamp(currAmmount[i], 0, unloadingTempoRbPerTick);
                    currAmmount[i] -= tickResourceAdd;
                    ActualRB -= tickResourceAdd;
                    float fillProcentage = GetFillProcentage();
                    bucket.material.SetFloat("_Progress", fillProcentage);
                    SetTipperTriggerPosition(fillProcentage);

                    if (ConnectedRover == null)
                    {
                        connectRover(MonoSingleton<CrainManipulation>.Instance.RPC);
                    }
                    // Here too a rover is looked up on demand, so progress can be reported without
                    // one attached beforehand.
                    ConnectedRover.RefreshUnloadProgressPanel(Mathf.Abs(actualRB / (float)startStuffValue - 1f), RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);

                    sendStorageInfoToRover();
                    break;
                }
            }
            if (!particleStopped && actualRB < (stopParticleParam * maxRB))
            {
                rocksParticle.Stop();
                particleStopped = true;
            }
            yield return new WaitForSeconds(unloadingTempoTickTime);
        }

        bucket.material.SetFloat("_Progress", 0f);
        SetTipperTriggerPosition(0f);
        ConnectedRover.RefreshUnloadProgressPanel(1f, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);
        ConnectedRover.SetUnloadProgressPanelActive(false);
        ActualRB = 0;
        for (int i = 0; i < currAmmount.Length; i++)
        {
            currAmmount[i] = 0;
        }
        for (int i = 0; i < fullTipperColliders.Count; i++)
        {
            fullTipperColliders[i].SetActive(false);
        }

        m_AudioSource.Stop();
        AnimationOnDropStuff();
        SetKinematicParentRigidbody();
        if (oldParticle)
        {
            DustParticl.SetActive(false);
        }
        rocksParticle.Stop();
        bucket.material.SetFloat("_DropStart", 0f);
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        OnDropFinished();
        MonoSingleton<GameEvents>.Instance.CallOnSemiTrailerUnload(startStuffValue);
    }

    /// <summary>
    /// Empty by default; subclasses override it to react after each recycled addition.
    /// </summary>
    protected virtual void OnMassAdded() { }

    #region recycling

    private void CheckQuest()
    {
        if (MonoSingleton<QuestController>.Instance)
        {
            // Runs before the new rock is counted, so the 5000 threshold checks the amount held
            // before this rock.
            if (actualRB > 5000)
            {
                MonoSingleton<QuestController>.Instance.QuestEnd("10 PutRockInTrailer");
            }
            else
            {
                TutorialRocksMission.AddRockToBucket_WithQuestEnd();
            }
        }
    }

    private int AddToCurrentAmount(float mass, RockResources[] indexes, int howManyCanAdd)
    {
        int addedSum = 0;
        for (int i = 0; i < indexes.Length; i++)
        {
            // The share is looked up by loop position i, and each addition is clamped to the room
            // left; with shares 0.6 and 0.4, mass 100 and room 80, it adds 60 and then min(40, 20)
            // = 20, returning 80.
            currAmmount[(int)(indexes)[i]] += Mathf.Clamp(Mathf.RoundToInt((mass * i.GetProcentageSubcomponentByIndex())), 0, (howManyCanAdd - addedSum));
            addedSum += Mathf.Clamp(Mathf.RoundToInt((mass * i.GetProcentageSubcomponentByIndex())), 0, (howManyCanAdd - addedSum));
        }
        return addedSum;
    }

    public void RockAddMethodBody(Transform other, RockStats RS)
    {
        CheckQuest();
        // The rock's maxHP, scaled by conditions and rounded, serves as its mass.
        int rockMass = Mathf.RoundToInt(RS.maxHP.MultiplyRockMassByConditions());
        if (actualRB + rockMass > maxRB)
        {
            rockMass = maxRB - actualRB;
        }

        // The amount actually added can differ from the capped mass because each share is rounded
        // separately.
        rockMass = AddToCurrentAmount(rockMass, RS.getResources().GetSubComponentsByRockResource(), maxRB - actualRB);

        ActualRB += rockMass;
        // The total is updated before the visuals so that OnSomethingRecycled sees the new fill.
        OnSomethingRecycled();
        recyclingEffects(other.transform);
    }

    // Coroutine by usuniecie particle
    IEnumerator particleDestroyer(GameObject particle)
    {
        // Removes the spawned drop particle after four seconds.
        yield return new WaitForSeconds(4f);
        Destroy(particle);
    }

    // Coroutine do oszukanego usuniecia dzieci
    private IEnumerator rockEnumerator(GameObject other)
    {
        // Changes the rock's layer and saves its mining state right away, then waits two physics
        // steps before destroying it.
        other.layer = 8;
        MineableObject mo = other.GetComponent<MineableObject>();
        if (mo != null)
        {
            mo.Save();
        }
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        Destroy(other);
    }


    private bool CheckShredderTrigger(Collider other)
    {
        // A collider carrying a semi-trailer handler marks the drop zone and becomes the handler
        // that loading and unloading use.
        if(other.TryGetComponent<ISemiTrailerHandler>(out ISemiTrailerHandler semiTrailerHandler))
        {
            IsOnDropZone = true;
            this.semiTrailerHandler = semiTrailerHandler;
            return true;
        }
        return false;
    }

    public void recyclingEffects(Transform item)
    {
        StartCoroutine(rockEnumerator(item.gameObject));
        SoundManager.Instance.PlayClip(m_AudioSource, SoundManager.Instance.envClips, (int)(SoundManager.type_env_sfx.ITEM_RECYCLE_IN), false);
        // The particle appears at the item's horizontal position, and its height rises with the
        // fill, up to 0.4 above the bucket when full.
        StartCoroutine(particleDestroyer(Instantiate(dropParticle, new Vector3(item.transform.position.x, (transform.position.y + 0.4f*GetFillProcentage()), item.transform.position.z), this.transform.rotation)));

    }

    #endregion

    #region other

    /// <summary>
    /// Editor context-menu helper that fills to capacity and splits the load evenly across five
    /// resource types; integer division drops the remainder, so a capacity of 100003 gives 20000
    /// each.
    /// </summary>
    [ContextMenu("Napełnij przyczepke")]
    public void FillBucket()
    {
        ActualRB = MaxRB;
        currAmmount[0] = actualRB/5;
        currAmmount[1] = actualRB/5;
        currAmmount[2] = actualRB/5;
        currAmmount[3] = actualRB/5;
        currAmmount[4] = actualRB/5;
        bucket.material.DOFloat(1f, "_Progress", 1f);
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
    }

    public bool IsFull()
    {
        // Reads any amount at or above capacity as full.
        if (actualRB < maxRB)
        {
            return false;
        }
        return true;
    }

    public bool IsEmpty()
    {
        return (actualRB == 0);
    }
    #endregion

    #region ANIMATIONS

    protected virtual void AnimationOnTriggerExit()
    {
        // Wywolanie animacji podnoszenia i zamkniecia kuwety
        BucketAniamtor.SetBool("Clear", false);
        // Unlike AnimationOnDropStuff, this also fires the animator's PisckUp trigger; both reset
        // Clear and close the doors to −90 degrees over one second.
        BucketAniamtor.SetTrigger("PisckUp");
        Doors.DOLocalRotate(new Vector3(-90, 0, 0), 1f);
    }

    protected virtual void AnimationOnDropStuff()
    {
        // Wywolanie animacji podnoszenia i zamkniecia kuwety
        BucketAniamtor.SetBool("Clear", false);
        Doors.DOLocalRotate(new Vector3(-90, 0, 0), 1f);
    }

    #endregion


    protected override void SetKinematicParentRigidbody()
    {
        // Climbs three parents and then searches upward for a Rigidbody, which is set back to
        // non-kinematic.
        transform.parent.parent.parent.GetComponentInParent<Rigidbody>().isKinematic = false;
    }
}
