/*
 * Tracks an electricity-and-substance task whose measure is chosen by requirementType. The measure
 * is produced amount, daily maximum production or usage, maximum storage, or connections now or at
 * most for records under buildName. Init turns subtanceType into the short key the statistics
 * records use, and CheckReceipeConditions dispatches to the matching condition method. Each
 * condition stores its measured value in currentValue and compares it with taskRequirement.
 * assigneEvents subscribes only to the events that can change the chosen measure, and
 * unAssigneEvents must see the same requirementType to remove them.
 */
using Sirenix.OdinInspector;
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "ElecSubsTask", menuName = "TechTree/TechTreeTask/ElecSubsTask", order = 3)]
    public class TreeElecSubsRecipe : TreeBaseReceipe
    {
        /// <summary>
        /// Key for the connectedIN, disconnectedIN and maxConnectedIN lookups; it is hidden from
        /// the inspector and not assigned in this class.
        /// </summary>
        [HideInInspector]
        public string buildName = "";
        /// <summary>
        /// Record key for one substance, filled by Init. It stays empty for SubstanceType.All and
        /// for any type Init does not map.
        /// </summary>
        string substanceName = "";

        /// <summary>
        /// Selects both the condition that is evaluated and the events that are subscribed, so it
        /// must not change between assigneEvents and unAssigneEvents.
        /// </summary>
        [SerializeField] TechTreeEnums.ElecSubsRequirementType requirementType;
        /// <summary>
        /// Read-only view, so other code can see which measure this task uses.
        /// </summary>
        public TechTreeEnums.ElecSubsRequirementType RequirementType => requirementType;
        public SubstanceType subtanceType;//0 for all

        GlobalStatistics statistics;

        /// <summary>
        /// Runs the full check first so the returned progress is fresh; on a completed task it
        /// returns the value from the last measurement.
        /// </summary>
        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override void Init() {
            base.Init();
            // Maps the enum to the abbreviated keys the statistics use; each comparison tests a
            // different value, so at most one matches.
            if(subtanceType == SubstanceType.Power) {
                substanceName = "Pow";
            }
            if (subtanceType == SubstanceType.Methane) {
                substanceName = "Met";
            }
            if (subtanceType == SubstanceType.Oxygen) {
                substanceName = "Oxy";
            }
            if (subtanceType == SubstanceType.Water) {
                substanceName = "Wat";
            }
            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        public override bool CheckReceipeConditions() {
            // Fetches the singleton again when the cached reference is null, so a check made
            // before Init still has a source.
            if (statistics == null) {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            // Completion is sticky: later checks return true at once and leave currentValue at its
            // last measured value.
            if (isCompleted) {
                return true;
            }
            // Each case assigns the condition's result to isCompleted and returns it. A value
            // outside these cases returns false without touching isCompleted or currentValue.
            switch (requirementType) {
                case TechTreeEnums.ElecSubsRequirementType.connedtedINNow: return isCompleted = connectedINCondition();
                case TechTreeEnums.ElecSubsRequirementType.substanceProduced: return isCompleted = substanceProducedCondition();
                case TechTreeEnums.ElecSubsRequirementType.maxProduction: return isCompleted = substanceMaxProductionCondition();
                case TechTreeEnums.ElecSubsRequirementType.maxMagazine: return isCompleted = substanceMaxMagazanieCondition();
                case TechTreeEnums.ElecSubsRequirementType.connedtedINMax: return isCompleted = connectedINMaxCondition();
                case TechTreeEnums.ElecSubsRequirementType.maxUsage: return isCompleted = substanceMaxUsageCondition();
            }
            return false;
        }

        public bool substanceMaxMagazanieCondition() {
            // For All, the stored values of every substance are added up; for example, records of
            // 100 and 50 give 150, so a taskRequirement of 120 is met.
            if (subtanceType == SubstanceType.All) {//Check full substancePool
                var allValues = statistics.elecSubsStatistics.maxMagazine.GetAllValues();
                float total = 0;
                for (int i = 0; i < allValues.Count; i++) {
                    total += allValues[i].value;
                }
                currentValue = total;
                return currentValue >= taskRequirement;
            }
            // For a single substance, only its record is read, keyed by substanceName, so this
            // relies on Init having set the key.
            var value = statistics.elecSubsStatistics.maxMagazine.GetRecordValue(substanceName).value;
            currentValue = value;
            return currentValue >= taskRequirement;
        }

        /// <summary>
        /// Same pattern as the storage check, applied to maxProduction.
        /// </summary>
        public bool substanceMaxProductionCondition() {
            if (subtanceType == SubstanceType.All) {//Check full substancePool
                var allValues = statistics.elecSubsStatistics.maxProduction.GetAllValues();
                float total = 0;
                for (int i = 0; i < allValues.Count; i++) {
                    total += allValues[i].value;
                }
                currentValue = total;
                return currentValue >= taskRequirement;
            }
            var value = statistics.elecSubsStatistics.maxProduction.GetRecordValue(substanceName).value;
            currentValue = value;
            return currentValue >= taskRequirement;
        }

        /// <summary>
        /// Same pattern, applied to the maxSubsUsage statistic.
        /// </summary>
        public bool substanceMaxUsageCondition() {
            if (subtanceType == SubstanceType.All) {//Check full substancePool
                var allValues = statistics.elecSubsStatistics.maxSubsUsage.GetAllValues();
                float total = 0;
                for (int i = 0; i < allValues.Count; i++) {
                    total += allValues[i].value;
                }
                currentValue = total;
                return currentValue >= taskRequirement;
            }
            var value = statistics.elecSubsStatistics.maxSubsUsage.GetRecordValue(substanceName).value;
            currentValue = value;
            return currentValue >= taskRequirement;
        }

        /// <summary>
        /// Same pattern, applied to producedSubstance.
        /// </summary>
        public bool substanceProducedCondition() {
            if (subtanceType == SubstanceType.All) {//Check full substancePool
                var allValues = statistics.elecSubsStatistics.producedSubstance.GetAllValues();
                float total = 0;
                for (int i = 0; i < allValues.Count; i++) {
                    total += allValues[i].value;
                }
                currentValue = total;
                return currentValue >= taskRequirement;
            }
            var value = statistics.elecSubsStatistics.producedSubstance.GetRecordValue(substanceName).value;
            currentValue = value;
            return currentValue >= taskRequirement;
        }

        /// <summary>
        /// Counts connections minus disconnections recorded under buildName. For All, every record
        /// counts; for example, connections of 3 and 2 with one disconnection of 1 give 4.
        /// </summary>
        public bool connectedINCondition() {
            if (subtanceType == SubstanceType.All) {
                var connectedIn = statistics.elecSubsStatistics.connectedIN.GetRecordsValue(buildName);
                var disconnectedIn = statistics.elecSubsStatistics.disconnectedIN.GetRecordsValue(buildName);
                ulong connected = 0;
                for (int i = 0; i < connectedIn.Count; i++) {
                    connected += connectedIn[i].ulongValue;
                }
                ulong disconnected = 0;
                for (int i = 0; i < disconnectedIn.Count; i++) {
                    disconnected += disconnectedIn[i].ulongValue;
                }
                currentValue = connected - disconnected;
                return  currentValue >= taskRequirement;
            }
            var connectedRecords = statistics.elecSubsStatistics.connectedIN.GetRecordsValue(buildName);
            var disconnectedRecords = statistics.elecSubsStatistics.disconnectedIN.GetRecordsValue(buildName);
            ulong conn = 0;
            for (int i = 0; i < connectedRecords.Count; i++) {
                // For one substance, only records whose stringValue equals substanceName are
                // summed, on both sides, so other substances' connections are ignored.
                if (connectedRecords[i].stringValue == substanceName) {
                    conn += connectedRecords[i].ulongValue;
                }
            }
            ulong dis = 0;
            for (int i = 0; i < disconnectedRecords.Count; i++) {
                if (disconnectedRecords[i].stringValue == substanceName) {
                    dis += disconnectedRecords[i].ulongValue;
                }
            }
            currentValue = conn - dis;
            return currentValue >= taskRequirement;
        }

        /// <summary>
        /// Sums the maxConnectedIN records under buildName, filtered by substance unless
        /// subtanceType is All. Disconnections play no part here.
        /// </summary>
        public bool connectedINMaxCondition() {
            if (subtanceType == SubstanceType.All) {
                var maxConNameRecord = statistics.elecSubsStatistics.maxConnectedIN.GetRecordsValue(buildName);
                ulong sumMaxConn = 0;
                for (int i = 0; i < maxConNameRecord.Count; i++) {
                    sumMaxConn += maxConNameRecord[i].ulongValue;
                }
                currentValue = sumMaxConn;
                return currentValue >= taskRequirement;
            }
            var maxConNameRecords = statistics.elecSubsStatistics.maxConnectedIN.GetRecordsValue(buildName);
            ulong maxCon = 0;
            for (int i = 0; i < maxConNameRecords.Count; i++) {
                if (maxConNameRecords[i].stringValue == substanceName) {
                    maxCon += maxConNameRecords[i].ulongValue;
                }
            }
            currentValue = maxCon;
            return currentValue >= taskRequirement;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            // connedtedINNow listens to both connect and disconnect events because its value can
            // fall as well as rise; connedtedINMax needs only connections.
            switch (requirementType) {
                case TechTreeEnums.ElecSubsRequirementType.connedtedINNow: MonoSingleton<GameEvents>.Instance.OnConnectedIN += invokeEvent; MonoSingleton<GameEvents>.Instance.OnDisconnectedIN += invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.substanceProduced: MonoSingleton<GameEvents>.Instance.OnSubstanceProduced+= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxProduction: MonoSingleton<GameEvents>.Instance.OnChangedMaxSubstanceProducedDay += invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxMagazine: MonoSingleton<GameEvents>.Instance.OnSubstanceMagazineChanged += invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.connedtedINMax: MonoSingleton<GameEvents>.Instance.OnConnectedIN += invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxUsage: MonoSingleton<GameEvents>.Instance.OnChangedMaxSubstanceUsageDay += invokeEvent; break;
            }
        }
        /// <summary>
        /// These adapter overloads drop the event arguments and forward to the parameterless
        /// invokeEvent, which lets one method subscribe to events with different signatures.
        /// </summary>
        private void invokeEvent(BuildingPiece a, SubstanceType b) {
            invokeEvent();
        }
        private void invokeEvent(SubstanceType a, float b) {
            invokeEvent();
        }
        /// <summary>
        /// Mirrors assigneEvents case by case. Removing a delegate that was never added changes
        /// nothing, so a requirementType changed after subscribing would leave the original
        /// subscriptions in place.
        /// </summary>
        public override void unAssigneEvents() {
            switch (requirementType) {
                case TechTreeEnums.ElecSubsRequirementType.connedtedINNow: MonoSingleton<GameEvents>.Instance.OnConnectedIN -= invokeEvent; MonoSingleton<GameEvents>.Instance.OnDisconnectedIN -= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.substanceProduced: MonoSingleton<GameEvents>.Instance.OnSubstanceProduced -= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxProduction: MonoSingleton<GameEvents>.Instance.OnChangedMaxSubstanceProducedDay -= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxMagazine: MonoSingleton<GameEvents>.Instance.OnSubstanceMagazineChanged -= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.connedtedINMax: MonoSingleton<GameEvents>.Instance.OnConnectedIN -= invokeEvent; break;
                case TechTreeEnums.ElecSubsRequirementType.maxUsage: MonoSingleton<GameEvents>.Instance.OnChangedMaxSubstanceUsageDay -= invokeEvent; break;
            }
        }
    }
}
