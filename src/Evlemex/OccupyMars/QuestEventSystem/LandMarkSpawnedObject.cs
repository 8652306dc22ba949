/*
 * Ties a terrain-spawned landmark to its saved record, its loot and the exploration map.
 * LandMarkSpawnedObject looks up its loot item ids by name, holds back its connection until
 * loading or game start allows it, and hands loot to the inventory and hotbar when TryGetItems
 * runs. LandMarkSpawnedObjectController tracks which Signs are unlocked and checks the player's
 * ground tile on each ten-minute event. It also saves the unlocked list under its own key, beside
 * the object records. LandMarkSpawnedObjectNotMono is the persistent record that restores visited
 * state and taken loot counts onto the scene object, and LandMarkSpawnedObjectNotMonoES2 flattens
 * that state into arrays for saving.
 */
using MapMagic.Terrains;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Zenject;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class LandMarkSpawnedObject : TerrainSpawnedObject
    {
        [SerializeField]
        private LandMarkTrigger landMarkTrigger;

        [SerializeField]
        private Signs sign;

        [SerializeField]
        private QmarkAutorotate qmarkAutorotate;

        [SerializeField]
        private LootTable lootTableList;

        /// <summary>
        /// When true, OnDestroyTile skips the base tile-destruction handling.
        /// </summary>
        protected bool intentionalDestroyed = false;

        public LootTable LootTableList => lootTableList;
        public LandMarkSpawnedObjectNotMono LandMarkSpawnedObjectNotMono
        {
            get
            {
                // Registers this object with the controller on first access and caches the result
                // in terrainSpawnedObjectNotMono, so later reads reuse the same record. Yields
                // null if registration gives nothing or the record is not a
                // LandMarkSpawnedObjectNotMono.
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = GameControllerSecond.Instance.LandMarkSpawnedObjectController.AddTerrainSpawnedObject(this);
                }

                if (terrainSpawnedObjectNotMono == null)
                    return null;

                return terrainSpawnedObjectNotMono as LandMarkSpawnedObjectNotMono;
            }
        }

        public Signs Sign => sign;
        public LandMarkTrigger LandMarkTrigger => landMarkTrigger;
        public QmarkAutorotate QmarkAutorotate { get => qmarkAutorotate; set => qmarkAutorotate = value; }

        public override void Init()
        {
            base.Init();
            // Element ids are not serialized, so every Init looks each one up by its ItemName in
            // the inventory database before any loot can be handed out.
            foreach (var element in LootTableList.Elements)
            {
                MonoSingleton<InventoryController>.Instance.Database.FindItemByName(element.ItemName, out ItemData item);
                element.ItemId = item.Id;
            }
            if (QmarkAutorotate)
                QmarkAutorotate.SetRotation();

            // While a save is still loading, the object waits in the controller's queue and
            // LateInit runs later. Objects not created by a load wait for the start-game click
            // instead. Reading LandMarkSpawnedObjectNotMono in the second check already registers
            // the record.
            if (DataManager.isLoadData && !GameControllerSecond.Instance.LandMarkSpawnedObjectController.LoadDone)
            {
                GameControllerSecond.Instance.LandMarkSpawnedObjectController.ObjectsWaitingForLoad.Add(this);
                return;
            }
            if (!GameControllerSecond.Instance.LandMarkSpawnedObjectController.StartGameClicked && !LandMarkSpawnedObjectNotMono.CreatedByLoad)
            {
                GameControllerSecond.Instance.LandMarkSpawnedObjectController.ObjectsWaitingForStartGame.Add(this);
                return;
            }
            LateInit();
        }
	public override void LateInit()
        {
            base.LateInit();
            // The connection takes hold only once, because OnConnectWithTerrainSpawnedObjec
            // ignores every call after the first object is attached.
            this.LandMarkSpawnedObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        protected override void OnDestroyTile()
        {
            if (!intentionalDestroyed)
            {
                base.OnDestroyTile();
            }
        }

        /// <summary>
        /// Walks every loot element that still has items left (ItemCount above ItemCountTaken) and
        /// offers the rest to the main inventory, then to the hotbar. For example, ItemCount 5 with
        /// 2 taken offers 3. hasItem records whether any element had items left at all.
        /// </summary>
        public void TryGetItems()
        {
            bool hasItem = false;
            for (int i = 0; i < lootTableList.Elements.Count; i++)
            {
                if (lootTableList.Elements[i].ItemCount > lootTableList.Elements[i].ItemCountTaken)
                {
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName(lootTableList.Elements[i].ItemName, out ItemData item);
                    hasItem = true;
                    int itemToAdd = (lootTableList.Elements[i].ItemCount - lootTableList.Elements[i].ItemCountTaken);
                    MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(lootTableList.Elements[i].ItemId, itemToAdd, out int remainder);
                    if (remainder < itemToAdd)
                    {
                        GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(lootTableList.Elements[i].ItemId, itemToAdd - remainder, out int hotbarRemainder);

                        lootTableList.Elements[i].ItemCountTaken += remainder + hotbarRemainder;
                        // When the combined placement falls short of itemToAdd, the full-inventory
                        // warning is shown and the method returns, so later elements are not
                        // offered in this call.
                        if (remainder + hotbarRemainder < itemToAdd)
                        {
                            ShowMessage(KeyTranslation.NotEnoughtPlaceInInventory, 38);
                            if (remainder + hotbarRemainder > 0)
                            {
                                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(item, remainder + hotbarRemainder), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);

                                this.LandMarkSpawnedObjectNotMono.NeedUpdate = true;
                            }
                            return;
                        }
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(item, remainder + hotbarRemainder), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
                    }
                    else
                    {
                        lootTableList.Elements[i].ItemCountTaken += remainder;

                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(item, remainder), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
                    }
                }
            }

            // When no element has anything left, the question-mark marker is turned off and the
            // empty message is shown, without flagging the record.
            if (!hasItem)
            {
                if (this.QmarkAutorotate)
                {
                    this.QmarkAutorotate.DisableSpawned();
                }
                ShowMessage(KeyTranslation.EmptyKey, 38);
                return;
            }
            // Flags the persistent record so the new ItemCountTaken values are written on the next
            // save.
            this.LandMarkSpawnedObjectNotMono.NeedUpdate = true;
        }

        /// <summary>
        /// Limits warnings to one per two seconds, using a timestamp shared through
        /// NotificationController. For example, last shown at 10.0 and called at 11.5 gives 12.0
        /// &lt; 11.5, which is false, so nothing plays. soundClipIndex indexes alertsClips
        /// directly.
        /// </summary>
        void ShowMessage(KeyTranslation keyTranslation, int soundClipIndex)
        {
            if (MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2 < Time.time)
            {
                MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[soundClipIndex], 0);
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(keyTranslation), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
            }
        }

        /// <summary>
        /// Loot list set in the inspector. Its name is compared with the saved lootTableName to
        /// decide whether saved taken counts still apply.
        /// </summary>
        [Serializable]
        public class LootTable
        {
            [SerializeField]
            private string name;

            [SerializeField]
            private List<Element> elements = new List<Element>();

            public List<Element> Elements => elements;
            public string Name => name;
            
            [Serializable]
            public class Element
            {
                [SerializeField]
                private string itemName;
                /// <summary>
                /// itemId and itemCountTaken have no SerializeField, so they start at zero and are
                /// filled at runtime by Init and by the load path.
                /// </summary>
                private int itemId;

                [SerializeField]
                private int itemCount;
                private int itemCountTaken;

                public string ItemName => itemName;
                public int ItemCount => itemCount;
                public int ItemCountTaken { get => itemCountTaken; set => itemCountTaken = value; }
                public int ItemId { get => itemId; set => itemId = value; }
            }
        }
    }


    [Serializable]
    public class LandMarkSpawnedObjectController : TerrainSpawnedObjectController<LandMarkSpawnedObject, LandMarkSpawnedObjectNotMono, LandMarkSpawnedObjectNotMonoES2>
    {
        [SerializeField]
        private int explorationExperience;

        [SerializeField]
        private List<Signs> avaiableSigns = new List<Signs>();

        [SerializeField]
        private List<Signs> unlockedSigns = new List<Signs>();
        /// <summary>
        /// hit is reused across raycasts, and signsToUnlock holds whatever list the last position
        /// check produced.
        /// </summary>
        RaycastHit hit;
        List<Sign> signsToUnlock = new List<Sign>();
        readonly Vector3 raycastPositionModifier = new Vector3(0f, 1.6f, 0f);

        /// <summary>
        /// Saves below version 41 are read from the EnviroData key, while writing always uses the
        /// TerrainObjectData key.
        /// </summary>
        public LandMarkSpawnedObjectController()
        {
            if (DataManager.Instance.SaveFileManager.SaveVersion < 41)
            {
                saveIDForLoad = "EnviroData?tag=LandMarkObjectList";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=LandMarkObjectList";
            }
            saveID = "TerrainObjectData?tag=LandMarkObjectList";
        }
        public void Init()
        {
            // Each ten-minute tick checks the player's position. DeInit and CheckIfAllExplored
            // remove this handler.
            MainTimeControler.before10MinuteUpdateEvent += CheckPlayerPosition;
        }

        public override void Load()
        {
            // Restores unlocked Signs from their own key before the base load. The values are
            // stored as ints and cast back, and they are appended to the list without clearing it.
            if (ES2.Exists("GameData?tag=ExploredChunksNotifications"))
            {
                ExplorationNotificationsSystemES2 explorationNotificationsSystemES2 = ES2.Load<ExplorationNotificationsSystemES2>("GameData?tag=ExploredChunksNotifications");
                foreach (var item in explorationNotificationsSystemES2.unlockedNames)
                {
                    unlockedSigns.Add((Signs)item);
                }
            }
            CheckIfAllExplored();
            base.Load();
        }

        public override void Save()
        {
            // Unlocked Signs are saved under their own key, apart from the object records saved by
            // the base.
            ES2.Save<ExplorationNotificationsSystemES2>(new ExplorationNotificationsSystemES2(unlockedSigns), "GameData?tag=ExploredChunksNotifications");
            base.Save();
        }
        public void CheckPlayerPosition()
        {
            CheckPositionAndUnlock(GameController.LocalPlayer.transform, false);
        }

        public void CheckPositionAndUnlock(Transform position, bool force)
        {
            // Builds a mask holding only the MapMagic terrain layer, then casts 5000 units
            // straight down from 1.6 units above the given position, so a point up to 1.6 units
            // under the surface still hits.
            var layer = 1 << Values.LayerValue.MAPMAGIC;
            if (!Physics.Raycast(new Vector3(position.position.x, position.position.y, position.position.z) + raycastPositionModifier, Vector3.down, out hit, 5000f, layer))
            {
                Debug.Log("Player is not on the ground");
                return;
            }
            // The Signs come from the hit tile's objects pool. If that lookup throws, for instance
            // when no TerrainTile sits above the hit object, a Sign component on the hit object is
            // used instead.
            try
            {
                signsToUnlock = hit.transform.GetComponentInParent<TerrainTile>().objectsPool.SignNames;
            }
            catch
            {
                var sign = hit.transform.GetComponentInParent<Sign>();
                if (sign == null)
                {
                    Debug.Log("Player is not on the ground");
                    return;
                }
                signsToUnlock.Add(sign);
            }

            // Each found sign goes through UnlockSign, which ignores signs already unlocked.
            foreach (var signToUnlock in signsToUnlock)
            {
                UnlockSign(signToUnlock.SignData, force);
            }
        }

        /// <summary>
        /// Duplicates are ignored, so the notification and experience come once per Sign. With
        /// force set, the Sign is recorded silently, with no message and no experience.
        /// </summary>
        public void UnlockSign(Signs signToUnlock, bool force)
        {
            if (!unlockedSigns.Contains(signToUnlock))
            {
                unlockedSigns.Add(signToUnlock);
                if (!force)
                {
                    string message;
                    // If translating the Sign name throws, the raw enum name is shown after the
                    // localized prefix.
                    try
                    {
                        message = Language.Get(KeyTranslation.NewLocationDiscovered) + " " + Language.Get(signToUnlock.ToString());
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Exception caught: " + ex.Message);
                        Debug.LogError("Stack Trace: " + ex.StackTrace);
                        message = Language.Get(KeyTranslation.NewLocationDiscovered) + " " + signToUnlock.ToString();
                    }

                    // With the third-person camera the message goes to the helmet overlay; with
                    // any other camera type it goes through the notification controller.
                    if (GameController.LocalPlayer.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.TPP)
                    {
                        GameControllerSecond.helmetGUI.HelmetTPP.NewLocationMessageGUITPP.TriggerDiscoveredNewLocation(message);
                    }
                    else
                    {
#pragma warning disable CS0618
                        MonoSingleton<NotificationController>.Instance.ShowMessage(message, Values.NotificationValue.MEDOUM_PRIORITY, false, Color.blue, InfoPanelManager.MType.ChunkDiscovered, false);
#pragma warning restore CS0618
                    }

                    // Grants experience with the factor 0.1f to the four listed tech-tree
                    // categories.
                    GameControllerSecond.Instance.DevPointsManager.AddExpToCategoryProcentageOfLevel
                    (
                        new TechTreeEnums.Category[]
                        {
                            TechTreeEnums.Category.Botany,
                            TechTreeEnums.Category.Electricity,
                            TechTreeEnums.Category.Materials,
                            TechTreeEnums.Category.Mechanics
                        },
                        0.1f,
                        TechTreeEnums.ActivityType.LandMarkDiscovered
                    );
                }
            }
        }

        /// <summary>
        /// Fills avaiableSigns with every Signs enum value. CheckIfAllExplored compares against
        /// this list, so the list must be filled first.
        /// </summary>
        public void RefreshAvaiableData()
        {
            avaiableSigns.Clear();
            foreach (var item in (Signs[])Enum.GetValues(typeof(Signs)))
            {
                avaiableSigns.Add(item);
            }
        }

        /// <summary>
        /// When the unlocked set matches the available set, the achievement hook runs and the
        /// ten-minute position check stops. Order and duplicates are ignored, and two empty lists
        /// also count as equal.
        /// </summary>
        public void CheckIfAllExplored()
        {
            if (CheckIfCollectionsAreEqual<Signs>(avaiableSigns, unlockedSigns))
            {
                UnlockAchievement();
                MainTimeControler.before10MinuteUpdateEvent -= CheckPlayerPosition;
            }
        }

        /// <summary>
        /// Marks every Signs value unlocked without messages or experience. It does not call
        /// CheckIfAllExplored.
        /// </summary>
        public void ExploreAll()
        {
            unlockedSigns.Clear();
            foreach (var item in (Signs[])Enum.GetValues(typeof(Signs)))
            {
                unlockedSigns.Add(item);
            }
        }

        public void UnlockAchievement()
        {
        }

        public void DeInit()
        {
            MainTimeControler.before10MinuteUpdateEvent -= CheckPlayerPosition;
        }

        /// <summary>
        /// Both collections are turned into HashSets, so the result is set equality: [A, A, B]
        /// equals [B, A].
        /// </summary>
        bool CheckIfCollectionsAreEqual<T>(IEnumerable<T> collectionA, IEnumerable<T> collectionB)
        {
            var hashSetA = new System.Collections.Generic.HashSet<T>(collectionA);
            var hashSetB = new System.Collections.Generic.HashSet<T>(collectionB);

            // First, check if the number of elements is the same
            if (hashSetA.Count != hashSetB.Count)
                return false;

            // Then, check if the sets are equal (ignoring order)
            return hashSetA.SetEquals(hashSetB);
        }
    }

    /// <summary>
    /// Persistent record for one landmark, kept in the controller's save data while the scene
    /// object may come and go.
    /// </summary>
    [Serializable]
    public class LandMarkSpawnedObjectNotMono : TerrainSpawnedObjectNotMono
    {
        protected LandMarkSpawnedObject landmarkSpawnedObject;
        public LandMarkSpawnedObject LandMarkSpawnedObject => landmarkSpawnedObject;

        /// <summary>
        /// Copies the saved ID before calling SaveIDManager.GetID, so the registration uses the
        /// loaded ID.
        /// </summary>
        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);

            var landmarkSpawnedObjectNotMonoES2 = fromES2 as LandMarkSpawnedObjectNotMonoES2;

            this.ID = landmarkSpawnedObjectNotMonoES2.ID;
            GameControllerSecond.Instance.SaveIDManager.GetID(this);
        }

        /// <summary>
        /// Pushes this record to the controller's save list when the scene object is destroyed, but
        /// only while GameControllerSecond still exists.
        /// </summary>
        public override void UpdateValueOnDestroy()
        {
            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.LandMarkSpawnedObjectController.AddToSave(this);
            }
        }

        /// <summary>
        /// Only the first connected object is kept; later calls return at once.
        /// </summary>
        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            if (landmarkSpawnedObject != null)
                return;

            this.landmarkSpawnedObject = terrainSpawnedObject as LandMarkSpawnedObject;
            // An idInDataToSave of -1 means there is no saved entry, so nothing is restored. A
            // saved entry with a different landmark type or loot table name is flagged for
            // rewrite, and the remaining restore steps are skipped.
            if (idInDataToSave != -1)
            {
                var current = GameControllerSecond.Instance.LandMarkSpawnedObjectController.DataToSave[idInDataToSave];
                if (current == null || current.ladmarkType != (int)landmarkSpawnedObject.Sign)
                {
                    this.needUpdate = true;
                    return;
                }

                // Visited state is restored before the loot table check, so it survives a loot
                // table name mismatch.
                if (current.visited)
                {
                    landmarkSpawnedObject.LandMarkTrigger.PlayerVisit();
                }
                if (!current.lootTableName.Equals(landmarkSpawnedObject.LootTableList.Name))
                {
                    this.needUpdate = true;
                    return;
                }
                bool hasTaken = false;
                // Loops over the shorter of the saved arrays and the current table; for example, 3
                // saved entries and 2 elements restore 2. Each taken count is clamped to
                // 0..ItemCount, so a saved 7 with ItemCount 5 becomes 5.
                for (int i = 0; i < (current.lootItemId.Length < landmarkSpawnedObject.LootTableList.Elements.Count ? current.lootItemId.Length : landmarkSpawnedObject.LootTableList.Elements.Count); i++)
                {
                    if (current.lootItemTaken[i] > 0)
                    {
                        hasTaken = true;
                    }
                    landmarkSpawnedObject.LootTableList.Elements[i].ItemCountTaken = Mathf.Clamp(current.lootItemTaken[i], 0, landmarkSpawnedObject.LootTableList.Elements[i].ItemCount);
                }
                // Any element with items taken hides the question-mark marker.
                if (hasTaken && landmarkSpawnedObject.QmarkAutorotate)
                {
                    landmarkSpawnedObject.QmarkAutorotate.DisableSpawned();
                }
            }
        }
        public override bool HasTerrainSpawnedObjectRefference()
        {
            return landmarkSpawnedObject != null;
        }
    }
    /// <summary>
    /// Save shape for a landmark record: its type, visited flag, loot table name, and parallel id
    /// and taken arrays indexed like LootTable.Elements.
    /// </summary>
    public class LandMarkSpawnedObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public LandMarkSpawnedObjectNotMonoES2() : base() { }

        public int ladmarkType;
        public bool visited;
        public string lootTableName;
        public int[] lootItemId;
        public int[] lootItemTaken;

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);

            var inTerrainSpawnedObjectNotMono = terrainSpawnedObjectNotMono as LandMarkSpawnedObjectNotMono;
            // Without a connected scene object, only empty loot arrays are written, and
            // ladmarkType, visited and lootTableName keep their defaults.
            if (inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject)
            {
                this.ladmarkType = (int)inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.Sign;
                this.visited = inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LandMarkTrigger.Visited;
                lootTableName = inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Name;
                lootItemId = new int[inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Elements.Count];
                lootItemTaken = new int[inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Elements.Count];
                for (int i = 0; i < inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Elements.Count; i++)
                {
                    lootItemId[i] = inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Elements[i].ItemId;

                    lootItemTaken[i] = inTerrainSpawnedObjectNotMono.LandMarkSpawnedObject.LootTableList.Elements[i].ItemCountTaken;
                }
            }
            else
            {
                lootItemId = new int[0];
                lootItemTaken = new int[0];
            }

            return this;
        }
    }
}
