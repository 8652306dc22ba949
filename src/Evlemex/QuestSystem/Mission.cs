/*
 * Defines one campaign quest goal and the runtime logic that decides when it is met.
 * AfterStartMission starts a mission configured for one completionType, and Load restores it;
 * either one subscribes the matching game-event handlers and resets or rebuilds that type's
 * progress collections. Each handler then updates its counts and runs the check for that type.
 * When a check passes, EndMission runs once: MissionGoalAchieved detaches handlers, sets
 * MissionIsEnded and can force-research technologies, then QuestController is told and follow-up
 * missions may start. Init and Deinit bracket a play session, and Save turns the mission into a
 * MissionES2.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using WBench;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.QuestSystem
{

    /// <summary>
    /// Mission asset. Handlers for completionType are attached in AfterStartMission or Load and
    /// detached in UnloadEvents; state changed at runtime lives on the shared asset.
    /// A ScriptableObject, so its serializer builds it with CreateInstance and also stores the
    /// inherited Object name and hideFlags.
    /// </summary>
    [System.Serializable]
    public class Mission : ScriptableObject
    {
        /// <summary>
        /// Chooses the branch taken in AfterStartMission, Load and UnloadEvents, and so decides
        /// which handlers are attached and which check can end the mission; the default is
        /// PlayerNear.
        /// </summary>
        [Header("Jak zaliczyć misje")]
        public WayOfCompletion completionType = WayOfCompletion.PlayerNear;
        /// <summary>
        /// startMsg starts as new QuestTranslation(), which is the enum's default value;
        /// AfterStartMission treats that value as unset and shows a fallback message built from the
        /// mission name.
        /// </summary>
        [Space(10)]
        [Header("Wiadomość na start na środku HUD")]
        public QuestTranslation startMsg = new QuestTranslation();
        /// <summary>
        /// Holds an enum member name as text. FindStartMsg turns it into startMsg by finding the
        /// name's position in Enum.GetNames(typeof(QuestTranslation)) and casting that position.
        /// consolTexts, questLogTexts, endTexts and objectiveTexts pair with their enum fields the
        /// same way.
        /// </summary>
        public string startmsg;
        /// <summary>
        /// consolText is also the prefix of the progress line that OnItemPick sends to the console.
        /// </summary>
        [Header("Tekst w prawej konsolce na HUD i krótki text do quest loga")]
        public QuestTranslation consolText;
        public string consolTexts;

        [Header("Długi tekst do QuestLoga")]
        public QuestTranslation questLogText;
        public string questLogTexts;

        [Header("Tekst po ukończeniu questa w questlogu")]
        public QuestTranslation endText;
        public string endTexts;

        [Header("Objective do konsolki i quest loga")]
        public QuestTranslation objectiveText;
        public string objectiveTexts;

        [Space(10)]
        [HideInInspector]
        public int distanceToComplete = 10;

        /// <summary>
        /// buildName[i] needs buildingValue[i] finished buildings, so the two lists must stay the
        /// same length. Each list is saved in its own order, and loading replaces the list with the
        /// one read from the save.
        /// </summary>
        [HideInInspector]
        public List<string> buildName = new List<string>();
        [HideInInspector]
        public List<int> buildingValue = new List<int>();
        /// <summary>
        /// Holds completed-building counts keyed by name, filled only for names in buildName. Load
        /// replaces this object with the dictionary read from the save, and MissionES2 stores this
        /// same object for Build missions.
        /// </summary>
        public Dictionary<string, int> wasBuilded = new Dictionary<string, int>();

        /// <summary>
        /// itemsNames[i] needs itemsValues[i] pickups unless sum or any-of mode applies, so the two
        /// lists stay the same length; wasPick counts pickups per listed name.
        /// </summary>
        [HideInInspector] public List<string> itemsNames = new List<string>();
        [HideInInspector] public List<int> itemsValues = new List<int>();
        public Dictionary<string, int> wasPick = new Dictionary<string, int>();

        /// <summary>
        /// Required repairs are held as enum values. CheckRepairedMissionIsEnd compares their
        /// ToString() names with the strings in wasRepairs, one repair per required entry, so a
        /// type listed twice needs two repairs.
        /// </summary>
        [HideInInspector] public List<WorkbenchEnums.BoardType> itemToRepairs = new List<WorkbenchEnums.BoardType>();
        List<string> wasRepairs = new List<string>();

        /// <summary>
        /// Substances to make are matched by name against wasCooking in the same way as repairs, so
        /// a duplicate entry needs as many productions.
        /// </summary>
        [HideInInspector] public List<ChemlabEnums.TypeOfSubstance> substanceToCook = new List<ChemlabEnums.TypeOfSubstance>();
        List<string> wasCooking = new List<string>();

        /// <summary>
        /// substanceToSupply[i] is the substance that building buildingToSupply[i] must receive,
        /// and supplyResult[i] marks that pair as satisfied, so these three lists share indices.
        /// </summary>
        [HideInInspector] public List<SubstanceType> substanceToSupply = new List<SubstanceType>();
        [HideInInspector] public List<string> buildingToSupply = new List<string>();
        [HideInInspector] public List<string> manualAddBuilds = new List<string>();
        /// <summary>
        /// Buildings and substances recorded by OnBuildSupply, kept as parallel lists where entry j
        /// of each belongs together; UnloadEvents uses wasSupplyBuilds to remove the device value
        /// listeners.
        /// </summary>
        List<BuildingPiece> wasSupplyBuilds = new List<BuildingPiece>();
        List<SubstanceType> wasSupplySubstance = new List<SubstanceType>();
        List<bool> supplyResult = new List<bool>();

        /// <summary>
        /// For CompleteMission, the child missions that must all end; the parent marks each one
        /// with isRequiredInAnotherMission and requiredMainMission.
        /// </summary>
        [HideInInspector] public List<Mission> missionsToComplete = new List<Mission>();

        /// <summary>
        /// Food names for Eat missions; wasEat adds one per consumption of a listed name, whatever
        /// count the event reports.
        /// </summary>
        [HideInInspector] public List<string> foodNames = new List<string>();
        protected Dictionary<string, int> wasEat = new Dictionary<string, int>();

        /// <summary>
        /// Plant names for GrowPlant missions; wasGrowed counts growth events per listed name.
        /// </summary>
        [HideInInspector] public List<string> plantNames = new List<string>();
        protected Dictionary<string, int> wasGrowed = new Dictionary<string, int>();

        /// <summary>
        /// missionToActive starts when this mission ends, if activeNewQuestLine is set;
        /// missionToActiveWithMission starts as soon as this mission starts, if
        /// activeNewQuestLineWithMission is set.
        /// </summary>
        [HideInInspector] public List<Mission> missionToActive = new List<Mission>();
        [HideInInspector] public List<Mission> missionToActiveWithMission = new List<Mission>();

        /// <summary>
        /// Technology names that MissionGoalAchieved force-researches when isUnlockTechnology is
        /// set; each name is passed to TreeController.GetTechnology.
        /// </summary>
        [HideInInspector] public List<string> technologyToUnlock = new List<string>();

        [HideInInspector] public bool roverIgnore = false;
        /// <summary>
        /// Threshold for sum mode in Build missions: the total of all listed building counts must
        /// reach it.
        /// </summary>
        [HideInInspector, SerializeField] protected int buildingsSumValue;
        [HideInInspector] public int manualprogress;
        [HideInInspector] public int manualCount;
        /// <summary>
        /// Threshold for sum mode in ItemPickup missions, checked against the sum of wasPick over
        /// itemsNames.
        /// </summary>
        [HideInInspector, SerializeField] protected int itemsSumValue;
        /// <summary>
        /// For Discover missions, the exact technology name whose research ends the mission.
        /// </summary>
        [HideInInspector] public string technologyName;
        [HideInInspector] public bool useManualBuildings;
        /// <summary>
        /// Supply mode switch. When true, targets are met as soon as a matching section connects;
        /// when false, each matching building's supply device value is watched.
        /// </summary>
        [HideInInspector] public bool checkOnlyConnection;
        /// <summary>
        /// Set by a parent CompleteMission mission; while true, AfterStartMission shows no start
        /// message for this mission.
        /// </summary>
        public bool isRequiredInAnotherMission = false;
        [HideInInspector] public Mission requiredMainMission;
        /// <summary>
        /// When true, a CompleteMission parent starts every child at once; otherwise it starts only
        /// the first. Children whose parent has this flag set show no start message.
        /// </summary>
        [HideInInspector] public bool startAllMission;
        /// <summary>
        /// Makes CheckPlantGrowMissionIsEnd succeed on the first growth event.
        /// </summary>
        [HideInInspector] public bool isAnyPlant;
        [HideInInspector] public bool activeNewQuestLine;
        [HideInInspector] public bool activeNewQuestLineWithMission;
        [HideInInspector] public bool isUnlockTechnology;
        /// <summary>
        /// Guard read by EndMission so completion runs only once; Init copies it to
        /// stateBeforeStart, and Deinit copies it back.
        /// </summary>
        public bool MissionIsEnded = false;

        /// <summary>
        /// Number of targets that must each reach their own value in any-of mode; with the default
        /// of 1, one finished target is enough.
        /// </summary>
        [HideInInspector, SerializeField] int targetsToComplete = 1;

        /// <summary>
        /// Any-of mode, checked after sum mode and before the rule that every target must reach its
        /// value.
        /// </summary>
        [HideInInspector] public bool isCompleteAnyOfTargets = false;

        /// <summary>
        /// Sum mode, checked first; when its total falls short, the check goes on to the any-of and
        /// every-target rules.
        /// </summary>
        [HideInInspector, SerializeField] bool sumTargetTypes;
        /// <summary>
        /// For ItemPickup: when true, starting or loading counts items already held instead of
        /// clearing wasPick. The three flags below choose where to count and which change events to
        /// watch.
        /// </summary>
        [SerializeField] bool isCheckPastProgress;
        [SerializeField] bool objectInHands;
        [SerializeField] bool objectInHotbar;
        [SerializeField] bool objectInInventory;

        [Header("Własne dźwięki na starcie misji")]
        public List<AudioClip> clipsToPlay = new List<AudioClip>();

        [HideInInspector]
        public bool showInQuestLog = true;

        [Header("Tymczasowe usunięcie misji z kampani")]
        public bool isUnlocked;

        public ObjectivesFormat objectivesFormat;
        bool stateBeforeStart = false;

        #region utility
        /// <summary>
        /// Resolves startmsg to startMsg: the list of QuestTranslation names is searched for an
        /// exact match, and the match's position is cast to the enum. An empty string leaves
        /// startMsg unchanged.
        /// </summary>
        public void FindStartMsg()
        {
            if (startmsg == string.Empty)
                return;

            var names = Enum.GetNames(typeof(QuestTranslation)).ToList();

            // Example: if startmsg equals the third name in Enum.GetNames, FindIndex gives 2 and
            // startMsg becomes (QuestTranslation)2. When no name matches, FindIndex returns -1,
            // and that value is cast as well.
            this.startMsg = (QuestTranslation)names.FindIndex(s => s == this.startmsg);
        }

        /// <summary>
        /// Performs the same lookup as FindStartMsg, from consolTexts into consolText.
        /// </summary>
        public void FindconsolText()
        {
            if (consolTexts == string.Empty)
                return;

            var names = Enum.GetNames(typeof(QuestTranslation)).ToList();

            this.consolText = (QuestTranslation)names.FindIndex(s => s == this.consolTexts);
        }

        /// <summary>
        /// Performs the same lookup as FindStartMsg, from questLogTexts into questLogText.
        /// </summary>
        public void FindquestLogText()
        {
            if (questLogTexts == string.Empty)
                return;

            var names = Enum.GetNames(typeof(QuestTranslation)).ToList();
            this.questLogText = (QuestTranslation)names.FindIndex(s => s == this.questLogTexts);
        }

        /// <summary>
        /// Performs the same lookup as FindStartMsg, from endTexts into endText.
        /// </summary>
        public void FindendText()
        {
            if (endTexts == string.Empty)
                return;

            var names = Enum.GetNames(typeof(QuestTranslation)).ToList();
            this.endText = (QuestTranslation)names.FindIndex(s => s == this.endTexts);
        }

        /// <summary>
        /// Performs the same lookup as FindStartMsg, from objectiveTexts into objectiveText.
        /// </summary>
        public void FindobjectiveText()
        {
            if (objectiveTexts == string.Empty)
                return;

            var names = Enum.GetNames(typeof(QuestTranslation)).ToList();
            this.objectiveText = (QuestTranslation)names.FindIndex(s => s == this.objectiveTexts);
        }

        #endregion

        #region GettersAndSetters

        /// <summary>
        /// Plain pass-through accessors over serialized private fields; they add no checks, so any
        /// value, including a zero or negative threshold, is stored as given.
        /// </summary>
        public int BuildingsSumValue { get => buildingsSumValue; set => buildingsSumValue = value; }

        public int ItemsSumValue { get => itemsSumValue; set => itemsSumValue = value; }
        public int TargetsToComplete { get => targetsToComplete; set => targetsToComplete = value; }
        public bool SumTargetTypes { get => sumTargetTypes; set => sumTargetTypes = value; }
        public bool IsCheckPastProgress { get => isCheckPastProgress; set => isCheckPastProgress = value; }
        public bool ObjectInHands { get => objectInHands; set => objectInHands = value; }
        public bool ObjectInHotbar { get => objectInHotbar; set => objectInHotbar = value; }
        public bool ObjectInInventory { get => objectInInventory; set => objectInInventory = value; }

        #endregion

        
        /// <summary>
        /// Do zapamiętania stanu ukończenia, przed przejściem w tryb gry, by <see cref="Mission.Deinit"/> prawidłowo wyczyściło stan misji
        /// </summary>
        public void Init()
        {
            stateBeforeStart = MissionIsEnded;
        }

        #region StartMission

        /// <summary>
        /// Starts the mission. It prepares the quest message, attaches the handlers for
        /// completionType and resets that type's progress, then shows the start message and starts
        /// any missions linked to this start. Load repeats most of the attachment but sends no
        /// message and starts no missions.
        /// </summary>
        public void AfterStartMission()
        {
            BetterDebug.Log("Campaign", "*Start mission* " + name);
            NewQuestMessageController.instance.InitQuestMessage();

            List<Transform> missionTargets;

            #region Switch

            switch (this.completionType)
            {
                case WayOfCompletion.PlayerNear:

                    // AddComponent is called without looking for an existing CheckQuestPlayerNear,
                    // whereas Load reuses one if it finds it; a missing target only logs an error.
                    foreach (var missionTarget in QuestController.Instance.GetTarget(this))
                    {
                        if (missionTarget)
                            missionTarget.gameObject.AddComponent<CheckQuestPlayerNear>().Init(this);
                        else
                            Debug.LogError("Nie zdefiniowano mission targetu dla misji " + name + ". Dodaj go do QuestContoller lub zmień typ misji");
                    }
                    break;
                case WayOfCompletion.ItemPickup:
                    // With isCheckPastProgress, items already in the chosen places count toward
                    // the goal, and CountItems adds to wasPick without clearing it, so earlier
                    // counts remain. Otherwise progress starts from zero.
                    if (isCheckPastProgress)
                    {
                        CountItems(objectInInventory, objectInHotbar, objectInHands);
                    }
                    else
                    {
                        wasPick.Clear();
                    }

                    // Zliczanie obecnego wskazania w rękach, nie będzie wykrywany pickup, bo już jest pickniety
                    //Posłużyło jako ułatwienie do wykonania np. przejścia tunelu/korytarza (obiekt 1 i 2) 
                    if (objectInHands)
                        GameController.LocalPlayer.SelectedPickable.AddChangeListener(OnItemInHandsChanged);

                    // Every refresh of a hotbar slot that holds an item is reported as a pickup of
                    // that item, even if the item was already in the slot.
                    if (objectInHotbar)
                        UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.messageRefreshed.AddListener(OnSlotHotbarChanged);

                    // Błaha sprawa, ale każde zaktualizowanie itemków w ekwipunku teoretycznie mogłoby wykryć pickup itemka, 
                    // To nie sprawdzałoby sloty dwukrotnie ani nie marnowałoby wydajności 
                    if (objectInInventory)
                        GameEvents.Instance.OnItemPick += OnItemPick;

                    // Inactive target objects are activated; null entries are skipped, and a null
                    // list skips the loop.
                    missionTargets = QuestController.Instance.GetTarget(this);
                    if (missionTargets != null)
                        foreach (var missionTarget in missionTargets)
                        {
                            if (missionTarget && !missionTarget.gameObject.activeSelf)
                                missionTarget.gameObject.SetActive(true);
                        }
                    break;
                // Build progress restarts from zero, so only buildings finished after this point
                // count.
                case WayOfCompletion.Build:
                    wasBuilded.Clear();
                    GameEvents.Instance.OnBuildingFinishedConstructing += OnBuildingFinish;
                    break;
                case WayOfCompletion.Repair:
                    wasRepairs.Clear();
                    GameEvents.Instance.OnBoardRepaired += OnRepaired;
                    break;
                // Cook does not clear wasCooking; Deinit is the only method that empties it.
                case WayOfCompletion.Cook:
                    GameEvents.Instance.OnProductCreated += OnProductCreated;
                    break;
                case WayOfCompletion.Discover:
                    GameEvents.Instance.OnTechnologyResearched += OnTechnologyResearched;
                    break;
                case WayOfCompletion.Supply:
                    // checkOnlyConnection picks the trigger: either the substance and electric
                    // section-connected events, or the building supply event that lets
                    // OnBuildSupply watch device values.
                    if (checkOnlyConnection)
                    {
                        GameEvents.Instance.OnSubstanceSectionConnected += OnSubsSectionConnected;
                        GameEvents.Instance.OnElecSectionConnected += OnElectricSubsSectionConnected;
                    }
                    else
                    {
                        GameEvents.Instance.OnBuildingSubstanceSupply += OnBuildSupply;
                    }

                    // Adds one false entry per buildingToSupply element, so supplyResult indices
                    // match buildingToSupply and substanceToSupply; CheckSupplyMissionIsEnd needs
                    // every entry to be true.
                    supplyResult.Clear();
                    foreach (var item in buildingToSupply)
                    {
                        supplyResult.Add(false);
                    }

                    wasSupplyBuilds.Clear();
                    wasSupplySubstance.Clear();
                    break;
                case WayOfCompletion.CompleteMission:
                    GameEvents.Instance.OnMissionCompleted += OnSomeQuestComplete;
                    // With startAllMission, each child is started and then marked as belonging to
                    // this mission. Otherwise only missionsToComplete[0] is started, before any
                    // child is marked, so the list must not be empty.
                    if (startAllMission)
                    {
                        for (int i = 0; i < missionsToComplete.Count; i++)
                        {
                            QuestController.Instance.StartMission(missionsToComplete[i]);
                            missionsToComplete[i].isRequiredInAnotherMission = true;
                            missionsToComplete[i].requiredMainMission = this;
                        }
                    }
                    else
                    {
                        QuestController.Instance.StartMission(missionsToComplete[0]);
                        for (int i = 0; i < missionsToComplete.Count; i++)
                        {
                            missionsToComplete[i].isRequiredInAnotherMission = true;
                            missionsToComplete[i].requiredMainMission = this;
                        }
                    }
                    break;
                // Eat leaves wasEat as it is; Deinit is the only place that clears it.
                case WayOfCompletion.Eat:
                    GameEvents.Instance.OnConsumed += OnEat;
                    break;
                case WayOfCompletion.GrowPlant:
                    GameEvents.Instance.OnPlantGrowed += OnPlantGrowed;
                    wasGrowed.Clear();
                    break;
                case WayOfCompletion.Another:
                    break;
                default:
                    break;
            }

            #endregion



            //Start Massage
            if (!isRequiredInAnotherMission && ( (requiredMainMission != null && !requiredMainMission.startAllMission) || requiredMainMission == null))//jeśli misja należy do wielopoziomowej misji która ma odpalić wszystko od razu to nie odpalaj startmsg
                if (InfoPanelManager.Instance && DataManager.Instance.GameStarted)
                {
                    // The message appears only when isRequiredInAnotherMission is false and either
                    // there is no requiredMainMission or it lacks startAllMission.
                    // InfoPanelManager must also exist and the game must have started. When
                    // startMsg equals default(QuestTranslation), a text built from the mission
                    // name is shown instead.
                    if (startMsg != default(QuestTranslation))
                    {
                        NotificationController.Instance.ShowMessage(Language.Get(startMsg), Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Info, false);
                    }
                    else
                    {
                        NotificationController.Instance.ShowMessage("!BK-" + name, Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Info, false);
                    }
                }

            //Odpalanie nowych misji
            if (activeNewQuestLineWithMission)
            {
                // These missions start right after this one starts, before it ends, each one
                // through QuestController in list order.
                for (int i = 0; i < missionToActiveWithMission.Count; i++)
                {
                    QuestController.Instance.StartMission(missionToActiveWithMission[i]);
                }
            }
        }

        #endregion

        #region EndMission

        /// <summary>
        /// Marks the goal as reached without notifying QuestController. Handlers are detached
        /// first, so the detached ones see no later events; then MissionIsEnded is set and, with
        /// isUnlockTechnology, each listed technology is researched by force.
        /// </summary>
        public void MissionGoalAchieved()
        {
            UnloadEvents();
            MissionIsEnded = true;

            if (isUnlockTechnology)
            {
                TreeController TTController = UltimateSurvivalMod.GameControllerSecond.TechTreeController;

                for (int j = 0; j < technologyToUnlock.Count; j++)
                {
                    // The result of GetTechnology is used directly, so every name in
                    // technologyToUnlock has to resolve to a technology.
                    TTController.GetTechnology(technologyToUnlock[j]).OnTechnologyResearchedForce();
                }
            }
        }

        /// <summary>
        /// Also reachable from the Inspector context menu. It returns at once when MissionIsEnded
        /// is set, which keeps a check that passes again, whether from another handler or a
        /// repeated event, from ending the mission twice.
        /// </summary>
        [ContextMenu("End mission")]
        public void EndMission()
        {
            if (MissionIsEnded)
            {
                return;
            }

            MissionGoalAchieved();

            // QuestController is told only after MissionGoalAchieved has set MissionIsEnded, and
            // follow-up missions start after that.
            QuestController.Instance.AfterMissionFisnish(this, false);
            if (activeNewQuestLine)
            {
                for (int i = 0; i < missionToActive.Count; i++)
                {
                    QuestController.Instance.StartMission(missionToActive[i]);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a MissionES2 holding the mission's name, its end state and, for ItemPickup or
        /// Build, its live progress dictionary.
        /// </summary>
        public MissionES2 Save()
        {
            return new MissionES2(this);
        }

        /// <summary>
        /// Reattaches the handlers for completionType when a saved game is loaded. Unlike
        /// AfterStartMission, it shows no start message, starts no missions and has no Another or
        /// default branch. Only the Build branch reads data, and MissionIsEnded is not changed
        /// here.
        /// </summary>
        public void Load(MissionES2 data)
        {
            List<Transform> missionTargets;
            switch (this.completionType)
            {
                case WayOfCompletion.PlayerNear:
                    foreach (var missionTarget in QuestController.Instance.GetTarget(this))
                    {
                        if (missionTarget)
                        {
                            CheckQuestPlayerNear checkPlayerNear;
                            // Reuses a CheckQuestPlayerNear already on the target, or adds one,
                            // and initializes it with this mission; null targets are skipped
                            // without logging.
                            if (missionTarget.gameObject.GetComponent<CheckQuestPlayerNear>())
                                checkPlayerNear = missionTarget.gameObject.GetComponent<CheckQuestPlayerNear>();
                            else
                                checkPlayerNear = missionTarget.gameObject.AddComponent<CheckQuestPlayerNear>();

                            checkPlayerNear.Init(this);
                        }
                    }
                    break;
                case WayOfCompletion.ItemPickup:
                    // Zliczanie zawartości itemek jest wymagane, by uniknąć stada exceptionów, już po zaliczeniu misji (nie zaliczono by jakiejś), a i tak do saveConten będą dodawane wszystkie itemki itemki
                    if (isCheckPastProgress)
                    {
                        // Saved pickup counts are not read back: pickup progress is rebuilt from
                        // what is held now, or it restarts at zero.
                        CountItems(objectInInventory, objectInHotbar, objectInHands);
                    }
                    else
                    {
                        wasPick.Clear();
                    }

                    // Zliczanie obecnego wskazania w rękach, nie będzie wykrywany pickup, bo już jest pickniety
                    //Posłużyło jako ułatwienie do wykonania np. przejścia tunelu/korytarza (obiekt 1 i 2) 
                    if (objectInHands)
                        GameController.LocalPlayer.SelectedPickable.AddChangeListener(OnItemInHandsChanged);

                    if (objectInHotbar)
                        UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.messageRefreshed.AddListener(OnSlotHotbarChanged);

                    // Błaha sprawa, ale każde zaktualizowanie itemków w ekwipunku teoretycznie mogłoby wykryć pickup itemka, 
                    // To nie sprawdzałoby sloty dwukrotnie ani nie marnowałoby wydajności 
                    if (objectInInventory)
                        GameEvents.Instance.OnItemPick += OnItemPick;

                    missionTargets = QuestController.Instance.GetTarget(this);
                    if (missionTargets != null)
                        foreach (var missionTarget in missionTargets)
                        {
                            if (missionTarget && !missionTarget.gameObject.activeSelf)
                                missionTarget.gameObject.SetActive(true);
                        }
                    break;
                case WayOfCompletion.Build:
                    wasBuilded.Clear();
                    GameEvents.Instance.OnBuildingFinishedConstructing += OnBuildingFinish;
                    // wasBuilded now refers to the save record's dictionary, so saved building
                    // counts resume, and later increments also change data.missionProgress.
                    wasBuilded = data.missionProgress;
                    break;
                case WayOfCompletion.Repair:
                    wasRepairs.Clear();
                    GameEvents.Instance.OnBoardRepaired += OnRepaired;
                    break;
                case WayOfCompletion.Cook:
                    GameEvents.Instance.OnProductCreated += OnProductCreated;
                    break;
                case WayOfCompletion.Discover:
                    GameEvents.Instance.OnTechnologyResearched += OnTechnologyResearched;
                    break;
                case WayOfCompletion.Supply:
                    if (checkOnlyConnection)
                    {
                        GameEvents.Instance.OnSubstanceSectionConnected += OnSubsSectionConnected;
                        GameEvents.Instance.OnElecSectionConnected += OnElectricSubsSectionConnected;
                    }
                    else
                    {
                        GameEvents.Instance.OnBuildingSubstanceSupply += OnBuildSupply;
                    }

                    // Supply progress is not in the save record, so after loading every target
                    // starts unsatisfied again.
                    supplyResult.Clear();
                    foreach (var item in buildingToSupply)
                    {
                        supplyResult.Add(false);
                    }
                    wasSupplyBuilds.Clear();
                    wasSupplySubstance.Clear();
                    break;
                case WayOfCompletion.CompleteMission:
                    GameEvents.Instance.OnMissionCompleted += OnSomeQuestComplete;
                    // Children are only relinked to this parent; none is started here.
                    for (int i = 0; i < missionsToComplete.Count; i++)
                    {
                        missionsToComplete[i].isRequiredInAnotherMission = true;
                        missionsToComplete[i].requiredMainMission = this;
                    }
                    break;
                case WayOfCompletion.Eat:
                    GameEvents.Instance.OnConsumed += OnEat;
                    break;
                case WayOfCompletion.GrowPlant:
                    GameEvents.Instance.OnPlantGrowed += OnPlantGrowed;
                    wasGrowed.Clear();
                    break;
            }
        }

        /// <summary>
        /// Do wyczyszczenia stanu, zapamiętning misji i resetu stanu ukończenia
        /// </summary>
        public void Deinit()
        {
            UnloadEvents();
            // Example: a mission that was unfinished at Init and ended during play gets
            // MissionIsEnded false again here.
            MissionIsEnded = stateBeforeStart;
            wasPick.Clear();
            wasBuilded.Clear();
            wasSupplyBuilds.Clear();
            wasRepairs.Clear();
            wasGrowed.Clear();
            wasEat.Clear();
            wasCooking.Clear();
        }

        /// <summary>
        /// Detaches this mission from game events, the hand and hotbar listeners, the PlayerNear
        /// components and the supply device listeners. Without a GameEvents instance it returns
        /// before any of these steps.
        /// </summary>
        public void UnloadEvents()
        {
            if (!MonoSingleton<GameEvents>.Instance) return;

            // These GameEvents handlers are removed regardless of completionType, so one method
            // serves each type.
            GameEvents.Instance.OnBuildingFinishedConstructing -= OnBuildingFinish;
            GameEvents.Instance.OnItemPick -= OnItemPick;
            GameEvents.Instance.OnBoardRepaired -= OnRepaired;
            GameEvents.Instance.OnTechnologyResearched -= OnTechnologyResearched;
            GameEvents.Instance.OnMissionCompleted -= OnSomeQuestComplete;
            GameEvents.Instance.OnConsumed -= OnEat;
            GameEvents.Instance.OnBuildingSubstanceSupply -= OnBuildSupply;
            GameEvents.Instance.OnSubstanceSectionConnected -= OnSubsSectionConnected;
            GameEvents.Instance.OnElecSectionConnected -= OnElectricSubsSectionConnected;
            GameEvents.Instance.OnPlantGrowed -= OnPlantGrowed;

            //unique itemHolder event
            if (GameController.LocalPlayer && GameController.LocalPlayer.SelectedPickable != null)
                GameController.LocalPlayer.SelectedPickable.RemoveChangeListener(OnItemInHandsChanged);

            //unique itemArray event
            if (MonoSingleton<InventoryController>.Instance != null && MonoSingleton<InventoryController>.Instance.hotbar != null)
                if (UltimateSurvivalMod.GameControllerSecond.hotbar && UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer != null)
                    if (UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.messageRefreshed != null)
                        UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.messageRefreshed.RemoveListener(OnSlotHotbarChanged);


            // For PlayerNear, the CheckQuestPlayerNear and any SphereCollider on each target are
            // destroyed; Unity carries out Destroy later in the frame, not immediately.
            if (MonoSingleton<QuestController>.Instance && completionType == WayOfCompletion.PlayerNear)
            {
                foreach (var missionTarget in QuestController.Instance.GetTarget(this))
                {
                    if (missionTarget)
                    {
                        UnityEngine.Object.Destroy(missionTarget.gameObject.GetComponent<CheckQuestPlayerNear>());
                        UnityEngine.Object.Destroy(missionTarget.gameObject.GetComponent<SphereCollider>());
                    }
                }
            }
            else if (completionType == WayOfCompletion.Supply && !checkOnlyConnection)
            {
                // Destroyed buildings compare equal to null in Unity and are skipped; for the
                // rest, each supply device present loses its value listener.
                for (int i = 0; i < wasSupplyBuilds.Count; i++)
                {
                    if (wasSupplyBuilds[i] == null)
                        continue;
                    var vitals = wasSupplyBuilds[i].GetComponent<UnitVitals>();
                    if (vitals.powerDevice)
                        vitals.powerDevice.valueGainedPer10Min.RemoveChangeListener(CheckSupplyPowerValue);
                    if (vitals.waterDevice)
                        vitals.waterDevice.valueGainedPer10Min.RemoveChangeListener(CheckSupplyWaterValue);
                    if (vitals.oxygenDevice)
                        vitals.oxygenDevice.valueGainedPer10Min.RemoveChangeListener(CheckSupplyOxygenValue);
                    if (vitals.methaneDevice)
                        vitals.methaneDevice.valueGainedPer10Min.RemoveChangeListener(CheckSupplyMethaneValue);
                }
            }
        }

        #region Events

        /// <summary>
        /// Counts a finished building if its name is listed, then runs the completion check even
        /// for unlisted names. Events that arrive before DataManager reports the game as started
        /// are ignored, so they add no progress.
        /// </summary>
        public void OnBuildingFinish(string buildName)
        {
            if (!DataManager.Instance.GameStarted) return;

            if (this.buildName.Contains(buildName))
            {
                // Example: buildName contains Lab and wasBuilded holds Lab=1; another Lab
                // finishes, and the entry becomes 2.
                if (wasBuilded.ContainsKey(buildName))
                {
                    int progressObject;
                    wasBuilded.TryGetValue(buildName, out progressObject);
                    wasBuilded[buildName] = progressObject + 1;
                }
                else
                {
                    wasBuilded.Add(buildName, 1);
                }
            }
            if (CheckBuildingMissionIsEnd())
                EndMission();
        }

        /// <summary>
        /// Applies three rules in turn: sum mode, then any-of mode, then a rule that every listed
        /// building must reach the buildingValue at the same index. Example: buildName [A, B],
        /// buildingValue [2, 1] and wasBuilded {A: 2} fail the last rule because B is missing; with
        /// isCompleteAnyOfTargets and targetsToComplete 1 they pass. An empty buildName passes at
        /// once.
        /// </summary>
        bool CheckBuildingMissionIsEnd()
        {
            if (sumTargetTypes && IsSumTargetFromListCompleted(wasBuilded, this.buildName, buildingsSumValue))
                return true;
            if (isCompleteAnyOfTargets && IsAnyTargetFromListCompleted(wasBuilded, this.buildName, buildingValue))
                return true;

            for (int i = 0; i < this.buildName.Count; i++)
            {
                if (wasBuilded.ContainsKey(this.buildName[i]))
                {
                    int progressObject;
                    wasBuilded.TryGetValue(this.buildName[i], out progressObject);
                    if (progressObject < buildingValue[i])
                        return false;
                } else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one pickup for itemName when it is in itemsNames; other names are ignored.
        /// </summary>
        void CountItem(string itemName)
        {
            if (itemsNames.Contains(itemName))
            {
                if (wasPick.ContainsKey(itemName))
                {
                    int progressObject;
                    wasPick.TryGetValue(itemName, out progressObject);
                    wasPick[itemName] = progressObject + 1;
                }
                else
                    wasPick.Add(itemName, 1);
            }
        }

        /// <summary>
        /// Counts items held right now: each occupied inventory or hotbar slot whose item is listed
        /// adds one through CountItem, and so does the equipped item.
        /// </summary>
        void CountItems(bool checkInventory, bool checkHotbar, bool checkHand)
        {
            if (checkInventory)
                foreach (var itemHolder in MonoSingleton<InventoryController>.Instance.mainInventory.GetItemHolderList())
                {
                    if (itemHolder.HasItem)
                        CountItem(itemHolder.CurrentItem.Name);
                }

            if (checkHotbar)
                foreach (var itemHolder in MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList())
                {
                    if (itemHolder.HasItem)
                        CountItem(itemHolder.CurrentItem.Name);
                }

            if (checkHand && GameController.LocalPlayer.EquippedItem.Get() != null)
                CountItem(GameController.LocalPlayer.EquippedItem.Get().Name);
        }

        /// <summary>
        /// Runs when SelectedPickable changes; the name of the selected draggable object, if there
        /// is one, is treated as a pickup.
        /// </summary>
        void OnItemInHandsChanged()
        {
            if (GameController.LocalPlayer.SelectedDragableObject != null && GameController.LocalPlayer.SelectedDragableObject.Get() != null)
                OnItemPick(GameController.LocalPlayer.SelectedDragableObject.Get().AsItemPickup().ItemName);
        }

        /// <summary>
        /// Handles a hotbar slot refresh: a slot holding an item counts as one pickup of that item,
        /// and an empty slot is ignored.
        /// </summary>
        void OnSlotHotbarChanged(UltimateSurvival.GUISystem.Slot slot)
        {
            if (slot.CurrentItem != null)
                OnItemPick(slot.CurrentItem.Name);
        }

        void OnItemPick(string itemName)
        {
            CountItem(itemName);
            if (itemsNames.Count > 1 && !isCompleteAnyOfTargets) // Z jakiegoś powodu pętla odświeża też pojedyncze itemy, należy mieć to na uwadze
            {
                // Example: itemsNames [A, B, C] with A picked twice gives wasPick {A: 2}, which is
                // shown as ( 1 / 3 ), because the console line counts distinct names rather than
                // pickups.
                string message = Language.Get(consolText);
                message += " ( " + wasPick.Count.ToString() + " / " + itemsNames.Count.ToString() + " )";
                NotificationController.Instance.AddQuestToConsole(message);
            }
            if (CheckPickItemMissionIsEnd())
                EndMission();
        }

        /// <summary>
        /// Applies the same three rules as the Build check, using itemsSumValue, itemsValues and
        /// wasPick; it is public, so it can also be called from outside the mission.
        /// </summary>
        public bool CheckPickItemMissionIsEnd()
        {
            if (sumTargetTypes && IsSumTargetFromListCompleted(wasPick, this.itemsNames, this.itemsSumValue))
                return true;
            if (isCompleteAnyOfTargets && IsAnyTargetFromListCompleted(wasPick, this.itemsNames, this.itemsValues))
                return true;

            for (int i = 0; i < this.itemsNames.Count; i++)
            {
                if (wasPick.ContainsKey(this.itemsNames[i]))
                {
                    int progressObject;
                    wasPick.TryGetValue(this.itemsNames[i], out progressObject);
                    if (progressObject < itemsValues[i])
                        return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Inspector test helper that feeds 40 random BoardType names into OnRepaired. Random.Range
        /// with ints excludes the upper bound, so every index is valid; the helper can end the
        /// mission.
        /// </summary>
        [ContextMenu("TestRepaire")]
        void TestRepaire()
        {
            var itemNames = Enum.GetNames(typeof(WorkbenchEnums.BoardType));
            for (int i = 0; i < 40; i++)
            {
                var rand = UnityEngine.Random.Range(0, itemNames.Length);
                OnRepaired(itemNames[rand]);
            }
        }
        /// <summary>
        /// Same as TestRepaire, but for OnProductCreated with TypeOfSubstance names.
        /// </summary>
        [ContextMenu("TestCook")]
        void TestCook()
        {
            var itemNames = Enum.GetNames(typeof(ChemlabEnums.TypeOfSubstance));
            for (int i = 0; i < 40; i++)
            {
                var rand = UnityEngine.Random.Range(0, itemNames.Length);
                OnProductCreated(itemNames[rand]);
            }
        }

        /// <summary>
        /// Every repair is recorded, listed or not, and the check runs after each one.
        /// </summary>
        void OnRepaired(string repairName)
        {
            wasRepairs.Add(repairName);
            if (CheckRepairedMissionIsEnd())
                EndMission();
        }

        /// <summary>
        /// Treats itemToRepairs as a multiset: each required entry removes one matching name from a
        /// copy of wasRepairs. Example: itemToRepairs [X, X, Y] with repairs [X, Y, Z] fails on the
        /// second X, and Z is ignored. Working on the copy keeps wasRepairs intact across checks.
        /// </summary>
        bool CheckRepairedMissionIsEnd()
        {
            // Pozwala dostać się do zmiennej która nie zmienia dawać misję TypOfMission.Repair która domaga się obiektów z "wasRepairs"
            List<string> wasRepaires = new List<string>();
            wasRepaires.AddRange(wasRepairs);

            for (int i = 0; i < itemToRepairs.Count; i++)
            {
                string itemName = itemToRepairs[i].ToString();
                if (wasRepaires.Exists(s => s == itemName))
                {
                    wasRepaires.Remove(itemName);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records every product name and runs the check; the matching is done in
        /// CheckCookMissionIsEnd.
        /// </summary>
        void OnProductCreated(string productName)
        {
            wasCooking.Add(productName);
            if (CheckCookMissionIsEnd())
                EndMission();
        }

        /// <summary>
        /// Uses the same multiset rule as the repair check: substanceToCook [P, P] needs two
        /// entries named P in wasCooking. An empty substanceToCook passes at once.
        /// </summary>
        bool CheckCookMissionIsEnd()
        {
            // Pozwala dostać się do zmiennej która nie zmienia dawać misję TypOfMission.Cook która domaga się obiektów z "wasCooking"
            List<string> wasCook = new List<string>();
            wasCook.AddRange(wasCooking);

            for (int i = 0; i < substanceToCook.Count; i++)
            {
                string itemName = substanceToCook[i].ToString();
                if (wasCook.Exists(s => s == itemName))
                {
                    wasCook.Remove(itemName);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ends the mission only on an exact, case-sensitive match with technologyName.
        /// </summary>
        void OnTechnologyResearched(string researchedTechnology)
        {
            if (researchedTechnology == technologyName)
                EndMission();
        }

        /// <summary>
        /// The reported value is not used: any mission completion rechecks every child.
        /// </summary>
        void OnSomeQuestComplete(string value)
        {
            if (CheckMissionsToComplete())
                EndMission();
        }

        /// <summary>
        /// True when every child has MissionIsEnded set; an empty missionsToComplete returns true.
        /// </summary>
        bool CheckMissionsToComplete()
        {
            for (int i = 0; i < missionsToComplete.Count; i++)
            {
                if (!missionsToComplete[i].MissionIsEnded)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// count is not used, so one consumption event adds one for a listed food; the check runs
        /// after every event.
        /// </summary>
        void OnEat(string foodName, ulong count)
        {
            if (this.foodNames.Contains(foodName))
            {
                if (wasEat.ContainsKey(foodName))
                {
                    int progressObject;
                    wasEat.TryGetValue(foodName, out progressObject);
                    wasEat[foodName] = progressObject + 1;
                }
                else
                    wasEat.Add(foodName, 1);
            }

            if (CheckEatMissionIsEnd())
                EndMission();
        }

        /// <summary>
        /// Each listed food must have an entry above zero; entries start at 1, so eating each food
        /// once is enough. An empty foodNames passes at once.
        /// </summary>
        bool CheckEatMissionIsEnd()
        {
            for (int i = 0; i < foodNames.Count; i++)
            {
                if (wasEat.ContainsKey(foodNames[i]))
                {
                    int progressObject;
                    wasEat.TryGetValue(foodNames[i], out progressObject);
                    if (progressObject == 0)
                        return false;
                } else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles each index whose building name and substance match and that is not yet
        /// satisfied. It records the building and substance and listens to the matching device's
        /// valueGainedPer10Min. Power is checked at once; water, oxygen and methane wait for the
        /// next value change.
        /// </summary>
        void OnBuildSupply(BuildingPiece supplyBuild, SubstanceType supplySubstance)
        {
            BetterDebug.Log("Campaign", "Mission::OnBuildSupply:: " + supplyBuild + " :: " + supplySubstance);
            if (buildingToSupply.Exists(s => s == supplyBuild.m_PieceName))
            {
                for (int i = 0; i < buildingToSupply.Count; i++)
                {
                    if (buildingToSupply[i] == supplyBuild.m_PieceName && substanceToSupply[i] == supplySubstance && supplyResult[i] == false)
                    {
                        wasSupplyBuilds.Add(supplyBuild);
                        wasSupplySubstance.Add(supplySubstance);
                        // The building must carry a UnitVitals that has the device for
                        // supplySubstance.
                        var vitals = supplyBuild.gameObject.GetComponent<UnitVitals>();
                        switch (supplySubstance)
                        {
                            case SubstanceType.Power:
                                vitals.powerDevice.valueGainedPer10Min.AddChangeListener(CheckSupplyPowerValue);
                                CheckSupplyPowerValue();
                                break;
                            case SubstanceType.Water:
                                vitals.waterDevice.valueGainedPer10Min.AddChangeListener(CheckSupplyWaterValue);
                                break;
                            case SubstanceType.Oxygen:
                                vitals.oxygenDevice.valueGainedPer10Min.AddChangeListener(CheckSupplyOxygenValue);
                                break;
                            case SubstanceType.Methane:
                                vitals.methaneDevice.valueGainedPer10Min.AddChangeListener(CheckSupplyMethaneValue);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every buildingToSupply index whose name matches a building in the connected
        /// section and whose substance is subsType. It ends the mission and stops scanning as soon
        /// as all targets are satisfied. The connected device argument is not used.
        /// </summary>
        void OnSubsSectionConnected(SubstanceType subsType, WaterSectionManager section, SingleWaterDevice connected)
        {
            for (int i = 0; i < section.deviceInSection.Count; i++)
            {
                // Each device's BuildingPiece is found up its parent chain, so the device must sit
                // under a BuildingPiece.
                BuildingPiece building = section.deviceInSection[i].GetComponentInParent<BuildingPiece>();
                for (int j = 0; j < buildingToSupply.Count; j++)
                {
                    if (buildingToSupply[j] == building.m_PieceName && subsType == substanceToSupply[j])
                    {
                        supplyResult[j] = true;
                        if (CheckSupplyMissionIsEnd())
                        {
                            EndMission();
                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Uses the same matching as OnSubsSectionConnected, for electric sections and their power
        /// devices.
        /// </summary>
        void OnElectricSubsSectionConnected(SubstanceType subsType, SingleSectionManager section, SinglePowerDevice connected)
        {
            for (int i = 0; i < section.deviceInSection.Count; i++)
            {
                BuildingPiece building = section.deviceInSection[i].GetComponentInParent<BuildingPiece>();
                for (int j = 0; j < buildingToSupply.Count; j++)
                {
                    if (buildingToSupply[j] == building.m_PieceName && subsType == substanceToSupply[j])
                    {
                        supplyResult[j] = true;
                        if (CheckSupplyMissionIsEnd())
                        {
                            EndMission();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when all entries are true; an empty supplyResult, as for a mission with no
        /// buildingToSupply, returns true.
        /// </summary>
        bool CheckSupplyMissionIsEnd()
        {
            for (int i = 0; i < supplyResult.Count; i++)
            {
                if (supplyResult[i] == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// For every Power target i, looks at each recorded building j with the same name that was
        /// recorded as Power. If its getValueGained() is below GetValuePer10MinNow(), the method
        /// returns at once and leaves later targets unchecked; otherwise target i is marked and
        /// completion is checked. Example: a gain of 4 against 5 per 10 minutes returns, while 5
        /// against 5 marks the target.
        /// </summary>
        void CheckSupplyPowerValue()
        {
            for (int i = 0; i < substanceToSupply.Count; i++)
            {
                if (substanceToSupply[i] == SubstanceType.Power)
                {
                    for (int j = 0; j < wasSupplyBuilds.Count; j++)
                    {
                        if (buildingToSupply[i] == wasSupplyBuilds[j].m_PieceName && wasSupplySubstance[j] == SubstanceType.Power)
                        {
                            var vitals = wasSupplyBuilds[j].gameObject.GetComponent<UnitVitals>();
                            if (vitals.powerDevice.getValueGained() < vitals.powerDevice.GetValuePer10MinNow())
                            {
                                BetterDebug.Log("Campaign", "Mission::CheckSupplyPowerValue:: Za niska wartość");
                                return;
                            }

                            supplyResult[i] = true;
                            if (CheckSupplyMissionIsEnd())
                                EndMission();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same test as CheckSupplyPowerValue, for Water targets and the water device.
        /// </summary>
        void CheckSupplyWaterValue()
        {
            for (int i = 0; i < substanceToSupply.Count; i++)
            {
                if (substanceToSupply[i] == SubstanceType.Water)
                {
                    for (int j = 0; j < wasSupplyBuilds.Count; j++)
                    {
                        if (buildingToSupply[i] == wasSupplyBuilds[j].m_PieceName && wasSupplySubstance[j] == SubstanceType.Water)
                        {
                            var vitals = wasSupplyBuilds[j].gameObject.GetComponent<UnitVitals>();
                            if (vitals.waterDevice.getValueGained() < vitals.waterDevice.GetValuePer10MinNow())
                            {
                                BetterDebug.Log("Campaign", "Mission::CheckSupplyWaterValue:: Za niska wartość");
                                return;
                            }

                            supplyResult[i] = true;
                            if (CheckSupplyMissionIsEnd())
                                EndMission();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same test as CheckSupplyPowerValue, for Oxygen targets and the oxygen
        /// device.
        /// </summary>
        void CheckSupplyOxygenValue()
        {
            for (int i = 0; i < substanceToSupply.Count; i++)
            {
                if (substanceToSupply[i] == SubstanceType.Oxygen)
                {
                    for (int j = 0; j < wasSupplyBuilds.Count; j++)
                    {
                        if (buildingToSupply[i] == wasSupplyBuilds[j].m_PieceName && wasSupplySubstance[j] == SubstanceType.Oxygen)
                        {
                            var vitals = wasSupplyBuilds[j].gameObject.GetComponent<UnitVitals>();
                            if (vitals.oxygenDevice.getValueGained() < vitals.oxygenDevice.GetValuePer10MinNow())
                            {
                                BetterDebug.Log("Campaign", "Mission::CheckSupplyOxygenValue:: Za niska wartość");
                                return;
                            }

                            supplyResult[i] = true;
                            if (CheckSupplyMissionIsEnd())
                                EndMission();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same test as CheckSupplyPowerValue, for Methane targets and the methane
        /// device.
        /// </summary>
        void CheckSupplyMethaneValue()
        {
            for (int i = 0; i < substanceToSupply.Count; i++)
            {
                if (substanceToSupply[i] == SubstanceType.Methane)
                {
                    for (int j = 0; j < wasSupplyBuilds.Count; j++)
                    {
                        if (buildingToSupply[i] == wasSupplyBuilds[j].m_PieceName && wasSupplySubstance[j] == SubstanceType.Methane)
                        {
                            var vitals = wasSupplyBuilds[j].gameObject.GetComponent<UnitVitals>();
                            if (vitals.methaneDevice.getValueGained() < vitals.methaneDevice.GetValuePer10MinNow())
                            {
                                BetterDebug.Log("Campaign", "Mission::CheckSupplyMethaneValue:: Za niska wartość");
                                return;
                            }

                            supplyResult[i] = true;
                            if (CheckSupplyMissionIsEnd())
                                EndMission();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// placeType is not used. Growth of a listed plant is counted, and completion is checked
        /// whatever plant grew.
        /// </summary>
        void OnPlantGrowed(string plantName, string placeType)
        {
            if (this.plantNames.Contains(plantName))
            {
                if (wasGrowed.ContainsKey(plantName))
                {
                    int progressObject;
                    wasGrowed.TryGetValue(plantName, out progressObject);
                    wasGrowed[plantName] = progressObject + 1;
                }
                else
                    wasGrowed.Add(plantName, 1);
            }
            if (CheckPlantGrowMissionIsEnd(plantName))
                EndMission();
        }
        /// <summary>
        /// The plantName argument is not consulted; only isAnyPlant and the presence of each listed
        /// name in wasGrowed matter. An empty plantNames passes at once.
        /// </summary>
        bool CheckPlantGrowMissionIsEnd(string plantName)
        {
            if (isAnyPlant)// Misja odpala się gdy zostanie uprawione cokolwiek
            {
                return true;
            }
            // Each listed plant must have grown at least once.
            for (int i = 0; i < this.plantNames.Count; i++)
            {
                if (!wasGrowed.ContainsKey(this.plantNames[i]))
                    return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Counts targets whose achieved value reaches the required value at the same index, and
        /// returns true as soon as targetsToComplete targets are met. A name missing from
        /// achievedValues reads as 0, so a target whose required value is 0 counts as met. Example:
        /// targetsToComplete 2, values [1, 3] and achieved {A: 1, B: 3} return true at B.
        /// </summary>
        bool IsAnyTargetFromListCompleted(Dictionary<string, int> achievedValues, List<string> targetsList, List<int> targetValuesList) // Sprawdza wystarczającą ilość jakichkolwiek celów, nie zwraca false jeżeli celów nie starczy
        {
            int metTargets = 0;
            for (int i = 0; i < targetsList.Count; i++)
            {
                var target = targetsList[i];
                achievedValues.TryGetValue(target, out int achieved);

                if (achieved >= targetValuesList[i])
                {
                    metTargets++;
                    if (metTargets >= targetsToComplete)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds the achieved values in list order, reading missing names as 0, and returns true
        /// once the running total reaches sumValue. Example: sumValue 5 with {A: 2, B: 3} is true
        /// at B. A sumValue of 0 is true at the first target, but an empty list returns false.
        /// </summary>
        bool IsSumTargetFromListCompleted(Dictionary<string, int> achievedValues, List<string> targetsList, int sumValue) // Sprawdza wartość osiągniḉtą w celach, nie zwraca false jeżeli celów nie starczy
        {
            int total = 0;
            for (int i = 0; i < targetsList.Count; i++)
            {
                var target = targetsList[i];
                achievedValues.TryGetValue(target, out int achieved);

                total += achieved;
                if (total >= sumValue)
                    return true;
            }
            return false;
        }
    }
}
