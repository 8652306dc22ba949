/*
 * Assigns dialogue ids and save settings to NPC dialogue controllers from one serialized list. On
 * Awake each entry's id and save flag are written into the DialogueController on its GameObject,
 * and that controller is then initialised. GetFreeId supplies the next id for a new entry.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using Sirenix.OdinInspector;
    using System.Collections.Generic;
    using UnityEngine;

    public class NPCIdManager : SerializedMonoBehaviour {
        public class NPCIDManagerElement {
            [SerializeField]
            private int id;
            public int Id => id;

            [SerializeField]
            private bool useSave;
            public bool UseSave {
                get {
                    return this.useSave;
                }
                set {
                    this.useSave = value;
                }
            }

            [SerializeField]
            private GameObject gameobject;
            public GameObject Gameobject => gameobject;

            public NPCIDManagerElement(int id, bool useSave, GameObject gameobject) {
                this.id = id;
                this.useSave = useSave;
                this.gameobject = gameobject;
            }
        }

        [SerializeField]
        private List<NPCIDManagerElement> elements = new List<NPCIDManagerElement>();
        public List<NPCIDManagerElement> Elements { get { return elements; } }

        [SerializeField]
        private int freeId;

        /// <summary>
        /// Null entries and entries without a GameObject are skipped.
        /// </summary>
        private void Awake() {
            foreach (var element in Elements) {
                if (element != null && element.Gameobject != null) {
                    DialogueController dc = element.Gameobject.GetComponent<DialogueController>();
                    // Init is called only after the id and save flag have been set on the
                    // controller.
                    dc.DialogueID = element.Id;
                    dc.UseSave = element.UseSave;
                    dc.Init();
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest id in the list, or 0 when the list is empty. Example:
        /// ids 0, 3 and 1 give 4; gaps below the highest id are not reused.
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
    }
}
