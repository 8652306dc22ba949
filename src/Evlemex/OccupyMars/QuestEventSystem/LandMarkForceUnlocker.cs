/*
 * When the start button is clicked, asks the landmark controller to unlock the landmark at this
 * object's transform, passing true. The handler is removed in OnDestroy so destroyed objects are
 * not called.
 */
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class LandMarkForceUnlocker : MonoBehaviour
    {
        private void Awake()
        {
            DataManager.OnStartButtonClick += UnlockForce;
        }

        private void OnDestroy()
        {
            DataManager.OnStartButtonClick -= UnlockForce;
        }

        protected void UnlockForce()
        {
            GameControllerSecond.Instance.LandMarkSpawnedObjectController.CheckPositionAndUnlock(this.transform, true);
        }
    }
}
