/*
 * Persists which tracked item objects under a parent are flagged for deletion and how many items
 * each holds, using ES2 under the key EnviroData?tag= plus a save name. Unless ShouldBeCreated is
 * set, Awake builds the save name from the world position when none is given, loads saved state
 * and subscribes to DataManager.OnSaveData; otherwise the same load and subscribe happen in
 * CreateIdFromExisted. Loading picks the old or current format by save version, saving always
 * writes the current one, and callers query or update state by GameObject.
 */
namespace Evlemex.OccupyMars.SaveSystem {
    using UltimateSurvival;
    using System;
    using System.Globalization;
    using System.Threading;
    using UnityEngine;
    using System.Collections.Generic;

    public class ItemParentSaver : IdDependable {
        /// <summary>
        /// One tracked object; its id is matched against saved elements, and ToDelete and Stack are
        /// the persisted state.
        /// </summary>
        public class ItemParentSaverElement {
            [SerializeField]
            private int id;
            public int Id => id;

            [SerializeField]
            private bool toDelete;
            public bool ToDelete {
                get {
                    return toDelete;
                }
                set {
                    this.toDelete = value;
                }
            }

            [SerializeField]
            private GameObject gameobject;
            public GameObject Gameobject => gameobject;

            [SerializeField]
            private int stack;
            public int Stack {
                get {
                    return stack;
                }
                set {
                    this.stack = value;
                }
            }

            public ItemParentSaverElement(int id, bool toDelete, GameObject gameobject, int stack) {
                this.id = id;
                this.toDelete = toDelete;
                this.gameobject = gameobject;
                this.stack = stack;
            }
        }

        /// <summary>
        /// Suffix of the ES2 tag; when left empty in the inspector, Awake builds it from the
        /// position.
        /// </summary>
        [SerializeField]
        private string saveName;

        [SerializeField]
        private List<ItemParentSaverElement> elements = new List<ItemParentSaverElement>();
        public List<ItemParentSaverElement> Elements { get { return elements; } }

        [SerializeField]
        private int freeId;

        /// <summary>
        /// When true, Awake does nothing and the saver stays unloaded and unsubscribed until
        /// CreateIdFromExisted runs.
        /// </summary>
        [field: SerializeField]
        public bool ShouldBeCreated { get; private set; }

        /// <summary>
        /// Searches inactive children too and fills only spots that have no saver yet, so spots
        /// already pointing at another saver keep it.
        /// </summary>
        public void SetItemParentSaverInItemSpots() {
            MMOutpostItemSpot[] itemSpots = this.GetComponentsInChildren<MMOutpostItemSpot>(true);

            foreach (var item in itemSpots) {
                if (item.ItemParentSaver == null) {
                    item.ItemParentSaver = this;
                }
            }
        }

        /// <summary>
        /// Highest id plus one, or 0 with no elements; for example, ids 2 and 5 give 6.
        /// </summary>
        public int GetFreeId() {
            int lastId = -1;

            foreach (var element in elements) {
                if (element.Id >= lastId) {
                    lastId = element.Id;
                }
            }

            return lastId + 1;
        }

        /// <summary>
        /// Appends as given without checking ids, so callers take new ids from GetFreeId.
        /// </summary>
        public void AddElement(ItemParentSaverElement element) {
            elements.Add(element);
        }

        private void Awake() {
            if (!ShouldBeCreated) {
                if (string.IsNullOrEmpty(saveName)) {
                    // The position is turned into text under the invariant culture so that decimal
                    // separators, and therefore the save name, do not vary with the player's
                    // locale; the previous culture is captured first and restored afterwards.
                    var cultureCache = Thread.CurrentThread.CurrentCulture;
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);

                    saveName = "ItemParentSaver" + StandardCords.GetSaveString(this.transform.position);

                    DataManager.Instance.SaveFileManager.SetCulture(cultureCache);
                }

                // Subscription follows the load; from then on the saver writes on every save event
                // until OnDestroy removes it.
                LoadElements();

                DataManager.OnSaveData += OnSaveData;
            }
        }

