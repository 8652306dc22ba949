/*
 * Marks a landmark visited when an object tagged Player enters its collider, flags the landmark's
 * saved record for rewrite and unlocks its Sign through the controller. PlayerVisit disables the
 * collider, so the visit fires once, and the load path also calls it to restore visits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.TechTree;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class LandMarkTrigger : MonoBehaviour
    {
        [SerializeField]
        LandMarkSpawnedObject landMarkSpawnedObject;

        [SerializeField]
        private Collider trigger;

        private bool visited = false;

        public bool Visited => visited;

        void OnTriggerEnter(Collider other)
        {
            if (other.transform.CompareTag("Player"))
            {
                PlayerVisit();
                landMarkSpawnedObject.LandMarkSpawnedObjectNotMono.NeedUpdate = true;
                GameControllerSecond.Instance.LandMarkSpawnedObjectController.UnlockSign(landMarkSpawnedObject.Sign, false);
            }
        }

        public void PlayerVisit()
        {
            trigger.enabled = false;
            visited = true;
        }
    }
}
