/*
 * Records hourly snapshots of game statistics and saves them as one list through ES2. Start
 * registers the component with GameControllerSecond and subscribes to DataManager's start, save
 * and load events. Init runs on the start-button event, hooks MainTimeControler's hour events to
 * Refresh and, unless a save is being loaded, takes a first snapshot. Each snapshot is a
 * LocalStatisticsES2 filled from GlobalStatistics singleton counters. The Get…Data methods turn
 * the stored list into dictionaries keyed by snapshot position, one category per method. OnDestroy
 * undoes the registration and every subscription.
 */
using System.Collections.Generic;
using UnityEngine;



namespace Statistics
{
    /// <summary>
    /// Holds the ordered list of snapshots; position in storedData is the time axis the getters
    /// expose, so entries must only be appended (AddCurrentData) or replaced as a whole (Load).
    /// </summary>
    public class LocalStatistics : MonoBehaviour
    {
        //start time when game start
        private float startTime;

        //list of data from game to store in ES2 format
        private List<LocalStatisticsES2> storedData = new List<LocalStatisticsES2>();

        /// <summary>
        /// Only wires up handlers here; no data is gathered until DataManager raises its
        /// start-button event, so a scene without that event produces no snapshots.
        /// </summary>
        public void Start()
        {
            // Lets other code reach this component through
            // GameControllerSecond.Instance.localStats; OnDestroy sets it back to null, so readers
            // must handle a missing instance after teardown.
            UltimateSurvivalMod.GameControllerSecond.Instance.localStats = this;

            // Init, Save and Load are driven entirely by DataManager; their timing relative to
            // each other depends on when those events fire.
            DataManager.OnStartButtonClick += Init;
            DataManager.OnSaveData += Save;
            DataManager.OnLoadData += Load;
        }   // Start()

        // initialize all values and needed components
        private void Init()
        {
            // In the intro no hour handlers are attached and no snapshot is taken, so every getter
            // then returns an empty dictionary.
            if (UltimateSurvivalMod.GameControllerSecond.Instance.checkIsIntro()) return;
            // Both the regular hour tick and a forced hour append a snapshot, so a forced hour
            // adds an extra entry rather than replacing the current one.
            MainTimeControler.HourUpdateEvent += Refresh;
            // Each Init call adds one more subscription to each event; OnDestroy removes one of
            // each.
            MainTimeControler.forceHourEvent += Refresh;

            //initalize variables
            startTime = UltimateSurvivalMod.GameControllerSecond.unistorm.Hour;
            

            //add current values
            if (!DataManager.isLoadData) //if there is no data loaded (DataManager ensures that game will not save data if not in game mode)
            {
                // Skipped when DataManager.isLoadData is set, so starting from a save adds no
                // snapshot at this point and the list comes from Load instead.
                AddCurrentData();
            }
        }   // Init()

        #region get all stored values in Dictionary
        //get time data
        public Dictionary<int, List<float>> GetTimeData()
        {
            // Builds a fresh four-element list per snapshot in the order hour, day, month, year,
            // converted to float; for example two stored snapshots give keys 0 and 1. An empty
            // storedData yields an empty dictionary.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, new List<float>() { storedData[i].hour, storedData[i].day, storedData[i].month, storedData[i].year });
            }
            return temp;
        }   // GetTimeData()

