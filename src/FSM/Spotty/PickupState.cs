/*
 * Collects loose items of the requested kinds. It targets the nearest pickable item matching
 * TargetItemsData, walks to it and plays the pickup animation, and searches again whenever the
 * target is cleared. Each frame it reads the target's ItemPickup to check whether its whole stack
 * still fits, and it drops a target the player is dragging. It goes back to following when nothing
 * is found or the inventory is full.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty picks up items near him
    /// Is changed when Spotty receives order to pick up an item 
    /// </summary>
    public class PickupState : SpottyState
    {
        /// <summary>
        /// The stack of the latest target; it keeps its last value after the target is cleared,
        /// until another target replaces it.
        /// </summary>
        private SavableItem currentTargetData;
        private List<ItemData> targetItemsData;

        public List<ItemData> TargetItemsData { get => targetItemsData; set => targetItemsData = value; }

        public PickupState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyPickupState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyPickupTaskDisc);
            this.isCanRecharge = false;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            if (targetItemsData != null)
            {
                // The search also returns a flag, isInventoryReady, which is stored as
                // IsInventoryFull.
                spottyAI.STC.SetTarget(spottyAI.STC.FindPickableItem(targetItemsData, out bool isInventoryReady), true, true);
                spottyAI.IsInventoryFull = isInventoryReady;
            }

            spottyAI.StopDistance = 1.5f;
            powerConsumption = 0.015f;
        }

        public override System.Type LogicUpdate()
        {
            // The base result is held back until the target has been refreshed, so a fresh search
            // happens even on a frame that ends in a state change.
            System.Type result = base.LogicUpdate();

            if (spottyAI.STC.Target == null)
            {
                spottyAI.STC.SetTarget(spottyAI.STC.FindPickableItem(targetItemsData, out bool isInventoryReady), true);
                spottyAI.IsInventoryFull = isInventoryReady;
            }

            if (spottyAI.STC.Target != null)
            {
                // Every target from FindPickableItem is expected to carry an ItemPickup.
                currentTargetData = spottyAI.STC.Target.GetComponent<ItemPickup>().ItemToAdd;
            }

            if (result != null)
                return result;

            if (spottyAI.IsInventoryFull)
            {
                return FullInventory();
            }

            if (spottyAI.STC.Target == null)
            {
                return NoItemsFound();
            }

            spottyAI.STC.GoToTarget(spottyAI.STC.Target);

            if (spottyAI.AgentML.IsAtTarget() && spottyAI.IsSpottyAvailable())
            {
                spottyAI.STC.FaceToTarget(spottyAI.STC.Target.transform);
                if (!spottyAI.IsAnimationCalled)
                {
                    spottyAI.PlayAnimation(1, "Spotty|Pickup", false);
                }
            }

            // A target picked up by the player is dropped, and the next frame searches for another
            // item.
            if(spottyAI.STC.IsItemCurrentlyDragged(spottyAI.STC.Target.GetComponent<DragableObject>()))
            {
                spottyAI.STC.SetTarget(null,false);
            }

            if(currentTargetData != null)
            {
                // Uses the full stack size, so a stack of 5 with room for only 4 marks the
                // inventory as full.
                spottyAI.IsInventoryFull = !spottyAI.IsItemCanBeAdded(currentTargetData.ItemData, currentTargetData.CurrentInStack);
            }    

            return null;
        }

        public override void OnStateExit()
        {
            base.OnStateExit();
        }
    }
}
