/*
 * Drives a handheld detector tool that guides the player to water and miner spots and scans rocks
 * for their resource makeup. OnEnable sets range and scan speed from the tool level, starts a
 * coroutine that wears the tool down, subscribes to cancel and equipped-item events, and schedules
 * Calculate every five seconds; OnDisable undoes each of these steps. Calculate picks the nearest
 * spots from the terrain-spawned objects into currentSpot and currentMinerSpot, and Update reads
 * them every frame to drive panels, beep volume, the compass target and a well or miner build
 * preview. Rock scanning along the view ray comes first in Update and, while a rock is hit, blocks
 * all spot feedback. Map pins are stored on each water spot's data, so pin state is re-read from
 * the spot on every Calculate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TechTree.Features;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.WaterSpotSytem;
using Evlemex.OccupyMars.MinerSpotSytem;
using UltimateSurvival.Crafting;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.Notification;
using Constants = UltimateSurvivalMod.Constants;
using MapMagic;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.QuestSystem;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Expects an FPTool and an AudioSource on the same object, and a local player with a
/// PlayerBuilder; OnEnable and Update use these without null checks.
/// </summary>
public class WaterDetector : MonoBehaviour
{
    [Header("Tool Durability")]
    [SerializeField] protected ToolDurability toolDurability;
    [SerializeField] protected TextMeshProUGUI minerSpotDistanceText;
    [SerializeField] protected TextMeshProUGUI minerSpotResourceCountText;
    [SerializeField] protected TextMeshProUGUI minerSpotCurrentResourceCountText;
    [SerializeField] protected TextMeshProUGUI minerSpotResourceTypeText;
    [SerializeField] protected TextMeshProUGUI distanceText;
    [SerializeField] protected TextMeshProUGUI spotVolumeText;
    [SerializeField] protected TextMeshProUGUI efficiencyText;
    [SerializeField] protected TextMeshProUGUI inflowText;
    [SerializeField] protected TextMeshProUGUI deviceRangeText;
    [SerializeField] protected TextMeshProUGUI currentWaterSpotVolumeText;
    [SerializeField] protected RectTransform vave;
    [SerializeField] protected GameObject popupBuild;
    [SerializeField] protected GameObject waterPanel;
    [SerializeField] protected GameObject rockPanel;
    [SerializeField] protected GameObject minerPanel;
    [SerializeField] protected GameObject outOfRangePanel;

    [Space(10)]
    [Header("Kolor strzałki na kompasie")]
    [SerializeField] protected Color targetColor;

    [Space(10)]
    [Header("Prefab studni")]
    [SerializeField] protected BuildingPiece buildableObjectWell;
    [SerializeField] protected BuildingPiece buildableObjectMiner;
    [SerializeField] protected BuildingPiece buildableObjectMinerSmall;
    protected BuildingPiece selectedBuildableObject;
    protected BuildingPiece currentBuildableObject;
    protected bool moveClicked;
    /// <summary>
    /// All bits set with layers 2 and 27 cleared, so the rock-scan raycast skips those two layers.
    /// </summary>
    [SerializeField] private LayerMask scanLayers = -1 ^ (1 << 2) ^ (1 << 27);
    /// <summary>
    /// Both lists are cleared and rebuilt from the spot controllers on each Calculate, so they only
    /// hold the spots loaded at that moment.
    /// </summary>
    protected List<WaterSpot> mSpots = new List<WaterSpot>();
    protected List<MinerSpot> minerSpots = new List<MinerSpot>();

    /// <summary>
    /// Filled once in Awake from the item database icons and passed on to SetTextAndImages.
    /// </summary>
    protected Sprite ironImage;
    protected Sprite calciumImage;
    protected Sprite siliconImage;
    protected Sprite aluminiumImage;
    protected Sprite uraniumImage;

    [Space(10)]
    [SerializeField] protected Image MainImage;
    [SerializeField] protected TextMeshProUGUI mainComponentName;   
    [SerializeField] protected TextMeshProUGUI mainRockValue;
    [SerializeField] protected Image othersImage1;
    [SerializeField] protected Image othersImage2;
    [SerializeField] protected Image othersImage3;
    [SerializeField] protected Image othersImage4;
    [SerializeField] protected TextMeshProUGUI othersText1;
    [SerializeField] protected TextMeshProUGUI othersText2;
    [SerializeField] protected TextMeshProUGUI othersText3;
    [SerializeField] protected TextMeshProUGUI othersText4;
    [SerializeField] protected TextMeshProUGUI rockValueText1;
    [SerializeField] protected TextMeshProUGUI rockValueText2;
    [SerializeField] protected TextMeshProUGUI rockValueText3;
    [SerializeField] protected TextMeshProUGUI rockValueText4;
    [SerializeField] protected Image progressBar;

    [SerializeField] protected GameObject mainPanel;
    [SerializeField] protected GameObject othersPanel;

    [HideInInspector]
    protected bool showPreview = false; //jeżeli true to item jest dostępny do użycia

    /// <summary>
    /// detectDistance is the water-spot range beyond which the out-of-range panel shows;
    /// scaningDistance is the length of the rock-scan ray. Both come from the tool level in
    /// OnEnable.
    /// </summary>
    protected float detectDistance;
    protected float scaningDistance;
    protected WaterSpot currentSpot;
    protected MinerSpot currentMinerSpot;

    //Pin on the map.
    protected MapPin waterSpotMapPin;
    /// <summary>
    /// Mirrors whether the current water spot already carries a pin; Update uses it to decide
    /// between creating and removing the pin.
    /// </summary>
    protected bool isSpotMapPinToggled;
    /// <summary>
    /// Each flag is held true for two seconds after its console message, so rapid toggling doesn't
    /// stack notifications.
    /// </summary>
    protected bool isIgnoreAddedMapPinNotification;
    protected bool isIgnoreRemovedMapPinNotification;

    /// <summary>
    /// Scratch value for the nearest-spot search, shared by both Calculate helpers.
    /// </summary>
    protected float minDistance;
    /// <summary>
    /// Proximity from 0 to 100 that sets the wave height, the beep volume and the preview tint.
    /// </summary>
    protected float percent;
    protected bool canBuild;
    /// <summary>
    /// Fixed on the first enable; later enables skip the level switch.
    /// </summary>
    protected ToolLevels detectorLevel;
    protected BuildingHelpers mBuildingHelpers;
    protected Color colorDefault;
    protected GameObject currentObject;
    /// <summary>
    /// Set once the rock under the ray has been fully scanned; cleared when the ray hits another
    /// object or nothing.
    /// </summary>
    protected bool scaningFinish;
    protected float scaningSpeed;
    protected Ray rockDetectionRay;
    /// <summary>
    /// Tracks whether a compass target is registered and for which transform, so it can be removed
    /// before another is added.
    /// </summary>
    protected bool targetPointCreated;
    protected Transform targetPointTransform;
    /// <summary>
    /// Handle of DurabilityHoldCor; null when it isn't running, which is how OnEnable knows it may
    /// start it.
    /// </summary>
    protected Coroutine durabilityCor;
    /// <summary>
    /// Hotbar index the tool was in when the coroutine started, reselected when the hotbar loses
    /// its selection.
    /// </summary>
    protected int slot;
    /// <summary>
    /// Set when the equipped item changes; the durability loop checks it and ends on its next pass.
    /// </summary>
    protected bool forceStopCor;

    [SerializeField] protected int clickCounter;
    private AudioSource _as;

    /// <summary>
    /// Optional; when absent, the sonar material, camera stencil and scan-type setup are all
    /// skipped.
    /// </summary>
    [SerializeField] protected MinerSonarOperator minerSonarOperator;
    /// <summary>
    /// Looked up once in Awake; gate the small miner preview and switching to the big miner by
    /// scroll.
    /// </summary>
    protected Feature smallMinerDetectorFeature;
    protected Feature bigMinerDetectorFeature;

    void OnEnable()
    {
        // Starts the drain only if the tool is usable and no earlier run is still alive, so
        // re-enabling doesn't start a second drain.
        if (toolDurability && !toolDurability.ToolUnusable && durabilityCor == null)
        {
            slot = MonoSingleton<InventoryController>.Instance.hotbar.getIndexOfSelected();
            forceStopCor = false;
            durabilityCor = StartCoroutine(DurabilityHoldCor(Values.ToolDurabilityValues.WATER_DETECTOR_DURABILITY_MULTIPLIER));
        }

        isIgnoreAddedMapPinNotification = false;
        isIgnoreRemovedMapPinNotification = false;

        // mBuildingHelpers stays non-null after the first enable, so the level table and audio
        // lookup run only once per instance.
        if (mBuildingHelpers == null)
        {
            if (!_as)
            {
                _as = GetComponent<AudioSource>();
            }
            mBuildingHelpers = GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers;
            
            detectorLevel = GetComponent<FPTool>()._level;

            // Levels differ in range, scan fill rate and ray length; Level_1 has a zero-length
            // scan ray. A level not listed leaves all three at zero.
            switch (detectorLevel)
            {
                case ToolLevels.Level_1:
                    detectDistance = 250f;
                    scaningSpeed = 0.5f;
                    scaningDistance = 0f;
                    break;

                case ToolLevels.Level_2:
                    detectDistance = 750f;
                    scaningSpeed = 0.5f;
                    scaningDistance = 15f;
                    break;

                case ToolLevels.Level_3:
                    detectDistance = 1500f;
                    scaningSpeed = 2f;
                    scaningDistance = 40f;
                    break;
            }
        }
        deviceRangeText.text = detectDistance.ToString();
        // Paired with the RemoveChangeListener and unsubscription in OnDisable, so repeated
        // enables don't add duplicate handlers.
        GameController.LocalPlayer.EquippedItem.AddChangeListener(OnChanged_EquippedItem);
        PlayerInputHandler.OnCancel += DetectCancel;
        popupBuild.SetActive(false);
        if (_as != null)
        {
            _as.enabled = false;
        }
        if (minerSonarOperator)
        {
            if (UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject)
            {
                UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject.ChangeSonarMaterial(true);
            }
            minerSonarOperator.ResetAll();
            GameController.WorldCamera.GetComponent<Evlemex.OccupyMars.Cameras.WorldCamera>().ToggleMinerSonarOperatorStencil(true);
            // Only the top level also shows miner spots on the sonar, matching Calculate, which
            // looks for miner spots only at Level_3.
            if (detectorLevel == ToolLevels.Level_3)
            {
                minerSonarOperator.ScanningType = MinerSonarOperator.ScanType.MINER_AND_WATER_SPOT;
            }
            else
            {
                minerSonarOperator.ScanningType = MinerSonarOperator.ScanType.WATER_SPOT;
            }
        }
        // First run after 0.1 s, then every 5 s. Until it runs, both spots are null and Update
        // does nothing unless a rock is in view.
        InvokeRepeating("Calculate", 0.1f, 5f);
    }

    /// <summary>
    /// Applies damage once per second until the tool becomes unusable or forceStopCor is set, then
    /// clears its handle so a later OnEnable may start it again.
    /// </summary>
    IEnumerator DurabilityHoldCor(float damage)
    {
        while (!toolDurability.ToolUnusable && !forceStopCor)
        {
            yield return new WaitForSeconds(1f);
            // A hotbar index of -1 means nothing is selected; the recorded slot is reselected
            // before damage is applied.
            if (MonoSingleton<InventoryController>.Instance.hotbar.getIndexOfSelected() == -1)
            {
                MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(slot);
            }
            toolDurability.ManageToolDurability(damage);

        }
        durabilityCor = null;
    }

    /// <summary>
    /// Sonar scan, miner spot search (top level only), water spot search, then pin state taken from
    /// the chosen water spot.
    /// </summary>
    void Calculate()
    {
        if (minerSonarOperator)
        {
            minerSonarOperator.Scan();
        }
        if (detectorLevel == ToolLevels.Level_3)
        {
            CalculateMinerSpot();
        }
        CalculateWaterSpot();

        // The pin lives on the spot's data, not here, so a pin made on an earlier enable or for
        // another spot is picked up again when that spot becomes current.
        if (currentSpot && currentSpot.WaterSpotNotMono.MapPin)
        {
            waterSpotMapPin = currentSpot.WaterSpotNotMono.MapPin;
            isSpotMapPinToggled = true;
        }
        else
        {
            waterSpotMapPin = null;
            isSpotMapPinToggled = false;
        }
        
    }

    /// <summary>
    /// Flattens the controller's nested collection into minerSpots, then keeps the current spot
    /// unless a strictly nearer one exists. Example: current at 120, others at 80 and 100; 80
    /// replaces it and 100 does not beat 80.
    /// </summary>
    protected void CalculateMinerSpot()
    {
        minerSpots.Clear();
        foreach (var key in UltimateSurvivalMod.GameControllerSecond.Instance.MinerSpotController.TerrainSpawnedObjectList)
        {
            foreach (var w in key.Value)
            {
                foreach (var m in w.Value)
                {
                    if (m.MinerSpot)
                    {
                        minerSpots.Add(m.MinerSpot);
                    }
                }
            }
        }
        // With no spots loaded, the previous selection and texts are left as they are.
        if (minerSpots.Count == 0)
        {
            return;
        }
        if (currentMinerSpot == null)
        {
            currentMinerSpot = minerSpots[0];
        }
        minDistance = CalculateDistance(currentMinerSpot.transform);
        for (int i = 0; i < minerSpots.Count; i++)
        {
            float distance = CalculateDistance(minerSpots[i].transform);
            if (minDistance > distance && currentMinerSpot != minerSpots[i])
            {
                currentMinerSpot = minerSpots[i];
                minDistance = distance;
            }
        }
        // These two texts change only every five seconds; the live distance and current count are
        // written by Update.
        minerSpotResourceCountText.text = currentMinerSpot.MinerSpotNotMono.MinerSpotVariation.ResourcesCount.ToString("F0");
        minerSpotResourceTypeText.text = Language.Get(currentMinerSpot.MinerSpotNotMono.MinerSpotVariation.ResourceType.GetKeyTranslationByRockResource());
    }

    /// <summary>
    /// Same nearest-spot search as CalculateMinerSpot, plus removal of the compass target of any
    /// spot that stops being current, so Update registers a new one for the new spot.
    /// </summary>
    protected void CalculateWaterSpot()
    {
        mSpots.Clear();
        foreach (var key in UltimateSurvivalMod.GameControllerSecond.Instance.WaterSpotController.TerrainSpawnedObjectList)
        {
            foreach (var w in key.Value)
            {
                foreach (var m in w.Value)
                {
                    if (m.WaterSpot)
                    {
                        mSpots.Add(m.WaterSpot);
                    }
                }
            }
        }

        if (mSpots.Count == 0)
        {
            return;
        }

        // Null after OnDisable or before the first run; any target left over is removed through
        // the stored transform.
        if (currentSpot == null)
        {
            if (targetPointCreated)
            {
                targetPointCreated = false;
                TargetManager.RemoveTransformTarget(targetPointTransform);
            }
            currentSpot = mSpots[0];
        }

        minDistance = CalculateDistance(currentSpot.transform);
        for (int i = 0; i < mSpots.Count; i++)
        {
            float distance = CalculateDistance(mSpots[i].transform);
            if (minDistance > distance && currentSpot != mSpots[i])
            {
                if (targetPointCreated)
                {
                    targetPointCreated = false;
                    TargetManager.RemoveTransformTarget(currentSpot.transform);
                }
                currentSpot = mSpots[i];
                minDistance = distance;
            }
        }
        // "00." rounds to a whole number with at least two digits, so 7.6 shows as "08"; flow
        // keeps one decimal.
        spotVolumeText.text = currentSpot.SpotVolume.ToString("00.");
        inflowText.text = currentSpot.Flow.ToString("F1");
    }

    /// <summary>
    /// Returns true while the ray hits a rock, which makes Update skip all spot feedback for that
    /// frame.
    /// </summary>
    bool UpdateRockScanning()
    {
        // The ray origin is moved half a unit forward along its direction before casting.
        rockDetectionRay = UltimateSurvivalMod.GameControllerSecond.Instance.RaycastManager.getRay();
        rockDetectionRay.origin += rockDetectionRay.direction * .5f;
        // Scanning needs a level above 1 by enum value and a hit within scaningDistance on
        // scanLayers.
        if ((int)detectorLevel > 1 && Physics.Raycast(rockDetectionRay, out RaycastHit hit, scaningDistance, scanLayers))
        {
            // Looks for a BaseRockDestroyer on the collider, then its parents; RockStats is
            // searched, again collider then parents, only when no destroyer is found.
            var BaseRockDestroyer = hit.collider.GetComponent<BaseRockDestroyer>();
            RockStats rockStats = null;
            if (!BaseRockDestroyer)
            {
                BaseRockDestroyer = hit.collider.GetComponentInParent<BaseRockDestroyer>();
                if (!BaseRockDestroyer)
                {
                    rockStats = hit.collider.GetComponent<RockStats>();
                    if (!rockStats)
                    {
                        rockStats = hit.collider.GetComponentInParent<RockStats>();
                    }
                }
            }
        
            if (BaseRockDestroyer || rockStats)
            {
                // Looking at a rock cancels any open build preview.
                if (mBuildingHelpers.PreviewExists())
                {
                    canBuild = false;
                    showPreview = false;
                    RefreshPreview();
                }
                // The first frame on a new object only resets progress; scanning advances from the
                // next frame while the same object stays hit.
                if (currentObject == null || currentObject != hit.collider.gameObject)
                {
                    scaningFinish = false;
                    currentObject = hit.collider.gameObject;
                    progressBar.fillAmount = 0;
                }
                else if (currentObject == hit.collider.gameObject && !scaningFinish)
                {
                    // Reached only until the scan finishes; afterwards the results stay shown and
                    // nothing more runs until the ray leaves.
                    outOfRangePanel.SetActive(false);
                    rockPanel.SetActive(true);
                    if (minerPanel)
                    {
                        minerPanel.SetActive(false);
                    }
                    waterPanel.SetActive(false);
                    StartScanning(hit, BaseRockDestroyer, rockStats);
                }
                return true;
            }         
        }
        // A miss clears the finished flag but not currentObject or the progress bar, so looking
        // back at the same rock with a full bar finishes the scan again at once.
        scaningFinish = false;
        return false;
    }

    void Update()
    {
        // A broken tool drops its compass target and does nothing else.
        if (toolDurability.ToolUnusable)
        {
            if (targetPointCreated && currentSpot)
            {
                targetPointCreated = false;
                TargetManager.RemoveTransformTarget(currentSpot.transform);
            }
            return;
        }
        // Rock scanning has priority over all spot feedback.
        if (UpdateRockScanning())
        {
            return;
        }

        // Both null means Calculate hasn't found anything yet.
        if (currentSpot == null && currentMinerSpot == null)
        {
            return;
        }

        // MaxValue for a missing spot makes it lose every distance comparison and, for water, fall
        // into the out-of-range branch.
        float distanceToWaterSpot = float.MaxValue;
        float distanceToMinerSpot = float.MaxValue;
        bool minerSpotInRange = false;
        bool waterSpotInRange = false;

        if (currentSpot != null)
        {
            distanceToWaterSpot = CalculateDistance(currentSpot.transform);
            waterSpotInRange = distanceToWaterSpot <= currentSpot.GetMaxRange();
        }

        if (currentMinerSpot != null)
        {
            distanceToMinerSpot = CalculateDistance(currentMinerSpot.transform);
            minerSpotInRange = distanceToMinerSpot <= currentMinerSpot.GetMaxRange();
        }

        // Alternative interact toggles the map pin while the water spot is within detect range; an
        // existing pin is removed, otherwise one is created.
        if (currentSpot != null && UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.alternativeInteractDown 
            && distanceToWaterSpot <= detectDistance)
        {
            isSpotMapPinToggled = waterSpotMapPin != null ? true : false;
            ToggleWaterSpotMapPin(currentSpot, isSpotMapPinToggled);
        }

        // The miner panel wins when the miner spot is within its own max range and either the
        // water spot isn't or the miner spot is nearer. Example: miner 20 m with range 50, water
        // 30 m in range gives the miner panel.
        if (minerSpotInRange && (!waterSpotInRange || distanceToMinerSpot < distanceToWaterSpot))
        {
            minerSpotDistanceText.text = distanceToMinerSpot.ToString("00.");
            minerSpotCurrentResourceCountText.text = currentMinerSpot.MinerSpotNotMono.CurrentResourcesCount.ToString("F0");
            minerPanel.SetActive(true);
            waterPanel.SetActive(false);
            // Linear falloff over the miner range: max range 50 and distance 20 gives (50 - 20) *
            // 100 / 50 = 60.
            percent = (currentMinerSpot.GetMaxRange() - distanceToMinerSpot) * 100f / currentMinerSpot.GetMaxRange();
            canBuild = true;
            // Releasing interact opens the preview with the small miner, only once its feature is
            // learned.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interactUp && smallMinerDetectorFeature.WasLearned)
            {
                showPreview = canBuild;
                Hotbar.DisableCancelEvent(showPreview);
                selectedBuildableObject = buildableObjectMinerSmall;
            }
            if (canBuild && showPreview)
            {
                bool isScrolling = false;
                // moveClicked holds last frame's scroll state, so one continuous scroll swaps
                // small and big miner only on the frame it begins.
                if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll != 0f && bigMinerDetectorFeature.WasLearned)
                {
                    isScrolling = true;

                    if (!moveClicked)
                    {
                        if (selectedBuildableObject == buildableObjectMinerSmall)
                        {
                            selectedBuildableObject = buildableObjectMiner;
                        }
                        else
                        {
                            selectedBuildableObject = buildableObjectMinerSmall;
                        }
                    }
                }
                moveClicked = isScrolling;
                UpdateBuildablePreview();
            }
        }
        else if (distanceToWaterSpot > detectDistance)
        {
            // This early return skips the quest checks and panel cleanup at the end of Update.
            outOfRangePanel.SetActive(true);
            waterPanel.SetActive(false);
            rockPanel.SetActive(false);
            if (minerPanel)
            {
                minerPanel.SetActive(false);
            }
            // Collapses the wave display to zero height while out of range.
            if (vave.transform.localScale.x != 0)
            {
                vave.transform.localScale = new Vector3(1f, 0f, 1f);
            }
            // The compass target is dropped out of range and added again when the player comes
            // back in.
            if (targetPointCreated)
            {
                targetPointCreated = false;
                TargetManager.RemoveTransformTarget(targetPointTransform);
            }
            return;
        }
        else
        {
            // Registered once per spot; CalculateWaterSpot clears targetPointCreated when the spot
            // changes, so the new spot gets its own target.
            if (!targetPointCreated)
            {
                targetPointCreated = true;
                targetPointTransform = currentSpot.transform;
                MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(currentSpot.transform, TargetType.WaterSpot);
            }
            distanceText.text = distanceToWaterSpot.ToString("00.");
            waterPanel.SetActive(true);
            if (minerPanel)
            {
                minerPanel.SetActive(false);
            }
            // Current volume is read each frame, while the total volume and flow texts update only
            // in Calculate.
            float waterVolume = currentSpot.WaterSpotNotMono.CurrentWaterVolume;
            currentWaterSpotVolumeText.text = waterVolume.ToString("0.#");

            // Three zones: beyond max range efficiency is zero and building is off; inside spot
            // range it is 100; between them it falls off linearly.
            if (distanceToWaterSpot > currentSpot.GetMaxRange())
            {
                efficiencyText.text = "00";
                _as.Stop();
                canBuild = false;
            }
            else if (distanceToWaterSpot < currentSpot.GetSpotRange())
            {
                // Restarts the beep only when it isn't playing or another clip is loaded, so
                // calling every frame doesn't restart it.
                if (!_as.isPlaying || _as.clip != MonoSingleton<SoundManager>.Instance.toolsClips[(int)ToolsClips.WaterDetector_Beep])
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, (int)ToolsClips.WaterDetector_Beep);
                }
                efficiencyText.text = "100";
                canBuild = true;
                // Percent and volume are set only on the frame the popup first appears; they keep
                // their values while it stays open.
                if (!popupBuild.activeSelf)
                {
                    popupBuild.SetActive(true);
                    percent = 100;
                    _as.volume = percent / 100;
                }

                // Both quest keys are tried; each ends only if its quest allows it.
                if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("16 FindWater"))
                {
                    MonoSingleton<QuestController>.Instance.QuestEnd("16 FindWater");
                }

                if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("FindWater"))
                {
                    MonoSingleton<QuestController>.Instance.QuestEnd("FindWater");
                }
            }
            else
            {
                // Equals (max - distance) * 100 / (max - spot). Example: max 100, spot 20,
                // distance 60 gives 40 * 100 / 80 = 50.
                percent = (currentSpot.GetMaxRange() - currentSpot.GetSpotRange() - (distanceToWaterSpot - currentSpot.GetSpotRange())) * 100 / (currentSpot.GetMaxRange() - currentSpot.GetSpotRange());
                if (!_as.isPlaying || _as.clip != MonoSingleton<SoundManager>.Instance.toolsClips[(int)ToolsClips.WaterDetector_Beep])
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, (int)ToolsClips.WaterDetector_Beep);
                }
                _as.volume = percent / 100;
                efficiencyText.text = percent.ToString("00.");
                canBuild = true;
                if (popupBuild.activeSelf)
                {
                    popupBuild.SetActive(false);
                }
            }

            // Releasing interact opens the well preview when building is allowed and closes it
            // when not, since showPreview takes canBuild's value.
            if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interactUp)
            {
                showPreview = canBuild;
                Hotbar.DisableCancelEvent(showPreview);
                selectedBuildableObject = buildableObjectWell;
            }

            if (canBuild && showPreview)
            {
                UpdateBuildablePreview();
            }
        }
        
        // Checked every frame in range, so the equip quest ends as soon as its conditions allow.
        if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("EquipWaterDetector"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("EquipWaterDetector");
        }

        // The mark quest also ends here when the current spot already has a pin, not only when a
        // pin is created.
        if (MonoSingleton<QuestController>.Instance && isSpotMapPinToggled 
            && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("MarkWaterSpot"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("MarkWaterSpot");
        }


        // Reached from the miner and in-range water branches; the out-of-range branch returns
        // before this.
        outOfRangePanel.SetActive(false);
        rockPanel.SetActive(false);
        // Mathf.Lerp clamps its factor, so the wave height stays between 0 and 1 for any percent.
        vave.transform.localScale = new Vector3(1f, Mathf.Lerp(0f, 1f, (percent / 100)), 1f);
    }

    /// <summary>
    /// Selects the chosen buildable when no preview exists or the choice changed; on later frames
    /// it tints the preview from yellow to green by percent where placement is allowed, otherwise
    /// red.
    /// </summary>
    protected void UpdateBuildablePreview()
    {
        if (canBuild && showPreview)
        {
            // The helpers' flag is raised before the selection change, and currentBuildableObject
            // records what was selected so the preview isn't rebuilt each frame.
            if (!mBuildingHelpers.PreviewExists() || selectedBuildableObject != currentBuildableObject)
            {
                mBuildingHelpers.ChangeSelectedBuildableWithoutResetSlot = true;
                GameController.LocalPlayer.SelectedBuildable.Set(selectedBuildableObject);
                currentBuildableObject = selectedBuildableObject;
            }
            else if (mBuildingHelpers.PlacementAllowed)
            {
                mBuildingHelpers.ForceSetColorPreview(Color.Lerp(Color.yellow, Color.green, (percent / 100)));
            }
            else if (GameController.LocalPlayer.SelectedBuildable.Get())
            {
                mBuildingHelpers.ForceSetColorPreview(Color.red);
            }
        }
    }

    /// <summary>
    /// Fills the progress bar over several frames and, once full, collects the rock's resource
    /// amounts and shows them.
    /// </summary>
    void StartScanning(RaycastHit hit, BaseRockDestroyer baseRockDestroyer, RockStats rockStats)
    {
        // The fill rate is scaningSpeed per second: 0.5 takes two seconds, 2 takes half a second.
        // Result panels stay hidden while filling.
        if (progressBar.fillAmount < 1)
        {
            PlayToolClip((int)ToolsClips.WaterDetector_Scan);
            progressBar.fillAmount += Time.deltaTime * scaningSpeed;            
            if (mainPanel.activeSelf)
            {
                mainPanel.SetActive(false);
            }            
            if (othersPanel.activeSelf)
            {
                othersPanel.SetActive(false);
            }
        }
        else
        {
            PlayToolClip((int)ToolsClips.WaterDetector_ScanFinish);
            // Four slots: the main resource, then the three others in the order RockScanning
            // passes them to SetTextAndImages.
            int[] SubComponents = new int[4];
            RockResources mainResources = RockResources.None;
            bool isPickup = false;
            bool wasScanned = false;
            // Destroyer rocks get amounts from their RockDestroyerController, summed within the
            // rock's part when it has one or over all children otherwise, falling back to
            // maxHP-based amounts when no controller is found.
            if (baseRockDestroyer)
            {
                mainResources = baseRockDestroyer.resources;

                // Special big rocks always use their own maxHP.
                if (baseRockDestroyer is RockDestroyerBigRock)
                {
                    if ((baseRockDestroyer as RockDestroyerBigRock).special)
                    {
                        RockExtensions.AddSubComponentsByMass(ref SubComponents, baseRockDestroyer.maxHP);
                    }
                    else
                    {
                        if ((baseRockDestroyer as RockDestroyerBigRock).PartParent)
                        {
                            var rockDestroyerController = baseRockDestroyer.GetComponentInParent<RockDestroyerController>();
                            if (rockDestroyerController)
                            {
                                rockDestroyerController.GetChildrenMassSumInPart(ref SubComponents, (baseRockDestroyer as RockDestroyerBigRock).PartParent);
                            }
                            else
                            {
                                RockExtensions.AddSubComponentsByMass(ref SubComponents, baseRockDestroyer.maxHP);
                            }
                        }
                        else
                        {
                            var rockDestroyerController = baseRockDestroyer.GetComponentInParent<RockDestroyerController>();
                            if (rockDestroyerController)
                            {                               
                                rockDestroyerController.GetChildrenMassSum(ref SubComponents);
                            }
                            else
                            {
                                RockExtensions.AddSubComponentsByMass(ref SubComponents, baseRockDestroyer.maxHP);
                            }
                        }
                    } 
                }
                else if (baseRockDestroyer is RockDestroyerFinal)
                {
                    if ((baseRockDestroyer as RockDestroyerFinal).PartParent)
                    {
                        var rockDestroyerController = baseRockDestroyer.GetComponentInParent<RockDestroyerController>();
                        if (rockDestroyerController)
                        {                  
                            rockDestroyerController.GetChildrenMassSumInPart(ref SubComponents, (baseRockDestroyer as RockDestroyerFinal).PartParent);
                        }
                        else
                        {
                            RockExtensions.AddSubComponentsByMass(ref SubComponents, baseRockDestroyer.maxHP);
                        }
                    }
                    else
                    {
                        var rockDestroyerController = baseRockDestroyer.GetComponentInParent<RockDestroyerController>();
                        if (rockDestroyerController)
                        {
                            rockDestroyerController.GetChildrenMassSum(ref SubComponents);
                        }
                        else
                        {
                            RockExtensions.AddSubComponentsByMass(ref SubComponents, baseRockDestroyer.maxHP);
                        }
                    }
                }
                else
                {
                    // Other destroyers read the controller on NextLevelRock; if it has none, every
                    // amount stays zero.
                    var rockDestroyerController = baseRockDestroyer.NextLevelRock.GetComponent<RockDestroyerController>();
                    if (rockDestroyerController)
                    {
                       
                        rockDestroyerController.GetChildrenMassSum(ref SubComponents);
                    }
                }
                // WasScanned is read before OnScanned, so the first-scan checks below see the
                // earlier state.
                wasScanned = baseRockDestroyer.WasScanned;
                baseRockDestroyer.OnScanned();
            }
            else if (rockStats)
            {
                // Rocks that are pickups show their stack count in the main slot only; others get
                // maxHP-based amounts.
                mainResources = rockStats.getResources();
                wasScanned = rockStats.WasScanned;
                rockStats.OnScanned();
                if (rockStats.TryGetComponent<ItemPickup>(out ItemPickup itemPickup))
                {
                    SubComponents[0] = itemPickup.ItemToAdd.CurrentInStack;
                    isPickup = true;
                }
                else
                {
                    RockExtensions.AddSubComponentsByMass(ref SubComponents, rockStats.MaxHP);
                }
            }
            // The event reports true only for a first scan of a destroyer rock; RockStats rocks
            // always report false.
            if (baseRockDestroyer != null && !wasScanned)
            {
                MonoSingleton<GameEvents>.Instance.CallOnScanRock(true);
            }
            else
            {
                MonoSingleton<GameEvents>.Instance.CallOnScanRock(false);
            }
            
            RockScanning(SubComponents, mainResources, isPickup);
            scaningFinish = true;
            // Achievement progress is added for a first scan of either kind of rock.
            if (!wasScanned)
            {
                GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_DETECTIVE);
            }
        }
    }

    /// <summary>
    /// Plays the given tools clip at full volume without restarting it if it is already playing.
    /// </summary>
    void PlayToolClip(int clipNumber)
    {
        if (!_as.isPlaying || _as.clip != MonoSingleton<SoundManager>.Instance.toolsClips[clipNumber])
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, clipNumber);
        }
        _as.volume = 1;
    }

    /// <summary>
    /// isToggled false creates a pin at the spot and stores it on the spot's data; true removes the
    /// pin in waterSpotMapPin. Each direction has its own two-second notification cooldown.
    /// </summary>
    void ToggleWaterSpotMapPin(WaterSpot waterSpot, bool isToggled)
    {
        var baseMap = GameController.LocalPlayer.GetComponentInChildren<PipboyGUI>().BasePanel.BaseMap;
        if (!isToggled)
        {
            waterSpotMapPin = baseMap.CreatePin(waterSpot.transform.position, KeyTranslation.WaterSpot, true);
            waterSpot.WaterSpotNotMono.MapPin = waterSpotMapPin;
            if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("MarkWaterSpot"))
            {
                MonoSingleton<QuestController>.Instance.QuestEnd("MarkWaterSpot");
            }
            // The lambda writes the field for this direction, so the add and remove cooldowns run
            // independently.
            if (!isIgnoreAddedMapPinNotification)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.WaterDetectorMapPinAdded));
                StartCoroutine(IgnoreConsoleMessages(2f, (flag) => isIgnoreAddedMapPinNotification = flag));
            }
            isSpotMapPinToggled = true;
        }
        else
        {
            baseMap.RemovePin(waterSpotMapPin);
            waterSpotMapPin = null;
            if (!isIgnoreRemovedMapPinNotification)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.WaterDetectorMapPinRemoved));
                StartCoroutine(IgnoreConsoleMessages(2f, (flag) => isIgnoreRemovedMapPinNotification = flag));
            }

            isSpotMapPinToggled = false;
        }
    }

    /// <summary>
    /// Searches the WaterSpot children of every MapMagic tile for one whose stored pin is the given
    /// pin; fetches components per tile on each call.
    /// </summary>
    public static bool IsWaterSpotMapPinExists(MapPin mapPin)
    {
        foreach(var terrain in UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject.tiles.All())
        {
            var waterSpots = terrain.GetComponentsInChildren<WaterSpot>().Where((waterSpot) => waterSpot.WaterSpotNotMono.MapPin == mapPin);
            if (waterSpots.Any())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Holds the flag true for the given time, then resets it; OnEnable also clears both flags.
    /// </summary>
    private IEnumerator IgnoreConsoleMessages(float time, System.Action<bool> action)
    {
        action(true);
        yield return new WaitForSeconds(time);
        action(false);
    }

    /// <summary>
    /// Cancel input closes an open preview and clears the helpers' preview state.
    /// </summary>
    void DetectCancel()
    {
        if (showPreview)
        {
            showPreview = false;
            RefreshPreview();
        }
    }

    /// <summary>
    /// Stops the durability loop at its next check and releases the cancel block, but leaves
    /// preview cleanup to OnDisable.
    /// </summary>
    void OnChanged_EquippedItem()
    {
        forceStopCor = true;
        Hotbar.DisableCancelEvent(false);
        if (showPreview)
        {
            showPreview = false;
        }
    }

    /// <summary>
    /// Hides the preview and restores cancel handling; in FreeBuild mode the helpers' selection and
    /// preview are left unchanged.
    /// </summary>
    void RefreshPreview(bool withResetSlot = false)
    {
        showPreview = false;
        Hotbar.DisableCancelEvent(false);
        if (!mBuildingHelpers.FreeBuild)
        {
            mBuildingHelpers.ForceSetColorPreview(Color.clear);
            GameController.LocalPlayer.SelectedBuildable.Set(null);
            currentBuildableObject = null;
            mBuildingHelpers.ClearPreview(withResetSlot);
        }
    }

    /// <summary>
    /// Fills the main row and three other rows; for pickups only the main value is updated, and the
    /// others panel stays hidden by RockScanning.
    /// </summary>
    protected void SetTextAndImages(Sprite mainImage, KeyTranslation mainComponentKeyTranslation, Sprite otherImage1, KeyTranslation otherKeyTranslation1, 
        Sprite otherImage2, KeyTranslation otherKeyTranslation2, Sprite otherImage3, KeyTranslation otherKeyTranslation3, bool isPickup, int[] subComponents)
    {
        MainImage.sprite = mainImage;
        mainComponentName.text = Language.Get(mainComponentKeyTranslation);
        othersImage1.sprite = otherImage1;
        othersText1.text = Language.Get(otherKeyTranslation1);
        othersImage2.sprite = otherImage2;
        othersText2.text = Language.Get(otherKeyTranslation2);
        othersImage3.sprite = otherImage3;
        othersText3.text = Language.Get(otherKeyTranslation3);
        if (!isPickup)
        {
            mainRockValue.text = subComponents[0].ToString();
            rockValueText1.text = subComponents[1].ToString();
            rockValueText2.text = subComponents[2].ToString();
            rockValueText3.text = subComponents[3].ToString();
        }
        else
        {
            mainRockValue.text = subComponents[0].ToString();
        }
    }

    /// <summary>
    /// The rock's main resource goes first; None shows silicon as the main. The fourth row is
    /// hidden on every call, so at most four resources are shown.
    /// </summary>
    void RockScanning(int[] subComponents, RockResources _mainResources, bool isPickup)
    {
        switch (_mainResources)
        {
            case RockResources.None:
                SetTextAndImages(siliconImage, KeyTranslation.Silicon, ironImage, KeyTranslation.Iron, calciumImage, KeyTranslation.Calcium, aluminiumImage, KeyTranslation.Aluminium, isPickup, subComponents);
                break;
            case RockResources.Iron:
                SetTextAndImages(ironImage, KeyTranslation.Iron, siliconImage, KeyTranslation.Silicon, calciumImage, KeyTranslation.Calcium, aluminiumImage, KeyTranslation.Aluminium, isPickup, subComponents);
                break;
            case RockResources.Calcium:
                SetTextAndImages(calciumImage, KeyTranslation.Calcium, siliconImage, KeyTranslation.Silicon, ironImage, KeyTranslation.Iron, aluminiumImage, KeyTranslation.Aluminium, isPickup, subComponents);
                break;
            case RockResources.Aluminium:
                SetTextAndImages(aluminiumImage, KeyTranslation.Aluminium, siliconImage, KeyTranslation.Silicon, ironImage, KeyTranslation.Iron, calciumImage, KeyTranslation.Calcium, isPickup, subComponents);
                break;
            case RockResources.Uranium:
                SetTextAndImages(uraniumImage, KeyTranslation.Uranium, siliconImage, KeyTranslation.Silicon, ironImage, KeyTranslation.Iron, calciumImage, KeyTranslation.Calcium, isPickup, subComponents);
                break;
        }

        othersImage4.gameObject.SetActive(false);
        othersText4.gameObject.SetActive(false);
        rockValueText4.gameObject.SetActive(false);
        mainPanel.SetActive(true);
        if (!isPickup)
        {
            othersPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Undoes OnEnable: sonar visuals, durability drain, periodic Calculate, event handlers,
    /// compass target and preview.
    /// </summary>
    void OnDisable()
    {
        if (minerSonarOperator)
        {
            if (UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject)
            {
                UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject.ChangeSonarMaterial(false);
            }
            GameController.WorldCamera.GetComponent<Evlemex.OccupyMars.Cameras.WorldCamera>().ToggleMinerSonarOperatorStencil(false);
        }
        if (toolDurability && durabilityCor != null)
        {
            StopCoroutine(durabilityCor);
            durabilityCor = null;
        }
        CancelInvoke("Calculate");
        PlayerInputHandler.OnCancel -= DetectCancel;
        GameController.LocalPlayer.EquippedItem.RemoveChangeListener(OnChanged_EquippedItem);
        if (currentSpot != null && targetPointCreated)
        {
            targetPointCreated = false;
            TargetManager.RemoveTransformTarget(currentSpot.transform);
        }
        // Clearing both spots makes the next enable pick fresh ones and re-register their compass
        // target.
        currentSpot = null;
        currentMinerSpot = null;
        RefreshPreview(false);
        showPreview = false;
        Hotbar.DisableCancelEvent(false);
        if (popupBuild.activeSelf)
        {
            popupBuild.SetActive(false);
        }
    }

    /// <summary>
    /// Loads resource icons by item name and finds the two miner features once per instance, before
    /// any OnEnable.
    /// </summary>
    void Awake()
    {
        ItemDatabase db = MonoSingleton<InventoryController>.Instance.Database;
        db.FindItemByName("Iron", out ItemData data);
        ironImage = data.Icon;
        db.FindItemByName("Uranium", out data);
        uraniumImage = data.Icon;
        db.FindItemByName("Aluminium", out data);
        aluminiumImage = data.Icon;
        db.FindItemByName("Calcium", out data);
        calciumImage = data.Icon;
        db.FindItemByName("Silicon", out data);
        siliconImage = data.Icon;
        smallMinerDetectorFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<SmallMinerDetectorFeature>();
        bigMinerDetectorFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<BigMinerDetectorFeature>();
    }

    /// <summary>
    /// Horizontal distance on the XZ plane, ignoring height: (0,10,0) to (3,0,4) gives 5.
    /// </summary>
    protected float CalculateDistance(Transform targetDistance)
    {
        return Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(targetDistance.position.x, targetDistance.position.z));
    }
}