        //get car use data
        public Dictionary<int, List<float>> GetCarData()
        {
            // Returns the same List instances held by the snapshots, not copies, so editing a
            // returned list changes stored (and later saved) data. Index 0 is Rover distance,
            // index 1 is Quad distance.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].car);
            }
            return temp;
        }   // GetCarData()

        //get workbences data
        public Dictionary<int, List<float>> GetWorkbenchData()
        {
            // Values are the stored lists themselves: index 0 is the summed boards-repaired
            // counter, index 1 the summed parts-repaired counter.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].workbench);
            }
            return temp;
        }   // GetWorkbenchData

        //get building data
        public Dictionary<int, List<float>> GetBuildingsData()
        {
            // Each value holds four sums in the order finished, destroyed, built inside, and
            // buildings supplied with electricity or substances.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].buildings);
            }
            return temp;
        }   // GetBuildingsData()

        //get current resources data
        public Dictionary<int, List<float>> GetCurrentResourcesData()
        {
            // Each value lists current counts for None, Iron, Uranium, Aluminium and Calcium, in
            // that order.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].currentResources);
            }
            return temp;
        }   // GetCurrentResourcesData()

        //get total resources data
        public Dictionary<int, List<float>> GetTotalResourcesData()
        {
            // Same five-resource order as GetCurrentResourcesData, but read from the running total
            // counters.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].totalResources);
            }
            return temp;
        }   // GetTotalResourcesData()

        //get electricity data
        public Dictionary<int, List<float>> GetElectricityData()
        {
            // Each value holds production for whichever half of the day was current at capture,
            // max storage, usage minus vehicle charging, and vehicle charging.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].electricity);
            }
            return temp;
        }   // GetElectricityData()

        //get water data
        public Dictionary<int, List<float>> GetWaterData()
        {
            // Each value holds water production for the half of day at capture, max storage and
            // usage; there is no vehicle entry.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].water);
            }
            return temp;
        }   // GetWaterData()

        //get oxygen data
        public Dictionary<int, List<float>> GetOxygenData()
        {
            // Same three-element layout as water, for oxygen.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].oxygen);
            }
            return temp;
        }   // GetOxygenData()

        //get metan data
        public Dictionary<int, List<float>> GetMetanData()
        {
            // Same three-element layout as water, for the substance keyed "Met".
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].metan);
            }
            return temp;
        }   // GetMetanData()

        //get total produced substance data
        public Dictionary<int, List<float>> GetTotalSubstancesData()
        {
            // Order here is water, power, oxygen, "Met", which differs from how the per-substance
            // getters are grouped.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].totalPoducedSubstances);
            }
            return temp;
        }   // GetTotalSubstancesData()

        //get green house data
        public Dictionary<int, List<float>> GetPlantsData()
        {
            // Each value holds sums for plants grown, withered, seeds mutated, fruit gathered and
            // fruit processed, in that order.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].plants);
            }
            return temp;
        }   // GetPlantsData()

        //get printed items
        public Dictionary<int, List<float>> GetPrintData()
        {
            // Each value is a one-element list with the summed printed-items counter.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].printing);
            }
            return temp;
        }   // GetPrintData()


        //get destruction data
        public Dictionary<int, List<float>> GetDestructionData()
        {
            // Index 0 sums destroyed resource sources, index 1 sums mined rocks.
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].destruction);
            }
            return temp;
        }   // GetDestructionData()

        /// <summary>
        /// Index 0 is the summed stay counter divided by 60; index 1 is the snapshot count before
        /// this entry minus index 0. For example, with 5 earlier snapshots and a counter of 180,
        /// the entry is 3 and 2.
        /// </summary>
        public Dictionary<int, List<float>> GetPlayerStayTimeData()
        {
            Dictionary<int, List<float>> temp = new Dictionary<int, List<float>>();
            for (int i = 0; i < storedData.Count; i++)
            {
                temp.Add(i, storedData[i].playerStayTime);
            }
            return temp;
        }   // GetPlayerStayTimeData()
        #endregion

        #region refresh events
        /// <summary>
        /// Parameterless handler so it fits MainTimeControler's hour events; each call appends
        /// exactly one snapshot.
        /// </summary>
        private void Refresh()
        {
            AddCurrentData();
        }   // Refresh()
        #endregion

        #region data gathering and collecting
        //add current data
        private void AddCurrentData()
        {
            #region get all variables
            //get basic time values
            int currentHour = UltimateSurvivalMod.GameControllerSecond.unistorm.Hour;
            // Read separately from the constructor call, which takes day before month; the
            // arguments below are passed in that order.
            int currentMonth = UltimateSurvivalMod.GameControllerSecond.unistorm.Month;
            int currentDay = UltimateSurvivalMod.GameControllerSecond.unistorm.Day;
            int currentYear = UltimateSurvivalMod.GameControllerSecond.unistorm.Year;

            //get vehicle data
            //--value (size) at 0 = Rover
            //--value (size) at 1 = Quad
            List<float> tempCar = new List<float>() {
                UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.vehicleStatistics.vehicleDistanceTraveled.GetRecordValue(VehicleType.Rover.ToString()).value,
                UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.vehicleStatistics.vehicleDistanceTraveled.GetRecordValue(VehicleType.Quad.ToString()).value};

            //get workbench data
            //--value (size) at 0 = Assembler
            //--value (size) at 1 = Recycler
            List<float> tempWorkbench = new List<float>() { CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.tableStatistics.boardsRepaired),
                                                         CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.tableStatistics.partsRepaired)};

            //get building data 
            //--value (size) at 0 = Finished
            //--value (size) at 1 = Destructed;
            //--value (size) at 2 = Built
            //--value (size) at 3 - Supplied
            List<float> tempBuildings = new List<float>() { CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.buildingsStatistics.buildingsFinishedBuilding),
                                                            CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.buildingsStatistics.buildingsDestroyed),
                                                            CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.buildingsStatistics.buildedInside),
                                                            CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.buildingElecSubsSupplied)};

            //get resoures data
            //--value (size) at 0 = None (no resource)
            //--value (size) at 1 = Iron
            //--value (size) at 2 = Uranium
            //--value (size) at 3 = Aluminium
            //--value (size) at 4 = Calcium
            List<float> tempCurrentResources = new List<float>() { UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(RockResources.None.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(RockResources.Iron.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(RockResources.Uranium.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(RockResources.Aluminium.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(RockResources.Calcium.ToString()).value};
            //get total resources
            List<float> tempTotalResources = new List<float>() { UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.totalResourcesCount.GetRecordValue(RockResources.None.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.totalResourcesCount.GetRecordValue(RockResources.Iron.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.totalResourcesCount.GetRecordValue(RockResources.Uranium.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.totalResourcesCount.GetRecordValue(RockResources.Aluminium.ToString()).value,
                                                                                          UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.totalResourcesCount.GetRecordValue(RockResources.Calcium.ToString()).value};

            //get substance data
            //--value (size) at index 0 = Pow
            //--value (size) at index 1= Max power stored
            //--value (size) at 2 = Usage (other Usage)
            //--value (size) at 3 = Usage (vehicle)
            float VehicleChargedPower = (UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.vehicleStatistics.powerCharged.GetRecordValue(VehicleType.Quad.ToString()).value) +
                                        (UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.vehicleStatistics.powerCharged.GetRecordValue(VehicleType.Rover.ToString()).value);
            // Index 2 subtracts vehicle charging from total usage so it is not counted twice. For
            // example, usage 50 with Rover 10 and Quad 5 charged stores 35 at index 2 and 15 at
            // index 3.
            List<float> tempElectricity = new List<float>() { ReturnCorrectDailyProductionValue("Pow"),
                                                              UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.maxMagazine.GetRecordValue("Pow").value,
                                                              ReturnCorrectDailyUsageValue("Pow") - VehicleChargedPower,
                                                              VehicleChargedPower};
            // Water, oxygen and "Met" use a three-element layout with no vehicle entry, so index 3
            // exists only in electricity lists.
            List<float> tempWater = new List<float>() { ReturnCorrectDailyProductionValue("Wat"),
                                                        UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.maxMagazine.GetRecordValue("Wat").value,
                                                        ReturnCorrectDailyUsageValue("Wat")};
            // Production and usage come from the day or night record depending on the time when
            // this snapshot runs.
            List<float> tempOxygen = new List<float>() { ReturnCorrectDailyProductionValue("Oxy"),
                                                         UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.maxMagazine.GetRecordValue("Oxy").value,
                                                         ReturnCorrectDailyUsageValue("Oxy")};
            // Keys are the short substance strings also used by the helpers below; a different key
            // reads a different record.
            List<float> tempMetan = new List<float> { ReturnCorrectDailyProductionValue("Met"),
                                                      UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.maxMagazine.GetRecordValue("Met").value,
                                                      ReturnCorrectDailyUsageValue("Met")};
            // Cumulative produced amounts, unlike the production values above, which depend on the
            // current half of the day.
            List<float> tempTotalSubstances = new List<float>() { UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.producedSubstance.GetRecordValue("Wat").value,
                                                                  UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.producedSubstance.GetRecordValue("Pow").value,
                                                                  UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.producedSubstance.GetRecordValue("Oxy").value,
                                                                  UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.producedSubstance.GetRecordValue("Met").value};

            //get green house data
            //--value (size) at index 0 = Plant growed
            //--value (size) at index 1 = Plant withered
            //--value (size) at index 2 = Seed mutatet
            //--value (size) at index 3 = Fruit gathered
            //--value (size) at index 4 = Fruit processed
            List<float> tempPlants = new List<float>() { CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.greenhouseStatistics.plantGrowed),
                                                         CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.greenhouseStatistics.plantWithered),
                                                         CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.greenhouseStatistics.seedsMutated),
                                                         CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.greenhouseStatistics.fruitGathered),
                                                         CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.greenhouseStatistics.processedFruits)};

            //get Printed items
            List<float> tempPrinting = new List<float>() { CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.itemsStatistics.printedItems)};

            //get destruction (floras and resources)
            List<float> tempDestruction = new List<float>() {
                CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.destroyedResourceSource),
                CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.mineRocks)};

                //get player stay time in base
                List<float> tempPlayerStay = new List<float>() {
                    (float)CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.buildingsStatistics.buildingPlayerStayTime)/60,
                    (storedData.Count - ((float)CollectValues(UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.buildingsStatistics.buildingPlayerStayTime)/60))};
            #endregion

            //store current data
            storedData.Add(new LocalStatisticsES2( currentHour, currentDay, currentMonth, currentYear,
                                            tempCar, tempWorkbench , tempBuildings, 
                                            tempCurrentResources, tempTotalResources,
                                            tempElectricity, tempWater, tempOxygen, tempMetan, tempTotalSubstances,
                                            tempPlants, tempPrinting,
                                            tempDestruction, tempPlayerStay));
        }   // AddCurrentData()

        /// <summary>
        /// Chooses the day or night production record from MainTimeControler.isDay() when called,
        /// so each snapshot reports only the half of the day it was taken in.
        /// </summary>
        private float ReturnCorrectDailyProductionValue(string substance)
        {
            if (MainTimeControler.isDay())
            {
                // Looks up the record by substance key and returns its float value.
                return UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.currentProductionDay.GetRecordValue(substance).value;
            }
            else
            {
                return UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.currentProductionNight.GetRecordValue(substance).value;
            }
        }

        /// <summary>
        /// Mirrors ReturnCorrectDailyProductionValue for usage, with the same day/night choice at
        /// call time.
        /// </summary>
        private float ReturnCorrectDailyUsageValue(string substance)
        {
            if (MainTimeControler.isDay())
            {
                return UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.currentSubsUsageDay.GetRecordValue(substance).value;
            }
            else
            {
                return UltimateSurvival.MonoSingleton<GlobalStatistics>.Instance.elecSubsStatistics.currentSubsUsageNight.GetRecordValue(substance).value;
            }
        }

        //collecting all values inside DictionaryList (Dictionary<string, ulong>)
        private ulong CollectValues(DictionaryLists<DictionaryListsUlong> dictionary)
        {
            // Sums the value of every key; an empty dictionary gives 0. The ulong result is later
            // widened to float, which can drop low digits for very large totals.
            ulong tempValue = 0;
            foreach (string key in dictionary.keys)
            {
                tempValue += dictionary.GetRecordValue(key).value;
            }
            return tempValue;
        }   // CollectValues(DictionaryLists<DictionaryListsUlong> dictionary)

        //collect all values inside DictionaryList (Dictionary<string, StrinUlon>)
        private ulong CollectValues(DictionaryLists<DictionaryListsStringUlongPair> dictionary)
        {
            // Same summation, reading ulongValue from each string-and-ulong pair record.
            ulong tempValue = 0;
            foreach (string key in dictionary.keys)
            {
                tempValue += dictionary.GetRecordValue(key).ulongValue;
            }
            return tempValue;
        }   // CollectValues(DictionaryLists<DictionaryListsStringUlongPair> dictionary)

        //collect all values inside DictionaryList (Dictionary<ulong, UlongPair>)
        private ulong CollectValues(DictionaryLists<DictionaryListsUlongUlongPair> dictionary)
        {
            // Same summation, reading ulongCountValue from each pair record.
            ulong tempValue = 0;
            foreach (string key in dictionary.keys)
            {
                tempValue += dictionary.GetRecordValue(key).ulongCountValue;
            }
            return tempValue;
        }   // CollectValues(DictionaryLists<DictionaryListsUlongUlongPair> dictionary)
        #endregion

        #region save adn load
        //save data in ES2 save format
        private void Save()
        {
            // Writes the entire snapshot list under one ES2 tag; nothing is saved incrementally.
            try
            {
                ES2.Save(storedData, "GameData?tag=LocalStats");
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed save does not stop the game
                // and the caller gets no signal.
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }   // Save()

        //load saved data
        private void Load()
        {
            try
            {
                // Replaces storedData wholesale; if loading throws, the assignment never happens
                // and the previous list stays in place.
                storedData = ES2.LoadList<LocalStatisticsES2>("GameData?tag=LocalStats");
            }
            catch (System.Exception ex)
            {
                // Load failures are only logged, so statistics continue from whatever list was
                // already held.
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }   // Load()
        #endregion

        /// <summary>
        /// Clears the GameControllerSecond reference and removes all six subscriptions so destroyed
        /// components are not called by static events.
        /// </summary>
        private void OnDestroy()
        {
            UltimateSurvivalMod.GameControllerSecond.Instance.localStats = null;
            // Removing a handler that was never added to a C# event does nothing, so this holds
            // even when Init returned early or never ran.
            MainTimeControler.HourUpdateEvent -= Refresh;
            MainTimeControler.forceHourEvent -= Refresh;
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadData -= Load;
            DataManager.OnStartButtonClick -= Init;
        }
    }   // class LocalStatistics
}   // namespace Statistics
