/*
 * Tracks the state of one placed building piece: its health, radiation, pressure loss, lights,
 * interior panels and the danger effects shown inside it. Awake wires the fuse box, death actions,
 * room handler and build-complete events. When building finishes, onbuild and doAfterBuild add the
 * piece's radiation and structure to the running totals on GameControllerSecond. Panels added
 * through SetupInterior or addBuildingPanel feed the light lists, the power usage and the
 * radiation. Try_ChangeHealth is the health gate: it caps repairs, drops panels on heavy hits and
 * refreshes radiation and danger effects. RenderInsides and ChangeRenderersState show or hide the
 * interior as the player moves between rooms and buildings.
 */
using Evlemex.OccupyMars;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Mirror;
using DG.Tweening;
using System.Collections;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.Worker;
using Evlemex.OccupyMars.Building;

public class PieceParameters : PieceVitals
{
    /// <summary>
    /// Current radiation of this piece, held between 0 and 130 by calculateRadiation; the same
    /// value is counted in GameControllerSecond.totalRadiation.
    /// </summary>
    private float radiation;
    public List<TubeLight> lights = new List<TubeLight>();
    public List<GameObject> lightsNoTubeLight = new List<GameObject>();
    [Header("Piece Parameters")]
    public float radiationParamToMax = 100;
    private float panelsRadiationSum;
    /// <summary>
    /// Health at which a panel was last dropped for damage; -1 means unset, and the first
    /// Try_ChangeHealth call fills it.
    /// </summary>
    private float hpOnLastDoSomethingOnDelete = -1;
    public Buildings.Damage.HullDamageController damageController;
    public List<Material> emissionMaterial = new List<Material>();
    public List<MeshRenderer> emissionMeshOnStart = new List<MeshRenderer>();
    public List<GameObject> FXSteam = new List<GameObject>();
    private List<BuildingPanel> buildingPanels = new List<BuildingPanel>();
    /// <summary>
    /// Shared scratch list for GetMaterials, cleared before each use so one allocation serves every
    /// instance.
    /// </summary>
    private static List<Material> emissionMaterials = new List<Material>();
    [SerializeField]
    private int volume = 100;
    public Interiors[] interiorsOnBuildWithInteriors;
    public TubeLightShadowPlane[] shadowPlanes;
    /// <summary>
    /// Share of max health that repair may reach, taken from the hull damages that are still intact
    /// (1 when there is no damage controller).
    /// </summary>
    public float healthFactor;
    /// <summary>
    /// Health seen by the last manageDamageParticle call, used to tell a drop from a heal.
    /// </summary>
    private float previousHealth;
    [SerializeField]
    private GameObject noFogZone;
    /// <summary>
    /// Makes doAfterBuild run its work only once per instance.
    /// </summary>
    bool doAfterBuildInvoked = false;
    private SingleSectionManager powerSection;
    private WaterSectionManager waterSection;
    private WaterSectionManager oxygenSection;
    /// <summary>
    /// True while health is under the pressure-loss threshold; healthChange flips it and restarts
    /// the rooms' pressure coroutines.
    /// </summary>
    private bool loosePressure = false;
    [SerializeField]
    private BaseDangerEffects dangerEffects;
    public List<GameObject> ultraLightList = new List<GameObject>();
    public List<GameObject> lowLightList = new List<GameObject>();

    /// <summary>
    /// Set by the medium and high damage effects around disableLights so the flickers they have
    /// just started are not stopped.
    /// </summary>
    private bool blockTurningOff = false;
    /// <summary>
    /// True while this piece is counted in the first room's NumberOfRoomsDamaged; every increment
    /// and decrement goes through this flag.
    /// </summary>
    private bool roomDamaged;
    [SerializeField]
    private InteriorsState interiorsState;
    [SerializeField]
    protected bool cableManagementPossible;
    [SerializeField]
    protected bool alwaysLightOn = false;

    [SerializeField]
    private BuildingDeathActions buildingDeathActions = new BuildingDeathActions();

    /// <summary>
    /// Last danger level applied (0 to 2); -1 means none, so the next CheckForDangerEffects call
    /// applies a level whatever the health.
    /// </summary>
    private int lastDangerValue = -1;

    [SerializeField]
    private RoomHandler roomHandler = new RoomHandler();

    [SerializeField]
    private PieceParametersFuseBox pieceParametersFuseBox = new PieceParametersFuseBox();

    public RoomHandler RoomHandler => roomHandler;

    public BuildingDeathActions BuildingDeathActions => buildingDeathActions;

    public PieceParametersFuseBox PieceParametersFuseBox => pieceParametersFuseBox;

    [SerializeField]
    private List<Object> interiorObjects = new List<Object>();
    [SerializeField]
    private List<InteriorsToChange> interiorsToChange = new List<InteriorsToChange>();

    public SingleSectionManager PowerSection
    {
        get
        {
          return powerSection;            
        }
        set
        {
          powerSection = value;            
        }
    }

    public WaterSectionManager WaterSection
    {
        get
        {
            return waterSection;            
        }
        set
        {
            waterSection = value;            
        }
    }

    public WaterSectionManager OxygenSection
    {
        get
        {
            return oxygenSection;            
        }
        set
        {
            oxygenSection = value;            
        }
    }

    public bool LoosePressure
    {
        get
        {
            return loosePressure;            
        }
    }

    public GameObject NoFogZone => noFogZone;

    public int Volume => volume;
    public float Radiation => radiation;
    public bool CableManagementPossible => cableManagementPossible;

    public bool AlwaysLightOn => alwaysLightOn;

    public BaseDangerEffects DangerEffects => dangerEffects;

    public bool RoomDamaged => roomDamaged;

    public InteriorsState InteriorState
    {
        get
        {
            return interiorsState;
        }
        set
        {
            interiorsState = value;
        }
    }

    [Tooltip("These renderers layers will be switched whenever player walk into new room or building")]
    public List<Renderer> insidesRenderers;
    public List<Renderer> outsidesRenderers;
    public List<Renderer> additionalPanelRenderers;

    public List<Renderer> InsidesRenderers
    {
        get => insidesRenderers;
        set => insidesRenderers = value;
    }

    public List<Renderer> OutsidesRenderers
    {
        get => outsidesRenderers;
        set => outsidesRenderers = value;
    }

    public List<Renderer> AdditionalPanelRenderers
    {
        get => additionalPanelRenderers;
        set => additionalPanelRenderers = value;
    }

    /// <summary>
    /// Returns null when the stored object does not implement IObjectInterior.
    /// </summary>
    public IObjectInterior GetInteriorObject(int index) => interiorObjects[index] as IObjectInterior;

    public void AddInteriorObject(IObjectInterior newObject) => interiorObjects.Add(newObject as Object);

    public bool ContainsInteriorObject(IObjectInterior newObject) => interiorObjects.Contains(newObject as Object);

    public bool RemoveInteriorObject(IObjectInterior newObject) => interiorObjects.Remove(newObject as Object);

    /// <summary>
    /// Walks backwards so RemoveAt on destroyed entries (which compare equal to null) does not skip
    /// the next element.
    /// </summary>
    public void ManageInteriorObjectOnTabletShow(Monitor2 monitor2)
    {
        for (int i = interiorObjects.Count - 1; i >= 0; i--)
        {
            if (interiorObjects[i] == null)
            {
                interiorObjects.RemoveAt(i);
            }
            else
            {
                GetInteriorObject(i).ManageOnTabletShow(monitor2);
            }
        }
    }

