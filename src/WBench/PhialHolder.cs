/*
 * A rack that accepts the grabbed item only when its type matches requiredType. OnInteraction
 * places the item in the first free HolderSpot, moves that spot from spotsToUse to takenSpots, and
 * has the grab controller let go of the item. RestoreSpot moves a spot back. Init builds both
 * lists from basePhialPositions and initialises each spot with this holder.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using DG.Tweening;

namespace WBench
{
    public class PhialHolder : BaseStationFunctionality
    {

        [SerializeField]
        WorkbenchEnums.InteractableType requiredType;
        [SerializeField]
        List<HolderSpot> basePhialPositions;

        public List<HolderSpot> spotsToUse;

        List<HolderSpot> takenSpots;

        public ChemlabTable controller;

        public WorkbenchEnums.InteractableType RequiredType=> requiredType;
        public List<HolderSpot> BasePhialPositions => basePhialPositions;
       

        public override void Init(BaseInteractableWorkbench interactable)
        {
            base.Init(interactable);
            spotsToUse = new List<HolderSpot>();
            takenSpots = new List<HolderSpot>();

            spotsToUse.AddRange(basePhialPositions);
            foreach (HolderSpot s in spotsToUse)
            {
                s.Init(this);
            }
        }

        public void RestoreSpot(HolderSpot spot)
        {
            takenSpots.Remove(spot);
            // A restored spot goes to the end of the free list, so the order of use can drift from
            // the original order.
            spotsToUse.Add(spot);
        }

        public override void OnInteraction(ChemlabTable controller) 
        {
            // Does nothing when the hand is empty.
            if (controller.grabController.currentGrabbedObject == null)
            {
                return;
            }
            if (controller.grabController.currentGrabbedObject.TypeOfInteractable == requiredType)
            {
                // When the rack is full, the interaction is ignored.
                if (spotsToUse.Count > 0)
                {
                    HolderSpot spot = spotsToUse[0];

                    spot.UseSpot(controller.grabController.currentGrabbedObject);
                    takenSpots.Add(spot);
                    spotsToUse.Remove(spot);
                    controller.grabController.LeftItem();
                    controller.ManageHolders(null);
                }
            }
        }
    }

    
}
