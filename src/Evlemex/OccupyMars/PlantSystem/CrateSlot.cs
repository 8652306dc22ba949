/*
 * Holds one plant in a crate. A plant comes in either from a planting place or passed in directly;
 * it is then put on the first-person layer, its colliders are switched off, and it is parented at
 * the crate's origin. It leaves either by being seated into a place, which also raises the seeding
 * game event, or by being destroyed. currentPlant is the only state, and it must be set before
 * SeatPlant or removePlant is called.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class CrateSlot : MonoBehaviour
    {
        public Plant currentPlant;
        public PlotIndicator plotIndicator;
        
        /// <summary>
        /// The plant is read from the place before MovePlantToCrate is called, and the shared setup
        /// runs last, once currentPlant is set.
        /// </summary>
        public void AddPlant(PlaceForPlant place)
        {
            currentPlant = place.GetPlant();
            place.MovePlantToCrate();
            AddPlantSub();
        }
        
        public void AddPlant(Plant newPlant)
        {
            currentPlant = newPlant;
            AddPlantSub();
        }

        /// <summary>
        /// Only the plant, its children and its grandchildren get the FIRST_PERSON layer, so deeper
        /// descendants keep their layer. Colliders on the root and on every child, including
        /// inactive ones, are disabled before the plant is reparented.
        /// </summary>
        protected void AddPlantSub()
        {
            currentPlant.gameObject.layer = Values.LayerValue.FIRST_PERSON;
            for (int i = 0; i < currentPlant.transform.childCount; i++)
            {
                currentPlant.transform.GetChild(i).gameObject.layer = Values.LayerValue.FIRST_PERSON;
                for (int j = 0; j < currentPlant.transform.GetChild(i).childCount; j++)
                {
                    currentPlant.transform.GetChild(i).GetChild(j).gameObject.layer = Values.LayerValue.FIRST_PERSON;
                }

            }
            Collider COL = currentPlant.GetComponent<Collider>();
            if (COL)
            {
                COL.enabled = false;
            }
            foreach (Collider C in currentPlant.GetComponentsInChildren<Collider>(true))
            {
                C.enabled = false;
            }
            TransportPlant(transform);
        }

        public void SeatPlant(PlaceForPlant place)
        {
            place.MovePlantFromCrate(currentPlant, FPManager.Instance);
            // The event is raised after the move and reads parentPlace from the plant, so
            // currentPlant is cleared only afterwards; with no plant held, this throws
            // NullReferenceException.
            MonoSingleton<GameEvents>.Instance.CallOnPlantSeeded(currentPlant.speciesName, currentPlant.parentPlace.parentPlantsContainer.getTypeName());
            currentPlant = null;
            
        }

        public void removePlant()
        {
            // Unity destroys the object at the end of the frame, but the reference is dropped at
            // once.
            Destroy(currentPlant.gameObject);
            currentPlant = null;
        }

        private void TransportPlant(Transform dst)
        {
            // Scale is reset to one in the crate's local space, so the plant takes on the crate's
            // scale.
            currentPlant.transform.parent = dst.transform;
            currentPlant.transform.localPosition = Vector3.zero;
            currentPlant.transform.localRotation = Quaternion.identity;
            currentPlant.transform.localScale = Vector3.one;
        }
    }
}
