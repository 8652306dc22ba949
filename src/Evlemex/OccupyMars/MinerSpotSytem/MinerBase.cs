/*
 * Runs a miner building that sits on a mining spot, stores mined resources up to a storage cap,
 * and saves and restores that amount together with its link to the spot. The miner registers with
 * MinerSpotController when building finishes and unregisters on destroy. While registered, the
 * controller calls After10MinutesUpdate with an offered amount, and the miner returns the part it
 * accepted so the controller can take that much from the spot. Players empty the store through
 * TryGetItems, and other code does so through RemoveResources. MinerES2 is the save record. On
 * load, a missing or unresolvable spot ID leads to a spot search, and if that search fails the
 * miner is queued on the controller until terrain tiles generate.
 */
using DG.Tweening;
using Mirror;
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Manipulation;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.Truck;
using Evlemex.OccupyMars.UI.Notification;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using static Evlemex.OccupyMars.UI.Notification.NotificationController;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    public class MinerBase : OnSpotBuilding<MinerSpot, MinerSpotNotMono, MinerES2>
    {
        /// <summary>
        /// Amount offered per 10-minute update through GetProduction, before it is clamped to the
        /// free storage.
        /// </summary>
        [SerializeField] protected float productionRate = 1;

        [SerializeField] protected float storageSize = 1000;

        /// <summary>
        /// Kept as a float so fractional production accumulates; TryGetItems and RemoveResources
        /// move only the integer part.
        /// </summary>
        protected float minedResources = 0;


        public float MinedResources {
            get { return minedResources; }
            set { minedResources = value; }
        }

        public float StorageSize { get => storageSize; }

        public float ProductionRate { get => productionRate; }



        #region UpdateResources
        /// <summary>
        /// Clamps the offer to the free storage and returns the accepted part. Example: storage
        /// 1000, mined 990, offered 25 gives Min(25, 10) = 10, so mined becomes 1000 and 10 is
        /// returned for the controller to subtract from the spot.
        /// </summary>
        public virtual float After10MinutesUpdate(float added)
        {
            added = Mathf.Min(added, storageSize - minedResources);
            minedResources += added;
            return added;
        }
        #endregion
        [SerializeField]
        protected UltimateSurvival.PieceVitals vitals;
        [SerializeField]
        protected PlayerDeadTrigger playerDeadTrigger;

        [SerializeField] private AudioSource audioSource;
        /// <summary>
        /// Registering here puts the miner in the controller's list, which AfterMinutes10Update
        /// uses to find miners per spot.
        /// </summary>
        protected override void BuildFinish()
        {
            base.BuildFinish();
            audioSource.Play();
            MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AddMiner(this);
        }

        /// <summary>
        /// Restores the stored amount and relinks the spot. A saved spotId of -1 means the miner
        /// was on a spot with no spot object linked when saved (see MinerES2). In that case, and
        /// when the saved ID does not resolve to a MinerSpotNotMono, CheckSpot is tried. If
        /// SpotNotMono is still null, the miner goes into the controller's waiting list and the
        /// controller hooks tile generation to retry later.
        /// </summary>
        protected override void LoadOnBuildFinish()
        {
            base.LoadOnBuildFinish();
            if (ES2.Exists(GetSaveString()))
            {
                MinerES2 data = ES2.Load<MinerES2>(GetSaveString());
                minedResources = data.minedResources;

                if (data.buildedOnSpot) //takže je na špota
                {
                    buildedOnSpot = true;
                    if (data.spotId == -1)//Aj toto je kvôli spätnej kompabilite, lebo v staresj verzií sa nukladalo spotID = -1;
                    {
                        CheckSpot(out bool spotFind);
                        if (SpotNotMono == null)
                        {
                            MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.MinersWaitingForChunkAfterBrokenSaveSevrsion42.Add(this);
                            MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AssignEventForFixMinersWaitingForChunkAfterBrokenSaveSevrsion42();
                        }
                    }
                    else
                    {
                        // The `as` cast yields null when the ID maps to another kind of terrain
                        // object, so that case also falls through to CheckSpot.
                        SpotNotMono = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(data.spotId) as MinerSpotNotMono;
                        if (SpotNotMono == null || !(MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(data.spotId) is MinerSpotNotMono))
                        {
                            CheckSpot(out bool spotFind);
                            if (SpotNotMono == null)
                            {
                                MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.MinersWaitingForChunkAfterBrokenSaveSevrsion42.Add(this);
                                MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AssignEventForFixMinersWaitingForChunkAfterBrokenSaveSevrsion42();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores only the stored amount. If loading throws, the error and stack trace are logged
        /// and minedResources keeps its current value.
        /// </summary>
        protected override void OnLoad()
        {
            if (ES2.Exists(GetSaveString()))
            {
                try
                {
                    MinerES2 data = ES2.Load<MinerES2>(GetSaveString());
                    minedResources = data.minedResources;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError($"Exception caught: {ex.Message}");

                    // Log the stack trace to identify the exact location of the issue
                    Debug.LogError($"Stack Trace: {ex.StackTrace}");
                }
            }
        }

        public override MinerES2 CreateOnSpotBuildingES2Type()
        {
            return new MinerES2(this);
        }

        /// <summary>
        /// The key includes the piece ID, so each placed miner has its own record;
        /// LoadOnBuildFinish and OnLoad read with it.
        /// </summary>
        public override string GetSaveString()
        {
            return "BuildingSpecificData?tag=" + piece.ID.ToString() + "Miner";
        }

        /// <summary>
        /// Never offers more than the free space. Example: rate 1, storage 1000, mined 999.5 gives
        /// 0.5.
        /// </summary>
        public override float GetProduction() => Mathf.Min(productionRate, storageSize - minedResources);

        /// <summary>
        /// Moves the whole units of the store into the player's main inventory, then tries the
        /// hotbar with what is left. Each out count is subtracted from the store and reported in
        /// the notification. Example: mined 37.6, main takes 30 (7.6 left), hotbar takes 5 (2.6
        /// left); the integer part 2 is still above zero, so the full-inventory message plays and
        /// the notification shows 35. Returns at once without a spot, because the item type comes
        /// from the spot's resource.
        /// </summary>
        public void TryGetItems()
        {
            if (SpotNotMono == null)
            {
                return;
            }

            MonoSingleton<UltimateSurvival.InventoryController>.Instance.Database.FindItemByName(RockExtensions.GetItemNameByRockResource(SpotNotMono.MinerSpotVariation.ResourceType), out ItemData rockItemData);
            MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.TryAddItem(rockItemData, (int)minedResources, out int mainContainerRequiredSpace);
            minedResources -= mainContainerRequiredSpace;

            // Truncation means a fractional remainder such as 0.6 counts as empty and stays in the
            // store.
            if ((int)minedResources > 0)
            {
                GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(rockItemData, (int)minedResources, out int hotBarRequiredSpace);
                minedResources -= hotBarRequiredSpace;

                if ((int)minedResources > 0)
                {
                    ShowMessage(KeyTranslation.NotEnoughtPlaceInInventory, 38);

                    if (mainContainerRequiredSpace + hotBarRequiredSpace > 0)
                    {
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(rockItemData, mainContainerRequiredSpace + hotBarRequiredSpace), Values.NotificationValue.LOW_PRIORITY, false, default, 16, InfoPanelManager.MType.Info);
                    }
                }
                else
                {
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(rockItemData, mainContainerRequiredSpace + hotBarRequiredSpace), Values.NotificationValue.LOW_PRIORITY, false, default, 16, InfoPanelManager.MType.Info);
                }
            }
            else
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(rockItemData, mainContainerRequiredSpace), Values.NotificationValue.LOW_PRIORITY, false, default, 16, InfoPanelManager.MType.Info);
            }
        }

        /// <summary>
        /// Throttled to once every 2 seconds. The timestamp lives on NotificationController, so the
        /// throttle is shared with any other code that updates it.
        /// </summary>
        void ShowMessage(KeyTranslation keyTranslation, int soundClipIndex)
        {
            if (MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2 < Time.time)
            {
                MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[soundClipIndex], 0.0f); MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(keyTranslation), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
            }
        }

        /// <summary>
        /// Skips unregistering when the GameControllerSecond singleton is already gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.RemoveMiner(this);
            }
        }

        /// <summary>
        /// Does not check the storage cap. The event gets the mass truncated to int, for example
        /// 2.9 reports 2.
        /// </summary>
        public void AddResources(RockResources rockResources, float mass)
        {
            minedResources += mass;
            MonoSingleton<GameEvents>.Instance.CallOnResourceChange(rockResources, (int)mass, false);
        }

        public void AddResources(RockResources rockResources, int mass)
        {
            minedResources += mass;
            MonoSingleton<GameEvents>.Instance.CallOnResourceChange(rockResources, mass, false);
        }

        /// <summary>
        /// Removes up to howManyIsPossible whole units and reports the spot's resource type.
        /// Example: mined 12.7, asked 20 gives Min(20, 12) = 12 removed, 0.7 left, and an event of
        /// -12. Without a spot, it returns 0 with RockResources.None and the store is unchanged.
        /// </summary>
        public int RemoveResources(out RockResources rockResources, int howManyIsPossible)
        {
            if (spotNotMono == null)
            {
                rockResources = RockResources.None;
                return 0;
            }
            rockResources = spotNotMono.MinerSpotVariation.ResourceType;
            int mininumRemove = Mathf.Min(howManyIsPossible, (int)minedResources);
            minedResources -= mininumRemove;
            MonoSingleton<GameEvents>.Instance.CallOnResourceChange(rockResources, -mininumRemove, false);

            return mininumRemove;
        }
    }

    /// <summary>
    /// Save record for a miner. spotId is -1 when the miner is on a spot but no spot object is
    /// linked. spotId stays 0 when the miner is not on a spot, and loading ignores it because
    /// buildedOnSpot is false.
    /// </summary>
    public class MinerES2 : OnSpotBuildingES2
    {
        public bool buildedOnSpot;
        public int spotId;
        public float minedResources = 0;
        public MinerES2() { }


        public MinerES2(MinerBase miner)
        {
            buildedOnSpot = miner.BuildedOnSpot;
            if (miner.BuildedOnSpot)
            {
                if (miner.SpotNotMono != null)
                {
                    spotId = miner.SpotNotMono.ID;
                }
                else
                {
                    spotId = -1;
                }
            }
            minedResources = miner.MinedResources;

        }
    }
}
