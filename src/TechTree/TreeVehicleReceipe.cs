/*
 * Technology task that is met when a vehicle statistic for one vehicle type reaches the task
 * requirement. assigneEvents stores the technology and subscribes to the GameEvents vehicle event
 * that matches the requirement type; each event asks that technology to recheck this task.
 * CheckReceipeConditions reads the matching GlobalStatistics record for the target vehicle into
 * currentValue and latches isCompleted once the requirement is met. unAssigneEvents removes the
 * same subscription.
 */
using Evlemex.OccupyMars.TechTree;
using Statistics;
using UltimateSurvival;
using UnityEngine;

namespace TechTree
{
    [CreateAssetMenu(fileName = "VehicleTask", menuName = "TechTree/TechTreeTask/VehicleTask", order = 1)]
    public class TreeVehicleReceipe : TreeBaseReceipe
    {
        [SerializeField]
        private TechTreeEnums.VehicleRequirementType requirementType;

        [SerializeField]
        private VehicleType targetVehicle;

        public TechTreeEnums.VehicleRequirementType RequirementType => requirementType;
        public VehicleType TargetVegicle => targetVehicle;

        /// <summary>
        /// Cached in Init; CheckReceipeConditions fetches it again if Init has not run yet.
        /// </summary>
        private GlobalStatistics statistics;

        public override void Init()
        {
            base.Init();

            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        /// <summary>
        /// Runs a fresh check first. After completion the check returns early, so the value stays
        /// at whatever was read when the task completed.
        /// </summary>
        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();

            return currentValue;
        }

        public override bool CheckReceipeConditions()
        {
            if (statistics == null)
            {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }

            // Once completed, the task stays completed and the statistics are no longer read.
            if (isCompleted == true)
                return true;

            // A requirement type not listed here returns false and leaves currentValue unchanged.
            switch (requirementType)
            {
                case TechTreeEnums.VehicleRequirementType.DestroyedCount:
                    // The assignment inside the return latches completion; e.g. with a requirement
                    // of 3 and 3 vehicles destroyed, isCompleted becomes true.
                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.vehicleDestroyedCount);

                case TechTreeEnums.VehicleRequirementType.DistanceTraveled:
                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.vehicleDistanceTraveled);

                case TechTreeEnums.VehicleRequirementType.Enter:
                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.vehicleEnterCount);

                case TechTreeEnums.VehicleRequirementType.FellOff:
                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.vehicleFellOffCount);

                case TechTreeEnums.VehicleRequirementType.RechargeSesion:
                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.vehicleRechargeSesion);
                case TechTreeEnums.VehicleRequirementType.GetPower:

                    return isCompleted = CheckRequirement(statistics.vehicleStatistics.powerCharged);
            }

            return false;
        }
        /// <summary>
        /// Records are keyed by the enum name of the target vehicle; e.g. a requirement of 500 with
        /// 420 recorded sets currentValue to 420 and returns false.
        /// </summary>
        public bool CheckRequirement(DictionaryLists<DictionaryListsUlong> dict)
        {
            currentValue = dict.GetRecordValue(targetVehicle.ToString()).value;
            return currentValue >= taskRequirement || isCompleted == true;
        }
        /// <summary>
        /// Float counterpart, used for statistics stored as floats, such as distance and power.
        /// </summary>
        public bool CheckRequirement(DictionaryLists<DictionaryListsFloat> dict)
        {

            currentValue = dict.GetRecordValue(targetVehicle.ToString()).value;
            return currentValue >= taskRequirement || isCompleted == true;
        }
        /// <summary>
        /// Only the one event chosen by requirementType is subscribed. The compiler binds whichever
        /// invokeEvent overload matches each event's signature.
        /// </summary>
        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;
            switch (requirementType)
            {
                case TechTreeEnums.VehicleRequirementType.DestroyedCount:
                    MonoSingleton<GameEvents>.Instance.OnVehicleDestroyed += invokeEvent;
                    break;

                case TechTreeEnums.VehicleRequirementType.DistanceTraveled:

                    MonoSingleton<GameEvents>.Instance.OnVehicleDistanceTraveled += invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.Enter:

                    MonoSingleton<GameEvents>.Instance.OnVehicleEnter += invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.FellOff:

                    MonoSingleton<GameEvents>.Instance.OnVehicleFellOff += invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.RechargeSesion:

                    MonoSingleton<GameEvents>.Instance.OnVehicleRechargeCompleted += invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.GetPower:

                    MonoSingleton<GameEvents>.Instance.OnVehicleGetPower += invokeEvent;

                    break;
            }
        }
        /// <summary>
        /// Unsubscribes through the same switch. If requirementType changed after assigneEvents,
        /// the original subscription stays in place.
        /// </summary>
        public override void unAssigneEvents()
        {
            switch (requirementType)
            {
                case TechTreeEnums.VehicleRequirementType.DestroyedCount:
                    MonoSingleton<GameEvents>.Instance.OnVehicleDestroyed -= invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.DistanceTraveled:
                    MonoSingleton<GameEvents>.Instance.OnVehicleDistanceTraveled -= invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.Enter:
                    MonoSingleton<GameEvents>.Instance.OnVehicleEnter -= invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.FellOff:

                    MonoSingleton<GameEvents>.Instance.OnVehicleFellOff -= invokeEvent;

                    break;

                case TechTreeEnums.VehicleRequirementType.RechargeSesion:
                    MonoSingleton<GameEvents>.Instance.OnVehicleRechargeCompleted -= invokeEvent;

                    break;
                case TechTreeEnums.VehicleRequirementType.GetPower:
                    MonoSingleton<GameEvents>.Instance.OnVehicleGetPower -= invokeEvent;

                    break;
            }
        }

        /// <summary>
        /// The vehicle type and the amount are ignored. Events for any vehicle trigger a recheck,
        /// and the target vehicle is filtered only when the statistics are read.
        /// </summary>
        public void invokeEvent(VehicleType a, float b)
        {
            techToEvents.checkRecipe(this);
        }
        public void invokeEvent(VehicleType a)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
