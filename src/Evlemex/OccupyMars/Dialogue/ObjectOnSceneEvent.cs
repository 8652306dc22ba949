/*
 * Dialogue event that applies one serialized action to a single scene object: spawn a copy of it,
 * destroy it, or set it active or inactive.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using UltimateSurvival;
    using UnityEngine;

    public class ObjectOnSceneEvent : BaseDialogueEvent
    {
        enum ActionType { SPAWN, DESTROY, SET_ACTIVE }
        [SerializeField]
        private GameObject eventObject;

        [SerializeField]
        private ActionType actionType;

        [SerializeField]
        private Transform spawnTransform;

        [SerializeField]
        private bool setActiveTo;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            switch (actionType) {
                case ActionType.SPAWN:
                    SpawnObjct(spawnTransform);
                    break;
                case ActionType.DESTROY:
                    DestroyObject();
                    break;
                case ActionType.SET_ACTIVE:
                    SetActiveObject(setActiveTo);
                    break;
            }
        }

        /// <summary>
        /// The copy takes only the spawn transform's position; its rotation is identity and it is
        /// not parented to that transform.
        /// </summary>
        private void SpawnObjct(Transform spawnTransform) {
           GameObject.Instantiate(eventObject, spawnTransform.position, Quaternion.identity);
        }

        /// <summary>
        /// Destroys the referenced object itself, not a spawned copy.
        /// </summary>
        private void DestroyObject() {
            GameObject.Destroy(eventObject);
        }

        private void SetActiveObject(bool state) {
            eventObject.SetActive(state);
        }
    }
}
