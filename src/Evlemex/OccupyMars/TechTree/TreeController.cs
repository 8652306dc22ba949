/*
 * Keeps the state of every tech-tree technology, keyed by technology ID, and keeps the tree UI in
 * step with it. Init hooks Save to the data manager's save event and prepares dev points, the UI
 * and statistics. It then locks every technology and either replays the saved tree from ES2 or
 * applies the starting unlocks for campaign or freeplay. When a technology is researched,
 * OnTechnologyResearched marks it Completed in the status map, reruns UpdateTreeStructure to
 * promote the technologies that depend on it, checks the category achievement and raises a global
 * event. The currentTech category, which follows the UI manager's tree-change event, decides whose
 * dev points are read, spent and refreshed.
 */
using Pyramid.Server.Common;
using Statistics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evlemex.OccupyMars.TechTree
{
    public class TreeController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Source of IDs and costs, read only by SetTechnology, which matches its entries to scene
        /// technologies by position within each category.
        /// </summary>
        public global::TechTree.TechnologyData technologyData;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> allTechnologies;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> botanyTechnologies;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> chemistryTechnologies;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> electricityTechnologies;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> materialsTechnologies;
        [UnityEngine.SerializeField]
        private List<TechTreeTechnology> mechanicsTechnologies;

        /// <summary>
        /// Holds each technology's state, keyed by TechnologyId. UpdateTreeStructure and Refresh
        /// decide from this map rather than from techState, so the code keeps the two in step when
        /// it writes either. A new map is created on each Init.
        /// </summary>
        public Dictionary<int, TechTreeEnums.TechnologyState> technologyStatus;

        [UnityEngine.SerializeField]
        private TechTreePanel treePanel;
        [UnityEngine.SerializeField]
        private TechTreeUIManager treeUIManager;

        /// <summary>
        /// The category the player is viewing. It starts from the serialized value and afterwards
        /// follows the UI manager's OnTreeChange event.
        /// </summary>
        [UnityEngine.SerializeField]
        private TechTreeEnums.Category currentTech;

        global::TechTree.TechnologyFeatures features;

        public List<TechTreeTechnology> AllTechnologies { get => allTechnologies; }
        public TechTreePanel TreePanel { get => treePanel; }
        public TechTreeUIManager TreeUIManager { get => treeUIManager; }

        public TechEvent OnTechTreeOpen = new TechEvent();

        /// <summary>
        /// The order matters: technologyStatus must exist before DetermineTreeStructure fills it,
        /// and every technology must be locked and registered before PrepareTechnologyData forces
        /// unlocks on top of that state.
        /// </summary>
        public void Init()
        {
            // Unsubscribed again in deInit, OnDestroy and OnApplicationQuit. Removal works with a
            // new delegate because delegates built from the same method and target compare equal.
            DataManager.OnSaveData +=  new DataManager.OnDataManagerEvent(Save);

            UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.DevPointsManager.Init();

            treeUIManager.Init(currentTech);
            treeUIManager.OnTreeChange.AddListener(UpdateCurrentTech);

            technologyStatus = new Dictionary<int, TechTreeEnums.TechnologyState>();

            features = UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.GetComponentInChildren<global::TechTree.TechnologyFeatures>();

            // A loaded game restores its statistics from the save, while a new game resets them.
            if (DataManager.isLoadData)
            {
                UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.LoadStatisticsData();
            }
            else
            {
                UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.initAll();
            }

            DetermineTreeStructure();

            PrepareTechnologyData();
        }

        public void deInit()
        {
            DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(Save);

            // Null entries in the list are skipped, as in UpdateTreeStructure and Refresh.
            foreach (var item in AllTechnologies)
            {
                if (item != null)
                {
                    item.deInit();
                }
            }
            treeUIManager.OnTreeChange.RemoveListener(UpdateCurrentTech);
        }

        void UpdateCurrentTech(TechTreeEnums.Category tech)
        {
            currentTech = tech;
        }

        void DetermineTreeStructure()
        {

            // Each technology gets this controller, UI interaction triggers, its feature and cost
            // lists, and the Locked state, so the later unlock passes start from a fully locked
            // tree.
            foreach (var item in allTechnologies)
            {

                item.Init(this);
                treeUIManager.AttachTriggersToInteract(item);

                item.getFeatureList();
                item.GetCostsList();

                //Set all technologies to locked
                item.setState(TechTreeEnums.TechnologyState.Locked);

                // Dictionary.Add throws if two technologies share a TechnologyId.
                technologyStatus.Add(item.TechnologyId, item.techState);


                //Set appearance in UI
                item.ChangeState(technologyStatus[item.TechnologyId]);
            }
        }

        public int GetCurrentDevPoints()
        {
            // Uses the viewed category, not the category of whichever technology is being
            // researched.
            return UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.DevPointsManager.GetCurrentDevPoints(currentTech);
        }
        public int GetCurrentDevPoints(TechTreeEnums.Category selectedTech)
        {
            return UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.DevPointsManager.GetCurrentDevPoints(selectedTech);
        }
        /// <summary>
        /// Spending is clamped to the balance, so the stored value never drops below zero: with 3
        /// points and a cost of 5, the cost becomes 3 and the balance is set to 0. The progress
        /// display is refreshed afterwards.
        /// </summary>
        public void SpendCurrentDevPoints(int cost)
        {
            int points = GetCurrentDevPoints();
            if (cost > points) cost = points;

            UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.DevPointsManager.SetDevPoints(currentTech, points - cost);

            RefreshProgress();
        }

        public void RefreshProgress()
        {
            treeUIManager.RefreshDevPointsProgress(currentTech);
        }

        public TechTreeTechnology GetTechnology(string techName)
        {
            // A linear search that returns the first match, or null when nothing matches.
            return allTechnologies.Find(c => c.TechnologyName == techName);
        }

        public TechTreeTechnology GetTechnology(int techID)
        {
            return allTechnologies.Find(c => c.TechnologyId == techID);
        }

        /// <summary>
        /// Returns the scene list itself, not a copy. Any other category gets null.
        /// </summary>
        public List<TechTreeTechnology> GetTechnologiesByCategory(TechTreeEnums.Category category)
        {
            if(category == TechTreeEnums.Category.Botany)
            {
                return botanyTechnologies;
            }
            else if (category == TechTreeEnums.Category.Electricity)
            {
                return electricityTechnologies;
            }
            else if (category == TechTreeEnums.Category.Materials)
            {
                return materialsTechnologies;
            }
            else if (category == TechTreeEnums.Category.Mechanics)
            {
                return mechanicsTechnologies;
            }
            else if (category == TechTreeEnums.Category.Chemistry)
            {
                return chemistryTechnologies;
            }

            return null;
        }

        public void UnlockFeature(string featureName)
        {
            features.InvokeTechnologyEvent(featureName);
        }

        public global::TechTree.SimpleFeatures GetFeature(string featureName)
        {
            return features.GetFeature(featureName);
        }

        public void OnTechnologyResearched(TechTreeTechnology technology)
        {
            // Writes Completed only into the status map, which UpdateTreeStructure reads to unlock
            // dependants. The achievement check that follows reads each technology's techState
            // instead.
            technologyStatus[technology.TechnologyId] = TechTreeEnums.TechnologyState.Completed;

            UpdateTreeStructure();

            CheckIsAllTechnologyUnlocked(technology.GetCategory());

            //global event that technology was unlocked
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnTechnologyResearched(technology.TechnologyName);
        }

        void PrepareTechnologyData()
        {
            int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            // When no tree is saved under this ES2 key, or the save version is below 8, the saved
            // tree is ignored and the starting unlocks for the game mode are applied. A null
            // version counts as neither.
            if (!ES2.Exists("GameData?tag=TechTree") || (saveVersion != null && saveVersion < 8))
            {
                if (DataManager.Instance.GetMode() == GameMode.Campaign)
                {
                    UnlockFirstTechnologies();
                }
                else
                {
                    PrepareFreeplayTechnologies();
                }
                return;
            }

            List<global::TechTree.TechTreeTechnologyES2> loadedTech = ES2.LoadList<global::TechTree.TechTreeTechnologyES2>("GameData?tag=TechTree");
            List<TechTreeTechnology> onLoadTechs = new List<TechTreeTechnology>();
            //Basically marked all tech for isLoaded to peventing from normal unlocking and add notification

            for (int i = 0; i < loadedTech.Count; i++)
            {
                // Saved IDs are looked up in allTechnologies. For each entry flagged completed,
                // the first prerequisite not yet Loaded is marked Loaded and force-researched, and
                // then the entry itself is.
                var tech = GetTechnology(loadedTech[i].ID);
                if (loadedTech[i].isClompleted)
                {
                    bool containsClompleted = true;
                    foreach (var item in tech.TechnologiesRequired)
                    {
                        if (!item.TechnologiesRequiredToUnlock.Loaded)
                        {
                            TechTreeTechnology requireTech = item.TechnologiesRequiredToUnlock;
                            containsClompleted = true;
                            requireTech.Loaded = true;
                            requireTech.OnTechnologyResearchedForce();
                            break;
                        }
                    }
                    if (!containsClompleted)
                    {
                        onLoadTechs.Add(tech);
                    }
                    else
                    {
                        tech.Loaded = true;
                        tech.OnTechnologyResearchedForce();
                    }
                }
            }

            while (onLoadTechs.Count > 0)
            {
                for (int i = 0; i < onLoadTechs.Count; i++)
                {
                    bool isLoaded = true;

                    foreach (var item in onLoadTechs[i].TechnologiesRequired)
                    {
                        if (!item.TechnologiesRequiredToUnlock.Loaded)
                        {
                            isLoaded = false;
                            break;
                        }
                    }

                    if (isLoaded)
                    {
                        onLoadTechs[i].Loaded = true;
                        onLoadTechs[i].OnTechnologyResearchedForce();
                        onLoadTechs.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        void PrepareFreeplayTechnologies()
        {
            // A value of 0 unlocks every technology with blueprints. A value of 1 unlocks, in four
            // categories, those with IsTechTreeTableRequired false. Any other value falls back to
            // the first technology of each of those four categories.
            if (Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE == 0)
            {
                UnlockAllTechnologies();
            }
            else if (Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE == 1)
            {
                UnlockHalfTechnologies(botanyTechnologies);
                UnlockHalfTechnologies(electricityTechnologies);
                UnlockHalfTechnologies(materialsTechnologies);
                UnlockHalfTechnologies(mechanicsTechnologies);
            }
            else
            {
                UnlockFirstTechnologies();
            }
        }

        /// <summary>
        /// Force-researches, with blueprints, every technology in the list whose
        /// IsTechTreeTableRequired is false, whatever its position in the list.
        /// </summary>
        void UnlockHalfTechnologies(List<TechTreeTechnology> technologies)
        {
            for (int i = 0; i < technologies.Count; i++)
            {
                if (!technologies[i].IsTechTreeTableRequired)
                {
                    technologies[i].OnTechnologyResearchedForceWithBlueprint();
                }
            }
        }

        /// <summary>
        /// Each of the four lists must be non-empty, since indexing an empty List throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void UnlockFirstTechnologies()
        {
            botanyTechnologies[0].OnTechnologyResearchedForce();
            electricityTechnologies[0].OnTechnologyResearchedForce();
            materialsTechnologies[0].OnTechnologyResearchedForce();
            mechanicsTechnologies[0].OnTechnologyResearchedForce();
        }

        void UnlockAllTechnologies()
        {
            // All blueprints are unlocked before the per-technology loop.
            UltimateSurvival.MonoSingleton<BlueprintHolder>.Instance.UnlockAllBlueprints();
            for (int i = 0; i < AllTechnologies.Count; i++)
            {
                AllTechnologies[i].OnTechnologyResearchedForceWithBlueprint();
            }
        }

        /// <summary>
        /// One pass in list order. A Completed technology first force-researches each of its
        /// prerequisites and flags it. A technology whose prerequisites are all Completed in the
        /// map moves from Locked to Unlocked, and on to ToClaim if its recipes are already done.
        /// Example: if B needs A and A is Completed in the map, B goes from Locked to Unlocked, or
        /// to ToClaim when its recipes are complete.
        /// </summary>
        public void UpdateTreeStructure()
        {
            foreach (var item in allTechnologies)
            {
                if (item != null)
                {
                    bool allRequiredTechUnlocked = true;

                    if (item.techState == TechTreeEnums.TechnologyState.Completed)
                    {
                        foreach (var requirementTech in item.TechnologiesRequired)
                        {
                            requirementTech.TechnologiesRequiredToUnlock.OnTechnologyResearchedForce();
                            int id = item.TechnologiesRequired.IndexOf(requirementTech);
                            item.setRequiredTechReqUnlocked(id);
                        }
                    }

                    // Prerequisites are scanned in order. Each one that is Completed is flagged,
                    // and the first one that is not stops the scan, so later prerequisites are not
                    // flagged on this pass.
                    foreach (var requirementTech in item.TechnologiesRequired)
                    {
                        if (technologyStatus[requirementTech.TechnologiesRequiredToUnlock.TechnologyId] == TechTreeEnums.TechnologyState.Completed)
                        {
                            int id = item.TechnologiesRequired.IndexOf(requirementTech);
                            item.setRequiredTechReqUnlocked(id);
                        }
                        if (technologyStatus[requirementTech.TechnologiesRequiredToUnlock.TechnologyId] != TechTreeEnums.TechnologyState.Completed)
                        {
                            allRequiredTechUnlocked = false;
                            break;
                        }
                    }

                    // This sets Locked whatever the current state, whenever any prerequisite is
                    // not Completed in the map.
                    if (!allRequiredTechUnlocked)
                    {
                        item.setState(TechTreeEnums.TechnologyState.Locked);
                        technologyStatus[item.TechnologyId] = item.techState;
                    }
                    else if (technologyStatus[item.TechnologyId] == TechTreeEnums.TechnologyState.Locked)
                    {
                        item.setState(TechTreeEnums.TechnologyState.Unlocked);
                        technologyStatus[item.TechnologyId] = item.techState;
                        item.CheckReceipes();

                        if (item.CheckIfCompleted())
                        {
                            item.setState(TechTreeEnums.TechnologyState.ToClaim);
                            technologyStatus[item.TechnologyId] = item.techState;
                        }
                    }

                    // Every non-null technology gets its UI refreshed from the map, whether or not
                    // its state changed.
                    item.ChangeState(technologyStatus[item.TechnologyId]);
                }
            }
        }
        
        void UpdateTreeStructureFreeplayUnlockedRecursively(TechTreeTechnology tech, ref bool unlocked)
        {
            foreach (var requirementTech in tech.TechnologiesRequired)
            {
                if (technologyStatus[requirementTech.TechnologiesRequiredToUnlock.TechnologyId] != TechTreeEnums.TechnologyState.Completed)
                {
                    unlocked = false;
                    return;
                }
            }
        }

        public void CallOnTechTreeOpen()
        {
            OnTechTreeOpen.Invoke(currentTech);
        }

        [UnityEngine.ContextMenu("refresh")]
        public void Refresh()
        {
            foreach (var item in allTechnologies)
            {
                if (item != null)
                {
                    // Unlike UpdateTreeStructure, this only rechecks technologies already Unlocked
                    // and moves finished ones to ToClaim by writing techState directly. It never
                    // unlocks dependants.
                    if (technologyStatus[item.TechnologyId] == TechTreeEnums.TechnologyState.Unlocked)
                    {
                        item.CheckReceipes();

                        if (item.CheckIfCompleted())
                        {
                            item.techState = TechTreeEnums.TechnologyState.ToClaim;
                            technologyStatus[item.TechnologyId] = item.techState;
                        }
                    }

                    item.ChangeState(technologyStatus[item.TechnologyId]);
                }
            }

            RefreshProgress();
        }

        // Using this to create ES2 file.
        [UnityEngine.ContextMenu("Save")]
        public void Save()
        {
            // A technology that fails to convert is logged and left out, so the others are still
            // saved. A failure inside ES2.Save is logged and not rethrown.
            List<global::TechTree.TechTreeTechnologyES2> saveBase = new List<global::TechTree.TechTreeTechnologyES2>();

            try
            {

                for (int i = 0; i < allTechnologies.Count; i++)
                {
                    try { saveBase.Add(new global::TechTree.TechTreeTechnologyES2(allTechnologies[i])); }
                    catch { UnityEngine.Debug.LogError("Error in save technology index " + i); }
                }

                ES2.Save(saveBase, "GameData?tag=TechTree");
            }
            catch
            {
                UnityEngine.Debug.LogError("Error in save technology list");
            }
        }


        #region SETUP

        void SetTechnology()
        {
            // The n-th scene technology of each category is paired with the n-th data entry of
            // that category, so both must be in the same order and the data list at least as long.
            // Chemistry technologies are not added to the rebuilt list.
            allTechnologies.Clear();

            List<global::TechTree.SimpleTechnology> botanyTechList = new List<global::TechTree.SimpleTechnology>(technologyData.technologyList.FindAll(s => s.category == TechTreeEnums.Category.Botany));
            List<global::TechTree.SimpleTechnology> chemistryTechList = new List<global::TechTree.SimpleTechnology>(technologyData.technologyList.FindAll(s => s.category == TechTreeEnums.Category.Chemistry));
            List<global::TechTree.SimpleTechnology> electricityTechList = new List<global::TechTree.SimpleTechnology>(technologyData.technologyList.FindAll(s => s.category == TechTreeEnums.Category.Electricity));
            List<global::TechTree.SimpleTechnology> materialsTechList = new List<global::TechTree.SimpleTechnology>(technologyData.technologyList.FindAll(s => s.category == TechTreeEnums.Category.Materials));
            List<global::TechTree.SimpleTechnology> mechanicsTechList = new List<global::TechTree.SimpleTechnology>(technologyData.technologyList.FindAll(s => s.category == TechTreeEnums.Category.Mechanics));

            for (int i = 0; i < botanyTechnologies.Count; i++)
            {
                botanyTechnologies[i].SetID(botanyTechList[i].ID);
                botanyTechnologies[i].SetTechnologyCosts(botanyTechList[i].technologyCosts);
                botanyTechnologies[i].ManageUIApperance(TechTreeEnums.TechnologyState.Unlocked, this);
            }

            allTechnologies.AddRange(botanyTechnologies);

            for (int i = 0; i < electricityTechnologies.Count; i++)
            {
                electricityTechnologies[i].SetID(electricityTechList[i].ID);
                electricityTechnologies[i].SetTechnologyCosts(electricityTechList[i].technologyCosts);
                electricityTechnologies[i].ManageUIApperance(TechTreeEnums.TechnologyState.Unlocked, this);
            }

            allTechnologies.AddRange(electricityTechnologies);

            for (int i = 0; i < materialsTechnologies.Count; i++)
            {
                materialsTechnologies[i].SetID(materialsTechList[i].ID);
                materialsTechnologies[i].SetTechnologyCosts(materialsTechList[i].technologyCosts);
                materialsTechnologies[i].ManageUIApperance(TechTreeEnums.TechnologyState.Unlocked, this);
            }

            allTechnologies.AddRange(materialsTechnologies);

            for (int i = 0; i < mechanicsTechnologies.Count; i++)
            {
                mechanicsTechnologies[i].SetID(mechanicsTechList[i].ID);
                mechanicsTechnologies[i].SetTechnologyCosts(mechanicsTechList[i].technologyCosts);
                mechanicsTechnologies[i].ManageUIApperance(TechTreeEnums.TechnologyState.Unlocked, this);
            }

            allTechnologies.AddRange(mechanicsTechnologies);
        }

        #endregion

        void OnDestroy()
        {
            DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(Save);
        }

        void OnApplicationQuit()
        {
            DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(Save);
        }

        /// <summary>
        /// Grants the achievement only when every technology in the category has techState
        /// Completed. An empty list counts as all completed.
        /// </summary>
        void CheckIsAllTechnologyUnlocked(TechTreeEnums.Category category)
        {
            bool unlocked = true;
            var list = GetTechnologiesByCategory(category);
            foreach (var item in list)
            {
                if (item.techState != TechTreeEnums.TechnologyState.Completed)
                {
                    unlocked = false;
                    break;
                }
            }

            if (unlocked) UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_TECH_EXPERT);
        }
    }
}
