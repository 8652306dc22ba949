/*
 * Decides whether a greenhouse tech-tree goal is met by reading running totals from the global
 * statistics singleton. Init turns the configured plant and device enums into the string keys the
 * statistics use. CheckReceipeConditions then dispatches on the requirement kind to one condition
 * method. Each condition method stores its progress in currentValue and compares it with
 * taskRequirement. assigneEvents subscribes to the game events that can change the chosen
 * statistic, so each such event asks the owning technology to recheck this recipe, and
 * unAssigneEvents removes the same handlers. The first successful check is latched in isCompleted.
 */
using System.Collections.Generic;
using UnityEngine;
using Carter;
using UltimateSurvival;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.Greenhouses;
using Cinemachine.Examples;
using static Evlemex.OccupyMars.TechTree.TechTreeEnums;
using AshqAI;
using DevionGames.InventorySystem;
using Statistics;


namespace TechTree
{
    /// <summary>
    /// Each asset is configured in the inspector: requirementType picks the statistic, plantType,
    /// multiplePlantType and deviceType narrow it, and the inherited taskRequirement sets the
    /// target.
    /// </summary>
    [CreateAssetMenu(fileName = "GreenhouseTask", menuName = "TechTree/TechTreeTask/GreenhouseTask", order = 2)]
    public class TreeGreenhouseRecipe : TreeBaseReceipe
    {
        /// <summary>
        /// Selects both the condition method in CheckReceipeConditions and the events in
        /// assigneEvents. It must not change between assigneEvents and unAssigneEvents, because
        /// unAssigneEvents removes handlers through the same switch.
        /// </summary>
        [SerializeField] GreenhouseRequirementType requirementType;
        /// <summary>
        /// When the list is non-empty, Init fills multiplePlantName instead of plantName. Only
        /// plantGrowedWitheredCondition reads the list; every other condition method looks at
        /// plantType alone.
        /// </summary>
        [Header("This only work in plant growed/withered condition")]
        [SerializeField] protected List<GreenhousePlantType> multiplePlantType = new List<GreenhousePlantType>();
        /// <summary>
        /// none means any plant, diffrent means count distinct plants, and any other value names
        /// one plant whose statistics key comes from GetPlantName.
        /// </summary>
        public GreenhousePlantType plantType;
        /// <summary>
        /// none means all devices; field, shelf, incubator and dome are mapped by Init to the
        /// device strings stored in the statistics records.
        /// </summary>
        public GreenhouseDeviceType deviceType;

        //acurrent plant name and device name
        string plantName = "";
        /// <summary>
        /// Rebuilt on every Init with one entry per multiplePlantType element, in the same order.
        /// </summary>
        List<string> multiplePlantName = new List<string>();
        /// <summary>
        /// Stays empty when deviceType is none or unmapped. The device-filtered branches are only
        /// reached when deviceType is not none, so the empty name is never compared there.
        /// </summary>
        string deviceName = "";

        /// <summary>
        /// Cached GlobalStatistics singleton, set in Init and fetched again lazily by
        /// CheckReceipeConditions if it is still null.
        /// </summary>
        Statistics.GlobalStatistics statistics;

        /// <summary>
        /// Minimum mutation level a seedsMutated record must reach to count; it is compared against
        /// the record's ulongValue cast to int.
        /// </summary>
        public int seedsMutatedLevel;

        public GreenhouseRequirementType RequirementType
        {
            get
            {
                return requirementType;
            }
        }

