/*
 * Holds one left-over item and, each frame, pulls it toward the spot's position raised by the
 * item's GrabAdditionalHeight. Spots compare by positionOrder, so LeftOverPositions can sort its
 * free list.
 */
using UnityEngine;
using DG.Tweening;

namespace WBench
{
    public class LeftSpot : BaseSpot, System.IComparable<LeftSpot>
    {
        public LeftOverPositions controller;

        public int positionOrder;

        private void Start()
        {
            isAnimated = false;
        }

        private void Update()
        {
            RepositionItem();
        }

        public void RepositionItem()
        {
            if (currentHoldedItem != null)
            {
                Vector3 position = transform.position;
                position.y += currentHoldedItem.GrabAdditionalHeight;
                // Moves about 5 × deltaTime of the remaining distance each frame, which is roughly
                // 8% at 60 fps, so the item eases into place.
                currentHoldedItem.transform.position = Vector3.Lerp(currentHoldedItem.transform.position, position, Time.deltaTime * 5f);
            }
        }

        public override void UseSpot(BaseInteractableWorkbench item)
        {
            base.UseSpot(item);          
            if(item != null)
            {
                currentHoldedItem = item;
                currentHoldedItem.MakeInteractable(true);
            }        
        }
        public override void TakeItemFromSpot()
        {
            base.TakeItemFromSpot();
            // The spot is cleared before the pool is told, so the spot goes back to the free list
            // empty.
            currentHoldedItem = null;
            controller.OnSpotReleased(this);
        }

        public int CompareTo(LeftSpot other)
        {
            return positionOrder.CompareTo(other.positionOrder);
        }
    }
}
