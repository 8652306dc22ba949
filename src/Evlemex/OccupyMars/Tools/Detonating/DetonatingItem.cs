/*
 * Base behaviour for items that Detonator can trigger. Activate registers or unregisters the item
 * with Detonator and stores the state in the pickup's Activated property. Use runs the subclass's
 * OnUse, only once when singleUse is set. Start restores the stored activation, and destruction
 * runs EndUse, which unregisters the item and clears the stored flag.
 */
using System;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Tools.Detonating
{
    public abstract class DetonatingItem : MonoBehaviour, IDetonatingItem
    {
        [SerializeField]
        protected ItemPickup pickup;
        [SerializeField]
        protected bool singleUse;
        protected Transform ownTransform;
        protected bool isActivated, detonated;

        public abstract bool Interactable { get; }

        protected abstract void OnUse();

        public Transform Transform { get { if (ownTransform == null) { ownTransform = transform; } return ownTransform; } }
        public ItemPickup Pickup { get { return pickup; } }

        protected virtual void Start()
        {
            bool lastActivationState = pickup.ItemToAdd.GetPropertyValue("Activated").Bool;

            // Saved activation is restored only for a stack of exactly one item.
            if (pickup.ItemToAdd.CurrentInStack == 1)
            {
                Activate(lastActivationState);
            }
        }

        protected virtual void OnDestroy()
        {
            EndUse();
        }

        protected virtual void EndUse()
        {
            bool usingMyItem = isActivated;

            // The target is removed only while both GUIController and GameControllerSecond
            // instances exist.
            if(usingMyItem && MonoSingleton<GUIController>.Instance && MonoSingleton<GameControllerSecond>.Instance)
            {
                TargetManager.RemoveTransformTarget(transform);
            }

            if (isActivated)
            {
                Detonator.ToggleDetonatingItem(this, false);
            }
            
            isActivated = false;
            pickup.ItemToAdd.GetPropertyValue("Activated").SetValue(ItemProperty.Type.Bool, false);
        }

        public void Use()
        {
            if (detonated)
            {
                return;
            }

            // detonated is set before OnUse, so any later Use call returns at once.
            if (singleUse)
            {
                detonated = true;
            }

            OnUse();
        }

        public void Activate(bool activationState)
        {
            // Setting the current state again does nothing, so Detonator is not toggled twice and
            // no save is triggered.
            if (isActivated == activationState)
            {
                return;
            }

            isActivated = activationState;

            Detonator.ToggleDetonatingItem(this, isActivated);
            pickup.ItemToAdd.GetPropertyValue("Activated").SetValue(ItemProperty.Type.Bool, isActivated);
            pickup.initSave();
        }
    }
}
