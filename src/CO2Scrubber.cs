/*
 * Runs a buildable scrubber that adds oxygen to the parent piece's oxygen section on each
 * hourUpdate tick, but only while it is powered, started and has its board installed. Two valves
 * each cycle through positions 0 to 2, and CheckCounters maps the pair of positions to a
 * multiplier from koef1, koef2 and koef3. That multiplier sets oxygen output, heat and power draw,
 * which the two coolers then scale. StartScrubber refuses to start, or explodes when heat is 100
 * or more, and the valves stay locked while it runs. State is saved and loaded per building ID
 * through ES2 and mirrored to coop peers as an on/off value plus a ten-value parameter block.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Most subscriptions and the first randomized parameters are set only in onBuildComplete, not in
/// Awake, so an unfinished build does not tick, save or take damage callbacks.
/// </summary>
public class CO2Scrubber : MonoBehaviour, IObjectInitializer, IPoweredDevice, ISynchronizedComponent
{
    [SerializeField] private ScrubberScreen screen;

    public ExplosionEffect expEffect;

    [SerializeField] private DevicePowerUsageController powerController;

    /// <summary>
    /// Multiplier used only when both valves are at position 2; it starts at 1 and is overwritten
    /// on load.
    /// </summary>
    public float koef1 = 1;

    /// <summary>
    /// Position of the first valve: a full valve turn adds one, and CheckCounters wraps 3 back to
    /// 0. counter2 does the same for the second valve.
    /// </summary>
    public int counter;
    public int counter2;

    //кран
    public Transform valve;
    public Transform valve2;
    public Transform coolerSwitch;
    public Transform coolerSwitch2;

    /// <summary>
    /// A non-null handle marks an animation in progress. Another of the same kind is refused until
    /// the coroutine clears it, so only one valve and one switch can move at a time.
    /// </summary>
    private Coroutine valveCor, switchCor;

    /// <summary>
    /// Each hourUpdate call adds one sixth of this to the oxygen store.
    /// </summary>
    public float oxygenProduction;
    /// <summary>
    /// Derived heat; starting the scrubber at 100 or more causes an explosion instead.
    /// </summary>
    public float temperatureCounter;

    public bool cooler1IsOn, cooler2IsOn;

    /// <summary>
    /// Rolled on a fresh build or by the coop host: koef2 in 0.7 to 0.9, koef3 in 0.5 to 0.7.
    /// </summary>
    public float koef2, koef3;

    /// <summary>
    /// Set while the scrubber runs or has no power; it blocks valve turns and cooler toggles.
    /// </summary>
    private bool valvesAreBlocked = false;

    private bool questFixScrubberIntroIsActive = false;

    public CO2ScrubberBoardController boardController;

    public List<cakeslice.Outline> knobsOutlines = new List<cakeslice.Outline>();

    public PieceParameters parentPiece;
    public PieceVitals thisPiece;
    public GameObject doorGameObj;
    private BuildingPiece piece;

    [HideInInspector] public bool scrubberIsActivated = false;


    public DeviceCreatedItem oxygenCreatedItem;
    [SerializeField] private DeviceCreatedItem co2CreatedItem;

    public CO2ScrubberTrigger scrubberTrigger;

    public Collider Co2CreatedItemCollider { get; private set; }
    public Collider OxygenCreatedItemCollider { get; private set; }

    /// <summary>
    /// When true, an oxygen bottle placed in the holder is marked as a quest item.
    /// </summary>
    private bool fillCO2Bottle;

    public DeviceCreatedItem Co2CreatedItem
    {
        get { return co2CreatedItem; }
    }

    public bool FillCO2Bottle
    {
        get { return fillCO2Bottle; }
        set { fillCO2Bottle = value; }
    }

    public const string CO2_BOTTLE = "Carbon dioxide Bottle";
    public const string OXYGEN_BOTTLE = "Oxygen Bottle";

    [SerializeField] private bool initFromScene = false;

    public event Action OnExploded;
    public event Action OnRepair;
    public event Action OnO2BootleFilled;

    #region Power
    /// <summary>
    /// Set by Activate from the power system; StartScrubber does nothing without it.
    /// </summary>
    private bool hasPower = false;
    private float powerNeeded = 0;

    public float PowerNeeded
    {
        get { return powerNeeded; }
    }
    #endregion

    #region Synchronization
    /// <summary>
    /// Raised while a received parameter block is applied, so CheckCounters does not send it
    /// straight back.
    /// </summary>
    private bool isSynchronizingNow = false;
    /// <summary>
    /// Ten-slot buffer allocated in Initialize together with Synchronizer; sends are skipped until
    /// then because Synchronizer is null.
    /// </summary>
    private NetworkValue[] scrubberValues;
    #endregion

    #region ObjectInitializer_Functions
    public void ObjectInitialize()
    {
        if (!initFromScene) return;
    }

    public void ObjectInitializeOnLoad()
    {
        if (!initFromScene) return;
    }
    #endregion

    /// <summary>
    /// Both bottle holders start with their colliders off, so nothing can be picked up until
    /// activateCreatedBottle enables them.
    /// </summary>
    private void Awake()
    {
        GetComponent<BuildStepByStep>().OnBuildComplete += onBuildComplete;

        //оба предмета в холдере по умолчанию деактивированы

        if (co2CreatedItem)
        {
            Co2CreatedItemCollider = co2CreatedItem.GetComponent<Collider>();
            Co2CreatedItemCollider.enabled = false;
        }

        if (oxygenCreatedItem)
        {
            OxygenCreatedItemCollider = oxygenCreatedItem.GetComponent<Collider>();
            OxygenCreatedItemCollider.enabled = false;
        }
        if(screen!= null)
            screen.startButton.setTextSart();
    }

    /// <summary>
    /// Finds the parent piece if none is assigned, subscribes to the tick, save and load events,
    /// and wires health and power. Coefficients are rolled only for a new single-player scrubber;
    /// loads restore them from the save, and in coop Initialize rolls them.
    /// </summary>
    public void onBuildComplete()
    {
        if (parentPiece == null)
        {
            parentPiece = GetComponentInParent<PieceParameters>();
        }

        MainTimeControler.waterManager.afterDevicesBeforeUpdateEvent += hourUpdate;

        DataManager.OnLoadDataAfter2xBuildings += onLoad;
        DataManager.OnSaveData += onSave;

        doorGameObj.SetActive(true);

        piece = GetComponent<BuildingPiece>();
        thisPiece.Entity.Health.AddChangeListener(onChangeHealth);


        powerController.Initialize(this, thisPiece);

        if (!DataManager.isLoadData && !Evlemex.OccupyMars.MarsCoop.MarsCoopManager.CoopActive)
        {
            koef2 = UnityEngine.Random.Range(0.7f, 0.9f);
            koef3 = UnityEngine.Random.Range(0.5f, 0.7f);

            // Matches valve positions 0 and 0; for example, koef3 = 0.6 gives a factor of 0.36.
            CalculateScrubberParameters(koef3 * koef3);
        }
    }

    /// <summary>
    /// Below 75% of max health the scrubber stops and the repair text shows; StartScrubber uses the
    /// same threshold. For example, with max 200, health 149 stops it and 150 allows a start.
    /// </summary>
    private void onChangeHealth()
    {
        if (thisPiece.Entity.Health.Get() >= (0.75 * thisPiece.m_MaxHealth))
        {
            screen.hideRepairText();
        }
        else
        {
            if (scrubberIsActivated)
            {
                StopScrubber();
            }
            screen.showRepairText();
        }
    }

    /// <summary>
    /// The static event unsubscriptions always run; the rest is skipped during scene unloading.
    /// </summary>
    private void OnDestroy()
    {
        DataManager.OnLoadDataAfter2xBuildings -= onLoad;
        DataManager.OnSaveData -= onSave;

        MainTimeControler.waterManager.afterDevicesBeforeUpdateEvent -= hourUpdate;

        if (!DataManager.Instance.DuringSceneUnloading)
        {
            GetComponent<BuildStepByStep>().OnBuildComplete -= onBuildComplete;

            // Stops a running scrubber as if its board had been removed.
            if (boardController.isInstalled && parentPiece != null)
                onBoardChange(false);

            if (!parentPiece) return;

            thisPiece.Entity.Health.RemoveChangeListener(onChangeHealth);
        }
    }

    /// <summary>
    /// Adds a sixth of oxygenProduction per call, but only with the board installed, enough supply
    /// on the parent power device and the scrubber running. Exceptions are caught and logged here,
    /// so they do not propagate into the event that invoked this handler.
    /// </summary>
    public void hourUpdate()
    {
        try
        {
            if (boardController.isInstalled && parentPiece.powerDevice.isEnoughValue() && scrubberIsActivated)
            {
                parentPiece.oxygenDevice.getSection().AddGeneratedToStore(oxygenProduction / 6);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// Spawns a copy of the effect at the template's position and deals 80% of max health as
    /// damage, which drops a full-health scrubber to 20%, below the 75% start threshold. One second
    /// later it checks whether the local player died, for the achievement.
    /// </summary>
    public void explode()
    {
        ExplosionEffect g = Instantiate(expEffect);
        g.transform.position = expEffect.transform.position;

        g.gameObject.SetActive(true);

        OnExploded?.Invoke();

        var healthEventData = GameControllerSecond.MemoryBuffer.HealthEventData.Set(-thisPiece.m_MaxHealth * 0.8f, null, default, default, 0);
        thisPiece.Try_ChangeHealth(healthEventData, EntityEventHandler.DamageType.Explosion, g.CanDestroyObjects);

        StartCoroutine(CheckPlayerHP(GameController.LocalPlayer));
    }

    #region Управление и таймер
    //Задвигаем/выдвигаем клапан
    public void moveValve()
    {
        // Refused while the valves are locked or while either valve is turning, because both
        // valves share valveCor.
        if (!valvesAreBlocked && valveCor == null)
        {
            valveCor = StartCoroutine(valveEnumerator(valve));
        }
    }

    public void moveValve2()
    {
        if (!valvesAreBlocked && valveCor == null)
        {
            valveCor = StartCoroutine(valveEnumerator(valve2));
        }
    }

    /// <summary>
    /// The sign of the rotation step decides the direction; only one switch animation can run at a
    /// time.
    /// </summary>
    public void moveSwitch(Transform switchTransform, Vector3 rotation)
    {
        if (switchCor == null)
        {
            switchCor = StartCoroutine(switchEnumerator(switchTransform, rotation));
        }
    }

    public void moveSwitchBack(Transform switchTransform, Vector3 rotation)
    {
        if (switchCor == null)
        {
            switchCor = StartCoroutine(switchEnumerator(switchTransform, rotation));
        }
    }

    /// <summary>
    /// Flips the flag at once, but heat and power are recalculated only when the animation ends and
    /// calls CheckCounters. A toggle is 45 steps of 2 degrees around z, so on turns -90 degrees and
    /// off turns +90.
    /// </summary>
    public void ManageCooler()
    {
        if (valvesAreBlocked || switchCor != null)
        {
            return;
        }

        if (cooler1IsOn)
        {
            moveSwitchBack(coolerSwitch, new Vector3(0, 0, 2));
            cooler1IsOn = false;
        }
        else
        {
            moveSwitch(coolerSwitch, new Vector3(0, 0, -2));
            cooler1IsOn = true;
        }
    }

    /// <summary>
    /// Shares switchCor with the first cooler, so the two cooler switches never move together.
    /// </summary>
    public void ManageCooler2()
    {
        if (valvesAreBlocked || switchCor != null)
        {
            return;
        }

        if (cooler2IsOn)
        {
            moveSwitchBack(coolerSwitch2, new Vector3(0, 0, 2));
            cooler2IsOn = false;
        }
        else
        {
            moveSwitch(coolerSwitch2, new Vector3(0, 0, -2));
            cooler2IsOn = true;
        }
    }
    #endregion

    /// <summary>
    /// Base output from Values.ElecSubsValue scaled by the valve-position factor.
    /// </summary>
    private void CalculateOxygenProduction(float tempKoeficient)
    {
        oxygenProduction = Values.ElecSubsValue.SCRUBBER_OXYGEN_PRODUCTION;
        oxygenProduction *= tempKoeficient;
    }

    private void CalculateTemperature()
    {
        // Heat is linear in output: production 10 gives 96, and anything above about 10.42 reaches
        // 100 before coolers are applied.
        temperatureCounter = oxygenProduction * 9.6f;
    }

    private void CalculatePowerNeeded()
    {
        // For example, production 10 needs 4.8. While the scrubber runs, the new draw goes to the
        // power controller at once.
        powerNeeded = oxygenProduction * 0.48f;
        if (scrubberIsActivated)
        {
            powerController.UpdatePowerUsage(powerNeeded, powerNeeded);
        }
    }

    /// <summary>
    /// Order matters, because temperature and power both read the oxygenProduction set first.
    /// </summary>
    private void CalculateScrubberParameters(float koeficient)
    {
        CalculateOxygenProduction(koeficient);
        CalculateTemperature();
        CalculatePowerNeeded();
    }

    /// <summary>
    /// Scales the fresh values from CalculateScrubberParameters, so it has to run right after that
    /// method; a second call without a recalculation would compound. Two coolers give heat ×0.7 and
    /// power ×1.5, one gives ×0.8 and ×1.25. For example, heat 96 with both coolers becomes 67.2.
    /// </summary>
    private void CheckIfCoolersOn()
    {
        if (cooler1IsOn && cooler2IsOn)
        {
            temperatureCounter *= 0.7f;
            powerNeeded *= 1.5f;
        }
        else if (cooler1IsOn || cooler2IsOn)
        {
            temperatureCounter *= 0.8f;
            powerNeeded *= 1.25f;
        }

        if (scrubberIsActivated)
        {
            powerController.UpdatePowerUsage(powerNeeded, powerNeeded);
        }

        screen.UpdateText();
    }

    #region Enumerators COROUTINES
    /// <summary>
    /// Applies sideToRotate 45 times with a short wait between steps, then recalculates and frees
    /// switchCor for the next toggle.
    /// </summary>
    private IEnumerator switchEnumerator(Transform switchTransform, Vector3 sideToRotate)
    {
        int tempCounter = 0;

        while (tempCounter != 45)
        {
            yield return new WaitForSeconds(0.005f);
            tempCounter++;
            switchTransform.transform.localEulerAngles += sideToRotate;
        }

        CheckCounters();
        switchCor = null;
    }

    /// <summary>
    /// Turns 4 degrees 90 times, one full 360-degree turn, then advances only that valve's position
    /// counter.
    /// </summary>
    private IEnumerator valveEnumerator(Transform valveTransform)
    {
        int tempCounter = 0;

        while (tempCounter != 90)
        {
            yield return new WaitForSeconds(0.005f);
            tempCounter++;
            valveTransform.transform.localEulerAngles += new Vector3(0, 0, 4);
        }

        if (valveTransform == valve)
        {
            counter++;
        }
        else if (valveTransform == valve2)
        {
            counter2++;
        }

        // Recomputes output, heat and power for the new position before the heat check below reads
        // temperatureCounter.
        CheckCounters();
        valveCor = null;
        // A start made while the valve turned checked the old heat.
        if (scrubberIsActivated && temperatureCounter >= 100)
        {
            StopScrubber();
            explode();
        }
        SendSynchronizeScrubberParametersRequest();
    }
    #endregion

    /// <summary>
    /// Wraps each counter into 0 to 2 and maps the unordered pair to a factor: 0/0 koef3², 0/1
    /// koef2·koef3, 0/2 koef3, 1/1 koef2², 1/2 koef2, 2/2 koef1. With koef2 0.8 and koef3 0.6 these
    /// are 0.36, 0.48, 0.6, 0.64, 0.8 and 1, so 2/2 gives the most output and heat.
    /// </summary>
    public void CheckCounters()
    {
        if (counter >= 3)
        {
            counter = 0;
        }
        if (counter2 >= 3)
        {
            counter2 = 0;
        }

        bool c1pos0c2pos0 = counter == 0 && counter2 == 0;
        bool c1pos0c2pos1_c1pos1c2pos0 = (counter == 0 && counter2 == 1) || (counter == 1 && counter2 == 0);
        bool c1pos0c2pos2_c1pos2c2pos0 = (counter == 0 && counter2 == 2) || (counter == 2 && counter2 == 0);
        bool c1pos1c2pos2_c1pos2c2pos1 = (counter == 1 && counter2 == 2) || (counter == 2 && counter2 == 1);
        bool c1pos2c2pos2 = counter == 2 && counter2 == 2;
        bool c1pos1c2pos1 = counter == 1 && counter2 == 1;

        if (c1pos0c2pos0)
        {
            CalculateScrubberParameters(koef3 * koef3);
        }
        else if (c1pos0c2pos1_c1pos1c2pos0)
        {
            CalculateScrubberParameters(koef2 * koef3);
        }
        else if (c1pos0c2pos2_c1pos2c2pos0)
        {
            CalculateScrubberParameters(koef3);
        }
        else if (c1pos1c2pos2_c1pos2c2pos1)
        {
            CalculateScrubberParameters(koef2);
        }
        else if (c1pos2c2pos2)
        {
            CalculateScrubberParameters(koef1);
        }
        else if (c1pos1c2pos1)
        {
            CalculateScrubberParameters(koef2 * koef2);
        }

        // Coolers must scale the values just chosen above, so this call comes after the selection.
        CheckIfCoolersOn();
        screen.UpdateText();
        SendSynchronizeScrubberParametersRequest();
    }

    #region Start Stop Scrubber
    /// <summary>
    /// Returns true only when the scrubber actually starts. Without power nothing happens, and at
    /// heat 100 or more it explodes instead. Otherwise it needs an installed, unbroken board and
    /// health of at least 75% of max. A pending quest repair event fires before those checks, so it
    /// fires even if they fail.
    /// </summary>
    public bool StartScrubber()
    {
        if (!hasPower)
        {
            return false;
        }

        // A cooler switch still turning has already set its flag, so the heat is brought up to
        // date before the check. A valve still turning is checked when it stops.
        if (switchCor != null)
        {
            CheckCounters();
        }

        if (temperatureCounter >= 100)
        {
            explode();
            return false;
        }

        if(questFixScrubberIntroIsActive)
        {
            OnRepair?.Invoke();
            questFixScrubberIntroIsActive = false;
        }

        if (boardController.isInstalled && boardController.isBroken == false && (thisPiece.Entity.Health.Get() >= (0.75 * thisPiece.m_MaxHealth)))
        {
            // Locks the valves so output cannot change until StopScrubber.
            valvesAreBlocked = true;
            scrubberIsActivated = true;
            screen.startButton.UpdateButton();

            powerController.UpdatePowerUsage(powerNeeded, powerNeeded);
            SendSynchronizeOnOffStateRequest();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Drops power usage to zero, unlocks the valves and sends the off state; a peer that is
    /// already off ignores it.
    /// </summary>
    public void StopScrubber()
    {
        powerController.UpdatePowerUsage(0, 0);

        valvesAreBlocked = false;
        scrubberIsActivated = false;
        screen.startButton.UpdateButton();
        SendSynchronizeOnOffStateRequest();
    }
    #endregion

    /// <summary>
    /// Only board removal matters and stops a running scrubber; installing a board starts nothing.
    /// </summary>
    public void onBoardChange(bool state)
    {
        if (parentPiece == null)
        {
            return;
        }

        if (state == false)
        {
            if (scrubberIsActivated)
            {
                StopScrubber();
            }
        }
    }

    private IEnumerator CheckPlayerHP(PlayerEventHandler handler)
    {
        yield return new WaitForSeconds(1f);
        if (handler.Health.Get() <= 0)
        {
            GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.ScrubberExplosion);
        }
    }

    #region Co2Bottle
    // Активировать картридж-контейнер с O или С (в зависимости от названия item-а)
    public void createBottle(SavableItem newSavableItem)
    {
        // Any name other than the two bottle constants shows nothing.
        string itemName = newSavableItem.ItemData.Name;

        switch (itemName)
        {
            case OXYGEN_BOTTLE:
                ActivateOxygenBottleGameObject(newSavableItem);
                break;
            case CO2_BOTTLE:
                ActivateCO2BottleGameObject(newSavableItem);
                break;

        }
    }

    /// <summary>
    /// Shown with its collider off; activateCreatedBottle later makes it collectable.
    /// </summary>
    private void ActivateOxygenBottleGameObject(SavableItem newSavableItem)
    {
        oxygenCreatedItem.ItemToAdd = newSavableItem;
        OxygenCreatedItemCollider.enabled = false;
        oxygenCreatedItem.gameObject.SetActive(true);
        if (fillCO2Bottle)
            oxygenCreatedItem.ItemToAdd.QuestItem = true;
    }

    private void ActivateCO2BottleGameObject(SavableItem newSavableItem)
    {
        co2CreatedItem.ItemToAdd = newSavableItem;
        Co2CreatedItemCollider.enabled = false;
        co2CreatedItem.gameObject.SetActive(true);
    }


    // Сбор запросов на фильтрацию кислорода
    public void ConsumeWater(float howMany)
    {
        // howMany is passed by reference to the section.
        parentPiece.oxygenDevice.getSection().consumeSomeWater(ref howMany);
    }

    /// <summary>
    /// Makes whichever holder is visible collectable; OnO2BootleFilled fires only for the oxygen
    /// holder.
    /// </summary>
    public void activateCreatedBottle()
    {
        if (co2CreatedItem.gameObject.activeSelf == true)
            Co2CreatedItemCollider.enabled = true;
        if (oxygenCreatedItem.gameObject.activeSelf == true)
        {
            OnO2BootleFilled?.Invoke();
            OxygenCreatedItemCollider.enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Opening enables the trigger at once; closing hands the disable to a coroutine.
    /// </summary>
    public void toogleTrigger(Door door)
    {
        if (door.Open)
        {
            scrubberTrigger.gameObject.SetActive(door.Open);
        }
        else
        {
            StartCoroutine(disableTriggerEnumerator());
        }
    }

    /// <summary>
    /// Holds the trigger on layer 23 for one frame before deactivating it, then returns it to layer
    /// 14 so it is on that layer when next enabled.
    /// </summary>
    private IEnumerator disableTriggerEnumerator()
    {
        scrubberTrigger.gameObject.layer = 23;
        yield return null;
        scrubberTrigger.gameObject.SetActive(false);
        scrubberTrigger.gameObject.layer = 14;
    }

    public void toogleOutlines(bool value)
    {
        foreach (cakeslice.Outline outline in knobsOutlines)
        {
            outline.enabled = value;
        }
    }

    /// <summary>
    /// Flags the next start to raise OnRepair. On a fresh game it sets both valves to position 2
    /// (factor koef1); on load it keeps the saved counters.
    /// </summary>
    public void SetScrubberForTheQuest()
    {
        questFixScrubberIntroIsActive = true;

        if (!DataManager.isLoadData)
        {
            counter = 2;
            counter2 = 2;
            CheckCounters();
        }
    }

    #region Save_Load
    /// <summary>
    /// Saves under a tag built from the building ID; ID 42 gives BuildingSpecificData?tag=B42CO2.
    /// onLoad and Load_V1 build the same string, so all three must stay in step.
    /// </summary>
    public void onSave()
    {
        try
        {
            string id = "B" + piece.ID.ToString();

            CO2ScrubberES2_V1 es2 = new CO2ScrubberES2_V1(this);
            ES2.Save(es2, "BuildingSpecificData?tag=" + id + "CO2");
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    public void onLoad()
    {
        try
        {
            string id = "B" + piece.ID.ToString();

            // Without a saved entry, the build-time state stays.
            if (ES2.Exists("BuildingSpecificData?tag=" + id + "CO2"))
            {
                Load_V1(id);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void Load_V1(string id)
    {
        CO2ScrubberES2_V1 fromES2 = ES2.Load<CO2ScrubberES2_V1>("BuildingSpecificData?tag=" + id + "CO2");

        LoadScrubberSettings(fromES2);
        LoadBottle(fromES2, fromES2.ItemName);
    }

    /// <summary>
    /// Cooler switches jump straight to the on angle (45 steps of -2, so -90 degrees) instead of
    /// animating. The coefficients are assigned before CheckCounters so the factor uses saved
    /// values. A saved running state forces hasPower true so StartScrubber can run, though board or
    /// health checks can still stop it.
    /// </summary>
    private void LoadScrubberSettings(CO2ScrubberES2_V1 fromES2)
    {
        counter = fromES2.valveCounter1;
        counter2 = fromES2.valveCounter2;

        cooler1IsOn = fromES2.coller1;
        cooler2IsOn = fromES2.coller2;

        //Coolers load takes place here

        if (cooler1IsOn == true)
        {
            if (coolerSwitch.Equals(null))
            {
                Debug.LogError($"Somehow coolerswitch was null on {this}");
            }
            else
            {
                coolerSwitch.transform.localEulerAngles = coolerSwitch.transform.localEulerAngles + 45 * new Vector3(0, 0, -2);
            }
        }

        if (cooler2IsOn == true)
        {
            if (coolerSwitch2.Equals(null))
            {
                Debug.LogError($"Somehow coolerswitch2 was null on {this}");
            }
            else
            {

                coolerSwitch2.transform.localEulerAngles = coolerSwitch2.transform.localEulerAngles + 45 * new Vector3(0, 0, -2);
            }
        }

        koef1 = fromES2.koef1;
        koef2 = fromES2.koef2;
        koef3 = fromES2.koef3;
        CheckCounters();

        if (fromES2.scrubberIsActivated == true)
        {
            hasPower = true;
            StartScrubber();
        }

        if (parentPiece)
        {
            onChangeHealth();
        }

        screen.startButton.UpdateButton();
    }

    /// <summary>
    /// If createdItem[0] is false both holders are hidden; otherwise one bottle named by the save
    /// is rebuilt from the item database and made collectable at once.
    /// </summary>
    private void LoadBottle(CO2ScrubberES2_V1 fromES2, string bottleName)
    {
        if (fromES2.createdItem[0] == false)
        {
            co2CreatedItem.gameObject.SetActive(false);
            oxygenCreatedItem.gameObject.SetActive(false);
            return;
        }

        ItemData template;
        MonoSingleton<InventoryController>.Instance.Database.FindItemByName(bottleName, out template);
        SavableItem newSavableItem = new SavableItem(template, 1);
        createBottle(newSavableItem);
        activateCreatedBottle();
    }
    #endregion


    #region Power
    public DevicePowerUsageController PowerUsageController
    {
        get { return powerController; }
    }

    /// <summary>
    /// Reports power state, not whether the scrubber is running.
    /// </summary>
    public bool IsActivated
    {
        get { return hasPower; }
    }

    public event Action OnDeviceActivated;
    public event Action OnDeviceDeactivated;

    /// <summary>
    /// Called by the power system. Power on unlocks the valves unless the scrubber runs. Power off
    /// stops it unless the cut came from lack of energy, which leaves scrubberIsActivated set;
    /// either way the valves lock.
    /// </summary>
    public void Activate(bool activate)
    {
        if (activate)
        {
            hasPower = true;
            if (!scrubberIsActivated)
            {
                valvesAreBlocked = false;
            }
            OnDeviceActivated?.Invoke();
        }
        else
        {
            if (!powerController.DisabledByNotEnoughtEnergy)
            {
                StopScrubber();
            }
            hasPower = false;
            valvesAreBlocked = true;
            OnDeviceDeactivated?.Invoke();
        }
    }
    #endregion

    #region Synchronization
    public ISynchronizer Synchronizer { get; set; }

    public int ComponentId { get; set; }

    /// <summary>
    /// Names and sizes must match the send calls: one value for on/off and ten for the parameter
    /// block.
    /// </summary>
    public List<DeclaredParameter> GetDeclaredParameters()
    {
        List<DeclaredParameter> declaredParameters = new List<DeclaredParameter>()
        { new DeclaredParameter("isEnabledDisabled", 1), new DeclaredParameter("scrubbterParameters", 10) };

        return declaredParameters;
    }

    /// <summary>
    /// The side that initializes the server rolls the coefficients and broadcasts them; other sides
    /// get them through ReceiveUpdatedParameter.
    /// </summary>
    public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
    {
        Synchronizer = synchronizer;
        ComponentId = componentId;
        scrubberValues = new NetworkValue[10];
        if (serverInitializeByYou)
        {
            MarsCoopLog.Log(this, "Setting initial scrubber parameters", MarsCoopLog.LogColor.Cyan);
            koef2 = UnityEngine.Random.Range(0.7f, 0.9f);
            koef3 = UnityEngine.Random.Range(0.5f, 0.7f);

            CalculateScrubberParameters(koef3 * koef3);
            UpdateScrubberValues();
            SendSynchronizeScrubberParametersRequest();
        }
    }

    private void SendSynchronizeOnOffStateRequest()
    {
        if (Synchronizer == null || !Synchronizer.Initialized || isSynchronizingNow)
        {
            return;
        }

        NetworkValue networkValue = new NetworkValue(scrubberIsActivated);
        Synchronizer.SendValueSynchronizeRequest(ComponentId, networkValue, "isEnabledDisabled", 0);
    }

    /// <summary>
    /// This index order is the wire format ReceiveUpdatedParameter reads: 0–1 coefficients, 2–3
    /// coolers, 4–5 counters, 6–7 valve local angles, 8–9 switch world angles.
    /// </summary>
    private void UpdateScrubberValues()
    {
        scrubberValues[0] = new NetworkValue(koef2);
        scrubberValues[1] = new NetworkValue(koef3);
        scrubberValues[2] = new NetworkValue(cooler1IsOn);
        scrubberValues[3] = new NetworkValue(cooler2IsOn);
        scrubberValues[4] = new NetworkValue(counter);
        scrubberValues[5] = new NetworkValue(counter2);
        scrubberValues[6] = new NetworkValue(valve.localEulerAngles);
        scrubberValues[7] = new NetworkValue(valve2.localEulerAngles);
        scrubberValues[8] = new NetworkValue(coolerSwitch.rotation.eulerAngles);
        scrubberValues[9] = new NetworkValue(coolerSwitch2.rotation.eulerAngles);
    }

    private void SendSynchronizeScrubberParametersRequest()
    {
        if (Synchronizer == null || !Synchronizer.Initialized || isSynchronizingNow)
        {
            return;
        }

        UpdateScrubberValues();

        NetworkValue[] values = scrubberValues;
        NetworkParameter parameter = new NetworkParameter("scrubbterParameters", values);
        Synchronizer.SendParameterSynchronizeRequest(ComponentId, parameter);
    }

    /// <summary>
    /// Applies a peer's state, then recalculates with isSynchronizingNow raised so the result is
    /// not sent back.
    /// </summary>
    public void ReceiveUpdatedParameter(NetworkParameter parameter)
    {
        koef2 = parameter.Values[0].FloatVal.Value;
        koef3 = parameter.Values[1].FloatVal.Value;

        cooler1IsOn = parameter.Values[2].BoolVal.Value;
        cooler2IsOn = parameter.Values[3].BoolVal.Value;

        counter = parameter.Values[4].IntVal.Value;
        counter2 = parameter.Values[5].IntVal.Value;

        valve.localEulerAngles = parameter.Values[6].Vector3Val.Value;
        valve2.localEulerAngles = parameter.Values[7].Vector3Val.Value;

        coolerSwitch.eulerAngles = parameter.Values[8].Vector3Val.Value;
        coolerSwitch2.eulerAngles = parameter.Values[9].Vector3Val.Value;

        isSynchronizingNow = true;
        CheckCounters();
        isSynchronizingNow = false;
    }

    /// <summary>
    /// Only the on/off value arrives here, and a state equal to the current one is ignored. A
    /// remote start still goes through the local checks in StartScrubber, so it can fail or
    /// explode.
    /// </summary>
    public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex)
    {
        bool isActive = value.BoolVal.Value;
        
        if (isActive == scrubberIsActivated)
        {
            return;
        }

        if (isActive)
        {
            StartScrubber();
        }
        else
        {
            StopScrubber();
        }
    }
    #endregion
}