    /// <summary>
    /// Mirror of ManageInteriorObjectOnTabletShow: prunes destroyed entries and tells the others
    /// the tablet is hidden.
    /// </summary>
    public void ManageInteriorObjectOnTabletHide()
    {
        for (int i = interiorObjects.Count - 1; i >= 0; i--)
        {
            if (interiorObjects[i] == null)
            {
                interiorObjects.RemoveAt(i);
            }
            else
            {
                GetInteriorObject(i).ManageOnTabletHide();
            }
        }
    }

    public List<InteriorsToChange> InteriorsToChange
    {
        get => interiorsToChange;
        set => interiorsToChange = value;
    }

    [ContextMenu("health")]
    public void showHealth()
    {
        Debug.Log(Entity.Health.Get());
    }

    /// <summary>
    /// Fills the building info panel; returns false, and leaves the panel as it is, until build
    /// progress reaches its maximum.
    /// </summary>
    public override bool setMapDetailedInfo(BasePanel basePanel)
    {
        if (buildStepByStepBase.Progres < buildStepByStepBase.CompletMax)
        {
            return false;
        }
        BuildingInfoPanel infoPanel = basePanel.BuildingInfoPanel;

        infoPanel.SetValueHPText(true, (Entity.Health.Get().ToString("F1") + " / " + m_MaxHealth.ToString("F1")));
        // Device rows are shown only when the device has a non-zero hourly rate; the value gained
        // times 6 is set against the hourly rate.
        if (powerDevice && powerDevice.GetValuePerHourNow() != 0)
            infoPanel.SetValuePowerText(true, (powerDevice.getValueGained() * 6).ToString("F2") + " / " + powerDevice.GetValuePerHourNow().ToString("F2"));
        else
            infoPanel.SetValuePowerText(false, "");

        string pressString;
        // An airlock has two rooms and shows whichever has the higher pressure; other pieces show
        // their first room.
        if(buildingPiece.airlock)
        {
            if(roomHandler.Rooms[0].getPressure() > roomHandler.Rooms[1].getPressure())
            {
                pressString = roomHandler.Rooms[0].GetPressureText();
            }
            else
            {
                pressString = roomHandler.Rooms[1].GetPressureText();
            }
        }
        else
        {
            pressString = roomHandler.Rooms[0].GetPressureText();
        }
        infoPanel.SetValuePressureText(true, pressString + " " + Language.Get(KeyTranslation.hPa));
        // 130 is the radiation cap used in calculateRadiation.
        infoPanel.SetValueRadiationText(true, ((int)radiation).ToString() + " / 130");
        // The whole-building row reads the totals of the power device's section rather than the
        // device alone.
        if (powerDevice)
            infoPanel.SetValuePowerAllBuildingText(true, (powerDevice.getSection().getValueGained() * 6).ToString("F2") + " / " + powerDevice.getSection().GetValuePerHourNow().ToString("F2"));
        else
            infoPanel.SetValuePowerAllBuildingText(false, "");
        if (waterDevice && waterDevice.GetValuePerHourNow() != 0)
            infoPanel.SetValueWaterText(true, (waterDevice.getValueGained() * 6).ToString("F2") + " / " + waterDevice.GetValuePerHourNow().ToString("F2"));
        else
            infoPanel.SetValueWaterText(false, "");
        if (oxygenDevice && oxygenDevice.GetValuePerHourNow() != 0)
            infoPanel.SetValueOxygenText(true, (oxygenDevice.getValueGained() * 6).ToString("F2") + " / " + oxygenDevice.GetValuePerHourNow().ToString("F2"));
        else
            infoPanel.SetValueOxygenText(false, "");
        infoPanel.SetValueMethaneText(false, "");
        // Store rows read the oxygen and water section managers assigned through OxygenSection and
        // WaterSection.
        infoPanel.SetValueMagazineOxygenText(true, oxygenSection.getActualStore().ToString("F2") + " / " + oxygenSection.getMaxStore().ToString("F2"));
        infoPanel.SetValueMagazineWaterText(true, waterSection.getActualStore().ToString("F2") + " / " + waterSection.getMaxStore().ToString("F2"));
        infoPanel.SetValueMagazinePowerText(false, "");
        infoPanel.SetValueMagazineMethaneText(false, "");

        return true;
    }

    /// <summary>
    /// Colours the map sprite by radiation as a fraction of the 130 cap, for example 91 gives 0.7.
    /// </summary>
    public override void spriteRadiation()
    {
        spriteColorFromParameter(radiation / 130);
    }

    /// <summary>
    /// Pressure is divided by 100 for the colour scale; an airlock uses the higher of its two
    /// rooms.
    /// </summary>
    public override void spritePressure()
    {
        if (buildingPiece.airlock)
        {
            spriteColorFromParameter(Mathf.Max(roomHandler.Rooms[0].getPressure() / 100, roomHandler.Rooms[1].getPressure() / 100));

        }
        else
        {
            spriteColorFromParameter(roomHandler.Rooms[0].getPressure() / 100);
        }
    }

    /// <summary>
    /// With no oxygen device the sprite is left uncoloured.
    /// </summary>
    public override void spriteOxygen()
    {
        if (!oxygenDevice)
        {
            spriteNoColor();
            return;
        }
        // An idle storing device with a non-zero capacity is coloured by how full its store is,
        // for example 200 of 800 gives 0.25.
        if (oxygenDevice.GetValuePerHourNow() == 0 && oxygenDevice.canStoring() && oxygenDevice.section.getMaxStore() != 0)
        {
            spriteColorFromParameter(oxygenDevice.section.getActualStoreBeforeUpdate() / oxygenDevice.section.getMaxStore());
            return;
        }
        // Otherwise the colour is the fraction of the current 10-minute target that has been
        // gained.
        spriteColorFromParameter(oxygenDevice.getValueGained() / oxygenDevice.GetValuePer10MinNow());
    }

    public override void spriteEnergy()
    {
        // No power device, or a zero hourly rate, leaves the sprite uncoloured; otherwise gained
        // over the 10-minute target, as for oxygen.
        if (!powerDevice || powerDevice.GetValuePerHourNow() == 0)
        {
            spriteNoColor();
            return;
        }
        spriteColorFromParameter(powerDevice.getValueGained() / powerDevice.GetValuePer10MinNow());
    }

    public override void spriteWater()
    {
        // Same rule as spriteEnergy, for the water device.
        if (!waterDevice || waterDevice.GetValuePerHourNow() == 0)
        {
            spriteNoColor();
            return;
        }
        spriteColorFromParameter(waterDevice.getValueGained() / waterDevice.GetValuePer10MinNow());
    }

