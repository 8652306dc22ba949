/*
 * Runs the hourly plant cycle. Each registered building with plants gets hourUpdate, and any alert
 * flags set through the alert methods are turned into console notifications and then cleared, so
 * each alert is reported at most once per hourUpdate call. Withering messages are further
 * throttled by a counter. hourUpdatePanel only raises updateEvent for its subscribers. The static
 * howManyUpdates turns the gap between a stored "year_month_day_hour_tenMinute" stamp and the
 * current UniStorm time into a count of ten-minute steps, and it hands back the current stamp so
 * callers can store it for the next call.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class GHManager
    {
        public delegate void UpdateEvent();
        public UpdateEvent updateEvent;

        /// <summary>
        /// AddBuildingWithPlants keeps this list free of duplicates, and registration order is the
        /// order in which hourUpdate is called on the buildings.
        /// </summary>
        protected List<IBuildingWithPlants> buildingWithPlants = new List<IBuildingWithPlants>();

        /// <summary>
        /// Number of hourUpdate calls left before another withering message may be pushed; 0 means
        /// one is allowed.
        /// </summary>
        private int witheringCounter;
        /// <summary>
        /// One-shot flags: the alert methods set them, and the end of each hourUpdate clears them.
        /// </summary>
        private bool witheringAlert;
        private bool witheringCloseAlert;
        private bool readyToHarvestAlert;
        private bool readyToTransplatingAlert;

        public void AddBuildingWithPlants(IBuildingWithPlants building)
        {
            if (!buildingWithPlants.Contains(building))
            {
                buildingWithPlants.Add(building);
            }
        }

        public void RemoveBuildingWithPlants(IBuildingWithPlants building)
        {
            // Removing a building that was never registered does nothing.
            buildingWithPlants.Remove(building);
        }

		/// <summary>
		/// Resets the throttle counter and all pending alerts to the values the fields have on
		/// construction.
		/// </summary>
		public void init()
		{
            witheringCounter = 0;
            witheringAlert = false;
            witheringCloseAlert = false;
            readyToHarvestAlert = false;
            readyToTransplatingAlert = false;
		}


        public void alertCloseToWither()
        {
            witheringCloseAlert = true;
        }

        public void alertWithering()
        {
            witheringAlert = true;
        }

        public void alertReadyToTransplating()
        {
            readyToTransplatingAlert = true;
        }

        public void alertReadyToHarvest()
        {
            readyToHarvestAlert = true;
        }

        public void hourUpdate()
        {
            // Buildings are updated before the flags are checked, so any alert raised during this
            // pass is reported in the same call. Adding or removing a building from inside a
            // building's hourUpdate would throw InvalidOperationException, because the list is
            // being enumerated.
            foreach (IBuildingWithPlants building in buildingWithPlants)
            {
                building.hourUpdate();
            }
            if (witheringCloseAlert)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.PlantsAreNearWither), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
            }
            if (readyToHarvestAlert)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.PlantsReadyForHarvest), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
            }
			if (readyToTransplatingAlert)
			{
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.PlantsReadyToTransplating), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
			}
            // A withering message is pushed only when the counter is 0. Setting it to 19 and
            // decrementing below leaves 18 after this call, and the counter only reaches 0 after
            // 18 more calls, so the next message comes at least 19 calls later.
            if (witheringCounter == 0 && witheringAlert)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.PlantsAreWithering), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
                witheringCounter = 19;
            }
            // Flags are cleared even when withering was throttled, so a suppressed withering alert
            // is dropped rather than deferred.
            witheringAlert = false;
            witheringCloseAlert = false;
            readyToHarvestAlert = false;
            readyToTransplatingAlert = false;
            if (witheringCounter > 0)
            {
                witheringCounter--;
            }
        }
        /// <summary>
        ///Sends update info to plantsPlace 
        /// </summary>
        /// <param name="value">unimeter.currenttime.hours*6+unimeter.currenttime.minutes/10</param>
        public void hourUpdatePanel(float value)
        {
            // Raises updateEvent only when it has subscribers.
            if (updateEvent != null)
            {
                updateEvent();
            }
        }

        /// <summary>
        /// Calcual how many updates is between two dates
        /// </summary>
        /// <param name="propertTime">propertTime string format `d_d_d_d_d`(year_month_day_hour_10min)</param>
        /// <param name="actualTime">actual time</param>
        /// <returns>number of updates</returns>
        public static int howManyUpdates(string propertTime, out string actualTime)
        {
            // The current time comes from UniStorm, with minutes reduced to a ten-minute slot from
            // 0 to 5.
            int atY = UniStorm.UniStormSystem.Instance.Year;
            int atM = UniStorm.UniStormSystem.Instance.Month;
            int atD = UniStorm.UniStormSystem.Instance.Day;
            int atHour = UniStorm.UniStormSystem.Instance.Hour;
            int atTime = UniStorm.UniStormSystem.Instance.Minute / 10;

            // actualTime is set before any early return, so callers get the current stamp even
            // when propertTime is empty.
            actualTime = atY.ToString() + "_" + atM.ToString() + "_" + atD.ToString() + "_" + atHour.ToString() + "_" + atTime.ToString();

            // An empty stamp means there is no earlier time, which counts as zero updates.
            if (propertTime == "")
            {
                return 0;
            }
            
            // If there are fewer than five parts, IndexOutOfRangeException is thrown; int.Parse
            // throws FormatException on a non-numeric part.
            string[] pTime = propertTime.Split('_');

            int[] time = new int[5];
            for (int i = 0; i < 5; i++)
            {
                time[i] = int.Parse(pTime[i]);
            }
            int numupd = 0;
            // The branches pick the largest unit that differs and build total = (days*24 + hour
            // difference)*6 + slot difference. Negative differences in the smaller units are
            // absorbed by the larger ones.
            if (time[0] != atY)
            {
                // Different year: add the days left in the stored month, the remaining months of
                // the stored year, the full months of the current year before atM, and then atD.
                // Example: stored month 12 day 30, now month 1 day 2 gives 31-30 = 1 plus 2 = 3
                // days, or 432 updates at equal hour and slot.
                int days = 0;
                if (time[1] == 1 || time[1] == 3 || time[1] == 5 || time[1] == 7 || time[1] == 8 || time[1] == 10 || time[1] == 12)
                {
                    days += 31 - time[2];
                }
                else if (time[1] == 4 || time[1] == 6 || time[1] == 9 || time[1] == 11)
                {
                    days += 30 - time[2];
                }
                else
                {
                    if (time[1] == 2 && time[0] % 4 == 0 && time[0] % 100 != 0 || time[0] % 400 == 0)
                    {
                        days += 29 - time[2];
                    }
                    else
                    {
                        days += 28 - time[2];
                    }
                }
                // Months after the stored month up to December, with February's length taken from
                // the stored year.
                for (int i = time[1] + 1; i < 13; i++)
                {
                    switch (i)
                    {
                        case 1: //January
                        case 3: //March
                        case 5: //May
                        case 7: //July
                        case 8: //August
                        case 10: //October
                        case 12: //December
                            days += 31;
                            break;
                        case 4: //April
                        case 6: //June
                        case 9: //September
                        case 11: //November
                            days += 30;
                            break;
                        case 2: //February
                            if (time[0] % 4 == 0 && time[0] % 100 != 0 || time[0] % 400 == 0)
                            {
                                days += 29;
                            }
                            else
                            {
                                days += 28;
                            }
                            break;
                    }
                }

                // Months of the current year before the current month, with February's length
                // taken from the current year.
                for (int i = 1; i < atM; i++)
                {
                    switch (i)
                    {
                        case 1: //January
                        case 3: //March
                        case 5: //May
                        case 7: //July
                        case 8: //August
                        case 10: //October
                        case 12: //December
                            days += 31;
                            break;
                        case 4: //April
                        case 6: //June
                        case 9: //September
                        case 11: //November
                            days += 30;
                            break;
                        case 2: //February
                            if (atY % 4 == 0 && atY % 100 != 0 || atY % 400 == 0)
                            {
                                days += 29;
                            }
                            else
                            {
                                days += 28;
                            }
                            break;
                    }
                }



                // The current day is added whole because the stored day was already subtracted
                // from its month's length.
                days += atD;
                // Hour and slot differences can be negative. Example: stored hour 23 slot 5, and
                // now hour 0 slot 0 one day later, gives (1*24 + 0 - 23)*6 + 0 - 5 = 1.
                numupd = ((days * 24 + atHour - time[3]) * 6 + atTime - time[4]);
            }
            else if (time[1] != atM)
            {
                // Same year but a different month: remaining days of the stored month, plus full
                // months in between, plus atD. Example: stored month 4 day 28, now month 5 day 2
                // gives 30-28 = 2, the loop covers no months, and adding 2 gives 4 days, or 576
                // updates.
                int days = 0;
                if (time[1] == 1 || time[1] == 3 || time[1] == 5 || time[1] == 7 || time[1] == 8 || time[1] == 10 || time[1] == 12)
                {
                    days += 31 - time[2];
                }
                else if (time[1] == 4 || time[1] == 6 || time[1] == 9 || time[1] == 11)
                {
                    days += 30 - time[2];
                }
                else
                {
                    if (time[1] == 2 && time[0] % 4 == 0 && time[0] % 100 != 0 || time[0] % 400 == 0)
                    {
                        days += 29 - time[2];
                    }
                    else
                    {
                        days += 28 - time[2];
                    }
                }
                for (int i = time[1] + 1; i < atM; i++)
                {
                    switch (i)
                    {
                        case 1: //January
                        case 3: //March
                        case 5: //May
                        case 7: //July
                        case 8: //August
                        case 10: //October
                        case 12: //December
                            days += 31;
                            break;
                        case 4: //April
                        case 6: //June
                        case 9: //September
                        case 11: //November
                            days += 30;
                            break;
                        case 2: //February
                            if (time[0] % 4 == 0 && time[0] % 100 != 0 || time[0] % 400 == 0)
                            {
                                days += 29;
                            }
                            else
                            {
                                days += 28;
                            }
                            break;
                    }
                }
                days += atD;
                numupd = ((days * 24 + atHour - time[3]) * 6 + atTime - time[4]);
            }
            else if (time[2] != atD)
            {
                // Same month: whole days between the two stamps converted to hours, then the hour
                // and slot differences are applied.
                numupd = ((atD - time[2]) * 24 + atHour - time[3]) * 6 + atTime - time[4];
            }
            else if (time[3] != atHour)
            {
                // Same day. Example: stored hour 10 slot 2, now hour 12 minute 35 (slot 3), gives
                // (12-10)*6 + 3 - 2 = 13.
                numupd = (atHour - time[3]) * 6 + atTime - time[4];
            }
            else
            {
                numupd = (atTime - time[4]);
            }
            // Nothing clamps the result, so a current time earlier than the stamp gives a negative
            // count.
            return numupd;
        }
    }
}
