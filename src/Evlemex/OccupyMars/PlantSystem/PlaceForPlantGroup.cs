/*
 * Groups several planting places behind one shared plot indicator: the first listed place acts as
 * master and holds any stage-4-or-higher plant for the group, and canHaveIVStage decides whether
 * such plants are allowed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class PlaceForPlantGroup : MonoBehaviour
    {
        [SerializeField]
        protected PlotIndicator plotIndicator;

        [SerializeField]
        protected List<PlaceForPlant> placesForPlant = new List<PlaceForPlant>();

        [SerializeField]
        protected bool canHaveIVStage = true;

        public PlaceForPlant GetMasterPlaceForPlant()
        {
            // Inspector order decides the master; an empty list throws here.
            return placesForPlant[0];
        }

        public PlotIndicator PlotIndicator
        {
            get
            {
                return plotIndicator;
            }
        }

        public List<PlaceForPlant> PlacesForPlant
        {
            get
            {
                return placesForPlant;
            }
        }

        public bool CanHaveIVStage
        {
            get
            {
                return canHaveIVStage;
            }
        }

        void Awake()
        {
            plotIndicator.Init();
        }
    }
}