    /// <summary>
    /// Runs on build completion (subscribed in Awake). Collects emissive materials, applies the
    /// current light profile and subscribes to later profile changes, which OnDestroy removes.
    /// </summary>
    public void onbuild()
    {
        // From each start mesh only the first material whose name contains "BuildingEmiss" is
        // kept; enableLights and disableLights set its _emissColor.
        foreach (var emissonMesh in emissionMeshOnStart)
        {
            Material mat = null;
            emissionMaterials.Clear();
            emissonMesh.GetMaterials(emissionMaterials);
            for (int j = 0; j < emissionMaterials.Count; j++)
            {
                if (emissionMaterials[j].name.Contains("BuildingEmiss"))
                {
                    mat = emissionMaterials[j];
                    break;
                }
            }
            if (mat != null)
            {
                emissionMaterial.Add(mat);
            }
        }
        
        // On the LOW building-light profile each ultra light is swapped for the low light at the
        // same index, so lowLightList must be at least as long as ultraLightList.
        if (ultraLightList.Count > 0)
        {
            if ((int)MonoSingleton<GameControllerSecond>.Instance.QualityProfileDatabase.LightProfileSettingsFile.GetBuildingLightsByProfileId(Evlemex.OccupyMars.GameSettings.Values.Graphics.LIGHT_PROFILE) == (int)Evlemex.OccupyMars.GameSettings.Quality.Light.LightProfile.BuildingLights.LOW)
            {
                for (int i = 0; i < ultraLightList.Count; i++)
                {
                    ultraLightList[i].SetActive(false);
                    lowLightList[i].SetActive(true);
                }
            }
        }

        // Asks the game controller to redraw the map with the new piece.
        MonoSingleton<GameControllerSecond>.Instance.shouldUpdateMap = true;

        Evlemex.OccupyMars.GameSettings.Graphics.OnLightProfileChanged += OnQualityChanged;
    }

    public override void Unset5GListener()
    {
    }

