/*
 * Keeps a pool of child LeftSpots where put-down items are placed. Init collects every child
 * LeftSpot, numbers them by order and links them back to this pool. LeftItem fills the first free
 * spot. When a spot is emptied, LeftSpot.TakeItemFromSpot calls OnSpotReleased, which returns the
 * spot to the free list and re-sorts by positionOrder, so the lowest-numbered free spot is always
 * used next.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using DG.Tweening;

namespace WBench
{
    public class LeftOverPositions : MonoBehaviour
    {
        public List<LeftSpot> takenPositions;
        public List<LeftSpot> freePositions;
        public LeftSpot bigPhialPosition;
        public void Init(ChemlabTable controller)
        {
            freePositions = new List<LeftSpot>();
            GetComponentsInChildren(freePositions);
            for (int i = 0; i < freePositions.Count; i++)
            {
                freePositions[i].positionOrder = i;
                freePositions[i].controller = this;
                
            }
        }

        public void LeftItem(BaseInteractableWorkbench item)
        {
            if(item == null) { return; }
            // Big phials skip the pool and always go to bigPhialPosition.
            if(item as BigPhialInteractableChemlab != null)
            {
                bigPhialPosition.UseSpot(item as BigPhialInteractableChemlab);
                (item as BigPhialInteractableChemlab).currentTakenSpot = bigPhialPosition;
                return;
            }
            // When no spot is free, the item is not placed anywhere.
            if (freePositions.Count > 0)
            {
                LeftSpot spot = freePositions[0];
                // A spot that still holds an item is dropped from the free list without being
                // added to takenPositions. The call then retries with the next spot.
                if (spot.currentHoldedItem != null)
                {
                    freePositions.Remove(spot);
                    LeftItem(item);
                    return;
                }

                spot.UseSpot(item);
                takenPositions.Add(spot);
                freePositions.Remove(spot);
                // Records the spot on the item so that taking the item later can release that
                // spot.
                BaseLeftable left = item.gameObject.GetComponent<BaseLeftable>();
                if (left != null)
                {
                    left.spotHolder = spot;
                }
            }
        }

        public void OnSpotReleased(LeftSpot spot)
        {
            takenPositions.Remove(spot);
            freePositions.Add(spot);
            SortPositions();
        }
        public void SortPositions()
        {          
            freePositions.Sort();
        }
    }
}