        /// <summary>
        /// Builds the save name from the given id instead of the position, then loads and
        /// subscribes as Awake does.
        /// </summary>
        public override void CreateIdFromExisted(string id) {
            saveName = "ItemParentSaver" + id;
            LoadElements();
            DataManager.OnSaveData += OnSaveData;
        }

        /// <summary>
        /// Nothing is loaded when the tag is absent, which leaves the inspector values. Versions
        /// below 19 use the old format; 19 and above, or an unknown version, use the current one.
        /// Example: version 18 goes to LoadV18, while 19 or 25 goes to LoadV19.
        /// </summary>
        public void LoadElements() {
            if (ES2.Exists("EnviroData?tag=" + saveName)) {
                int? version = DataManager.Instance.SaveFileManager.SaveVersion;
                if (version.HasValue) {
                    if (version < 19) {
                        LoadV18();
                    } else {
                        LoadV19();
                    }
                } else {
                    LoadV19();
                }
            }
        }

        /// <summary>
        /// Matches each tracked element to the first saved element with the same id by linear
        /// search; unmatched elements keep their values. The old format stores no stack, so Stack
        /// is taken from the pickup's default amount instead.
        /// </summary>
        private void LoadV18() {
            ItemParentSaverES2 load = ES2.Load<ItemParentSaverES2>("EnviroData?tag=" + saveName);
            for (int i = 0; i < elements.Count; i++) {
                int id = -1;
                for (int j = 0; j < load.elements.Length; j++) {
                    if (load.elements[j].id == elements[i].Id) {
                        id = j;
                        break;
                    }
                }
                if (id != -1) {
                    elements[i].ToDelete = load.elements[id].toDelete;
                    if (elements[i].Gameobject && elements[i].Gameobject.TryGetComponent<UltimateSurvival.ItemPickup>(out ItemPickup itemPickup)) {
                        elements[i].Stack = itemPickup.m_DefaultAmount;
                    }
                }
            }
        }

