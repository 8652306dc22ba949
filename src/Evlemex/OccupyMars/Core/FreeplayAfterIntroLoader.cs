/*
 * Runs once when the component wakes: if the data manager's current additional modes include
 * DestroyedBaseQuest it starts the destroyed-base quest, otherwise it starts a new freeplay.
 */
namespace Evlemex.OccupyMars.Core {
    using UnityEngine;
    using UnityEngine.SceneManagement;

    // A place to create a new freeplay without menu.
    public class FreeplayAfterIntroLoader : MonoBehaviour {
        private void Awake() {
            if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest) == true) {
                DataManager.Instance.StartDestroyedBase();
            } else {
                DataManager.Instance.NewFreePlay();
            }
        }
    }
}
