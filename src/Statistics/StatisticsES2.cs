/*
 * Declares the save records for the statistics system and one ES2 serializer for the per-period
 * local statistics. StatisticsCommonES2 and StatisticsCommonES2_V21 carry the same run-wide
 * timers, counters, nested records and bug-tracking fields, and the newer record adds
 * isDataOutdated at the end. The nested records group per-substance dictionaries, per-station
 * averages and per-period use counters. The LocalStatisticsES2 serializer writes the hour, day,
 * month and year ints and then fourteen float lists, and reads them back in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using ES2CustomObjects.SubstanceContainer;

namespace Statistics
{
    /// <summary>
    /// Newer common record; identical to StatisticsCommonES2_V21 except for the trailing
    /// isDataOutdated flag.
    /// </summary>
    public class StatisticsCommonES2 : SaveObject
    {
        public int currentStatsId;
    
        
        /// <summary>
        /// Position coordinates are kept as three separate float arrays rather than Vector3 values.
        /// </summary>
        public float[] statsObjectsPositionsXTable;
        public float[] statsObjectsPositionsYTable;
        public float[] statsObjectsPositionsZTable;
    
        /// <summary>
        /// Accumulated times are floats; counted values such as mistakesCounter and the message
        /// counters are ints.
        /// </summary>
        public float carJobTime;
        public float workbenchTime;
        public float buildingsTime;
        public float factoryTime;
        public float batteryTime;
        public float additionalFabricTime;

        public float outsideCarTime;
        public float plantsTime;
        public float printingTime;
        public float substanceDestroyingTime;
        public float objectsDestroyingTime;
        public float sleepTime;
        public float partialSwinnigTime;
        public float fullSwinnigTime;
        public float resoucesVacuumPumpTime;
        public float substanceVacuumPumpTime;

        public float beforeMistakeHourEmt;
        public float onceMistakeHourEmt;

        public int mistakesCounter;
        /// <summary>
        /// Stored as a float even though it sits beside the int mistakesCounter.
        /// </summary>
        public float mistakesOccuredInSamePlace;
       
        public float nanTimeCounter;
    
        public float totalDustyScreenTime;
        public float totalBrokenScreenTime;
    
        public float totalWatchingAtProbeDroneCamera;
        public float totalWatchingAtInteriorCamera;

        public float totalMalfunctionWatchCarConsumption;
        public float totalMalfunctionWatchPlantConsumption;
        public float totalMalfunctionWatchFactoryConsumption;
    
        public float totalMalfunctionBatteryConsumption;
        public float totalMalfunctionBuildingConsumption;
        public float totalMalfunctionWorkbenchConsumption;

        public float watchReserveExhausted;
        public float lowHealthTime;
    
        /// <summary>
        /// Nested records are not created by this class, so a new instance holds null here until
        /// they are filled.
        /// </summary>
        public LocalStatisticsDescriptionES2 localStatisticsDescriptionData;
        public StationStatisticsES2 stationStatsData;
        public FixItStatisticsES2 fixItStatsData;
        /// <summary>
        /// An array of full LocalStatisticsES2 records, each of which the serializer below handles.
        /// </summary>
        public LocalStatisticsES2[] localStatsDataCopies;

        /// <summary>
        /// Completion dates are split across three int arrays for day, month and year.
        /// </summary>
        public int[] dailyMissionComplitedDay;
        public int[] dailyMissionComplitedMonth;
        public int[] dailyMissionComplitedYear;

        public int partialMessageCounter;
        public int fullMessageCounter;

        public bool valveFillingWorks;

        /// <summary>
        /// Left null on a new instance, unlike the dictionaries in LocalStatisticsDescriptionES2,
        /// which start empty.
        /// </summary>
        public Dictionary<string, float> totalProduction;

        /// <summary>
        /// An int, unlike the float timers above.
        /// </summary>
        public int bugApperanceTime;
        public string approximateBugStartPlace;
        /// <summary>
        /// The start position is stored as separate X, Y and Z floats, like the object position
        /// tables.
        /// </summary>
        public float approximateBugStartPositionX; 
        public float approximateBugStartPositionY; 
        public float approximateBugStartPositionZ;

        /// <summary>
        /// Only present in this record; the V21 record ends at approximateBugStartPositionZ.
        /// </summary>
        public bool isDataOutdated;
    }

    public class StatisticsCommonES2_V21: SaveObject
    {
        /// <summary>
        /// Field for field the same as StatisticsCommonES2 up to approximateBugStartPositionZ, so
        /// values can be copied between the two records by name.
        /// </summary>
        public int currentStatsId;
    
        
        public float[] statsObjectsPositionsXTable;
        public float[] statsObjectsPositionsYTable;
        public float[] statsObjectsPositionsZTable;
    
        public float carJobTime;
        public float workbenchTime;
        public float buildingsTime;
        public float factoryTime;
        public float batteryTime;
        public float additionalFabricTime;

        public float outsideCarTime;
        public float plantsTime;
        public float printingTime;
        public float substanceDestroyingTime;
        public float objectsDestroyingTime;
        public float sleepTime;
        public float partialSwinnigTime;
        public float fullSwinnigTime;
        public float resoucesVacuumPumpTime;
        public float substanceVacuumPumpTime;

        public float beforeMistakeHourEmt;
        public float onceMistakeHourEmt;

        public int mistakesCounter;
        public float mistakesOccuredInSamePlace;
       
        public float nanTimeCounter;
    
        public float totalDustyScreenTime;
        public float totalBrokenScreenTime;
    
        public float totalWatchingAtProbeDroneCamera;
        public float totalWatchingAtInteriorCamera;

        public float totalMalfunctionWatchCarConsumption;
        public float totalMalfunctionWatchPlantConsumption;
        public float totalMalfunctionWatchFactoryConsumption;
    
        public float totalMalfunctionBatteryConsumption;
        public float totalMalfunctionBuildingConsumption;
        public float totalMalfunctionWorkbenchConsumption;

        public float watchReserveExhausted;
        public float lowHealthTime;
    
        public LocalStatisticsDescriptionES2 localStatisticsDescriptionData;
        public StationStatisticsES2 stationStatsData;
        public FixItStatisticsES2 fixItStatsData;
        public LocalStatisticsES2[] localStatsDataCopies;

        public int[] dailyMissionComplitedDay;
        public int[] dailyMissionComplitedMonth;
        public int[] dailyMissionComplitedYear;

        public int partialMessageCounter;
        public int fullMessageCounter;

        public bool valveFillingWorks;

        public Dictionary<string, float> totalProduction;

        public int bugApperanceTime;
        public string approximateBugStartPlace;
        public float approximateBugStartPositionX; 
        public float approximateBugStartPositionY; 
        public float approximateBugStartPositionZ;
    }

    public class LocalStatisticsDescriptionES2 : SaveObject
    {
        /// <summary>
        /// Both dictionaries and data are created with the instance, so a fresh description record
        /// has empty maps and a default common record instead of null.
        /// </summary>
        public Dictionary<string, float> substanceLocalStats = new Dictionary<string,float>();
        public Dictionary<string, float> substanceGlobalStats = new Dictionary<string,float>();

        //Common Statistics

        public LocalStatisticsCommonES2 data = new LocalStatisticsCommonES2();
    }

    /// <summary>
    /// Six station groups with temperature, oxygen, methane and water arrays each; every array
    /// starts empty rather than null.
    /// </summary>
    public class StationStatisticsES2 : SaveObject
    {
        //3in1
        public float[] mean3in1Temp = new float[0];
        public float[] mean3in1Oxygen = new float[0];
        public float[] mean3in1Methane = new float[0];
        public float[] mean3in1Water = new float[0];

        //Smith
        public float[] meanSmithTemp = new float[0];
        public float[] meanSmithOxygen = new float[0];
        public float[] meanSmithMethane = new float[0];
        public float[] meanSmithWater = new float[0];

        //Bed
        public float[] meanBedTemp = new float[0];
        public float[] meanBedOxygen = new float[0];
        public float[] meanBedMethane = new float[0];
        public float[] meanBedWater = new float[0];

        //Kitchen
        public float[] meanKitchenTemp = new float[0];
        public float[] meanKitchenOxygen = new float[0];
        public float[] meanKitchenMethane = new float[0];
        public float[] meanKitchenWater = new float[0];

        //Factory
        public float[] meanFactoryTemp = new float[0];
        public float[] meanFactoryOxygen = new float[0];
        public float[] meanFactoryMethane = new float[0];
        public float[] meanFactoryWater = new float[0];

        //Plants
        public float[] meanPlantsTemp = new float[0];
        public float[] meanPlantsOxygen = new float[0];
        public float[] meanPlantsMethane = new float[0];
        public float[] meanPlantsWater = new float[0];
    }


    /// <summary>
    /// Each activity has separate per-day, per-month and per-year counter arrays; none are
    /// initialized, so a new instance holds null arrays.
    /// </summary>
    public class FixItStatisticsES2 : SaveObject
    {
        public int[] thumbPopedOutAllAttachementCounterPerDay;
        public int[] thumbPopedOutAllAttachementCounterPerMonth;
        public int[] thumbPopedOutAllAttachementCounterPerYear;

        public int[] partialSwingingUsesCounterPerDay;
        public int[] partialSwingingUsesCounterPerMonth;
        public int[] partialSwingingUsesCounterPerYear;

        public int[] fullSwingingUsesCounterPerDay;
        public int[] fullSwingingUsesCounterPerMonth;
        public int[] fullSwingingUsesCounterPerYear;

        public int[] fabricUsesCounterPerDay;
        public int[] fabricUsesCounterPerMonth;
        public int[] fabricUsesCounterPerYear;

        public int[] subVacuumPumpUsesCounterPerDay;
        public int[] subVacuumPumpUsesCounterPerMonth;
        public int[] subVacuumPumpUsesCounterPerYear;

        public int[] resVacuumPumpUsesCounterPerDay;
        public int[] resVacuumPumpUsesCounterPerMonth;
        public int[] resVacuumPumpUsesCounterPerYear;
    }

}

public class ES2UserType_StatisticsLocalStatisticsES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        Statistics.LocalStatisticsES2 data = (Statistics.LocalStatisticsES2)obj;

        // The four period fields come first as ints, matching the Read<int> calls.
        writer.Write(data.hour);
        writer.Write(data.day);
        writer.Write(data.month);
        writer.Write(data.year);

        // Every series after the period fields is a list of floats, written and read in the same
        // fourteen-step order; inserting or moving one shifts all later lists.
        writer.Write(data.car);
        writer.Write(data.workbench);
        writer.Write(data.buildings);

        writer.Write(data.currentResources);
        writer.Write(data.totalResources);

        writer.Write(data.electricity);
        writer.Write(data.water);
        writer.Write(data.oxygen);
        writer.Write(data.metan);

        writer.Write(data.totalPoducedSubstances);
        writer.Write(data.plants);
        writer.Write(data.printing);
        writer.Write(data.destruction);

        writer.Write(data.playerStayTime);
    }
    public override object Read(ES2Reader reader)
    {
        Statistics.LocalStatisticsES2 data = new Statistics.LocalStatisticsES2();
        Read(reader, data);
        return data;
    }
    /// <summary>
    /// Read fills an existing instance; the parameterless Read creates a new one and delegates
    /// here, the same pattern every serializer in these files uses.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        Statistics.LocalStatisticsES2 data = (Statistics.LocalStatisticsES2)c;

        data.hour = reader.Read<int>();
        data.day = reader.Read<int>();
        data.month = reader.Read<int>();
        data.year = reader.Read<int>();

        // Each ReadList result replaces the target's list reference.
        data.car = reader.ReadList<float>();
        data.workbench = reader.ReadList<float>();
        data.buildings = reader.ReadList<float>();

        data.currentResources = reader.ReadList<float>();
        data.totalResources = reader.ReadList<float>();

        data.electricity = reader.ReadList<float>();
        data.water = reader.ReadList<float>();
        data.oxygen = reader.ReadList<float>();
        data.metan = reader.ReadList<float>();

        data.totalPoducedSubstances = reader.ReadList<float>();
        data.plants = reader.ReadList<float>();
        data.printing = reader.ReadList<float>();
        data.destruction = reader.ReadList<float>();

        data.playerStayTime = reader.ReadList<float>();
    }

    /// <summary>
    /// Binds the serializer to LocalStatisticsES2 through the base constructor's type argument.
    /// </summary>
    public ES2UserType_StatisticsLocalStatisticsES2() : base(typeof(Statistics.LocalStatisticsES2))
    {
    }
}