    /// <summary>
    /// Applies light profile qId: LOW turns the low lights on and the ultra lights off, any other
    /// profile does the reverse, pairing the two lists by index.
    /// </summary>
    public void OnQualityChanged(int qId)
    {
        if (ultraLightList.Count > 0)
        {
            if ((int)MonoSingleton<GameControllerSecond>.Instance.QualityProfileDatabase.LightProfileSettingsFile.GetBuildingLightsByProfileId(qId) == (int)Evlemex.OccupyMars.GameSettings.Quality.Light.LightProfile.BuildingLights.LOW)
            {
                for (int i = 0; i < ultraLightList.Count; i++)
                {
                    ultraLightList[i].SetActive(false);
                    lowLightList[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < ultraLightList.Count; i++)
                {
                    ultraLightList[i].SetActive(true);
                    lowLightList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Sets up the helper objects before any event can reach them, then subscribes to build
    /// completion and load finish; basicDeathMethod and OnDestroy remove these subscriptions.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // The fuse box is wired only when a fuse panel is assigned; fuse changes go to
        // OnFuseChange.
        if (pieceParametersFuseBox.FusePanel)
        {
            pieceParametersFuseBox.InitFuse(OnFuseChange, true);
        }

        buildingDeathActions.Init(this);

        roomHandler.Init();

        if (oxygenDevice)
        {
            // The oxygen store scales with volume, for example a volume of 100 gives 800.
            oxygenDevice.maxStoreValue = Volume*8;
        }

        // Radiation starts at zero, so the piece counts for nothing in totalRadiation until
        // doAfterBuild.
        radiation = 0;
        (buildStepByStepBase as BuildStepByStep).OnBuildComplete += SetColors;
        (buildStepByStepBase as BuildStepByStep).OnBuildComplete += onbuild;
        // After a save loads, setAfterLoadDamage counts this piece in its room's damage tally
        // again.
        DataManager.OnLoadFinish += setAfterLoadDamage;
        if (damageController != null)
        {
            damageController.Init(this);
            // Starting repair limit, for example 10 hull damages with 2 already damaged gives 0.8.
            healthFactor = (damageController.allDamages.Count - damageController.DamagedCount) / (float)damageController.allDamages.Count;
            previousHealth = Entity.Health.Get();
        }
        else
        {
            healthFactor = 1;
        }

        // Death runs the BuildingDeathActions set up above.
        GetComponent<EntityEventHandler>().Death.AddListener(buildingDeathActions.OnDeath);
    }

    /// <summary>
    /// Rebuilds power connections after a player changes a fuse; loading and calls with anyAction
    /// set are ignored.
    /// </summary>
    protected void OnFuseChange(FuseBox fuseBox, Fuse fuse, bool anyAction)
    {
        if (DataManager.isLoadData || anyAction)
            return;
        
        // The destroy handler is cleared and told which building changed before the power
        // structure is checked again.
        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.Clear();
        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.RemovedPieceBuildingBeforeRemove = BuildingPiece.GetBuilding();
        
        // Attached sockets must be recorded before CheckPowerSectionConnection regenerates the
        // power structure.
        RoomHandler.AddAttachedSocketBeforeRegeneratePowerStructure();
        
        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler
        .CheckPowerSectionConnection();
        refreshSave();
    }

    /// <summary>
    /// Registers a panel: its lights join this piece's lists, its renderers join the panel
    /// renderers, its power need is added to the device, and radiation is recalculated.
    /// </summary>
    public void addBuildingPanel(BuildingPanel BPanel)
    {
        addLightToShadowPlane(BPanel);

        buildingPanels.Add(BPanel);
        ProcessAdditionalRenderers(BPanel.panelRenderers, true);
        // Needs a power device; the panel's needPowerValue is charged to it.
        powerDevice.AddPowerUsedByDevice(BPanel.needPowerValue, BPanel.needPowerValue, true);
        calculateRadiation();
    }

    /// <summary>
    /// Reverses addBuildingPanel for the lights, list, renderers and power.
    /// </summary>
    public void removeBuildingPanel(BuildingPanel BPanel)
    {
        removeLightFromShadowPlane(BPanel);

        buildingPanels.Remove(BPanel);
        ProcessAdditionalRenderers(BPanel.panelRenderers, false);
        powerDevice.RemovePowerUsedByDevice(BPanel.needPowerValue, BPanel.needPowerValue, true);
    }

    /// <summary>
    /// Adds or removes each renderer once; List.Remove drops only the first match, so a renderer
    /// added twice needs two removals.
    /// </summary>
    public void ProcessAdditionalRenderers(List<Renderer> renderers, bool add)
    {
        if (add)
        {
            foreach (Renderer renderer in renderers)
            {
                AdditionalPanelRenderers.Add(renderer);
            }
        }
        else
        {
            foreach (Renderer renderer in renderers)
            {
                AdditionalPanelRenderers.Remove(renderer);
            }
        }
    }

    /// <summary>
    /// Takes over a panel's lights: its emissive materials, tube lights, plain lights and ultra/low
    /// light pair join this piece's lists.
    /// </summary>
    protected void addLightToShadowPlane(BuildingPanel BPanel)
    {
        foreach (var emissonMesh in BPanel.emissonMesh)
        {
            Material mat = null;
            emissionMaterials.Clear();
            emissonMesh.GetMaterials(emissionMaterials);
            for (int j = 0; j < emissionMaterials.Count; j++)
            {
                if (emissionMaterials[j].name.Contains("BuildingEmiss"))
                {
                    mat = emissionMaterials[j];
                    break;
                }
            }
            if (mat != null)
            {
                emissionMaterial.Add(mat);
            }
        }

        foreach (TubeLight tubeLight in BPanel.tubeLight)
        {
            lights.Add(tubeLight);
            // Each tube light gets its own new array holding this piece's shadow planes; with
            // none, its planes stay as they were.
            if (shadowPlanes.Length > 0)
            {
                tubeLight.m_ShadowPlanes = new TubeLightShadowPlane[shadowPlanes.Length];
                for (int i = 0; i < shadowPlanes.Length; i++)
                {
                    tubeLight.m_ShadowPlanes[i] = shadowPlanes[i];
                }
            }
        }

        foreach (GameObject lightNoTubeLight in BPanel.lightsNoTubeLight)
        {
            lightsNoTubeLight.Add(lightNoTubeLight);
        }

        // Ultra and low lights are appended separately, and OnQualityChanged pairs them by index,
        // so each panel should give both or neither.
        if (BPanel.ultraLight)
        {
            ultraLightList.Add(BPanel.ultraLight);
        }

        if (BPanel.lowLight)
        {
            lowLightList.Add(BPanel.lowLight);
        }
    }

    /// <summary>
    /// Mirrors addLightToShadowPlane, finding each emissive material by the same name match so the
    /// same one is removed.
    /// </summary>
    protected void removeLightFromShadowPlane(BuildingPanel BPanel)
    {
        foreach (var emissonMesh in BPanel.emissonMesh)
        {
            Material mat = null;
            emissionMaterials.Clear();
            emissonMesh.GetMaterials(emissionMaterials);
            for (int j = 0; j < emissionMaterials.Count; j++)
            {
                if (emissionMaterials[j].name.Contains("BuildingEmiss"))
                {
                    mat = emissionMaterials[j];
                    break;
                }
            }
            if (mat != null)
            {
                emissionMaterial.Remove(mat);
            }
        }

        foreach (TubeLight tubeLight in BPanel.tubeLight)
        {
            lights.Remove(tubeLight);
        }

        foreach (GameObject lightNoTubeLight in BPanel.lightsNoTubeLight)
        {
            lightsNoTubeLight.Remove(lightNoTubeLight);
        }

        if (BPanel.ultraLight)
        {
            ultraLightList.Remove(BPanel.ultraLight);
        }

        if (BPanel.lowLight)
        {
            lowLightList.Remove(BPanel.lowLight);
        }
    }

    /// <summary>
    /// Post-build setup, run once: spawns the default interiors, shows or hides the insides, and
    /// adds this piece to the radiation and structure totals.
    /// </summary>
    public void doAfterBuild()
    {
        if (doAfterBuildInvoked)
            return;
        
        doAfterBuildInvoked = true;
        BuildInteriors();

        if (!buildingPiece.airlock)
        {
            // A non-airlock room with no inside state gets its insides rendered; outside loading
            // its room interior is also switched on.
            if (roomHandler.Rooms[0])
            {
                RenderInsides(!roomHandler.Rooms[0].HasInsideState, null);

                if (!DataManager.isLoadData && !roomHandler.Rooms[0].HasInsideState)
                {
                    roomHandler.Rooms[0].SetActiveRoomInterior(!roomHandler.Rooms[0].HasInsideState, null);
                }
            }
        }

        // calculateRadiation subtracts the current radiation before adding the new value, so it is
        // added here first to keep the total balanced.
        MonoSingleton<GameControllerSecond>.Instance.totalRadiation += radiation;
        calculateRadiation();
        // From here on, each health change checks the pressure-loss threshold.
        Entity.Health.AddChangeListener(healthChange);
        // Each piece adds its health fraction, for example 150 of 200 adds 0.75.
        MonoSingleton<GameControllerSecond>.Instance.totalStructure += Entity.Health.Get() / m_MaxHealth;
  
    }

    /// <summary>
    /// Spawns the default interiors only outside loading and only when the local player's builder
    /// has buildWithInterior set.
    /// </summary>
    protected void BuildInteriors()
    {
        if (!DataManager.isLoadData)
        {
            if (GameController.LocalPlayer.GetComponent<UltimateSurvival.Building.PlayerBuilder>().m_BuildingHelpers.buildWithInterior)
            {
                if (interiorsOnBuildWithInteriors != null)
                {
                    foreach (Interiors It in interiorsOnBuildWithInteriors)
                    {
                        // Each element ID spawns one panel at the entry's socket and attaches it
                        // to the socket's piece.
                        foreach (int element in It.elementsID)
                        {
                            GameObject placedPiece;
                            InstatiateInterior(It, out placedPiece, element);
                            SetupInterior(placedPiece, It.socket);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one socket and panel pair per element ID to pieceWithInterior, creating each through
    /// InstatiateInteriorEditor and parenting it to this piece.
    /// </summary>
    public void InstatiateInteriors(BuildingRoomCreator.PiecesWithInterior pieceWithInterior)
    {
        foreach (Interiors It in interiorsOnBuildWithInteriors)
        {
            foreach (int element in It.elementsID)
            {
                GameObject placedPiece;
                InstatiateInteriorEditor(It, out placedPiece, element);
                placedPiece.transform.SetParent(transform, true);
                pieceWithInterior.interiorPanels.Add(new BuildingRoomCreator.PiecesWithInterior.SocketWthInterior(It.socket, placedPiece.GetComponent<BuildingPanel>()));
            }
        }
    }

    public void InstatiateInteriorEditor(Interiors interior, out GameObject placedPiece, int elementId)
    {
        placedPiece = null;
    }

    /// <summary>
    /// Spawns one interior panel from the socket's offset list: PiecePanelsOffsets when
    /// multiplePanelInteriors is set, PieceOffsets otherwise.
    /// </summary>
    public void InstatiateInterior(Interiors interior, out GameObject placedPiece, int elementId)
    {

        if (interior.multiplePanelInteriors)
        {
            // The prefab is prefabToSwapBuild when set, else the piece itself. The offset is
            // turned by the socket transform's rotation and scale, then added to the socket
            // position, and the rotation is the offset rotation times the socket rotation.
            placedPiece = Instantiate(interior.socket.PiecePanelsOffsets[elementId].Piece.prefabToSwapBuild != null ? interior.socket.PiecePanelsOffsets[elementId].Piece.prefabToSwapBuild : interior.socket.PiecePanelsOffsets[elementId].Piece.gameObject, interior.socket.transform.TransformVector(interior.socket.PiecePanelsOffsets[elementId].PositionOffset) + interior.socket.transform.position, interior.socket.PiecePanelsOffsets[elementId].RotationOffset * interior.socket.transform.rotation);
            // A non-zero ScaleOffset scales the socket's local scale component by component, for
            // example (2,1,1) by (1,0.5,1) gives (2,0.5,1).
            if (interior.socket.PiecePanelsOffsets[elementId].ScaleOffset != Vector3.zero)
            {
                placedPiece.transform.localScale = Vector3.Scale(interior.socket.transform.localScale, interior.socket.PiecePanelsOffsets[elementId].ScaleOffset);
            }
            // A zero ScaleOffset means no scaling, so any other scale is reset to one.
            if (placedPiece.transform.localScale != Vector3.one && interior.socket.PiecePanelsOffsets[elementId].ScaleOffset == Vector3.zero)
            {
                placedPiece.transform.localScale = Vector3.one;
            }
        }
        else
        {
            // Same placement and scale rules as above, using PieceOffsets.
            placedPiece = Instantiate(interior.socket.PieceOffsets[elementId].Piece.prefabToSwapBuild != null ? interior.socket.PieceOffsets[elementId].Piece.prefabToSwapBuild : interior.socket.PieceOffsets[elementId].Piece.gameObject, interior.socket.transform.TransformVector(interior.socket.PieceOffsets[elementId].PositionOffset) + interior.socket.transform.position, interior.socket.PieceOffsets[elementId].RotationOffset * interior.socket.transform.rotation);
            if (interior.socket.PieceOffsets[elementId].ScaleOffset != Vector3.zero)
            {
                placedPiece.transform.localScale = Vector3.Scale(interior.socket.transform.localScale, interior.socket.PieceOffsets[elementId].ScaleOffset);
            }
            if (placedPiece.transform.localScale != Vector3.one && interior.socket.PieceOffsets[elementId].ScaleOffset == Vector3.zero)
            {
                placedPiece.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Turns a spawned object into a placed panel of the socket's piece; it needs BuildingPiece and
    /// BuildingPanel components.
    /// </summary>
    public void SetupInterior(GameObject placedPiece, Socket socket)
    {
        BuildingPiece BP = placedPiece.GetComponent<BuildingPiece>();
        // Start is called by hand so the piece is set up before its state and parent change in
        // this same frame.
        BP.Start();
        placedPiece.transform.SetParent(socket.Piece.transform, true);

        BP.AttachedOn = socket.Piece;
        BP.SetState(PieceState.Placed, true, false);
    
        BuildingPanel BPanel = BP.GetComponent<BuildingPanel>();
        BPanel.setLods(socket.Piece);
        // Registers the panel here as well, so its lights, power and radiation count for this
        // piece.
        addBuildingPanel(BPanel);

        // Records one more piece placed on the socket.
        socket.howManyPieceIsPlaced++;
    }

    /// <summary>
    /// Serializable so the interior list can be set in the inspector: a socket, the offset indices
    /// to spawn and which offset list to use.
    /// </summary>
    [System.Serializable]
    public class Interiors
    {
        public UltimateSurvival.Building.Socket socket;
        public int[] elementsID;
        public bool multiplePanelInteriors;
    }

    /// <summary>
    /// Acts only when health crosses the pressure-loss threshold (a fraction of max health) in
    /// either direction; each crossing restarts the pressure coroutine in every room.
    /// </summary>
    public void healthChange()
    {
        if (Entity.Health.Get() < Evlemex.OccupyMars.Utils.Keys.Values.BuildSystemValue.MAX_HP_PROCENTAGE_TO_LOOSE_PRESSURE * m_MaxHealth)
        {
            if (!loosePressure)
            {
                loosePressure = true;
                for (int i = 0; i < roomHandler.Rooms.Count; i++)
                {
                    roomHandler.Rooms[i].startPressureCor();
                }
            }
        }
        else
        {
            if (loosePressure)
            {
                loosePressure = false;

                for (int i = 0; i < roomHandler.Rooms.Count; i++)
                {
                    roomHandler.Rooms[i].startPressureCor();
                }
            }
        }
    }

    /// <summary>
    /// Health part of radiation: a flat 65 above half health, else health over max times 130. At 50
    /// of 200 that gives 32.5, and at half health both branches give 65.
    /// </summary>
    public float getRadiationByHealth()
    {
        if (Entity.Health.Get()  > 0.5f * m_MaxHealth)
        {
            return 65;
        }
        return Entity.Health.Get() / m_MaxHealth * 130;
    }

    /// <summary>
    /// Waits one frame (yield null) before recalculating, for callers whose panel changes are not
    /// yet applied.
    /// </summary>
    public void calculateRadiationAfterFrame()
    {
        StartCoroutine(corRadiationAfterFrame());
    }

    IEnumerator corRadiationAfterFrame()
    {
        yield return null;
        calculateRadiation();
    }

    /// <summary>
    /// Swaps this piece's old radiation in totalRadiation for a new one. Example:
    /// radiationParamToMax 100 and panel sum 40 above half health give 65 + 40/100*65 = 91, capped
    /// at 130.
    /// </summary>
    public void calculateRadiation()
    {
        MonoSingleton<GameControllerSecond>.Instance.totalRadiation -= radiation;
        float panelsRadiation = 0;
        foreach (var panel in buildingPanels)
        {
            panelsRadiation += panel.radiationParam;
        }
        // The unclamped sum is kept; only the clamped copy feeds radiation.
        panelsRadiationSum = panelsRadiation;
        panelsRadiation = Mathf.Clamp(panelsRadiation, 0, radiationParamToMax);
        radiation = Mathf.Clamp((radiationParamToMax > 0) ? getRadiationByHealth() + panelsRadiation / radiationParamToMax * 65 : getRadiationByHealth(), 0, 130);
        MonoSingleton<GameControllerSecond>.Instance.totalRadiation += radiation;
    }

    /// <summary>
    /// Drops a random panel. Random.Range with ints excludes the upper bound, so the index is 0 to
    /// Count-1.
    /// </summary>
    public void doSomethingDamage()
    {
        int index = Random.Range(0, buildingPanels.Count);
        if (buildingPanels.Count > 0)
        {
            if (buildingPanels[index].isDestroyed)
            {
                // When the chosen panel is already destroyed, another random pick is tried 0.2
                // seconds later.
                Invoke("doSomethingDamage",0.2f);
            }
            else
            {
                buildingPanels[index].fallDown();
            }
        }
    }

    /// <summary>
    /// Drops the given panel if it is in the list and not yet destroyed.
    /// </summary>
    public void doSomethingDamage(BuildingPanel panel)
    {
        if (buildingPanels.Count > 0)
        {
            if (buildingPanels[buildingPanels.IndexOf(panel)].isDestroyed)
            {

            }
            else
            {
                buildingPanels[buildingPanels.IndexOf(panel)].fallDown();
            }
        }
    }

    /// <summary>
    /// Gate for all health changes: blocks disabled, protected and unbuilt pieces, may drop panels
    /// on damage, caps healing by healthFactor, and on success refreshes the totals, radiation and
    /// danger effects.
    /// </summary>
    public override bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
    {
        if (DisableChangingHP)
        {
            return false;
        }
        // A piece marked safe only takes Intentional damage.
        if (SafeFromNotIntentionalDamage && damageType != EntityEventHandler.DamageType.Intentional)
        {
            return false;
        }
        // A None-type change is ignored until the piece is fully built.
        if (damageType == EntityEventHandler.DamageType.None && buildingPiece.State != PieceState.Builded)
        {
            return false;
        }
        if (hpOnLastDoSomethingOnDelete < 0)
        {
            hpOnLastDoSomethingOnDelete = Entity.Health.Get();
        }

        // The piece's health fraction leaves totalStructure here and is added back from the new
        // health after a successful base call.
        MonoSingleton<GameControllerSecond>.Instance.totalStructure -= Entity.Health.Get() / m_MaxHealth;
        // dHP is a local copy; the resistance scaling below only feeds the panel-drop checks, and
        // healthEventData.Delta changes only through the heal cap.
        float dHP = healthEventData.Delta;
        if (damageController == null)
        {
            if (dHP < 0)
            {
                dHP *= 1 - m_Resistance;
                // Heavy hits drop one panel per 50 steps from dHP up to 0, for example -120 runs
                // at -120, -70 and -20, so three panels.
                if (dHP < -50)
                {
                    for (float i = dHP; i <= 0; i += 50)
                    {
                        doSomethingDamage();
                    }
                }
                // For example with the marker at 200, health 150 and dHP -5, 160 > 155 drops a
                // panel and moves the marker to 155.
                if (hpOnLastDoSomethingOnDelete - 40 > Entity.Health.Get() - dHP)
                {
                    doSomethingDamage();
                    hpOnLastDoSomethingOnDelete = Entity.Health.Get() - dHP;
                }
            }
            
        }
        else if (dHP < 0)
        {
            // With a damage controller no panel drops here; only the marker moves.
            dHP *= 1 - m_Resistance;
            if (hpOnLastDoSomethingOnDelete - 40 > Entity.Health.Get() - dHP)
            {
                hpOnLastDoSomethingOnDelete = Entity.Health.Get() - dHP;
            }
        }

        // Healing is capped at m_MaxHealth*healthFactor, so open hull damages limit how far the
        // piece can be repaired. Example: 10 damages with 3 open gives a factor of 0.7, and with
        // max 200 health stops at 140. The factor follows the hull damages open now.
        if (damageController != null)
        {
            healthFactor = (damageController.allDamages.Count - damageController.DamagedCount) / (float)damageController.allDamages.Count;
        }
        if (Entity.Health.Get() + healthEventData.Delta > m_MaxHealth * healthFactor && healthEventData.Delta > 0)
        {
            healthEventData.Delta = m_MaxHealth * healthFactor - Entity.Health.Get();
        }
        
        // The base class applies the (possibly capped) change; the follow-up work runs only when
        // it succeeds.
        bool result = base.Try_ChangeHealth(healthEventData, damageType, canKill);
        if (result)
        {
            MonoSingleton<GameControllerSecond>.Instance.totalStructure += Entity.Health.Get() / m_MaxHealth;
            calculateRadiation();
            CheckForDangerEffects();
        }
        return result;
    }

    /// <summary>
    /// Death by None or Explosion: every panel falls and, on an explosion, is pushed away from it.
    /// </summary>
    public override void doOnNaturalDeath()
    {
        base.doOnNaturalDeath();
        for (int i = buildingPanels.Count - 1; i >= 0; i--)
        {
            GameObject fallingObj = buildingPanels[i].fallDown();
            if (Entity.damageType == EntityEventHandler.DamageType.Explosion)
            {
                Rigidbody rig = fallingObj.GetComponentInParent<Rigidbody>();
                if (rig != null)
                {
                    if (lastExplosion != null)
                    {
                        // Force is 600 times the explosion radius, for example radius 5 gives
                        // 3000, applied within that radius.
                        rig.AddExplosionForce(lastExplosion.radius * 600, lastExplosion.transform.position, lastExplosion.radius);
                    }
                }
            }
        }

        PieceParameters piece = null;
        // Casts up to 30 units above the local player to find the first PieceParameters overhead;
        // the hits come in no set order.
        int count = Physics.RaycastNonAlloc(GameController.LocalPlayer.transform.position, Vector3.up, GameControllerSecond.MemoryBuffer.RaycastHit, 30,
            256, QueryTriggerInteraction.Ignore);
        
        for (int i = 0; i < count; i++)
        {
            PieceParameters tempParams = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
            if (tempParams != null)
            {
                piece = tempParams;
                break;
            }
        }

        // When the player was inside, the state is set to Outside whichever piece the ray found.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            if (piece != null && piece == this)
            {
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
            }
            else
            {
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
            }
        }
    }

    /// <summary>
    /// Grinder death: every panel takes a grinder hit before the base death handling.
    /// </summary>
    public override void doOnIntentionalDeath()
    {
        for (int i = buildingPanels.Count - 1; i >= 0; i--)
        {
            buildingPanels[i].getGrinderHit();
        }

        base.doOnIntentionalDeath();
        PieceParameters piece = null;
        float pieceDistance = float.MaxValue;
        int count = Physics.RaycastNonAlloc(GameController.LocalPlayer.transform.position, Vector3.up, GameControllerSecond.MemoryBuffer.RaycastHit, 30,
            256, QueryTriggerInteraction.Ignore);
        
        // The hits are unordered, so the nearest piece overhead is taken.
        for (int i = 0; i < count; i++)
        {
            PieceParameters tempParams = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
            if (tempParams != null && GameControllerSecond.MemoryBuffer.RaycastHit[i].distance < pieceDistance)
            {
                piece = tempParams;
                pieceDistance = GameControllerSecond.MemoryBuffer.RaycastHit[i].distance;
            }
        }

        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            // The player is moved outside when there is no piece overhead, the piece overhead is
            // this one, or it has more than one room.
            if (piece == null || piece == this || piece.roomHandler.Rooms.Count > 1)
            {
                MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.SetPlayerOutside();
            }
        }
    }

    /// <summary>
    /// Shared death path: stops pending saves, drops the build events, runs the death type's
    /// handler, releases interior objects and checks room and map state.
    /// </summary>
    public override void basicDeathMethod()
    {
        // Pending refreshSave calls are cancelled so no save is written for the dying piece.
        CancelInvoke("refreshSave");

        (buildStepByStepBase as BuildStepByStep).OnBuildComplete -= SetColors;
        (buildStepByStepBase as BuildStepByStep).OnBuildComplete -= onbuild;
        showDustParticle();
        if (damageController != null)
        {
            damageController.PrepareForDestroy();
        }
        // Intentional deaths and None or Explosion deaths have their own handlers; other damage
        // types run neither.
        if (Entity.damageType == EntityEventHandler.DamageType.Intentional)
        {
            doOnIntentionalDeath();
        }
        else if (Entity.damageType == EntityEventHandler.DamageType.None || Entity.damageType == EntityEventHandler.DamageType.Explosion)
        {
            doOnNaturalDeath();
        }

        // Movable objects not marked destroyWithBuilding are detached, switched back and dropped
        // so they outlive the building.
        for (int i = interiorObjects.Count - 1; i >= 0; i--)
        {
            if (interiorObjects[i] != null)
            {
                if (interiorObjects[i] is DragableObject)
                {
                    DragableObject DOB = (DragableObject)interiorObjects[i];
                    if (DOB.destroyWithBuilding == false)
                    {
                        DOB.DetachParent();
                        DOB.ChangeObjectState(true);
                        DOB.DropPickupFromBuilding();
                    }

                }
            }
        }

        // The same release runs for objects held in each InteriorsToChange entry.
        for (int i = interiorsToChange.Count-1; i >= 0; i--)
        {
            for (int j = interiorsToChange[i].InteriorsTaken.Count - 1; j >= 0; j--)
            {
                if (interiorsToChange[i].InteriorsTaken[j] is DragableObject)
                {
                    DragableObject DOB = (DragableObject)interiorsToChange[i].InteriorsTaken[j];
                    if (DOB.destroyWithBuilding == false)
                    {
                        DOB.DetachParent();
                        DOB.ChangeObjectState(true);
                        DOB.DropPickupFromBuilding();
                    }
                }
            }
        }
        interiorObjects.Clear();
        // Room connections are checked again now that this piece is leaving.
        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler
            .CheckRoomsConnections();

        MonoSingleton<GameControllerSecond>.Instance.shouldUpdateMap = true;
    }

    /// <summary>
    /// Writes the piece's save entry from its ID, transform and building colour.
    /// </summary>
    public override void refreshSave()
    {
        BuildingData.CreateData(buildingPiece.ID, transform, BuildingPiece.buildingColor);
    }

    /// <summary>
    /// After the base particles, opens hull leaks in proportion to lost health.
    /// </summary>
    public override void manageDamageParticle()
    {
        base.manageDamageParticle();
        if (damageController == null)
            return;

        // A piece at 0 HP is being destroyed and opens no leaks, so the ones basicDeathMethod put
        // back on it go with it. A heal opens none either, and the next hit is measured from it.
        if (previousHealth < Entity.Health.Get() || damageController == null || Entity.Health.Get() <= 0)
        {
            previousHealth = Entity.Health.Get();
            return;
        }

        // Leak count is the lost-health fraction times all damages, truncated: 35 of 100 health
        // with 10 damages gives 6.5, so 6.
        damageController.AddNewLeaks((int)((1 - Entity.Health.Get() / m_MaxHealth) * damageController.allDamages.Count));
        previousHealth = Entity.Health.Get();
    }

    /// <summary>
    /// Removes the event subscriptions from onbuild and Awake, takes this piece out of its room's
    /// damage count and stops its danger effects.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Evlemex.OccupyMars.GameSettings.Graphics.OnLightProfileChanged -= OnQualityChanged;
        DataManager.OnLoadFinish -= setAfterLoadDamage;

        if (roomDamaged)
        {
            roomHandler.Rooms[0].NumberOfRoomsDamaged--;
        }
        if (dangerEffects != null)
        {
            LowDamageEffects(false);
        }
    }

    /// <summary>
    /// Switches on each light's parent object and sets every emissive material to white; power and
    /// danger checks are made by the callers.
    /// </summary>
    public void enableLights()
    {
        foreach (TubeLight light in lights)
        {
            light.transform.parent.gameObject.SetActive(true);
        }
        foreach (GameObject lightObj in lightsNoTubeLight)
        {
            lightObj.transform.parent.gameObject.SetActive(true);
        }

        foreach (Material mat in emissionMaterial)
        {
            mat.SetColor("_emissColor", Color.white);
        }

    }

    /// <summary>
    /// Pushes the building colour to every crack shader; Color.clear counts as no colour and is
    /// skipped.
    /// </summary>
    private void SetColors()
    {
        if (buildingPiece.buildingColor == Color.clear)
        {
            return;
        }
        foreach (CracksShaderDetector CSD in cracksSDs)
        {
            CSD.SetBuildingColor(buildingPiece.buildingColor);
        }
    }

    /// <summary>
    /// Switches off each light's parent object and darkens the emissive materials; unless
    /// blockTurningOff is set, the flickers are stopped first.
    /// </summary>
    public void disableLights()
    {
        if(!blockTurningOff)
            CheckForDangerEffects(turnOffLights:true);
        foreach (TubeLight light in lights)
        {
            light.transform.parent.gameObject.SetActive(false);
        }
        foreach (GameObject lightObj in lightsNoTubeLight)
        {
            lightObj.transform.parent.gameObject.SetActive(false);
        }
        foreach (Material mat in emissionMaterial)
        {
            mat.SetColor("_emissColor", Color.black);
        }
    }



    /// <summary>
    /// Switches the lights on only for a built piece with no danger level above 0 and a section
    /// whose first device has enough power; it never switches them off.
    /// </summary>
    public void EnableLightsOnCondition()
    {
        if (buildingPiece.State != PieceState.Builded)
        {
            return;
        }
        CheckForDangerEffects();
        if (lastDangerValue > 0)
        {
            return;
        }
        bool foundPowerSection = false;
        // Without its own power device, the piece looks through the building's power sections for
        // one that lists it and stops at the first.
        if (powerDevice == null)
        {
            foreach (var section in buildingPiece.GetBuilding().PowerSections)
            {
                foreach (var deviceInSection in section.Pieces)
                {
                    if (deviceInSection == this)
                    {
                        foundPowerSection = true;
                        if (section.deviceInSection[0].isEnoughValue())
                        {
                            enableLights();
                        }
                        break;
                    }
                }

                if (foundPowerSection == true)
                {
                    break;
                }
            }

            return;
        }
        
        // With its own device, the first device of that device's section decides.
        if (powerDevice.section != null)
        {
            if (powerDevice.section.deviceInSection[0].isEnoughValue())
            {
                enableLights();
            }
        }
        
    }


    /// <summary>
    /// Called for a changed section; unlike EnableLightsOnCondition it also switches the lights off
    /// when power is short.
    /// </summary>
    public void UpdateLightsOnCondition(SingleSectionManager section)
    {
        if (buildingPiece.State != PieceState.Builded)
        {
            return;
        }
        CheckForDangerEffects();
        if (lastDangerValue > 0)
        {
            return;
        }
        bool foundPowerSection = false;
        if (powerDevice == null)
        {
            foreach (var managerInfo in buildingPiece.GetBuilding().PowerSections)
            {
                foreach (var piece in managerInfo.Pieces)
                {
                    if (piece == this)
                    {
                        foundPowerSection = true;
                        if(managerInfo.deviceInSection[0].isEnoughValue())
                        {
                            enableLights();
                        }
                        break;
                    }
                }

                if (foundPowerSection == true)
                {
                    break;
                }
            }

            // Without its own device, a piece found in no power section goes dark.
            if (foundPowerSection == false)
            {
                disableLights();
            }

            return;
        }

        // With its own device, only a change in its own section has any effect.
        if (powerDevice.section == section)
        {
            if (powerDevice.section.deviceInSection[0].isEnoughValue())
            {
                enableLights();
            }
            else
            {
                disableLights();
            }
        }
    }

    /// <summary>
    /// After a load, counts this piece again in the first room's damage tally if it is still
    /// flagged damaged; an exception is logged and not rethrown.
    /// </summary>
    private void setAfterLoadDamage()
    {
        try
        {            
            if (roomDamaged)
            {
                roomHandler.Rooms[0].NumberOfRoomsDamaged++;
            }                
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Maps health to a danger level: above two thirds of max is 0, above one third is 1, else 2.
    /// With max 300: 250 gives 0, 150 gives 1, 90 gives 2.
    /// </summary>
    private int CheckHealthValue()
    {
        if (Entity.Health.Get() > m_MaxHealth - m_MaxHealth/3)
        {
            return 0;
        }
        else if (Entity.Health.Get() > m_MaxHealth - m_MaxHealth / 1.5f)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    /// <summary>
    /// Applies the danger level for the current health. completeTurnOff stops everything, and
    /// turnOffLights stops only the flickers; otherwise effects change only when the level differs
    /// from the last one applied.
    /// </summary>
    public void CheckForDangerEffects(bool completeTurnOff = false, bool turnOffLights = false, bool blockLights = false)
    {
        if (dangerEffects == null)
        {
            return;
        }
        // No effects run without the game controller or while the player is outside (the default state).
        if (MonoSingleton<GameControllerSecond>.Instance == null || MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
        {
            return;
        }
        // Full shutdown zeroes the first room's whole damage count and forgets the level so it is
        // applied again later.
        if (completeTurnOff)
        {
            dangerEffects.StopAll(false);
            roomDamaged = false;
            roomHandler.Rooms[0].NumberOfRoomsDamaged = 0;
            lastDangerValue = -1;
            return;
        }
        // Stops only the flickers; the reset level makes the next ordinary call apply effects
        // again.
        if (turnOffLights)
        {
            dangerEffects.StopAllFlickers();
            lastDangerValue = -1;
            return;
        }
        if (lastDangerValue == CheckHealthValue())
        {
            return;
        }
        lastDangerValue = CheckHealthValue();
        switch(CheckHealthValue())
        {
            case 0:
                LowDamageEffects(blockLights);
                break;
            case 1:
                MediumDamageEffects(blockLights);
                break;
            case 2:
                HighDamageEffects(blockLights);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Level 0: removes this piece from the room's damage count, stops all effects and switches the
    /// lights on when power allows.
    /// </summary>
    private void LowDamageEffects(bool blockLights)
    {
        if (roomDamaged)
        {
            roomHandler.Rooms[0].NumberOfRoomsDamaged--;
            roomDamaged = false;
        }
        if (dangerEffects != null)
        {
            dangerEffects.StopAllFlickers();
            dangerEffects.StopAllParticles();
            dangerEffects.StopDangerMusic(false);
        }
        if (!blockLights)
        {
            EnableLightsOnCondition();
        }
        else
        {
            // With lights blocked the level is forgotten, so a later unblocked call applies it and
            // switches the lights on.
            lastDangerValue = -1;
        }
    }

    /// <summary>
    /// Level 1: counts the room as damaged (the count only goes up once the game has started),
    /// starts flickers, stops particles and music, and turns the lights off.
    /// </summary>
    private void MediumDamageEffects(bool blockLights)
    {
        if (!roomDamaged && DataManager.Instance.GameStarted)
        {
            roomHandler.Rooms[0].NumberOfRoomsDamaged++;
        }
        roomDamaged = true;
        if (dangerEffects != null)
        {
            if (!blockLights)
            {
                dangerEffects.StartAllFlickers();
            }
            else
            {
                lastDangerValue = -1;
            }
            dangerEffects.StopAllParticles();
            dangerEffects.StopDangerMusic(false);
        }

        // blockTurningOff stops disableLights from cancelling the flickers started above.
        blockTurningOff = true;
        disableLights();
        blockTurningOff = false;
    }

    /// <summary>
    /// Level 2: like level 1 but also starts danger particles and music.
    /// </summary>
    private void HighDamageEffects(bool blockLights)
    {
        if (!roomDamaged && DataManager.Instance.GameStarted)
        {
            roomHandler.Rooms[0].NumberOfRoomsDamaged++;
        }
        roomDamaged = true;

        if (dangerEffects != null)
        {
            if (!blockLights)
            {
                dangerEffects.StartAllFlickers();
            }
            else
            {
                lastDangerValue = -1;
            }
            dangerEffects.StartAllParticles();
            dangerEffects.StartDangerMusic();
        }

        blockTurningOff = true;
        disableLights();
        blockTurningOff = false;
    }

    /// <summary>
    /// Cinematic helper: opens the occlusion portal, stops the iris listener and plays the open
    /// animation; only for an airlock.
    /// </summary>
    [ContextMenu("CinematicOpenAirlock")]
    public void CinematicOpenAirlock()
    {
        if (buildingPiece.airlock)
        {
            CinematicOpenOcclusionPortal();
            buildingPiece.airlock.IrisEventListener.Actived = false;
            buildingPiece.airlock.AirlockAnimator.SetBool("Open", true);
        }
    }


    /// <summary>
    /// Closes the airlock animation first, then the occlusion portal.
    /// </summary>
    [ContextMenu("CinematicCloseAirlock")]
    public void CinematicCloseAirlock()
    {
        if (buildingPiece.airlock)
        {
            buildingPiece.airlock.AirlockAnimator.SetBool("Open", false);
            CinematicCloseOcclusionPortal();
        }
    }

    /// <summary>
    /// Cinematic helper that switches on the interior of each room of this piece.
    /// </summary>
    [ContextMenu("CinematicActiveRoom")]
    public void CinematicActiveRoom()
    {

        foreach (BuildingRoom room in roomHandler.Rooms)
        {
            room.SetActiveRoomInterior(true, null);
        }
    }

    [ContextMenu("CinematicDeactiveRoom")]
    public void CinematicDeactiveRoom()
    {

        foreach (BuildingRoom room in roomHandler.Rooms)
        {
            room.SetActiveRoomInterior(false, null);
        }
    }

    /// <summary>
    /// Switches on the lights of every piece in every room of this piece, with no power check.
    /// </summary>
    [ContextMenu("CinematicActiveLightInRoom")]
    public void CinematicActiveLightInRoom()
    {
        foreach (BuildingRoom room in roomHandler.Rooms)
        {
            foreach (PieceParameters piece in room.Pieces)
            {
                piece.enableLights();
            }
        }
    }


    /// <summary>
    /// Switches off the lights of every piece in every room of this piece.
    /// </summary>
    [ContextMenu("CinematicDeactiveLightInRoom")]
    public void CinematicDeactiveLightInRoom()
    {
        foreach (BuildingRoom room in roomHandler.Rooms)
        {
            foreach (PieceParameters piece in room.Pieces)
            {
                piece.disableLights();
            }
        }
    }

    [ContextMenu("CinematicActiveLightInPiece")]
    public void CinematicActiveLightInPiece()
    {
        enableLights();
    }


    [ContextMenu("CinematicDeactiveLightInPiece")]
    public void CinematicDeactiveLightInPiece()
    {
        disableLights();
    }

    /// <summary>
    /// Needs an airlock; with none, buildingPiece.airlock is null here.
    /// </summary>
    [ContextMenu("CinematicOpenOcclusionPortal")]
    public void CinematicOpenOcclusionPortal()
    {
        buildingPiece.airlock.OpenOcclusionPortal();
    }

    [ContextMenu("CinematicCloseOcclusionPortal")]
    public void CinematicCloseOcclusionPortal()
    {
        buildingPiece.airlock.CloseOcclusionPortal();
    }

    /// <summary>
    /// Shows or hides this piece's interior as the player enters or leaves. noChangeRoom is a room
    /// whose insides should stay visible when hiding.
    /// </summary>
    public void RenderInsides(bool render, BuildingRoom noChangeRoom)
    {
        // Pieces with alwaysLightOn switch their lights with the view.
        if (alwaysLightOn)
        {
            if (render)
            {
                EnableLightsOnCondition();
            }
            else
            {
                disableLights();
            }
        }
        // Hiding shuts the danger effects down fully; showing applies them again with the lights
        // blocked.
        if (!render)
        {
            CheckForDangerEffects(completeTurnOff: true);
        }
        else
        {
            CheckForDangerEffects(blockLights: true);
        }

        // Pieces set to NotDisableInteriors keep their interior when hidden.
        if (interiorsState == InteriorsState.NotDisableInteriors && !render)
        {
            return;
        }

        // Nothing is hidden when noChangeRoom is one of this piece's rooms.
        if (!render && RoomHandler.Rooms.Contains(noChangeRoom))
        {
            return;
        }

        NoFogZone.SetActive(render);
        ChangeRenderersState(render);

        // Backward loop so destroyed entries can be removed while the rest change state.
        for (int i = interiorObjects.Count - 1; i >= 0; i--)
        {
            if (interiorObjects[i] == null)
            {
                interiorObjects.RemoveAt(i);
            }
            else
            {
                GetInteriorObject(i).ChangeObjectState(render);
            }
        }

        // Each InteriorsToChange entry is switched through its IObjectInterior interface.
        foreach (InteriorsToChange IC in interiorsToChange)
        {
            ((IObjectInterior)IC).ChangeObjectState(render);
        }
    }

    /// <summary>
    /// Shown: inside and panel renderers go to the building insides layer and outside renderers to
    /// the default layer. Hidden: the insides go to the not-rendered layer and the outsides to the
    /// building outsides layer.
    /// </summary>
    public void ChangeRenderersState(bool activeState)
    {
        int insideLayerId = activeState ? Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.BUILDINGS_INTSIDES : Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.NOT_RENDERER;

        MonoSingleton<QualityController>.Instance.SwitchObjectsToLayer(InsidesRenderers, insideLayerId);
        MonoSingleton<QualityController>.Instance.SwitchObjectsToLayer(AdditionalPanelRenderers, insideLayerId);

        int outsideLayerId = activeState ? Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.DEFAULT : Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.BUILDINGS_OUTSIDES;
        MonoSingleton<QualityController>.Instance.SwitchObjectsToLayer(OutsidesRenderers, outsideLayerId);

    }

}
