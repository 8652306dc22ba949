/*
 * Calls Awake by hand on each plant container assigned in the inspector, in array order, when this
 * component starts.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class BasePlantContainerParent : MonoBehaviour
	{
        [SerializeField]
		protected BasePlantsContainer[] plantContainers;

        private void Start()
        {
            for (int i = 0; i < this.plantContainers.Length; i++)
            {
                this.plantContainers[i].Awake();
            }
        }
    }
}
