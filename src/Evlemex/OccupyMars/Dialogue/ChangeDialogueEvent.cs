/*
 * Dialogue event that moves a DialogueController to another conversation index, either a fixed
 * value or a random one within a set range, then raises OnConversationIndexChange so listeners
 * hear of the switch only after it is made.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using System;
    using UnityEngine;

    public class ChangeDialogueEvent : BaseDialogueEvent{
        public event Action OnConversationIndexChange;
        [SerializeField]
        private DialogueController dialogueController;
        [SerializeField]
        private int newConversationIndex;

        [Header("Random index")]
        [SerializeField]
        private bool newIndexIsRandom = false;
        [SerializeField]
        private int minNewConversationIndex;
        [SerializeField]
        private int maxNewConversationIndex;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            if (newIndexIsRandom == false) {
                dialogueController.SetConversationIndex(newConversationIndex);
                OnConversationIndexChange?.Invoke();
            } else {
                // Integer Random.Range excludes the maximum: min 2 and max 5 give 2, 3 or 4, and
                // equal bounds return the minimum.
                int newIndex = UnityEngine.Random.Range(minNewConversationIndex, maxNewConversationIndex);
                dialogueController.SetConversationIndex(newIndex);
                OnConversationIndexChange?.Invoke();
            }
        }
    }
}
