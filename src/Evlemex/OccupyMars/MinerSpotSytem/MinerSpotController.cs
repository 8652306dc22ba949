/*
 * Holds the miner-spot database, picks random spot variations by group, keeps the list of
 * registered miners, and shares spot resources among them every 10 minutes. For every
 * MinerSpotNotMono known to SaveIDManager, it sums the production of the miners on that spot. Each
 * miner gets its full production when the spot can cover the total; otherwise the remaining amount
 * is split equally. Miners whose spot could not be found after load are retried 10 seconds after
 * the last terrain tile generates.
 */
using Mirror;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.QuestEventSystem;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    [Serializable]
    public class MinerSpotController : TerrainSpawnedObjectController<MinerSpot, MinerSpotNotMono, MinerSpotNotMonoES2>
    {
        /// <summary>
        /// Compability with before save version 0.41
        /// </summary>
        public MinerSpotController()
        {
            if (DataManager.Instance.SaveFileManager.SaveVersion < 41)
            {
                saveIDForLoad = "EnviroData?tag=minerSpotList";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=minerSpotList";
            }

            saveID = "TerrainObjectData?tag=minerSpotList";
        }

        [SerializeField]
        private MinerSpotDatabase minerSpotDatabase;

        private bool VariationsGroupGenerated = false;

        public MinerSpotDatabase MinerSpotDatabase { get => minerSpotDatabase; }

        List<MinerSpotDatabase.ElementsGroup> variationsGroups = new List<MinerSpotDatabase.ElementsGroup>();

        /// <summary>
        /// Builds, once, a copy of each database group without the variations excluded from random.
        /// Groups are added in database order, so index ii matches the database's group index.
        /// </summary>
        private void CheckGeneration()
        {
            if (VariationsGroupGenerated)
            {
                return;
            }
            VariationsGroupGenerated = true;
            for (int ii = 0; ii < minerSpotDatabase.VariationsGroups.Count; ii++)
            {
                variationsGroups.Add(new MinerSpotDatabase.ElementsGroup(minerSpotDatabase.VariationsGroups[ii].GroupName));
                for (int jj = 0; jj < minerSpotDatabase.VariationsGroups[ii].Variations.Count; jj++)
                {
                    if (!minerSpotDatabase.VariationsGroups[ii].Variations[jj].ExcludedFromRandom)
                    {
                        variationsGroups[ii].Variations.Add(minerSpotDatabase.VariationsGroups[ii].Variations[jj]);
                    }
                }
            }
        }

        private MinerSpotDatabase.ElementsGroup SearchGroup(string groupName)
        {
            CheckGeneration();
            for (int ii = 0; ii < variationsGroups.Count; ii++)
            {
                if (variationsGroups[ii].GroupName.Equals(groupName))
                {
                    return variationsGroups[ii];
                }
            }
            return null;
        }

        /// <summary>
        /// The random index points into the filtered copy, but the returned ID comes from the
        /// database's GetIDOfElement. The group must exist and must have at least one non-excluded
        /// variation, or the lookup and indexing fail.
        /// </summary>
        public int RandID(string groupName, out MinerSpotDatabase.Element element)
        {
            CheckGeneration();
            var group = SearchGroup(groupName);
            var randID = UnityEngine.Random.Range(0, group.Variations.Count);
            element = group.Variations[randID];
            return minerSpotDatabase.GetIDOfElement(groupName, element);
        }

        /// <summary>
        /// Looks up the database's own group rather than the filtered copy, so id indexes the full
        /// variation list.
        /// </summary>
        public MinerSpotDatabase.Element GetElement(string groupName, int id)
        {
            CheckGeneration();
            var group = minerSpotDatabase.SearchGroup(groupName);
            var element = group.Variations[id];
            return element;
        }

        public Color GetColor(RockResources rockResource)
        {
            if (minerSpotDatabase.Colors.ContainsKey(rockResource))
            {
                return minerSpotDatabase.Colors[rockResource];
            }
            return Color.white;
        }

        List<MinerBase> miners = new List<MinerBase>();

        List<MinerBase> minersWaitingForChunkAfterBrokenSaveSevrsion42 = new List<MinerBase>();

        public List<MinerBase> MinersWaitingForChunkAfterBrokenSaveSevrsion42 { get => minersWaitingForChunkAfterBrokenSaveSevrsion42; }

        /// <summary>
        /// Ensures the tile-generation handler is added only once.
        /// </summary>
        bool fixEventAssigned =false;

        public void AssignEventForFixMinersWaitingForChunkAfterBrokenSaveSevrsion42()
        {
            if (!fixEventAssigned)
            {
                MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.OnTileGenerate += TryFixMinersWaitingForChunkAfterBrokenSaveSevrsion42;
                fixEventAssigned = true;
            }
        }

        Coroutine fixEventCor;

        /// <summary>
        /// Restarts a 10-second timer on every tile event, so the check runs 10 s after the last
        /// tile in a burst. The coroutine runs on the GameControllerSecond instance.
        /// </summary>
        public void TryFixMinersWaitingForChunkAfterBrokenSaveSevrsion42(MapMagic.Terrains.TerrainTile tile)
        {
            if (fixEventCor != null)
            {
                MonoSingleton<GameControllerSecond>.Instance.StopCoroutine(fixEventCor);
            }
            fixEventCor= MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(TryFixMinersWaitingForChunkAfterBrokenSaveSevrsion42Enumerator());
        }

        /// <summary>
        /// Retries CheckSpot for each waiting miner and drops the ones that now have a spot; ii--
        /// keeps the next element from being skipped after RemoveAt.
        /// </summary>
        public IEnumerator TryFixMinersWaitingForChunkAfterBrokenSaveSevrsion42Enumerator()
        {
            yield return new WaitForSeconds(10);
            for (int ii = 0; ii < MinersWaitingForChunkAfterBrokenSaveSevrsion42.Count; ii++)
            {
                MinersWaitingForChunkAfterBrokenSaveSevrsion42[ii].CheckSpot(out bool spotFind);
                if (MinersWaitingForChunkAfterBrokenSaveSevrsion42[ii].SpotNotMono != null)
                {
                    MinersWaitingForChunkAfterBrokenSaveSevrsion42.RemoveAt(ii);
                    ii--;
                }
            }

            fixEventCor = null;

        }

        /// <summary>
        /// Example: a spot has 5 left and two miners each produce 4. The total of 8 exceeds 5, so
        /// each miner is offered 2.5. Each miner clamps the offer to its free storage, and only the
        /// accepted sum is subtracted from the spot, so anything refused stays in the spot. A spot
        /// with no miners has a production of 0, takes the first branch, and loses nothing. Every
        /// spot is flagged NeedUpdate.
        /// </summary>
        public void AfterMinutes10Update()
        {

            foreach (var spotPair in MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TerrainSpawnedObjectNotMono_ID)
            {
                if (spotPair.Value is MinerSpotNotMono)
                {
                    MinerSpotNotMono minerSpot = spotPair.Value as MinerSpotNotMono;
                    minerSpot.NeedUpdate = true;
                    var minersInSpot = GetMinersInMinerSpot(minerSpot);
                    float production = CalculateMinerSpotProduction(minersInSpot);
                    if (minerSpot.CurrentResourcesCount >= production)
                    {
                        float addedResources = 0;
                        foreach (var miner in minersInSpot)
                        {
                            addedResources += miner.After10MinutesUpdate(miner.GetProduction());
                        }
                        minerSpot.CurrentResourcesCount -= addedResources;
                    }
                    else
                    {
                        float perPair = minerSpot.CurrentResourcesCount / minersInSpot.Count;
                        float addedResources = 0;
                        foreach (var miner in minersInSpot)
                        {
                            addedResources += miner.After10MinutesUpdate(perPair);
                        }
                        minerSpot.CurrentResourcesCount -= addedResources;
                    }
                }
                else
                {
                    continue;
                }
            }

            // Waiting miners still receive their production, and it is not taken from any spot.
            foreach (var miner in MinersWaitingForChunkAfterBrokenSaveSevrsion42)
            {
                {
                    miner.After10MinutesUpdate(miner.GetProduction());
                }
            }
        }
        #region MinerFunction

        /// <summary>
        /// Matches by reference to the spot object; miners without a spot are skipped.
        /// </summary>
        public List<MinerBase> GetMinersInMinerSpot(MinerSpotNotMono minerSpot)
        {
            List<MinerBase> miners = new List<MinerBase>();
            foreach (var miner in this.miners)
            {
                if ((miner.SpotNotMono != null))
                {
                    if (miner.SpotNotMono == minerSpot)
                    {
                        miners.Add(miner);
                    }
                }
            }
            return miners;
        }

        public float CalculateMinerSpotProduction(List<MinerBase> minersInSpot)
        {
            float production = 0;
            foreach (var item in minersInSpot)
            {
                production += item.GetProduction();
            }

            return production;
        }

        /// <summary>
        /// No duplicate check, so a miner added twice would be offered production twice per update.
        /// </summary>
        public void AddMiner(MinerBase miner)
        {
            miners.Add(miner);
        }

        public void RemoveMiner(MinerBase miner)
        {
            miners.Remove(miner);
        }

        #endregion
    }

}
