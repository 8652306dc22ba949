using UnityEngine;

namespace KnowlageTarget
{
    /// <summary>
    /// This component add some logistic in use for listening lod event
    /// </summary>
    public class KnowledgeTargetLodListener : MonoBehaviour
    {
        private KnowledgeTargetNavigation targetNavigation;
        private int LODNumber;

        public void Init(KnowledgeTargetNavigation controller, int id)
        {
            targetNavigation = controller;
            LODNumber = id;
        }

        /// <summary>
        /// Fires when this LOD's renderer becomes visible to any camera. Init must have run before
        /// then.
        /// </summary>
        private void OnBecameVisible()
        {
            targetNavigation.OnLodChange(LODNumber);
        }
    }
}
