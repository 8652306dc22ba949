using System.Collections.Generic;
using UnityEngine;

namespace Statistics
{
    /// <summary>
    /// One hourly snapshot. LocalStatistics keeps a list of these and saves it as a whole through
    /// ES2. Each list's index meaning is set by the order in LocalStatistics.AddCurrentData.
    /// One statistics snapshot stamped with hour, day, month and year. The List&lt;float&gt; fields
    /// have no initialiser and are null until assigned.
    /// </summary>
    public class LocalStatisticsES2 : SaveObject
    {
        public int hour;
        public int day;
        public int month;
        public int year;

        //vehicle data in current time
        public List<float> car;   // there is erros with dictionary value, now also used as list

        //workbench data in current time
        public List<float> workbench;

        //buildings data in current time
        public List<float> buildings;

        //current resources count in current time
        public List<float> currentResources;

        //total resources count in current time
        public List<float> totalResources;

        //electricity data in current time
        public List<float> electricity;

        //water data in current time
        public List<float> water;

        //oxygen data in current time
        public List<float> oxygen;

        //metan data in current time
        public List<float> metan;

        //total producwd resources in current time
        public List<float> totalPoducedSubstances;

        //plant data in current time
        public List<float> plants;

        //printed items in current time
        public List<float> printing;

        //calculate all destruction in current time
        public List<float> destruction;

        //player stay time calculated as hour of statistitcs time = conditional 60 day in local stats
        public List<float> playerStayTime;
        /// <summary>
        /// The empty constructor leaves every list null, so readers must not assume the fields are
        /// filled.
        /// </summary>
        public LocalStatisticsES2() { }

        //create main constructor
        public LocalStatisticsES2(int hourValue, int dayValue, int monthValue, int yearValue, List<float> carValue, List<float> workbenchValue, List<float> buildingValue,
                                  List<float> currentResourcesValue, List<float> totalResourcesValue, List<float> electricityValue, List<float> waterValue, List<float> oxygenValue, List<float> metanValue, 
                                  List<float> totalPoducedResourcesValue, List<float> plantsVlaue, List<float> printingVlaue, List<float> destructionValue, List<float> playerStayTimeValue)
        {
            hour = hourValue;
            day = dayValue;
            month = monthValue;
            year = yearValue;
            // The lists are kept by reference, not copied. Changing a list passed in here changes
            // the snapshot.
            car = carValue;
            workbench = workbenchValue;
            buildings = buildingValue;
            currentResources = currentResourcesValue;
            totalResources = totalResourcesValue;
            electricity = electricityValue;
            water = waterValue;
            oxygen = oxygenValue;
            metan = metanValue;
            totalPoducedSubstances = totalPoducedResourcesValue;
            plants = plantsVlaue;
            printing = printingVlaue;
            destruction = destructionValue;
            // Index 0 is the total stay time in base divided by 60, counted in the same units as
            // one snapshot. Index 1 is the number of earlier snapshots minus that value. For
            // example, a total of 240 with 10 earlier snapshots gives 4 and 6.
            playerStayTime = playerStayTimeValue;
        }   // create main constructor
    }   // class LocalStatisticsES2
}   // namespace Statistics
