/*
 * Central tech-tree progression logic. Init builds one DevPoint per category, one PlayerActivity
 * per activity type and runtime copies of every perk from the three description assets. Activity
 * reports enter through AddExp or AddExpToCategoryProcentageOfLevel. AddExpToTech scales them and
 * rolls surplus exp into levels through AddDevPointLevel, and UnityEvents announce each step. Init
 * also hooks Save and Load to DataManager, and those methods persist category progress, first-time
 * flags and unlocked perk names with Easy Save. Init must run before either of them, because both
 * read the dictionaries it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.UI.Notification;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.TechTree
{
	[System.Serializable]
	public class TechEvent : UnityEvent<TechTreeEnums.Category> { }

	[System.Serializable]
	public class ActivityEvent : UnityEvent<PlayerActivity> { }

	/// <summary>
	/// Carries the category, the activity that caused the change and the exp actually added after
	/// perks.
	/// </summary>
	[System.Serializable]
	public class ActivityWithExpEvent : UnityEvent<TechTreeEnums.Category, PlayerActivity, float> { }


	[System.Serializable]
	public class DevPointsManager
	{
		[SerializeField] private DevPointsDescription devPointsDescription;
		[SerializeField] private ActivitiesDescritpion activitiesDescription;
		[SerializeField] private PerksDescription perksDescription;

		[SerializeField] private bool isDebug = false;
		Dictionary<TechTreeEnums.ActivityType, PlayerActivity> playerActivities;
		Dictionary<TechTreeEnums.Category, DevPoint> devPointsDictionary;
        /// <summary>
        /// Runtime copies of the asset perks, so toggling a copy's unlock flag leaves the asset's
        /// own flag untouched.
        /// </summary>
        Dictionary<TechTreeEnums.TechTreePerkType, TechTreePerk> techTreePerks;
        Dictionary<TechTreeEnums.PlayerPerkType, PlayerPerk> playerPerks;
        /// <summary>
        /// One list for every perk of either kind unlocked through TogglePerkLocked; Save writes
        /// their names and flags.
        /// </summary>
        List<BaseTechTreePerk> unlockedPerks;

        /// <summary>
        /// Prefix for the save keys of each category; the category name is appended, giving one
        /// Easy Save entry per category.
        /// </summary>
        readonly string devPointsSaveTag = "TechTreeData?tag=DevPoint";
        readonly string activitiesSaveName = "TechTreeData?tag=ActivitiesDoneStatus";
        readonly string perksSaveName = "TechTreeData?tag=UnlockedPerks";

        bool isInitialized = false;

        public ActivityEvent OnActivityEvent = new();
        public ActivityWithExpEvent InformationExpEvent = new();
        public TechEvent AddExpEvent = new();
        public TechEvent AddDevPointEvent = new();
        public TechEvent OnSetDevPointEvent = new();
        public TechEvent MaxDevPointEvent = new();


        /// <summary>
        /// The isInitialized guard stops repeated calls from subscribing Save and Load twice.
        /// InitPerks must run after the other two, because attaching an already unlocked tech perk
        /// looks up the category and activity dictionaries.
        /// </summary>
        public void Init()
        {
            if (isInitialized)
                return;

            DataManager.OnSaveData += Save;
            DataManager.OnLoadData += Load;

            InitDevPoints();
            InitActivities();
            InitPerks();

            if (isDebug == true)
            {
                OnActivityEvent.AddListener(DebugOnActivity);
                AddExpEvent.AddListener(DebugCategoryExp);
                AddDevPointEvent.AddListener(DebugCategoryLevel);
                MaxDevPointEvent.AddListener(DebugMaxCategoryLevel);
            }

            isInitialized = true;
        }
		/// <summary>
		/// Unsubscribes from DataManager but leaves isInitialized true, so a later Init returns
		/// early without subscribing again.
		/// </summary>
		public void DeInit() 
		{
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadData -= Load;
        }

        #region Init

        private void InitDevPoints()
        {
            // Only these five categories get a DevPoint. The lookups below index this dictionary
            // directly, so a category outside this set throws KeyNotFoundException.
            devPointsDictionary = new() 
            {
                { TechTreeEnums.Category.Botany, new DevPoint(devPointsDescription.GetDescription(TechTreeEnums.Category.Botany))},
                { TechTreeEnums.Category.Chemistry, new DevPoint(devPointsDescription.GetDescription(TechTreeEnums.Category.Chemistry))},
                { TechTreeEnums.Category.Electricity, new DevPoint(devPointsDescription.GetDescription(TechTreeEnums.Category.Electricity))},
                { TechTreeEnums.Category.Materials, new DevPoint(devPointsDescription.GetDescription(TechTreeEnums.Category.Materials))},
                { TechTreeEnums.Category.Mechanics, new DevPoint(devPointsDescription.GetDescription(TechTreeEnums.Category.Mechanics))},
            };
        }

        private void InitActivities()
        {
            playerActivities = new Dictionary<TechTreeEnums.ActivityType, PlayerActivity>();
            // Only the first asset entry for each activity type is kept; later entries with the
            // same type are skipped.
            foreach(var activity in activitiesDescription.PlayerActivities)
                if(playerActivities.ContainsKey(activity.Type) == false)
                    playerActivities.Add(activity.Type, new PlayerActivity(activity));
        }

        private void InitPerks() 
        {
            unlockedPerks = new List<BaseTechTreePerk>();

            techTreePerks = new Dictionary<TechTreeEnums.TechTreePerkType, TechTreePerk>();
            foreach (var perk in perksDescription.TechTreePerks)
            {
                if(techTreePerks.ContainsKey(perk.Type) == false)
                {
                    TechTreePerk newProefession = new TechTreePerk(perk);
                    techTreePerks.Add(perk.Type, newProefession);

                    // Perks marked unlocked in the asset are attached to their categories and
                    // activities at startup. They are not added to unlockedPerks, so Save does not
                    // list them.
                    if (newProefession.IsUnlocked)
                        AttachPerks(newProefession, false);
                }
            }

            // Player perks are only copied; unlike tech perks, nothing is attached for them at
            // startup.
            playerPerks = new Dictionary<TechTreeEnums.PlayerPerkType, PlayerPerk>();
            foreach (var perk in perksDescription.PlayerPerks)
            {
                if (playerPerks.ContainsKey(perk.Type) == false)
                {
                    PlayerPerk newProefession = new PlayerPerk(perk);
                    playerPerks.Add(perk.Type, newProefession);
                }
            }

        }

        #endregion


        /// <summary>
        /// Unlocks a tech perk, or relocks it when lockPerk is true, and attaches it to or detaches
        /// it from every category and activity it boosts. Unknown types return early, and so do
        /// requests that match the current state, through TogglePerkLocked.
        /// </summary>
        public void UnlockPerk(TechTreeEnums.TechTreePerkType perkType, bool lockPerk = false) 
        {
            if (techTreePerks.ContainsKey(perkType) == false)
                return;

            var perk = techTreePerks[perkType];

            if (TogglePerkLocked(perk, lockPerk))
                return;

            AttachPerks(perk, lockPerk);
        }

        /// <summary>
        /// Works like the tech perk overload, but only the flag and unlockedPerks change, because a
        /// player perk has nothing to attach.
        /// </summary>
        public void UnlockPerk(TechTreeEnums.PlayerPerkType perkType, bool lockPerk = false)
        {
            if (playerPerks.ContainsKey(perkType) == false)
                return;

            var perk = playerPerks[perkType];

            if (TogglePerkLocked(perk, lockPerk))
                return;
        }

        /// <summary>
        /// Returns true when the perk is already in the requested state. For example, lockPerk
        /// false with IsUnlocked true gives alreadyLocked true and an early return. Otherwise it
        /// sets the flag, adds the perk to unlockedPerks or removes it, and returns false so the
        /// caller goes on to attach or detach.
        /// </summary>
        bool TogglePerkLocked(BaseTechTreePerk perk, bool lockPerk = false)
        {
            bool alreadyLocked = perk.IsUnlocked;

            if (lockPerk)
                alreadyLocked = !alreadyLocked;

            if (alreadyLocked)
                return true;


            bool isUnlocked = lockPerk == false;

            perk.IsUnlocked = isUnlocked;

            if (isUnlocked)
                unlockedPerks.Add(perk);
            else
                unlockedPerks.Remove(perk);

            return false;
        }

        /// <summary>
        /// Grants each listed category a share of the cost of its next level: a procentage of 0.25
        /// on a level costing 400 adds 100. Activity perks are not applied, and category perks are
        /// skipped through applyPerks false. For an unknown activity type, playerActivity stays
        /// null, so no activity event or InformationExpEvent fires.
        /// </summary>
        public void AddExpToCategoryProcentageOfLevel(TechTreeEnums.Category[] categories, float procentage, TechTreeEnums.ActivityType activityType)
        {
            PlayerActivity playerActivity = null;

            if (playerActivities.ContainsKey(activityType))
            {
                playerActivity = playerActivities[activityType];
                OnActivityEvent.Invoke(playerActivity);
                if (playerActivity.IsFirstTime)
                    playerActivity.IsFirstTime = false;
            }

            foreach (var category in categories)
            {
                var description = devPointsDictionary[category];
                var expPoints = description.GetExpToReachNextPoint() * procentage;
                AddExpToTech(category, expPoints, playerActivity, false);
            }
        }

        /// <summary>
        /// A first-time activity with more than one unit grants one unit at the first-time rate.
        /// The rest recurse at the normal rate, because the flag is cleared before the recursive
        /// call. Example: factor 2, base 10, 3 units and no perks give 20, then 10 * 2 = 20, for 40
        /// in total. OnActivityEvent fires on each call, so it fires twice in that case.
        /// </summary>
        public void AddExp(TechTreeEnums.ActivityType activityType, float activityUnits = 1f)
        {
            if(playerActivities.ContainsKey(activityType)==false)
                return;

            var playerActivity = playerActivities[activityType];

            OnActivityEvent.Invoke(playerActivity);

            // Captured before the flag is cleared, so this call still uses the first-time rate.
            bool isFirstTime = playerActivity.IsFirstTime;

            if (isFirstTime == true)
                playerActivity.IsFirstTime = false;

            // With one unit or fewer, the else branch handles the first and later times alike,
            // scaling the per-unit exp by activityUnits.
            if (isFirstTime && activityUnits > 1)
            {
                foreach (var description in playerActivity.ExpList)
                {
                    float firstTimeFactor = activitiesDescription.FirstActivityFactor;
                    var expPoints = description.GetExp(isFirstTime, firstTimeFactor);
                    expPoints = playerActivity.ApplyPerks(expPoints);
                    AddExpToTech(description.Tech, expPoints, playerActivity);
                }
                AddExp(activityType, activityUnits - 1);
                return;
            }
            else 
            {
                foreach (var description in playerActivity.ExpList)
                {
                    float firstTimeFactor = activitiesDescription.FirstActivityFactor;
                    var expPoints = description.GetExp(isFirstTime, firstTimeFactor);
                    // Activity perks apply per unit before the multiply, so flat bonuses scale
                    // with the unit count: 10 exp plus a flat 5 over 3 units gives 45.
                    expPoints = playerActivity.ApplyPerks(expPoints) * activityUnits;
                    AddExpToTech(description.Tech, expPoints, playerActivity);
                }
            }
            }

        /// <summary>
        /// Category perks apply here unless applyPerks is false. Exp sent to a maxed category is
        /// dropped, and no events fire.
        /// </summary>
        private void AddExpToTech(TechTreeEnums.Category tech, float expPoints, PlayerActivity activity, bool applyPerks = true)
        {
            var description = devPointsDictionary[tech];
            var exptPointsWithModifier = applyPerks ? description.ApplyPerks(expPoints) : expPoints;


            if (description.IsMaxProgress)
            {
                return;
            }

            description.CurrentExp += exptPointsWithModifier;
            AddExpEvent.Invoke(tech);

            if (activity != null)
                InformationExpEvent.Invoke(tech, activity, exptPointsWithModifier);

            // Loops so one large grant can cross several levels. The cost is read before
            // AddDevPointLevel raises the level. Example: ExpToReachFirstPoint 100, level 0, 350
            // exp: subtract 100 (level 1, 250 left), then 200 (level 2, 50 left), then stop. At
            // max, IsLevelUp returns false and the remainder stays in CurrentExp.
            while (description.IsLevelUp())
            {
                description.CurrentExp -= description.GetExpToReachNextPoint();
                AddDevPointLevel(tech);
            }
        }

        /// <summary>
        /// Public, so it can also grant a level without exp. At max it only fires MaxDevPointEvent;
        /// otherwise each level also adds one spendable point.
        /// </summary>
        public void AddDevPointLevel(TechTreeEnums.Category tech)
        {
            var description = devPointsDictionary[tech];

            if (description.CurrentLevel >= description.Description.MaxPoints)
            {
                MaxDevPointEvent.Invoke(tech);
                return;
            }


            description.CurrentLevel += 1;
            description.AvailablePoints += 1;
            AddDevPointEvent.Invoke(tech);
        }

        /// <summary>
        /// Adds the perk to the perk lists of each boosted category and activity, or removes it
        /// when isRemove is true. Presence is checked by perk type, so a second perk of the same
        /// type is never added; removal passes this instance to List.Remove.
        /// </summary>
        private void AttachPerks(TechTreePerk perk, bool isRemove = false) 
        {
            foreach (var categoryType in perk.EntirelyCategoriesToBoost) 
            {
                var devPoint = devPointsDictionary[categoryType];

                if (devPoint.UnlockedPerks.Where(attachedPerk => attachedPerk.Type == perk.Type).Any())
                {
                    if (isRemove == true)
                        devPoint.UnlockedPerks.Remove(perk);
                    continue;
                }
                if(isRemove == false)
                    devPoint.UnlockedPerks.Add(perk);
            }

            foreach (var activityType in perk.ActivitiesToBoost)
            {
                // Indexes playerActivities directly, so every activity type a perk boosts must
                // exist in the activities asset.
                var activity = playerActivities[activityType];

                if (activity.UnlockedPerks.Where(attachedPerk => attachedPerk.Type == perk.Type).Any())
                {
                    if (isRemove == true)
                        activity.UnlockedPerks.Remove(perk);
                    continue;
                }
                if (isRemove == false)
                    activity.UnlockedPerks.Add(perk);
            }
        }

        #region Getters

        public float GetCurrentExp(TechTreeEnums.Category category)
        {
            return devPointsDictionary[category].CurrentExp;
        }
        /// <summary>
        /// Fraction of the current level's cost already earned: at level 0, with a cost of 100 and
        /// 25 exp, it returns 0.25.
        /// </summary>
        public float GetExpProgress(TechTreeEnums.Category category) 
        {
            var description = devPointsDictionary[category];
            return description.CurrentExp / description.GetExpToReachNextPoint();    
        }

        public string GetStringForToolTip(TechTreeEnums.Category category)
        {
            var description = devPointsDictionary[category];
            // Exp is shown with two decimals, while the cost uses default float formatting.
            return description.CurrentExp.ToString("F2") + " / " + description.GetExpToReachNextPoint();
        }

        public int GetCurrentDevPoints(TechTreeEnums.Category category)
        {
            return devPointsDictionary[category].AvailablePoints;
        }

        /// <summary>
        /// Overwrites the spendable points directly; level and exp are left as they are.
        /// </summary>
        public void SetDevPoints(TechTreeEnums.Category category, int value)
        {
            devPointsDictionary[category].AvailablePoints = value;
            OnSetDevPointEvent.Invoke(category);
        }

        #endregion

        #region Json

        /// <summary>
        /// Deletes and rewrites each category under its own key. A failure is logged and the loop
        /// moves on to the next category. Activity flags and perks are saved afterwards, outside
        /// any try block.
        /// </summary>
        public void Save()
        {
            foreach (var data in devPointsDictionary)
            {
                try
                {
                    var key = devPointsSaveTag + data.Key.ToString();
                    if (ES2.Exists(key))
                        ES2.Delete(key);
                    DevPointES2 pointsData = new DevPointES2(data.Key, data.Value);
                    ES2.Save(pointsData, key);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            var dictionaryData = new Dictionary<TechTreeEnums.ActivityType, bool>();
            foreach (var data in playerActivities)
                dictionaryData.Add(data.Key, data.Value.IsFirstTime);

            ES2.Save(dictionaryData, activitiesSaveName);

            // Both perk kinds share one dictionary keyed by enum name, and Add throws if a name
            // repeats.
            var perkDic = new Dictionary<string, bool>();
            foreach (var unlockedPerks in unlockedPerks) 
            {
                string key = "";
                if (unlockedPerks is TechTreePerk treePerk)
                    key = treePerk.Type.ToString();

                if (unlockedPerks is PlayerPerk playerPerk)
                    key = playerPerk.Type.ToString();

                perkDic.Add(key, unlockedPerks.IsUnlocked);

            }

            ES2.Save(perkDic, perksSaveName);
        }
        /// <summary>
        /// Overlays saved state on the objects Init created; missing keys leave the defaults in
        /// place. A single try block covers everything, so one exception skips the rest of the
        /// load.
        /// </summary>
        public void Load()
        {
            try
            {
                foreach (var data in devPointsDictionary)
                {
                    var key = devPointsSaveTag + data.Key.ToString();
                    if (ES2.Exists(key))
                    {
                        DevPointES2 pointsData = ES2.Load<DevPointES2>(key);
                        data.Value.AvailablePoints = pointsData.availablePoints;
                        data.Value.CurrentLevel = pointsData.level;
                        data.Value.CurrentExp = pointsData.exp;
                        // The description is fetched again by the saved category, so changes to
                        // the asset apply to loaded progress.
                        data.Value.Description = devPointsDescription.GetDescription(pointsData.tech);
                    }
                }

                if (ES2.Exists(activitiesSaveName))
                {
                    var savedObjects = ES2.LoadDictionary<TechTreeEnums.ActivityType, bool>(activitiesSaveName);
                    foreach (var savedObject in savedObjects)
                        playerActivities[savedObject.Key].IsFirstTime = savedObject.Value;
                }

                if (ES2.Exists(perksSaveName))
                {
                    var savedDictionary = ES2.LoadDictionary<string, bool>(perksSaveName);
                    foreach (var savedObject in savedDictionary)
                    {
                        if (savedObject.Value == false)
                            continue;

                        // Only perks saved as unlocked are restored, through UnlockPerk, which
                        // attaches tech perks again. Names are tried as tech perk types first,
                        // then as player perk types.
                        if (Enum.TryParse(savedObject.Key, out TechTreeEnums.TechTreePerkType perkType))
                            UnlockPerk(perkType);
                        else if (Enum.TryParse(savedObject.Key, out TechTreeEnums.PlayerPerkType playerPerkType))
                            UnlockPerk(playerPerkType);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
            

        }

        #endregion


        #region Debug

        /// <summary>
        /// Runs as an OnActivityEvent listener before the first-time flag is cleared, so it shows
        /// the first-time rate when that applies. It applies activity and category perks, but not
        /// the unit count.
        /// </summary>
        void DebugOnActivity(PlayerActivity activity)
        {
            foreach (var description in activity.ExpList)
            {
                var devPoint = devPointsDictionary[description.Tech];

                string message = "Received activity: {0}, exp: {1}, tech: {2}";

                var activityExp = description.GetExp(playerActivities[activity.Type].IsFirstTime, activitiesDescription.FirstActivityFactor);

                activityExp = activity.ApplyPerks(activityExp);

                activityExp = devPointsDictionary[description.Tech].ApplyPerks(activityExp);

                NotificationController.Instance.PushConsoleMessage(string.Format(message, activity.Type.ToString(), activityExp, description.Tech.ToString()), Values.NotificationValue.LOW_PRIORITY, false, Color.yellow, 16, InfoPanelManager.MType.Info);
            }
        }

        void DebugCategoryExp(TechTreeEnums.Category tech)
        {
            var category = devPointsDictionary[tech];
            string message = "Current exp for Category: {0} status - exp: {1}, lvl: {2}, expToReach: {3}";
            NotificationController.Instance.PushConsoleMessage(string.Format(message, tech.ToString(), category.CurrentExp, category.AvailablePoints, category.GetExpToReachNextPoint()), Values.NotificationValue.LOW_PRIORITY, false, Color.blue, 16, InfoPanelManager.MType.Info);
        }
        void DebugCategoryLevel(TechTreeEnums.Category tech)
        {
            var category = devPointsDictionary[tech];
            string message = "Level upped for Category: {0} current exp: {1}, current lvl: {2}, isMax: {3}";
            NotificationController.Instance.PushConsoleMessage(string.Format(message, tech.ToString(), category.CurrentExp, category.AvailablePoints, category.IsMaxProgress), Values.NotificationValue.LOW_PRIORITY, false, Color.green, 16, InfoPanelManager.MType.Info);
        }

        void DebugMaxCategoryLevel(TechTreeEnums.Category tech)
        {
            var category = devPointsDictionary[tech];
            string message = "Level is maxed for Category: {0} current exp: {1}, current lvl: {2}, isMax: {3}, exp to reach: {4}";
            NotificationController.Instance.PushConsoleMessage(string.Format(message, tech.ToString(), category.CurrentExp, category.AvailablePoints, category.IsMaxProgress, category.GetExpToReachNextPoint()), Values.NotificationValue.LOW_PRIORITY, false, Color.red, 16, InfoPanelManager.MType.Info);
        }
        #endregion
    }
}