        /// <summary>
        /// Runs a full check before returning, so the value reflects current statistics. After
        /// completion the check returns early, and the last computed value comes back unchanged.
        /// </summary>
        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        /// <summary>
        /// Maps a plant enum to the string key used in the greenhouse statistics. Keys are compared
        /// with case-sensitive ==, so these spellings must match the recorded keys exactly. none,
        /// diffrent and any unlisted type give an empty string.
        /// </summary>
        private string GetPlantName(GreenhousePlantType type)
        {
            if(type == GreenhousePlantType.beetroot)
            {
                return "Beetroot";
            }
            else if(type == GreenhousePlantType.tomato)
            {
                return "Tomato";
            }
            else if(type == GreenhousePlantType.potato)
            {
                return "Potato";
            }
            else if(type == GreenhousePlantType.corn)
            {
                return "Corn";
            }
            else if(type == GreenhousePlantType.apple)
            {
                return "Apple";
            }
            else if(type == GreenhousePlantType.pepper)
            {
                return "Pepper";
            }
            else if(type == GreenhousePlantType.lettuce)
            {
                return "Lettuce";
            }
            else if(type == GreenhousePlantType.cabbage)
            {
                return "Cabbage";
            }
            else if(type == GreenhousePlantType.spruce)
            {
                return "Spruce";
            }
            else if(type == GreenhousePlantType.oxytree)
            {
                return "Oxytree";
            }
            else if(type == GreenhousePlantType.pumpkin)
            {
                return "Pumpkin";
            }
            else if(type == GreenhousePlantType.poplar)
            {
                return "Poplar";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Must run before any name-filtered check, since it resolves the enum choices to strings
        /// once and the checks then only compare strings.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // A fresh list, so calling Init again does not append duplicate names.
            multiplePlantName = new List<string>();
            if (multiplePlantType.Count > 0)
            {
                foreach(GreenhousePlantType type in multiplePlantType)
                {
                    multiplePlantName.Add(GetPlantName(type));
                }
            }
            else
            {
                // Only this branch sets the single-plant name; when multiplePlantType has entries,
                // plantName keeps whatever value it had before.
                plantName = GetPlantName(plantType);
            }
            
            if(deviceType == GreenhouseDeviceType.field)
            {
                deviceName = "field";
            }
            else if(deviceType == GreenhouseDeviceType.shelf)
            {
                deviceName = "shelf";
            }
            else if(deviceType == GreenhouseDeviceType.incubator)
            {
                deviceName = "incubator";
            }
            else if(deviceType == GreenhouseDeviceType.dome)
            {
                // The dome device is recorded under "domeField", not "dome".
                deviceName = "domeField";
            }

            // Caches the singleton so each check avoids the lookup.
            statistics = GlobalStatistics.Instance;
        }

        /// <summary>
        /// Returns true and latches isCompleted the first time the selected condition holds. Each
        /// case assigns the result to isCompleted inside the return, so later calls skip
        /// recomputation entirely.
        /// </summary>
        public override bool CheckReceipeConditions()
        {
            // Covers checks made before Init has set the field.
            if (statistics == null)
            {
                statistics = GlobalStatistics.Instance;
            }

            // Once complete, the recipe stays complete even if a live count, such as
            // plantsSeededNow, later drops.
            if (isCompleted)
            {
                return true;
            }

            switch (requirementType)
            {
                case GreenhouseRequirementType.plantGrowed:
                    // The grown and withered requirements share one method; only the dictionary
                    // passed in differs.
                    return isCompleted = plantGrowedWitheredCondition(statistics.greenhouseStatistics.plantGrowed);

                case GreenhouseRequirementType.plantWithered:
                    return isCompleted = plantGrowedWitheredCondition(statistics.greenhouseStatistics.plantWithered);

                case GreenhouseRequirementType.seedsMutated:
                    return isCompleted = seedsMutatedCondition();

                case GreenhouseRequirementType.plantsSeededNow:
                    return isCompleted = plantSeededNowCondition();

                case GreenhouseRequirementType.fruitsProcessed:
                    return isCompleted = fruitsProcessedCondition();

                case GreenhouseRequirementType.plantsSeededMaxAll:
                    return isCompleted = plantSeededMaxAllCondition();

                case GreenhouseRequirementType.fruitGathered:
                    return isCompleted = fruitsGatheredCondition();
                default:
                    // A requirement type with no case here never completes.
                    return false;
            }

        }

        #region Mazimum plantation rate in greenhouse
        /// <summary>
        /// Measures progress toward the maximum-seeded record; deviceType is not consulted.
        /// Example: with records Tomato 4 and Corn 6, plantType none gives 10 and plantType tomato
        /// gives 4.
        /// </summary>
        public bool plantSeededMaxAllCondition()
        {
            //diff plant but no devices
            if(plantType == GreenhousePlantType.diffrent)
            {
                // For diffrent the current value is set to the target, so this case reports met on
                // the first check.
                currentValue = taskRequirement;
                return currentValue >= taskRequirement;
            }
            //any plant all devices
            else if (plantType == GreenhousePlantType.none)
            {
                // Values are summed across every plant key.
                List<DictionaryListsUlong> results = statistics.greenhouseStatistics.maxPlantSeeded.GetAllValues();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    count += results[i].value;
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //chosen plant all devices
            else
            {
                // Single record lookup by the name resolved in Init.
                currentValue = statistics.greenhouseStatistics.maxPlantSeeded.GetRecordValue(plantName).value;
                return currentValue >= taskRequirement;
            }
        }
        #endregion

        #region calculate plant oecupancy rate in greenhouse
        /// <summary>
        /// Computes the net number of plants seeded, meaning the total seeded minus the total
        /// removed, narrowed by plant and/or device. Example: Tomato seeded 5 in field and 3 on
        /// shelf, with 2 removed from field. Tomato plus field gives 5 − 2 = 3, and tomato plus
        /// none gives 8 − 2 = 6.
        /// </summary>
        public bool plantSeededNowCondition()
        {
            //diff plant but no devices!!!!!!!!!!
            if (plantType == GreenhousePlantType.diffrent)
            {
                // As in plantSeededMaxAllCondition, diffrent sets the value to the target and
                // reports met at once.
                currentValue = taskRequirement;
                return currentValue >= taskRequirement;
            }
            //any plant all devices
            else if (plantType == GreenhousePlantType.none)
            {
                //all devices
                if (deviceType == GreenhouseDeviceType.none)
                {
                    // Each seeded or removed record carries its device in stringValue and a count
                    // in ulongValue.
                    List<DictionaryListsStringUlongPair> seededPlants = statistics.greenhouseStatistics.plantSeeded.GetAllValues();
                    List<DictionaryListsStringUlongPair> removedPlants = statistics.greenhouseStatistics.plantRemoved.GetAllValues();
                    ulong added = 0;
                    for (int i = 0; i < seededPlants.Count; i++)
                    {
                        added += seededPlants[i].ulongValue;
                    }
                    ulong removed = 0;
                    for (int i = 0; i < removedPlants.Count; i++)
                    {
                        removed += removedPlants[i].ulongValue;
                    }
                    // Removals use the same filter as seedings, so both totals cover the same set
                    // of records.
                    currentValue = added - removed;
                    return currentValue >= taskRequirement;
                }
                //all plants but one device
                else
                {
                    List<DictionaryListsStringUlongPair> seededPlants = statistics.greenhouseStatistics.plantSeeded.GetAllValues();
                    List<DictionaryListsStringUlongPair> removedPlants = statistics.greenhouseStatistics.plantRemoved.GetAllValues();
                    ulong added = 0;
                    for(int i = 0; i < seededPlants.Count; i++)
                    {
                        // Only the device is filtered here; records for any plant key pass.
                        if(seededPlants[i].stringValue == deviceName)
                        {
                            added += seededPlants[i].ulongValue;
                        }
                    }
                    ulong removed = 0;
                    for (int i = 0; i < removedPlants.Count; i++)
                    {
                        if (removedPlants[i].stringValue == deviceName)
                        {
                            removed += removedPlants[i].ulongValue;
                        }
                    }
                    currentValue = added - removed;
                    return currentValue >= taskRequirement;
                }
            }
            //one plant conditions
            else
            {
                //in all devices
                if (deviceType == GreenhouseDeviceType.none)
                {
                    List<DictionaryListsStringUlongPair> seededPlants = statistics.greenhouseStatistics.plantSeeded.GetAllValues();
                    List<DictionaryListsStringUlongPair> removedPlants = statistics.greenhouseStatistics.plantRemoved.GetAllValues();
                    // Keys are read separately and indexed alongside the values. This relies on
                    // GetAllKeys and GetAllValues returning lists of the same length and order.
                    List<string> seedKeys = statistics.greenhouseStatistics.plantSeeded.GetAllKeys();
                    List<string> removedkeys = statistics.greenhouseStatistics.plantRemoved.GetAllKeys();
                    ulong added = 0;
                    for (int i = 0; i < seededPlants.Count; i++)
                    {
                        if (seedKeys[i] == plantName)
                        {
                            added += seededPlants[i].ulongValue;
                        }
                    }
                    ulong removed = 0;
                    for (int i = 0; i < removedPlants.Count; i++)
                    {
                        if (removedkeys[i] == plantName)
                        {
                            removed += removedPlants[i].ulongValue;
                        }
                    }
                    currentValue = added - removed;
                    return currentValue >= taskRequirement;
                }
                //one plant one device
                else
                {
                    List<DictionaryListsStringUlongPair> seededPlants = statistics.greenhouseStatistics.plantSeeded.GetAllValues();
                    List<DictionaryListsStringUlongPair> removedPlants = statistics.greenhouseStatistics.plantRemoved.GetAllValues();
                    List<string> seedKeys = statistics.greenhouseStatistics.plantSeeded.GetAllKeys();
                    List<string> removedkeys = statistics.greenhouseStatistics.plantRemoved.GetAllKeys();
                    ulong added = 0;
                    for (int i = 0; i < seededPlants.Count; i++)
                    {
                        // A record counts only if both its plant key and its device match.
                        if (seedKeys[i] == plantName && seededPlants[i].stringValue == deviceName)
                        {
                            added += seededPlants[i].ulongValue;
                        }
                    }
                    ulong removed = 0;
                    for (int i = 0; i < removedPlants.Count; i++)
                    {
                        if (removedkeys[i] == plantName && removedPlants[i].stringValue == deviceName)
                        {
                            removed += removedPlants[i].ulongValue;
                        }
                    }
                    currentValue = added - removed;
                    return currentValue >= taskRequirement;
                }
            }
        }
        #endregion

        #region seedsMutated in greenhouse
        /// <summary>
        /// Counts mutation progress, where each record holds a level in ulongValue and a count in
        /// ulongCountValue. Example: records Tomato (level 2, count 3), Tomato (level 1, count 5)
        /// and Corn (level 3, count 1), with seedsMutatedLevel 2. none gives 3 + 1 = 4, tomato
        /// gives 3, and diffrent gives 2 distinct plants.
        /// </summary>
        public bool seedsMutatedCondition()
        {
            //if player planted more than one plant. need to add each mutation
            if(plantType == GreenhousePlantType.diffrent)
            {
                List<DictionaryListsUlongUlongPair> results = statistics.greenhouseStatistics.seedsMutated.GetAllValues();
                List<string> keys = statistics.greenhouseStatistics.seedsMutated.GetAllKeys();
                // Collects distinct plant keys that have at least one record at or above the
                // required level. A plant with several qualifying records is counted once.
                List<string> keysAlredyAdded = new List<string>();
                for (int i = 0; i < keys.Count; i++)
                {
                    if(!keysAlredyAdded.Contains(keys[i]) && (int)results[i].ulongValue >= seedsMutatedLevel)
                    {
                        keysAlredyAdded.Add(keys[i]);
                    }
                }
                // Progress here is the number of distinct plants, not the sum of counts.
                currentValue = keysAlredyAdded.Count;
                return currentValue >= taskRequirement;
            }
            //any plant
            else if(plantType == GreenhousePlantType.none)
            {
                List<DictionaryListsUlongUlongPair> results = statistics.greenhouseStatistics.seedsMutated.GetAllValues();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    if((int)results[i].ulongValue >= seedsMutatedLevel)
                    {
                        // Sums the counts of qualifying records, not their levels.
                        count += results[i].ulongCountValue;
                    }
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //chosen plant
            else
            {
                List<DictionaryListsUlongUlongPair> results = statistics.greenhouseStatistics.seedsMutated.GetAllValues();
                List<string> keys = statistics.greenhouseStatistics.seedsMutated.GetAllKeys();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    if((int)results[i].ulongValue >= seedsMutatedLevel && keys[i] == plantName)
                    {
                        count += results[i].ulongCountValue;
                    }
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
        }
        #endregion

        #region plant growed or withered in greenhouse
        /// <summary>
        /// Shared by the grown and withered requirements. The dictionary maps a plant name to
        /// records whose stringValue is the device and whose ulongValue is a count. Every branch
        /// accepts a record when deviceType is none or its device matches. Example: Tomato records
        /// (field 3) and (shelf 2) give 2 for deviceType shelf and 5 for none.
        /// </summary>
        public bool plantGrowedWitheredCondition(DictionaryLists<DictionaryListsStringUlongPair> dictonary)
        {
            //several chosen plants
            if (multiplePlantType.Count > 0)
            {
                ulong count = 0;
                // Names come straight from multiplePlantType, so a plant listed twice is counted
                // twice.
                foreach (string name in multiplePlantName)
                {
                    List<DictionaryListsStringUlongPair> records = dictonary.GetRecordsValue(name);
                    for (int i = 0; i < records.Count; i++)
                    {
                        if (deviceType == GreenhouseDeviceType.none || records[i].stringValue == deviceName)
                        {
                            count += records[i].ulongValue;
                        }
                    }
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //diff plant
            else if (plantType == GreenhousePlantType.diffrent)
            {
                // Keys and values are indexed in parallel and must line up one to one.
                List<string> keys = dictonary.GetAllKeys();
                List<DictionaryListsStringUlongPair> results = dictonary.GetAllValues();
                List<string> keysAlredyAdded = new List<string>();
                for (int i = 0; i < keys.Count; i++)
                {
                    // A plant key counts once, as soon as any of its records passes the device
                    // filter, whatever that record's count.
                    if ((deviceType == GreenhouseDeviceType.none || results[i].stringValue == deviceName) && !keysAlredyAdded.Contains(keys[i]))
                    {
                        keysAlredyAdded.Add(keys[i]);
                    }
                }
                currentValue = keysAlredyAdded.Count;
                return currentValue >= taskRequirement;
            }
            //any plant
            else if (plantType == GreenhousePlantType.none)
            {
                List<DictionaryListsStringUlongPair> results = dictonary.GetAllValues();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    if (deviceType == GreenhouseDeviceType.none || results[i].stringValue == deviceName)
                    {
                        count += results[i].ulongValue;
                    }
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //chosen plant
            else
            {
                // Only the chosen plant's records are fetched, then filtered by device.
                List<DictionaryListsStringUlongPair> results = dictonary.GetRecordsValue(plantName);
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    if (deviceType == GreenhouseDeviceType.none || results[i].stringValue == deviceName)
                    {
                        count += results[i].ulongValue;
                    }
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
        }
        #endregion

        #region fruits processed in greenhouse
        /// <summary>
        /// Reads processed-fruit totals, which hold a single value per plant key, so device plays
        /// no part here.
        /// </summary>
        public bool fruitsProcessedCondition()
        {
            //diff plant
            if(plantType == GreenhousePlantType.diffrent)
            {
                List<DictionaryListsUlong> results = statistics.greenhouseStatistics.processedFruits.GetAllValues();
                List<string> keys = statistics.greenhouseStatistics.processedFruits.GetAllKeys();
                List<string> keysAlredyAdded = new List<string>();
                // Every key present counts as one distinct plant, regardless of its value.
                for (int i = 0; i < keys.Count; i++)
                {
                    if (!keysAlredyAdded.Contains(keys[i]))
                    {
                        keysAlredyAdded.Add(keys[i]);
                    }
                }
                currentValue = keysAlredyAdded.Count;
                return currentValue >= taskRequirement;
            }
            //any plant
            else if (plantType == GreenhousePlantType.none)
            {
                // Sums every plant's processed total.
                List<DictionaryListsUlong> results = statistics.greenhouseStatistics.processedFruits.GetAllValues();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    count += results[i].value;
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //chosen plant
            else
            {
                //tomato = tomato sauce
                currentValue = statistics.greenhouseStatistics.processedFruits.GetRecordValue(plantName).value;
                return currentValue >= taskRequirement;
            }
        }
        #endregion

        #region fruits gathered in greenhouse
        /// <summary>
        /// Same structure as fruitsProcessedCondition, but reading the gathered-fruit totals.
        /// </summary>
        public bool fruitsGatheredCondition()
        {
            //diff plant
            if (plantType == GreenhousePlantType.diffrent)
            {
                List<DictionaryListsUlong> results = statistics.greenhouseStatistics.fruitGathered.GetAllValues();
                List<string> keys = statistics.greenhouseStatistics.fruitGathered.GetAllKeys();
                List<string> keysAlredyAdded = new List<string>();
                // Every gathered key counts as one distinct plant, regardless of its value.
                for (int i = 0; i < keys.Count; i++)
                {
                    if (!keysAlredyAdded.Contains(keys[i]))
                    {
                        keysAlredyAdded.Add(keys[i]);
                    }
                }
                currentValue = keysAlredyAdded.Count;
                return currentValue >= taskRequirement;
            }
            //any plant
            else if (plantType == GreenhousePlantType.none)
            {
                // Sums every plant's gathered total.
                List<DictionaryListsUlong> results = statistics.greenhouseStatistics.fruitGathered.GetAllValues();
                ulong count = 0;
                for (int i = 0; i < results.Count; i++)
                {
                    count += results[i].value;
                }
                currentValue = count;
                return currentValue >= taskRequirement;
            }
            //chosen plant
            else
            {
                // The single-plant total, looked up by the name resolved in Init.
                currentValue = statistics.greenhouseStatistics.fruitGathered.GetRecordValue(plantName).value;
                return currentValue >= taskRequirement;
            }
        }
        #endregion

        #region event assigning
        /// <summary>
        /// Stores the technology to notify, then subscribes to the events that can change the
        /// selected statistic. C# picks the matching invokeEvent overload for each event by its
        /// delegate signature.
        /// </summary>
        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            //use action with (recipe, value) if There is no a need to send value to this recipe
            switch (requirementType)
            {
                case GreenhouseRequirementType.plantGrowed:
                    GameEvents.Instance.OnPlantGrowed += invokeEvent;
                    break;

                case GreenhouseRequirementType.plantWithered:
                    GameEvents.Instance.OnPlantWithered += invokeEvent;
                    break;

                case GreenhouseRequirementType.seedsMutated:
                    GameEvents.Instance.OnSeedsMutated += invokeEvent;
                    break;

                case GreenhouseRequirementType.plantsSeededNow:
                    // Both seeding and removal change the net count, so both events are watched.
                    GameEvents.Instance.OnPlantSeeded += invokeEvent;
                    GameEvents.Instance.OnPlantRemoved += invokeEvent;
                    break;

                case GreenhouseRequirementType.fruitsProcessed:
                    GameEvents.Instance.OnProcessedFruit += invokeEvent;
                    break;

                case GreenhouseRequirementType.plantsSeededMaxAll:
                    // Only seeding can raise the maximum, so removals are not watched here.
                    GameEvents.Instance.OnPlantSeeded += invokeEvent;
                    break;

                case GreenhouseRequirementType.fruitGathered:
                    GameEvents.Instance.OnFruitGathered += invokeEvent;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors assigneEvents case by case; unsubscribing with the same method group detaches
        /// the same overload that was added.
        /// </summary>
        public override void unAssigneEvents()
        {
            switch (requirementType)
            {
                case GreenhouseRequirementType.plantGrowed:
                    GameEvents.Instance.OnPlantGrowed -= invokeEvent;
                    break;

                case GreenhouseRequirementType.plantWithered:
                    GameEvents.Instance.OnPlantWithered -= invokeEvent;
                    break;

                case GreenhouseRequirementType.seedsMutated:
                    GameEvents.Instance.OnSeedsMutated -= invokeEvent;
                    break;

                case GreenhouseRequirementType.plantsSeededNow:
                    GameEvents.Instance.OnPlantSeeded -= invokeEvent;
                    GameEvents.Instance.OnPlantRemoved -= invokeEvent;
                    break;

                case GreenhouseRequirementType.fruitsProcessed:
                    GameEvents.Instance.OnProcessedFruit -= invokeEvent;
                    break;

                case GreenhouseRequirementType.plantsSeededMaxAll:
                    GameEvents.Instance.OnPlantSeeded -= invokeEvent;
                    break;

                case GreenhouseRequirementType.fruitGathered:
                    GameEvents.Instance.OnFruitGathered -= invokeEvent;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// All three overloads ignore their arguments and only ask techToEvents, stored by
        /// assigneEvents, to recheck this recipe. Because of that, assigneEvents must run before
        /// any of these events fire.
        /// </summary>
        public void invokeEvent(string a, string b)
        {
            techToEvents.checkRecipe(this);
        }

        /// <summary>
        /// Overload for events that pass a string, a float and an int.
        /// </summary>
        public void invokeEvent(string a, float b, int c)
        {
            techToEvents.checkRecipe(this);
        }

        /// <summary>
        /// Overload for events that pass a string and a ulong.
        /// </summary>
        public void invokeEvent(string a, ulong b)
        {
            techToEvents.checkRecipe(this);
        }
        #endregion
    }

}