        /// <summary>
        /// Same id matching as LoadV18. The saved stack is also pushed into the pickup: into its
        /// default amount, and into the live item's stack when the pickup is already initialized,
        /// so a pickup set up before this load still shows the saved count.
        /// </summary>
        private void LoadV19() {
            ItemParentSaverES2_V19 load = ES2.Load<ItemParentSaverES2_V19>("EnviroData?tag=" + saveName);
            for (int i = 0; i < elements.Count; i++) {
                int id = -1;
                for (int j = 0; j < load.elements.Length; j++) {
                    if (load.elements[j].id == elements[i].Id) {
                        id = j;
                        break;
                    }
                }
                if (id != -1) {
                    elements[i].ToDelete = load.elements[id].toDelete;
                    elements[i].Stack = load.elements[id].stack;
                    if (elements[i].Gameobject && elements[i].Gameobject.TryGetComponent<UltimateSurvival.ItemPickup>(out ItemPickup itemPickup)) {
                        itemPickup.m_DefaultAmount = load.elements[id].stack;

                        if (itemPickup.initialized) {
                            itemPickup.ItemToAdd.CurrentInStack = load.elements[id].stack;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the static save event so it no longer calls into a destroyed
        /// component.
        /// </summary>
        private void OnDestroy() {
            DataManager.OnSaveData -= OnSaveData;
        }

        /// <summary>
        /// Always writes the current format; exceptions are logged and swallowed so they do not
        /// leave this handler.
        /// </summary>
        private void OnSaveData() {
            try {
                ES2.Save(new ItemParentSaverES2_V19(this), "EnviroData?tag=" + saveName);
            } catch (Exception e) {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Answers from the first element holding the object, and returns false for objects not
        /// tracked here.
        /// </summary>
        public bool CheckIsNeedToDestroy(GameObject objectToCheck) {
            foreach (ItemParentSaverElement element in elements) {
                if (element.Gameobject == objectToCheck) {
                    return element.ToDelete;
                }
            }
            return false;
        }

        /// <summary>
        /// Flags every element holding the object and returns true only if at least one of them was
        /// not flagged before, so a second call with the same object returns false.
        /// </summary>
        public bool SetToDestroyAfterLoad(GameObject objectToSet) {
            bool hasBeenChanged = false;
            foreach (ItemParentSaverElement element in elements) {
                if (element.Gameobject == objectToSet) {
                    if (!element.ToDelete) hasBeenChanged = true;
                    element.ToDelete = true;
                }
            }
            return hasBeenChanged;
        }

        /// <summary>
        /// Updates the first matching element only; untracked objects are ignored.
        /// </summary>
        public void SetStack(GameObject objectToSet, int stack) {
            foreach (ItemParentSaverElement element in elements) {
                if (element.Gameobject == objectToSet) {
                    element.Stack = stack;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Save format before version 19: id and delete flag only.
    /// Elements are saved as one array through the element serializer, so their order in the array
    /// survives a load.
    /// </summary>
    [System.Serializable]
    public class ItemParentSaverES2 {
        public ItemParentSaverES2Element[] elements;

        public ItemParentSaverES2() {

        }

        /// <summary>
        /// Copies the id and delete flag of each element in list order.
        /// </summary>
        public ItemParentSaverES2(ItemParentSaver itemParentSaver) {
            elements = new ItemParentSaverES2Element[itemParentSaver.Elements.Count];

            for (int i = 0;i < elements.Length;i++) {
                elements[i] = new ItemParentSaverES2Element(itemParentSaver.Elements[i].Id, itemParentSaver.Elements[i].ToDelete);
            }
        }
    }

    /// <summary>
    /// Current save format, written by OnSaveData and read by LoadV19; it adds a stack count to
    /// each element.
    /// </summary>
    [System.Serializable]
    public class ItemParentSaverES2_V19 {
        public ItemParentSaverES2Element_V19[] elements;

        public ItemParentSaverES2_V19() {

        }

        /// <summary>
        /// Copies the id, delete flag and stack of each element in list order.
        /// </summary>
        public ItemParentSaverES2_V19(ItemParentSaver itemParentSaver) {
            elements = new ItemParentSaverES2Element_V19[itemParentSaver.Elements.Count];

            for (int i = 0; i < elements.Length; i++) {
                elements[i] = new ItemParentSaverES2Element_V19(itemParentSaver.Elements[i].Id, itemParentSaver.Elements[i].ToDelete, itemParentSaver.Elements[i].Stack);
            }
        }
    }

    /// <summary>
    /// Old-format element, also the base of the current one.
    /// </summary>
    [System.Serializable]
    public class ItemParentSaverES2Element {
        [Tooltip("dragged_item ID.")]
        public int id;
        [Tooltip("If object do not exist anymore in the scene, it should be destroyed.")]
        public bool toDelete;

        public ItemParentSaverES2Element() {

        }
        public ItemParentSaverES2Element(int id, bool toDelete) {
            this.id = id;
            this.toDelete = toDelete;
        }
    }

    /// <summary>
    /// Extends the old element, so ids and flags keep the same fields in both formats.
    /// Same as ItemParentSaverES2Element plus stack, which the serializer writes first, before id.
    /// </summary>
    [System.Serializable]
    public class ItemParentSaverES2Element_V19 : ItemParentSaverES2Element {

        [Tooltip("item stack.")]
        public int stack;

        public ItemParentSaverES2Element_V19() {

        }
        /// <summary>
        /// The base constructor sets the id and flag; only the stack is set here.
        /// </summary>
        public ItemParentSaverES2Element_V19(int id, bool toDelete, int stack) : base(id , toDelete) {
            this.stack = stack;
        }
    }
}
