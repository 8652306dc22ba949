/*
 * Manages every water spot and its wells. Every ten in-game minutes it shares each spot's water
 * among the wells on it, removes what they produce and adds the spot's inflow. Wells that lost
 * their spot in a broken save keep producing until a retry, debounced on terrain tile generation,
 * finds a spot for them. It also picks the load key by save version and converts or deletes older
 * spot lists before the base load.
 */
using MapMagic.Terrains;
using Evlemex.OccupyMars.QuestEventSystem;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    public class WaterSpotController : TerrainSpawnedObjectController<WaterSpot, WaterSpotNotMono, WaterSpotNotMonoES2>
    {
        bool fixEventAssigned;
        Coroutine fixEventCor;

        /// <summary>
        /// Filled only through AddWell and RemoveWell and scanned by GetWellsInWaterSpot. Adding a
        /// well twice makes it count twice in every split.
        /// </summary>
        List<Well> wells = new List<Well>();

        public List<Well> WellsWaitingForChunkAfterBrokenSaveSevrsion42
        {
            get { return wellsWaitingForChunkAfterBrokenSaveSevrsion42; }
        }

        List<Well> wellsWaitingForChunkAfterBrokenSaveSevrsion42 = new List<Well>();

        public WaterSpotController()
        {
            // A null SaveVersion does not match "< 41", so it reads from the current key. Saving
            // always uses the current key.
            if (DataManager.Instance.SaveFileManager.SaveVersion is < 41)
                saveIDForLoad = "EnviroData?tag=spotList";
            else
                saveIDForLoad = "TerrainObjectData?tag=spotList";
            saveID = "TerrainObjectData?tag=spotList";
        }

        public void AssignEventForFixWellsWaitingForChunkAfterBrokenSaveSevrsion42()
        {
            // The flag keeps the handler from being subscribed more than once.
            if (!fixEventAssigned)
            {
                MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.OnTileGenerate += TryFixWellsWaitingForChunkAfterBrokenSaveSevrsion42;
                fixEventAssigned = true;
            }
        }

        public void TryFixWellsWaitingForChunkAfterBrokenSaveSevrsion42(TerrainTile tile)
        {
            // Stopping the pending run restarts the 10-second wait, so the check runs only after
            // tile generation has been quiet for 10 seconds.
            if (fixEventCor != null)
            {
                MonoSingleton<GameControllerSecond>.Instance.StopCoroutine(fixEventCor);
            }

			fixEventCor = MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(TryFixWellsWaitingForChunkAfterBrokenSaveSevrsion42Enumerator());
        }

        public IEnumerator TryFixWellsWaitingForChunkAfterBrokenSaveSevrsion42Enumerator()
        {
			yield return new WaitForSeconds(10f);

            for (int i = 0; i < WellsWaitingForChunkAfterBrokenSaveSevrsion42.Count; i++)
            {
                WellsWaitingForChunkAfterBrokenSaveSevrsion42[i].CheckSpot(out var isRot90);

                if (WellsWaitingForChunkAfterBrokenSaveSevrsion42[i].SpotNotMono != null)
                {
                    // Wells that found their spot leave the list. The i-- keeps the next well from
                    // being skipped after the shift.
                    WellsWaitingForChunkAfterBrokenSaveSevrsion42.RemoveAt(i);
                    i--;
                }
            }

			fixEventCor = null;
        }

        public void AfterMinutes10Update()
        {
            foreach (KeyValuePair<int, TerrainSpawnedObjectNotMono> kvp in MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TerrainSpawnedObjectNotMono_ID)
            {
                if (kvp.Value is WaterSpotNotMono)
                {
                    WaterSpotNotMono waterSpot = kvp.Value as WaterSpotNotMono;

                    waterSpot.NeedUpdate = true;

                    //Zabieranie tyle wody ile się da ze spota
                    List<Well> wellsInSpot = GetWellsInWaterSpot(waterSpot);
                    float maxWellsProduction = CalculateWaterSpotProduction(wellsInSpot);
                    // With no wells the demand is 0, so this branch is taken whenever the volume
                    // is not negative, and nothing is removed.
                    if (waterSpot.CurrentWaterVolume >= maxWellsProduction)
                    {
                        float wellsRealProduction = 0;
                        foreach (Well w in wellsInSpot)
                        {
                            // Each well gets its full production, and the spot loses what the
                            // wells report back.
                            wellsRealProduction += w.After10MinutesUpdate(w.GetProduction(), false);
                        }
                        waterSpot.RemoveWaterFromSpot(wellsRealProduction);
                    }
                    else
                    {
                        // Short supply is split evenly: 30 litres with three wells asking 20 each
                        // gives each well 10.
                        float averageProduction = waterSpot.CurrentWaterVolume / wellsInSpot.Count;
                        float wellsRealProduction = 0;
                        foreach (Well w in wellsInSpot)
                        {
                            wellsRealProduction += w.After10MinutesUpdate(averageProduction, false);
                        }
                        waterSpot.RemoveWaterFromSpot(wellsRealProduction);
                    }

                    // Inflow is added after the withdrawal, so this tick's flow is not available
                    // to this tick's wells.
                    waterSpot.After10MinutesUpdate();
                }
            }

            // These wells have no spot, so they produce at full rate without drawing water from
            // any spot.
            foreach (Well w in WellsWaitingForChunkAfterBrokenSaveSevrsion42)
            {
                w.After10MinutesUpdate(w.GetProduction(), false);
            }
        }

        /// <summary>
        /// Udostępnia funkcjonalność obliczenia produkcji ze studni z uwzględnieniem wydajności spota.
        /// </summary>
        public void SimulateWellsValues(WaterSpotNotMono waterSpot)
        {
            // Uses the same split as the ten-minute update but passes true to the wells and never
            // changes the spot's volume. Any exception is logged instead of thrown.
            try
            {
                List<Well> wellsInSpot = GetWellsInWaterSpot(waterSpot);
                float maxWellsProduction = CalculateWaterSpotProduction(wellsInSpot);

                //Zabieranie tyle wody ile się da ze spota
                if (waterSpot.CurrentWaterVolume >= maxWellsProduction)
                {
                    foreach (Well w in wellsInSpot)
                    {
                        w.After10MinutesUpdate(w.GetProduction(), true);
                    }
                }
                else
                {
                    float averageProduction = waterSpot.CurrentWaterVolume / wellsInSpot.Count;
                    foreach (Well w in wellsInSpot)
                    {
                        w.After10MinutesUpdate(averageProduction, true);
                    }
                }

                foreach (Well w in WellsWaitingForChunkAfterBrokenSaveSevrsion42)
                {
                    w.After10MinutesUpdate(w.GetProduction(), true);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        public List<Well> GetWellsInWaterSpot(WaterSpotNotMono waterspot)
        {
            List<Well> result = new List<Well>();
            foreach (Well w in wells)
            {
                // Matching uses the spot each well currently reports, so a well whose spot is
                // unset is never counted.
                if (w.SpotNotMono != null && w.SpotNotMono == waterspot)
                {
                    result.Add(w);
                }
            }
            return result;
        }

        public float CalculateWaterSpotProduction(List<Well> wellsInSpot)
        {
            float result = 0;
            foreach (var w in wellsInSpot)
            {
                result += w.GetProduction();
            }
            return result;
        }


        public void AddWell(Well well)
        {
            wells.Add(well);
        }

        public void RemoveWell(Well well)
        {
            wells.Remove(well);
        }

        public override void Load()
        {
            // Saves at version 40 or below store spots in the older record layout. They are
            // converted and written back under the same key before base.Load runs. A null version
            // matches neither branch.
            if (DataManager.Instance.SaveFileManager.SaveVersion is <= 40 &&
                ES2.Exists(saveIDForLoad))
            {
                List<WaterSpotNotMonoES2_VOLD40> waterSpots = ES2.LoadList<WaterSpotNotMonoES2_VOLD40>(saveIDForLoad);

                List<WaterSpotNotMonoES2> newWaterSpots = new List<WaterSpotNotMonoES2>();
                for (int i = 0; i < waterSpots.Count; i++)
                {
                    newWaterSpots.Add(new WaterSpotNotMonoES2(waterSpots[i]));
                }
                ES2.Save(newWaterSpots, saveIDForLoad);
            }
            else if (DataManager.Instance.SaveFileManager.SaveVersion is 42)
            {
                // For version 42 the stored spot list is deleted before base.Load runs.
                if (ES2.Exists(saveIDForLoad))
                    ES2.Delete(saveIDForLoad);
            }

            base.Load();
        }
    }
}
