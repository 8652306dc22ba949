/*
 * Holds the enumerations that tech-tree tasks use to describe categories, requirement kinds, plant
 * and device kinds, technology states and tracked activities. They are nested in a MonoBehaviour,
 * so other code names them as TechTreeEnums.Category and so on. In the files here,
 * BuildingRequirementType picks both the statistic and the event a building task uses, and
 * BuildInsideType picks how a build-inside task counts.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreeEnums : MonoBehaviour
    {
        /// <summary>
        /// None is the first member, so an unset Category field reads as None.
        /// </summary>
        public enum Category
        {
            None,
            Botany,
            Materials,
            Electricity,
            Mechanics,
            Chemistry,
        }

        /// <summary>
        /// Members have implicit values by position, and Unity stores enum fields by their value.
        /// Inserting or reordering members here, or in any enum below, changes what existing assets
        /// mean.
        /// </summary>
        public enum GreenhouseRequirementType
        {
            plantGrowed,
            plantWithered,
            seedsMutated,
            plantsSeededNow,
            fruitsProcessed,
            plantsSeededMaxAll,
            fruitGathered
        }

        public enum ElecSubsRequirementType
        {
            connedtedINNow,
            substanceProduced,
            maxProduction,
            maxMagazine,
            connedtedINMax,
            maxUsage
        }

        public enum PlayerRequirementType
        {
            consume,
            consumeFruit
        }

        /// <summary>
        /// TreeBuildingReceipe maps each member to a statistic and an event. Place uses
        /// buildingsStartedBuilding and OnBuildingStartConstructing. Build uses
        /// buildingsFinishedBuilding and OnBuildingFinishedConstructing. Destroy, Enter and StayIn
        /// use buildingsDestroyed, buildingEnterCount and buildingPlayerStayTime.
        /// </summary>
        public enum BuildingRequirementType
        {
            Place,
            Build,
            Destroy,
            StayIn,
            Enter
        }

        public enum VehicleRequirementType
        {
            Enter,
            DistanceTraveled,
            FellOff,
            DestroyedCount,
            RechargeSesion,
            GetPower
        }

        /// <summary>
        /// In TreeBuildInsideRecipe, same sums the counts for one named inner building, diffrent
        /// counts distinct inner names, and all sums every count.
        /// </summary>
        public enum BuildInsideType
        {
            same, diffrent, all
        }

        public enum PlayerPerkType
        {
            IncreaseSolarPanelProduce
        }

        public enum TechTreePerkType
        {
            BoostBotanyTech,
            BoostGatherPlants
        }

        public enum GreenhousePlantType
        {
            tomato, potato, beetroot, corn, diffrent, none, apple, pepper, lettuce, cabbage, poplar, spruce, oxytree, pumpkin
        }

        public enum GreenhouseDeviceType
        {
            incubator, shelf, field, none, dome
        }

        /// <summary>
        /// Completed has value 0, so an unassigned TechnologyState field reads as Completed, not
        /// Locked.
        /// </summary>
        public enum TechnologyState
        {
            Completed,
            Unlocked,
            Locked,
            ToClaim
        }

        /// <summary>
        /// A new activity should go at the end, because adding it anywhere else shifts the stored
        /// values of the members after it.
        /// </summary>
        public enum ActivityType
        {
            PlantGrowed,
            PlantWithered,
            SeedsMutated,
            MaxPlantSeeded,
            FruitProcessed,
            FruitGathered,
            GetWasteTank,
            Recycle,
            PartRepairedWorkbench,
            TabletRepairedWorkbench,
            BoardRepairedWorkbench,
            ChangedMaxSubstancePowProducedDay,
            ChangedMaxSubstanceChemProducedDay,
            VehicleRecharge,
            SolarPanelCleaned,
            ProductCreatedChemlab,
            PrintItem,
            MineRocksDrill,
            MineRocksRover,
            DestroyedResourceSourceSaw,
            ResourcefromRSGainSaw,
            BuildingFinishedWelder,
            BuildingFinishedByRoverWelder,
            BuildedInsideWelder,
            DragBuilderFinish,
            RobotTaskReceived,
            ScanRockRover,
            UnloadTrailerRover,
            TechTableUseBotany,
            TechTableUseChemistry,
            TechTableUseElectricity,
            TechTableUseMaterials,
            TechTableUseMechanics,
            FillWaterBottle,
            FillOxygenTank,
            ProduceEnergy,
            LandMarkDiscovered,
            BotanyPendriveUsed,
            ElectricityPendriveUsed,
            ChemistryPendriveUsed,
            MaterialsPendriveUsed,
            MechanicsPendriveUsed
        }

      
    }
}
