/*
 * Acts as the scene-wide hub of the survival game. It caches references to UI and scene components
 * that it finds lazily or takes from serialized fields, and it owns plain manager objects that
 * Awake initialises and OnDestroy shuts down. When the player moves inside or outside, it fades
 * between two post-process volumes and switches environment rendering and lighting. A selected
 * base-status view decides which sprites building pieces show and which cables appear on the
 * minimap. Dev-console cheats forward to these managers or set flags that other code reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival.GUISystem;
using System;
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.DevConsole;
using UniStorm;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.TechTree.Features;
using UnityEngine.UI;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using UnityEngine.Rendering.PostProcessing;
using Evlemex.OccupyMars.QuestEventSystem.Meteorite;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.WaterSpotSytem;
using UnityEngine.Events;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.GameSettings;
using System.Linq;
using Evlemex.OccupyMars.TechTree.Features;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Evlemex.QuestLog;
using Evlemex.OccupyMars.DynamicSaveHelpers.Persistent;
using System.Collections;
using Evlemex.OccupyMars.GameSettings.Quality;
using Evlemex.OccupyMars.RemoteControlling;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.DynamicSaveHelpers.Persistent.Utils;
using Evlemex.OccupyMars.OpenWorld;
using Evlemex.OccupyMars.Save;
using UnityStandardAssets.Vehicles.Car;
using Evlemex.OccupyMars.Core;
using Outposts;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

namespace UltimateSurvivalMod
{
    /// <summary>
    /// Each method tagged Cheat below carries a description, a category such as Debug, TechTree or
    /// Events, and help text for its parameters; most just forward to a manager or set a flag.
    /// </summary>
    [Cheatable(true)]
    public class GameControllerSecond : MonoSingleton<GameControllerSecond>
    {
        /// <summary>
        /// Parameterless signature for the three static events below; because they are static,
        /// handlers outlive any one instance and must be removed explicitly, as OnDestroy does for
        /// ForceSetPostprocess.
        /// </summary>
        public delegate void GameControllerEvent();

        public static bool ForceEnableCrroshair = false;
        public static bool WheelPerformanceMode = false;

        /// <summary>
        /// Raised by the PlayerState1 setter only when the state really changes, for every new
        /// state including Vehicle.
        /// </summary>
        public static GameControllerEvent OnPlayerStateChange;
        /// <summary>
        /// Raised through InvokeEventMenu; Start subscribes ForceSetPostprocess here, so opening
        /// the menu snaps the post-process blend to the current player state and cancels any fade
        /// in progress.
        /// </summary>
        public static GameControllerEvent PipboyOpen;
        public static GameControllerEvent PipboyClose;

        /// <summary>
        /// Static flag; OnDestroy resets it to false so a newly loaded scene does not inherit the
        /// previous value.
        /// </summary>
        public static bool isInWorkingStation = false;

        public FoodManager foodManager;

        protected MapMagic.Core.MapMagicObject mapMagicObject;
        public LayerMask dragCableRaycastMask;

        private MMItemDropTable _MMDropTable;

        /// <summary>
        /// Reads the MMItemDropTable component from MapMagicObject on first get and caches it, so a
        /// MapMagicObject must be findable at that moment; the setter lets callers replace the
        /// cached table.
        /// </summary>
        public MMItemDropTable MMDropTable
        {
            get
            {
                if (_MMDropTable == null)
                {
                    _MMDropTable = MapMagicObject.GetComponent<MMItemDropTable>();
                }

                return _MMDropTable;
            }
            set { _MMDropTable = value; }
        }

        [SerializeField]
        private Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector buildingRoomSelector;

        /// <summary>
        /// Like the other lazy properties in this class, it searches the scene with
        /// FindObjectOfType only while the cached field is null; Unity compares a destroyed object
        /// equal to null, so after destruction the next get searches again, and a reference set in
        /// the inspector skips the search.
        /// </summary>
        public Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector BuildingRoomSelector
        {
            get
            {
                if (buildingRoomSelector == null)
                {
                    buildingRoomSelector = FindObjectOfType<Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector>();
                }

                return buildingRoomSelector;
            }
        }

        [SerializeField]
        private Evlemex.OccupyMars.UI.Tips.TipsController tipsController;
        public Evlemex.OccupyMars.UI.Tips.TipsController TipsController
        {
            get
            {
                if (tipsController == null)
                {
                    tipsController = FindObjectOfType<Evlemex.OccupyMars.UI.Tips.TipsController>();
                }

                return tipsController;
            }
        }

        [SerializeField]
        private PlayerDayCycle playerDayCycle;
        public PlayerDayCycle PlayerDayCycle
        {
            get
            {
                if (playerDayCycle == null)
                {
                    playerDayCycle = FindObjectOfType<PlayerDayCycle>();
                }

                return playerDayCycle;
            }
        }

        [SerializeField]
        private PlayerRagdollController playerRagdollController;
        public PlayerRagdollController PlayerRagdollController
        {
            get
            {
                if (playerRagdollController == null)
                {
                    playerRagdollController = FindObjectOfType<PlayerRagdollController>();
                }

                return playerRagdollController;
            }
        }

        [SerializeField]
        private PipboyGUI pipboyGUI;
        public PipboyGUI PipboyGUI
        {
            get
            {
                if (pipboyGUI == null)
                {
                    pipboyGUI = FindObjectOfType<PipboyGUI>();
                }

                return pipboyGUI;
            }
        }

        [SerializeField]
        private PauseMenuManager pauseMenuManager;
        public PauseMenuManager PauseMenuManager
        {
            get
            {
                if (pauseMenuManager == null)
                {
                    pauseMenuManager = FindObjectOfType<PauseMenuManager>();
                }

                return pauseMenuManager;
            }
        }

        [SerializeField]
        private TutorialMenuManager tutorialMenuManager;
        public TutorialMenuManager TutorialMenuManager
        {
            get
            {
                if (tutorialMenuManager == null)
                {
                    tutorialMenuManager = FindObjectOfType<TutorialMenuManager>();
                }

                return tutorialMenuManager;
            }
        }

        /// <summary>
        /// Not serialized, so it is always found by a scene search on first use.
        /// </summary>
        private SkipCutscene skipCutscene;
        public SkipCutscene SkipCutscene
        {
            get
            {
                if (skipCutscene == null)
                {
                    skipCutscene = FindObjectOfType<SkipCutscene>();
                }

                return skipCutscene;
            }
        }

        /// <summary>
        /// Awake copies this serialized reference into the static m_GUIController, so controllerGUI
        /// and Crossair use it instead of searching.
        /// </summary>
        [SerializeField]
        private GUIController GUIController;

        [Cheat("Adds experience to given TechTree", "TechTree", "to which tree add exp? Avaliable types: ExperienceType.BIOLOGY, CHEMISTRY, ELECTRICITY, MATERIALS, MECHANICS", "how many exp point add, clamped to (0, 100)")]
        void AddExp(ExperienceType type, int amount)
        {
            // Each experience type is credited through one representative activity, and the amount
            // is clamped first, so 250 becomes 100 and -5 becomes 0; a value outside the five
            // listed types adds nothing.
            switch(type)
            {
                case ExperienceType.BIOLOGY: devPointsManager.AddExp(TechTreeEnums.ActivityType.PlantGrowed, Mathf.Clamp(amount, 0, 100)); break;
                case ExperienceType.CHEMISTRY: devPointsManager.AddExp(TechTreeEnums.ActivityType.ProductCreatedChemlab, Mathf.Clamp(amount, 0, 100)); break;
                case ExperienceType.ELECTRICITY: devPointsManager.AddExp(TechTreeEnums.ActivityType.ChangedMaxSubstancePowProducedDay, Mathf.Clamp(amount, 0, 100)); break;
                case ExperienceType.MATERIALS: devPointsManager.AddExp(TechTreeEnums.ActivityType.BuildingFinishedWelder, Mathf.Clamp(amount, 0, 100)); break;
                case ExperienceType.MECHANICS: devPointsManager.AddExp(TechTreeEnums.ActivityType.TechTableUseMechanics, Mathf.Clamp(amount, 0, 100)); break;
                default: break;
            }
        }

        [Cheat("Unlocks all technologies in TechTree", "TechTree")]
        void UnlockAllTech()
        {
            // Each technology whose state is not Locked is forced to researched through
            // OnTechnologyResearchedForce; Locked ones are left untouched.
            for (int i = 0; i < TechTreeController.AllTechnologies.Count; i++)
            {
                if (TechTreeController.AllTechnologies[i].techState != TechTreeEnums.TechnologyState.Locked)
                    TechTreeController.AllTechnologies[i].OnTechnologyResearchedForce();
            }
        }

        [Cheat("resets acheivements", "Debug")]
        void ResetAchievements()
        {
            // Stats are reset only once the SDK facade reports it is initialized; before that, the
            // cheat does nothing.
            if (_01_TelsaRen.Scripts.SDK.SDKFacade.Instance.Initialized)
                _01_TelsaRen.Scripts.SDK.SDKFacade.Instance.ResetStats();
        }

        [Cheat("Snaps pickups under player, turns off pickups collision with player", "Debug")]
        void TogglePickupSnapUnderPlayer()
        {
            // The three pickup cheats only set the shared snap mode on DataManager, so whichever
            // ran last decides the mode.
            DataManager.Instance.PickupsSnapMode = DragableObject.SnapMode.UnderPlayer;
        }

        [Cheat("Snaps pickups in front of player", "Debug")]
        void TogglePickupSnapInFrontOfPlayer()
        {
            DataManager.Instance.PickupsSnapMode = DragableObject.SnapMode.InFrontOfPlayer;
        }

        [Cheat("Turns off pickup snappig", "Debug")]
        void TogglePickupSnapOff()
        {
            DataManager.Instance.PickupsSnapMode = DragableObject.SnapMode.Off;
        }

        [Cheat("unloads unused assets and activates garbage collector", "Debug")]
        void ClearGarbage()
        {
            // Unloads unreferenced assets, then runs a full collection, waits for finalizers and
            // collects again, so objects released by those finalizers are reclaimed in the same
            // call.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        [Cheat("Unlock centrifuge building")]
        void UnlockCentrifuge()
        {
            // Each recipe is added only when missing, so running the cheat twice adds no
            // duplicates.
            if (!InventoryController.Instance.recipeInventory.Contains("Centrifuge"))
            {
                InventoryController.Instance.AddRecipe("Centrifuge");
            }

            if (!InventoryController.Instance.recipeInventory.Contains("PumpStationUpgrade"))
            {
                InventoryController.Instance.AddRecipe("PumpStationUpgrade");
            }

            // Every category of the pipboy's buildings section has its force-hidden buttons
            // unlocked and then gets manageButtons, so the recipes just added can appear; this is
            // skipped when no buildings section exists.
            BuildingsSection bS = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.buildingsSection;
            if (bS != null)
            {
                foreach (SimpleCategory simpleCategory in bS.simplyCategories)
                {
                    simpleCategory.UnlockForceHiddenButtons();
                    simpleCategory.manageButtons();
                }
            }
            
        }

        /// <summary>
        /// With several MapMagicObjects loaded, the one in the scene named Teren wins, falling back
        /// to the first found; with one, it is used directly. With none, the field stays null and
        /// the search repeats on every get, which checkIsIntro reads as being in the intro.
        /// </summary>
        public MapMagic.Core.MapMagicObject MapMagicObject
        {
            get
            {
                if (mapMagicObject == null)
                {
                    MapMagic.Core.MapMagicObject[] foo = FindObjectsOfType<MapMagic.Core.MapMagicObject>();

                    if (foo.Length > 1)
                    {
                        foreach (var obj in foo)
                        {
                            if (obj.gameObject.scene.name == "Teren")
                            {
                                mapMagicObject = obj;
                                break;
                            }
                        }
                        if (mapMagicObject == null)
                        {
                            mapMagicObject = foo[0];
                        }
                    }
                    else if (foo.Length == 1)
                    {
                        mapMagicObject = foo[0];
                    }
                }

                return mapMagicObject;
            }
            set
            {
                mapMagicObject = value;
            }

        }


        /// <summary>
        /// Plain manager objects created with the component; Awake calls Init on SaveIDManager,
        /// VehiclesManager and DevPointsManager, and OnDestroy calls their DeInit, which brackets
        /// their use to this component's lifetime.
        /// </summary>
        private SaveIDManager saveIDManager = new SaveIDManager();
        public SaveIDManager SaveIDManager { get { return saveIDManager; } }

        private VehiclesManager vehiclesManager = new VehiclesManager();
        public VehiclesManager VehiclesManager { get { return vehiclesManager; } }

        /// <summary>
        /// Serialized so its settings come from the inspector; the AddExp cheat writes experience
        /// into this instance directly.
        /// </summary>
        [SerializeField]
        private DevPointsManager devPointsManager = new DevPointsManager();
        public DevPointsManager DevPointsManager { get { return devPointsManager; } }

        [SerializeField]
        private NotificationSystemManager notificationSystemManager = new NotificationSystemManager();
        public NotificationSystemManager NotificationSystemManager { get { return notificationSystemManager; } }

        /// <summary>
        /// Found among the children of controllerGUI on first use, so it depends on controllerGUI
        /// returning an object.
        /// </summary>
        public static CrosshairManager Crossair {
            get
            {
                if (m_Crossair == null)
                {
                    m_Crossair = controllerGUI.GetComponentInChildren<CrosshairManager>();
                }

                return m_Crossair;
            }
        }

        static private CrosshairManager m_Crossair;
        /// <summary>
        /// Static cache; Awake fills it from the serialized field, so the scene search only runs
        /// when that field was empty or the object has since been destroyed.
        /// </summary>
        public static GUIController controllerGUI {
            get {
                if (m_GUIController == null)
                {
                    m_GUIController = FindObjectOfType<GUIController>();
                }

                return m_GUIController;
            }
        }

        /// <summary>
        /// Read from the local player object, so GameController.LocalPlayer must exist on first
        /// access.
        /// </summary>
        public static CameraTypeToggler cameraTypeToggler
        {
            get
            {
                if (m_cameraTypeToggler == null)
                {
                    m_cameraTypeToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
                }
                return m_cameraTypeToggler;
            }
        }

        private static GUIController m_GUIController;



        /// <summary>
        /// On first success the UniStorm instance gets the local player's transform and the world
        /// camera. If no instance exists yet, null is returned and nothing is cached, so the next
        /// get tries again. Start reads this property early to do that wiring.
        /// </summary>
        public static UniStormSystem unistorm {
            get {

                if (m_unistorm == null)
                {
                    m_unistorm = UniStormSystem.Instance;

                    if (m_unistorm == null)
                    {
                        return null;
                    }

                    m_unistorm.PlayerTransform = GameController.LocalPlayer.transform;
                    m_unistorm.PlayerCamera = GameController.WorldCamera;
                }

                return m_unistorm;
            }
        }
        /// <summary>
        /// Static caches outlive this instance; for Unity objects among them, a destroyed reference
        /// compares equal to null, which makes their getters look the object up again.
        /// </summary>
        private static UniStormSystem m_unistorm;
        private static Hotbar m_hotbar;
        private static DamageGUI m_damageGUI;
        private static BackpackGUI m_backpackGUI;
        private static CCDrivenController m_CCDriven;
        private static CameraTypeToggler m_cameraTypeToggler;
        private static ItemContainer m_torsoEquipment;

        /// <summary>
        /// Awake copies these serialized GUI references into the static caches, so the static
        /// getters return them without a scene search.
        /// </summary>
        [SerializeField]
        private HelmetGUI serializedHelmetGUI;

        [SerializeField]
        private DamageGUI serializedDamageGUI;


        private static HelmetGUI m_helmetGUI;



        /// <summary>
        /// Created on demand by EnvironmentDataSaveHelper while still null.
        /// </summary>
        public ISmartSaveHelper environmentDataSaveHelper;

        /// <summary>
        /// Falls back to the object named HelmetImageOverlay only while the cache is empty; if no
        /// such object exists, null is returned.
        /// </summary>
        public static HelmetGUI helmetGUI {
            get {
                if (m_helmetGUI == null && GameObject.Find("HelmetImageOverlay"))
                    m_helmetGUI = GameObject.Find("HelmetImageOverlay").GetComponent<HelmetGUI>();

                return m_helmetGUI;
            }
        }

        public static ItemContainer torsoEquipment {
            get {
                return m_torsoEquipment;

            }
        }
        /// <summary>
        /// Taken from InventoryController's hotbar on first use.
        /// </summary>
        public static Hotbar hotbar {
            get {
                if (m_hotbar == null)
                    m_hotbar = InventoryController.Instance.hotbar;

                return m_hotbar;
            }
        }

        /// <summary>
        /// Normally filled by Awake from serializedDamageGUI; the scene search is only a fallback.
        /// </summary>
        public static DamageGUI damageGUI {
            get {
                if (m_damageGUI == null)
                    m_damageGUI = FindObjectOfType<DamageGUI>();

                return m_damageGUI;
            }
        }

        public static BackpackGUI backpackGUI {
            get {
                if (m_backpackGUI == null)
                {
                    // Inactive children are included, so the backpack GUI is found even while
                    // hidden.
                    m_backpackGUI = GameController.LocalPlayer.GetComponentInChildren<BackpackGUI>(true);
                }

                return m_backpackGUI;
            }
        }

        public static CCDrivenController CCDriven
        {
            get
            {
                if (m_CCDriven == null)
                {
                    m_CCDriven = GameController.LocalPlayer.GetComponent<CCDrivenController>();
                }

                return m_CCDriven;
            }
        }


        /// <summary>
        /// Inspector context-menu helper that forces the hotbar lookup and logs the result.
        /// </summary>
        [ContextMenu("CheckHotbal")]
        public void CheckHotbar()
        {
            m_hotbar = hotbar;
            Debug.Log(m_hotbar);
        }

        /// <summary>
        /// Setting this also enables or disables the RaycastManager. When interaction is turned off
        /// and the player is looking at an interactable, that object gets OnRaycastEnd, and the
        /// stored raycast data is cleared, so nothing stays registered as the current target while
        /// interaction is off.
        /// </summary>
        public bool CanInteract
        {
            get
            {
                return canInteract;
            }
            set
            {
                canInteract = value;
                RaycastManager.enabled = canInteract;

                if (!canInteract)
                {
                    RaycastData raycastData = GameController.LocalPlayer.RaycastData.Get();


                    if (raycastData)
                    {
                        if (raycastData.ObjectIsInteractable)
                        {
                            raycastData.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
                        }

                        GameController.LocalPlayer.RaycastData.Set(null);
                    }

                }
            }
        }

        /// <summary>
        /// Static lazy lookup of the CutscenesDirector; the setter lets callers replace it.
        /// </summary>
        public static CutscenesDirector CutscenesDirectors
        {
            get
            {
                if (m_director == null)
                {
                    m_director = FindObjectOfType<CutscenesDirector>();
                }

                return m_director;
            }

            set
            {
                m_director = value;
            }

        }

        [HideInInspector]
        public bool isDoorOpen = false; // fix nie domykajacych sie dzwi
        private bool duringCrouchAnimation = false;
        private bool canInteract = false;
        private static CutscenesDirector m_director;

        /// <summary>
        /// Whenever this class changes these two volumes, the inside weight is set to one minus the
        /// outside weight, so the blend always sums to one.
        /// </summary>
        public PostProcessVolume profileOutside;
        public PostProcessVolume profileInside;

        #region Posłanniczki
        private static QuestLog mQuestLog;
        private static KnowlageBase.KnowledgeController mKnowledgeController;
        private static TreeController mTechTreeController;

        /// <summary>
        /// Plain static slot with no lookup; it holds whatever was assigned last, or null.
        /// </summary>
        public static QuestLog QuestLog
        {
            get { return mQuestLog; }
            set { mQuestLog = value; }
        }

        /// <summary>
        /// Lazily found if nothing was assigned; an assigned value is kept until it becomes null.
        /// </summary>
        public static KnowlageBase.KnowledgeController KnowledgeController
        {
            get
            {
                if (mKnowledgeController == null)
                {
                    mKnowledgeController = FindObjectOfType<KnowlageBase.KnowledgeController>();
                }

                return mKnowledgeController;
            }

            set { mKnowledgeController = value; }
        }

        /// <summary>
        /// Taken from the pipboy's tech tree when the singleton and its PipboyGUI are available;
        /// otherwise null is returned and the lookup repeats on the next get.
        /// </summary>
        public static TreeController TechTreeController
        {
            get
            {
                if (mTechTreeController == null)
                {
                    if (MonoSingleton<GameControllerSecond>.Instance)
                    {
                        if (MonoSingleton<GameControllerSecond>.Instance.PipboyGUI)
                        {
                            mTechTreeController = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.techTree;
                        }
                    }
                }

                return mTechTreeController;
            }


            set { mTechTreeController = value; }
        }

        public static TargetManager TargetManager { get; set; }
        public static AchievementsManager Achievements { get; set; }
        public static TimerPanel TimerPanel { get; set; }

        public static RobotTaskPanel RobotTaskPanel { get; set; }
        #endregion

        [HideInInspector]
        public float totalRadiation;
        [HideInInspector]
        public float totalStructure;

        /// <summary>
        /// Vehicle leaves post-processing and environment rendering as they were.
        /// </summary>
        /// <summary>
        /// Input layouts a save records over the last used one; stored as RewiredInputManager.InputMap
        /// values, which the loader reads back (both come back as the rover layout).
        /// </summary>
        public enum InputMaps
        {
            InVehicle = RewiredInputManager.InputMap.Rover,
            InRover = RewiredInputManager.InputMap.RoverCrain
        }

        /// <summary>
        /// Inside and Outside trigger the rendering switch in PlayerState1, while
        /// forceSetPostprocces treats Vehicle like Outside and gives it full outside weight.
        /// </summary>
        public enum PlayerState
        {
            Outside = 0,
            Inside,
            Vehicle
        }

        /// <summary>
        /// Selects which status sprites and minimap cables chagneActualBaseStatus shows; the field
        /// below starts at Structure, and Awake applies it.
        /// </summary>
        public enum ActualBaseStatus
        {
            Oxygen = 0,
            Water,
            Pressure,
            Structure,
            Energy,
            Radiation,
        }

        /// <summary>
        /// Registry of buildings walked by the icon and status methods; each building exposes rooms
        /// holding pieces, plus power, water and oxygen sections.
        /// </summary>
        public List<BuildingHolder> allBuildings = new List<BuildingHolder>();

        /// <summary>
        /// Pieces outside any building that still get the same icon and sprite calls as building
        /// pieces.
        /// </summary>
        [HideInInspector] public List<PieceVitals> allStandalonePieceVitals = new List<PieceVitals>();

        /// <summary>
        /// Cables drawn on the minimap depending on the view: power cables only in the Energy view,
        /// and substance cables only in the Oxygen and Water views.
        /// </summary>
        public List<PowerDragCable> powerCablesToMinimap = new List<PowerDragCable>();
        public List<WaterDragCable> substanceCablesToMinimap = new List<WaterDragCable>();

        ActualBaseStatus actualBaseStatus1 = ActualBaseStatus.Structure;

        /// <summary>
        /// Handle to the running fade, or null when none runs; the fade clears it itself when
        /// finished, and every starter stops the old fade first so that two fades never fight over
        /// the weights.
        /// </summary>
        Coroutine changePostProcessCoroutine = null;

        [Header("Lista ze wszystkimi schematami")]
        public List<TreeBaseReceipe> Blueprints = new List<TreeBaseReceipe>();


        #region Kod który ma sie wykonac tylko raz

        public ForceUpdateController forceUpdateController = new ForceUpdateController();

        #endregion

        public List<CO2ScrubberTrigger> actualCO2ScrubberTriggers = new List<CO2ScrubberTrigger>();

        /// <summary>
        /// Moves the outside weight towards targetWeight by 0.01 every 0.02 seconds while the
        /// inside volume mirrors it, so a full swing from 0 to 1 takes 100 steps, about two
        /// seconds; direction picks raising or lowering. Both volumes are activated first so the
        /// blend is visible.
        /// </summary>
        IEnumerator changePostprocessEnumerator(float targetWeight, bool direction)
        {
            profileOutside.gameObject.SetActive(true);
            profileInside.gameObject.SetActive(true);

            if (direction)
            {
                while (!Mathf.Approximately(profileOutside.weight, targetWeight))
                {
                    // The clamp pins the weight at exactly 0 or 1 despite rounding in the repeated
                    // 0.01 steps, so Approximately matches the targets 0 and 1 that PlayerState1
                    // passes, and the loop ends.
                    profileOutside.weight = Mathf.Clamp(profileOutside.weight + 0.01f, 0, 1);
                    profileInside.weight = 1 - profileOutside.weight;
                    yield return new WaitForSeconds(0.02f);
                }
            }
            else
            {
                while (!Mathf.Approximately(profileOutside.weight, targetWeight))
                {
                    profileOutside.weight = Mathf.Clamp(profileOutside.weight - 0.01f, 0, 1);
                    profileInside.weight = 1 - profileOutside.weight;
                    yield return new WaitForSeconds(0.02f);
                }
            }

            changePostProcessCoroutine = null;
        }

        /// <summary>
        /// Cancels any running fade so it cannot overwrite the result, then sets the weights at
        /// once: Inside gives outside weight 0, any other state gives 1, and the inside volume
        /// takes the remainder.
        /// </summary>
        public void forceSetPostprocces(PlayerState state)
        {
            if (changePostProcessCoroutine != null)
            {
                StopCoroutine(changePostProcessCoroutine);
                changePostProcessCoroutine = null;
            }

            if (state == PlayerState.Inside)
            {
                profileOutside.weight = 0;
            }
            else
            {
                profileOutside.weight = 1;
            }
            profileInside.weight = 1 - profileOutside.weight;
        }

        /// <summary>
        /// Parameterless form subscribed to PipboyOpen; it applies the current PlayerState1.
        /// </summary>
        public void ForceSetPostprocess()
        {
            forceSetPostprocces(playerState1);
        }

        public AirlockBase airlockTrigger;
        public IrisEventListener airlockInAnimation;

        public Statistics.LocalStatistics localStats = new Statistics.LocalStatistics();

        private Rewired.UI.ControlMapper.ControlMapper controlMapper;

        [HideInInspector]
        public BuildingPiece lastBuildedObject;

        public AntennaController Transmitter;

        private PlayerState playerState1;
        /// <summary>
        /// An unchanged value does nothing, so repeated assignments of the same state neither
        /// restart fades nor raise OnPlayerStateChange.
        /// </summary>
        public PlayerState PlayerState1
        {
            get { return playerState1; }
            set
            {
                if (playerState1 != value)
                {
                    playerState1 = value;
                    if (value == PlayerState.Inside)
                    {
                        // On entering, environment rendering is switched off, the fade runs
                        // towards outside weight 0, a dragged cable is dropped, and UniStorm's
                        // in-lighting effect starts; unistorm must be available and carry
                        // EnviroLightInOutside.
                        MonoSingleton<QualityController>.Instance.SetEnviromentRenderState(false);

                        if (changePostProcessCoroutine != null)
                        {
                            StopCoroutine(changePostProcessCoroutine);
                        }

                        changePostProcessCoroutine = StartCoroutine(changePostprocessEnumerator(0, false));

                        // Only cable drags are stopped on entering; any other dragged object stays
                        // held.
                        if (GameController.LocalPlayer.SelectedDragableObject.Get() != null)
                        {
                            if (GameController.LocalPlayer.SelectedDragableObject.Get() is IDragCable)
                            {
                                GameController.LocalPlayer.DragObject.TryStop();
                            }
                        }

                        unistorm.transform.GetComponent<EnviroLightInOutside>().StartInEffect();
                    }
                    else if (value == PlayerState.Outside)
                    {
                        // Going outside mirrors the inside branch: environment rendering back on,
                        // a fade towards outside weight 1, and the out-lighting effect.
                        MonoSingleton<QualityController>.Instance.SetEnviromentRenderState(true);

                        if (changePostProcessCoroutine != null)
                        {
                            StopCoroutine(changePostProcessCoroutine);
                        }

                        changePostProcessCoroutine = StartCoroutine(changePostprocessEnumerator(1, true));

                        unistorm.transform.GetComponent<EnviroLightInOutside>().StartOutEffect();
                    }

                    if (OnPlayerStateChange != null)
                    {
                        OnPlayerStateChange();
                    }
                }
            }
        }
 
        /// <summary>
        /// isTutorial is static, so it is reset here for the new scene; reading unistorm forces its
        /// one-time wiring to the player and camera.
        /// </summary>
        void Start()
        {
            isTutorial = false;

            var foo = unistorm;
          
            // Balanced by the removal in OnDestroy; PipboyOpen is static and would otherwise keep
            // calling this destroyed instance.
            PipboyOpen += ForceSetPostprocess;
        }

        /// <summary>
        /// Managers are initialised before the stored base status is applied. The static GUI caches
        /// are filled from serialized fields here, so the static getters prefer them over scene
        /// searches.
        /// </summary>
        void Awake()
        {
            saveIDManager.Init();
            vehiclesManager.Init();
            DevPointsManager.Init();

            chagneActualBaseStatus(this.ActualBaseStatus1);
            LandMarkSpawnedObjectController.Init();
            eventSpawnerManager.Init();
            // A discarded read that only triggers the lazy PipboyGUI lookup, so the reference is
            // cached early.
            _ = PipboyGUI;
            m_GUIController = this.GUIController;
            m_helmetGUI = serializedHelmetGUI;
            m_damageGUI = serializedDamageGUI;
        }

        /// <summary>
        /// Hides the status icon on every piece of every room of every registered building and on
        /// all standalone pieces; ShowAllBuildingIcons does the same walk with ShowStatus.
        /// </summary>
        public void HideAllBuildingIcons()
        {
            foreach (var item in allBuildings)
            {
                foreach (var room in item.Rooms)
                {
                    foreach (var piece in room.Pieces)
                    {
                        piece.HideStatus();
                    }
                }
            }

            foreach (var item in allStandalonePieceVitals)
            {
                item.HideStatus();
            }
        }

        public void ShowAllBuildingIcons()
        {
            foreach (var item in allBuildings)
            {
                foreach (var room in item.Rooms)
                {
                    foreach (var piece in room.Pieces)
                    {
                        piece.ShowStatus();
                    }
                }
            }

            foreach (var item in allStandalonePieceVitals)
            {
                item.ShowStatus();
            }
        }

        /// <summary>
        /// When set, the next chagneActualBaseStatus call recalculates every power, water and
        /// oxygen section before redrawing, then clears the flag.
        /// </summary>
        [HideInInspector]
        public bool shouldUpdateMap;

        public bool testerHelperCanBuildLockedBuilding = false;

        /// <summary>
        /// Runs only while the Energy view is active. Every listed section is recalculated before
        /// any sprite is redrawn, so each sprite reads recalculated values; a section with no
        /// devices is not recalculated, but its pieces are still redrawn.
        /// </summary>
        public void RefreshElectricitySectionsBaseStatus(List<SingleSectionManager> sectionsToUpdate)
        {
            if (MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1 != ActualBaseStatus.Energy)
            {
                return;
            }

            foreach (SingleSectionManager section in sectionsToUpdate)
            {
                if (section.deviceInSection.Count > 0)
                {
                    // The section object is reached through its first device, which is why
                    // sections without devices are skipped here.
                    section.deviceInSection[0].getSection().Recalculate();
                }
            }

            foreach (SingleSectionManager section in sectionsToUpdate)
            {
                for (int i = 0; i < section.Pieces.Count; i++)
                {
                    section.Pieces[i].spriteEnergy();
                }
            }
        }

        /// <summary>
        /// Stores the new status, optionally recalculates every section, then redraws. Energy shows
        /// power cables and hides substance cables; Oxygen hides power cables and shows substance
        /// cables for Oxygen; Water shows substance cables for Water and Methane; Pressure,
        /// Radiation and Structure hide both. Building pieces and standalone pieces always get the
        /// sprite call that matches the status.
        /// </summary>
        public void chagneActualBaseStatus(ActualBaseStatus status)
        {

            MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1 = status;

            if (shouldUpdateMap)
            {
                foreach (var build in allBuildings)
                {
                    foreach (var section in build.PowerSections)
                    {
                        if (section.deviceInSection.Count > 0)
                        {
                            section.deviceInSection[0].getSection().Recalculate();
                        }
                    }

                    foreach (var section in build.WaterSections)
                    {
                        if (section.deviceInSection.Count > 0)
                        {
                            section.deviceInSection[0].getSection().Recalculate();
                        }
                    }

                    foreach (var section in build.OxygenSections)
                    {
                        if (section.deviceInSection.Count > 0)
                        {
                            section.deviceInSection[0].getSection().Recalculate();
                        }
                    }
                }
            }

            // Cleared whether or not it was set, so one request causes exactly one full
            // recalculation.
            MonoSingleton<GameControllerSecond>.Instance.shouldUpdateMap = false;

            switch (status)
            {
                case ActualBaseStatus.Energy:
                    {
                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spriteEnergy();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spriteEnergy();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].showOnMiniMap(SubstanceType.Power);
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].hideOnMiniMap();
                        }
                        break;
                    }

                case ActualBaseStatus.Oxygen:
                    {
                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spriteOxygen();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spriteOxygen();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].hideOnMiniMap();
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].showOnMiniMap(SubstanceType.Oxygen);
                        }
                        break;
                    }
                case ActualBaseStatus.Pressure:
                    {

                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spritePressure();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spritePressure();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].hideOnMiniMap();
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].hideOnMiniMap();
                        }
                        break;
                    }
                case ActualBaseStatus.Radiation:
                    {

                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spriteRadiation();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spriteRadiation();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].hideOnMiniMap();
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].hideOnMiniMap();
                        }
                        break;
                    }
                case ActualBaseStatus.Structure:
                    {

                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spriteStructure();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spriteStructure();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].hideOnMiniMap();
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].hideOnMiniMap();
                        }
                        break;
                    }
                case ActualBaseStatus.Water:
                    {

                        foreach (var build in allBuildings)
                        {
                            foreach (var room in build.Rooms)
                            {
                                foreach (var piece in room.Pieces)
                                {
                                    piece.spriteWater();
                                }
                            }
                        }

                        foreach (var build in allStandalonePieceVitals)
                        {
                            build.spriteWater();
                        }

                        for (int i = 0; i < powerCablesToMinimap.Count; i++)
                        {
                            powerCablesToMinimap[i].hideOnMiniMap();
                        }

                        for (int i = 0; i < substanceCablesToMinimap.Count; i++)
                        {
                            substanceCablesToMinimap[i].showOnMiniMap(SubstanceType.Water, SubstanceType.Methane);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Raises the static pipboy events; the null check skips the call when nothing has
        /// subscribed.
        /// </summary>
        public static void InvokeEventMenu()
        {
            if (PipboyOpen != null)
            {
                PipboyOpen();
            }
        }
        public static void InvokePipboyClose()
        {
            if (PipboyClose != null)
            {
                PipboyClose();
            }
        }

      



        /// <summary>
        /// The flag is only stored; IsPlayerImmortal reports it to callers.
        /// </summary>
        [Cheat("Turn immortality on or off", "Debug", "bool State - true means immortal, false means mortal")]
        void SetImmortality(bool state)
        {
            cheatImmortalityActive = state;
        }
        private bool cheatImmortalityActive = false;
        public bool IsPlayerImmortal()
        {
            return cheatImmortalityActive;
        }

        /// <summary>
        /// True while no MapMagicObject can be found; the lookup runs again on each call until one
        /// is found and cached.
        /// </summary>
        public bool checkIsIntro()
        {
            if (this.MapMagicObject == null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Clears the static working-station flag and the last built piece, shuts down the managers
        /// Awake initialised, and removes the PipboyOpen handler added in Start.
        /// </summary>
        void OnDestroy()
        {
            isInWorkingStation = false;

            lastBuildedObject = null;


            saveIDManager.DeInit();
            vehiclesManager.Deinit();
            devPointsManager.DeInit();
            LandMarkSpawnedObjectController.DeInit();
            eventSpawnerManager.Deinit();
            PipboyOpen -= ForceSetPostprocess;
        }

        public FeatureGreenhouse featureGreenhouse;
        public FeatureElectricity featureElectricity;

        [SerializeField]
        private TechTree.Features.PossibleFeatures possibleFeatures;

        public TechTree.Features.PossibleFeatures PossibleFeatures {
            get
            {
                return possibleFeatures;
            }
        }

        private static RewiredInputManager rewiredInputManager;

        /// <summary>
        /// Static lazy lookup of the input manager, repeated while none is found.
        /// </summary>
        public static RewiredInputManager RewiredInput
        {
            get
            {
                if (rewiredInputManager == null)
                {
                    rewiredInputManager = GameObject.FindObjectOfType<RewiredInputManager>();
                }

                return rewiredInputManager;
            }
        }

        public PlayerInputHandler playerInputHandler;

        [SerializeField]
        private ItemDragHandler itemDragHandler;
        public ItemDragHandler ItemDragHandler
        {
            get
            {
                return itemDragHandler;
            }
        }

        /// <summary>
        /// Read-only access to the serialized handler declared just below.
        /// </summary>
        public SemiTrailerDragHandler SemiTrailerDragHandler
        {
            get
            {
                return semiTrailerDragHandler;
            }
        }

        [SerializeField]
        private SemiTrailerDragHandler semiTrailerDragHandler;

        /// <summary>
        /// Static slot set from outside; it stays null until something assigns it.
        /// </summary>
        private static Evlemex.OccupyMars.UI.ChangePanel.ChangePanel masterChangePanel = null;
        public static Evlemex.OccupyMars.UI.ChangePanel.ChangePanel MasterChangePanel
        {
            get
            {
                return masterChangePanel;
            }

            set
            {
                masterChangePanel = value;
            }
        }

        bool playerHasHelmet = true;

        /// <summary>
        /// Setting always notifies helmetGUI, even with an unchanged value, so a HelmetGUI must be
        /// reachable whenever this is set.
        /// </summary>
        public bool PlayerHasHelmet
        {
            get
            {
                return playerHasHelmet;
            }

            set
            {
                playerHasHelmet = value;
                helmetGUI.HelmetStateChange();
            }
        }

        /// <summary>
        /// Plain accessor: changing it alone redraws nothing, because the redraw happens in
        /// chagneActualBaseStatus.
        /// </summary>
        public ActualBaseStatus ActualBaseStatus1
        {
            get
            {
                return actualBaseStatus1;
            }

            set
            {
                actualBaseStatus1 = value;
            }
        }

        public bool DuringCrouchAnimation
        {
            get
            {
                return duringCrouchAnimation;
            }

            set
            {
                duringCrouchAnimation = value;
            }
        }

        private CarController quad;
        /// <summary>
        /// Returns the first CarController the scene search finds; with several in the scene, this
        /// code does not decide which one that is.
        /// </summary>
        public CarController Quad
        {
            get
            {
                if (quad == null)
                {
                    quad = FindObjectOfType<CarController>();
                }
                return quad;
            }

        }

        /// <summary>
        /// Static buffer created once and shared across instances, so its contents survive scene
        /// changes.
        /// </summary>
        private static MemoryBuffer memoryBuffer = new MemoryBuffer();
        public static MemoryBuffer MemoryBuffer
        {
            get
            {
                return memoryBuffer;
            }
        }

        /// <summary>
        /// Plain controller objects created with the component; of this group, only
        /// LandMarkSpawnedObjectController and EventSpawnerManager are initialised and shut down by
        /// Awake and OnDestroy.
        /// </summary>
        RemoteRangeController remoteRangeController = new RemoteRangeController();
        public RemoteRangeController RemoteRangeController { get { return remoteRangeController; } }


        WaterSpotController waterSpotController = new WaterSpotController();
        public WaterSpotController WaterSpotController
        {
            get
            {
                return waterSpotController;
            }

        }

        [SerializeField]
        private MinerSpotController minerSpotController = new MinerSpotController();
        public MinerSpotController MinerSpotController
        {
            get
            {
                return minerSpotController;
            }

        }

        /// <summary>
        /// Get-only auto-properties initialised with the component, so callers cannot replace these
        /// controllers.
        /// </summary>
        public SandstormObjectController SandstormObjectController { get; } = new SandstormObjectController();

        private QuestEventSystemObjectController questEventSystemObjectController = new QuestEventSystemObjectController();
        public QuestEventSystemObjectController QuestEventSystemObjectController
        {
            get
            {
                return questEventSystemObjectController;
            }

        }

        private Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectController minigameObjectController = new Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectController();
        public Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectController MinigameObjectController
        {
            get
            {
                return minigameObjectController;
            }

        }

        public MeteoriteEventSystemObjectController MeteoriteEventSystemObjectController { get; } = new MeteoriteEventSystemObjectController();

        [SerializeField]
        private LandMarkSpawnedObjectController landMarkSpawnedObjectController = new LandMarkSpawnedObjectController();
        public LandMarkSpawnedObjectController LandMarkSpawnedObjectController
        {
            get
            {
                return landMarkSpawnedObjectController;
            }

        }

        [SerializeField]
        private EventSpawnerManager eventSpawnerManager = new EventSpawnerManager();
        public EventSpawnerManager EventSpawnerManager
        {
            get
            {
                return eventSpawnerManager;
            }
        }

        /// <summary>
        /// Private setters leave replacement of these controllers to this class alone.
        /// </summary>
        public Evlemex.OccupyMars.QuestEventSystem.SupplyDrop.SupplyDropObjectController SupplyDropObjectController { get; private set; } = new Evlemex.OccupyMars.QuestEventSystem.SupplyDrop.SupplyDropObjectController();
        public Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectController ProbeObjectController { get; private set; } = new Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectController();

        /// <summary>
        /// These static flags and the airObjects list survive scene changes; only isTutorial is
        /// reset by Start, and isInWorkingStation by OnDestroy.
        /// </summary>
        public static bool isTutorial = false;
        public static bool workbenchStarted = false;
        public static bool touchscreenStarted = false;
        public static bool isOnlyOneDoorInTrigger = true;
        public static List<GameObject> airObjects = new List<GameObject>();

        //get RayCastManager
        public RaycastManager RaycastManager {

            // Taken from the local player on first use; the CanInteract setter goes through this
            // property, so the player must exist before interaction is toggled.
            get
            {
                if (raycastManager == null)
                {
                    raycastManager = GameController.LocalPlayer.GetComponent<RaycastManager>();
                }

                return raycastManager;
            }
        }

        private RaycastManager raycastManager;

        /// <summary>
        /// Ids of remote-range objects, together with flags recording whether they were generated
        /// and whether they need regenerating; the flag properties are plain get and set wrappers.
        /// </summary>
        [SerializeField] public List<int> playerRemoteRangeObjectsId = new List<int>();
        [SerializeField] private bool playerRemoteRangeObjectsIdGenerated = false;
        public bool PlayerRemoteRangeObjectsIdGenerated { get { return playerRemoteRangeObjectsIdGenerated; } set { playerRemoteRangeObjectsIdGenerated = value; } }
        [SerializeField] private bool playerRemoteRangeObjectsIdCheckIsNeedRegenerate = false;
        public bool PlayerRemoteRangeObjectsIdCheckIsNeedRegenerate { get { return playerRemoteRangeObjectsIdCheckIsNeedRegenerate; } set { playerRemoteRangeObjectsIdCheckIsNeedRegenerate = value; } }
        public List<IRemoteRange> playerRemoteRangeNeighbours = new List<IRemoteRange>();
        public List<IRemoteRange> playerRemoteRangeConnectionObjects = new List<IRemoteRange>();
        public List<IRemoteRange> playerRemoteRangeConnectionObjectsConditionNotPassed = new List<IRemoteRange>();

        [SerializeField]
        private QualityProfileDatabase qualityProfileDatabase;

        /// <summary>
        /// The getter creates a fresh instance if the field ever reads null.
        /// </summary>
        [SerializeField]
        InsideAreaController insideAreaController = new InsideAreaController();
        public InsideAreaController InsideAreaController { get {
                if (insideAreaController == null)
                {
                    insideAreaController = new InsideAreaController();
                }
                return insideAreaController;
            } }


        public QualityProfileDatabase QualityProfileDatabase { get { return qualityProfileDatabase; } }


        bool weatherSafe = false;
        public bool WeatherSafe
        {
            get
            {
                return weatherSafe;
            }

            set
            {
                weatherSafe = value;
            }
        }

        /// <summary>
        /// Created on first access and then kept: a SmartDynamicSaveHelper under the key
        /// EnviroData, whose identifier comes from each object's GetSaveIdentifier.
        /// </summary>
        public ISmartSaveHelper EnvironmentDataSaveHelper
        {
            get
            {
                if (environmentDataSaveHelper == null)
                {
                    environmentDataSaveHelper = new SmartDynamicSaveHelper(
                                                "EnviroData",
                                                Identifier.Of<IIdentifyable>(i => i.GetSaveIdentifier())
                                            );
                }

                return environmentDataSaveHelper;
            }
            }

        /// <summary>
        /// Reaches the control mapper through the pause menu's game options, so it depends on a
        /// PauseMenuManager being found.
        /// </summary>
        public Rewired.UI.ControlMapper.ControlMapper ControlMapper
        {
            get
            {
                return PauseMenuManager.GameOption.ControlMapper;
            }
        }

        /// <summary>
        /// The event cheats forward straight to eventSpawnerManager, which Awake initialised.
        /// </summary>
        [Cheat("CreateEventSandstorm", "Events")]
        public void CreateEventSandstorm()
        {
            eventSpawnerManager.CreateEventSandstorm();
        }

        [Cheat("CreateEventMeteor", "Events")]
        public void CreateEventMeteor()
        {
            eventSpawnerManager.CreateEventMeteor();
        }

        [Cheat("CreateEventProbe", "Events")]
        public void CreateEventProbe()
        {
            eventSpawnerManager.CreateEventProbe();
        }

        [Cheat("CreateEventSupplyDrop", "Events")]
        public void CreateEventSupplyDrop()
        {
            eventSpawnerManager.CreateEventSupplyDrop();
        }

        /// <summary>
        /// The argument is passed through unchanged as a number of seconds.
        /// </summary>
        [Cheat("SetEventsTimer", "Events", "int time in secounds")]
        public void SetEventsTimer(int time)
        {
            eventSpawnerManager.SetEventsTimer(time);
        }

        [Cheat("ChangeToAutoEvent", "Events", "bool useButton - will event be auto generated?")]
        public void ChangeToAutoEvent(bool value)
        {
            eventSpawnerManager.ChangeToAutoEvent(value);
        }
    }


}
