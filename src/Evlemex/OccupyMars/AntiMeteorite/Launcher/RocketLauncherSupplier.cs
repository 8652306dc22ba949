/*
 * Interaction point where the player loads rocket ammo into a launcher. While it is activated and
 * the player is not in a vehicle, interacting with a dragged object that has an
 * IRocketLauncherSupply component raises OnAddAmmo with that component. RocketLauncher subscribes
 * to this to do the loading. Looking at it while dragging an ItemPickup with the checked item id
 * shows a supply prompt in crosshair message slot 0, and ending the raycast hides and clears that
 * slot. Activate and Deactivate only flip the flag that gates interaction and the prompt.
 */
using Evlemex.OccupyMars.AntiMeteorite.Data;
using System;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    [RequireComponent(typeof(Collider))]
    public class RocketLauncherSupplier : InteractableObject
    {
        [SerializeField] private bool activated;

        [SerializeField] private Collider collider;

        /// <summary>
        /// Backing delegate for OnAddAmmo, invoked only from OnInteract.
        /// </summary>
        private Action<IRocketLauncherSupply> addAmmo;

        public event Action<IRocketLauncherSupply> OnAddAmmo
        {
            add => addAmmo += value;

            remove => addAmmo -= value;
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle || !activated)
                return;
            if (player.SelectedDragableObject.Get() != null)
            {
                // ammoComponent stays null when the dragged object lacks the component, so nothing
                // is raised.
                player.SelectedDragableObject.Get().TryGetComponent(out IRocketLauncherSupply ammoComponent);

                if (ammoComponent != null)
                {
                    addAmmo?.Invoke(ammoComponent);
                }
            }
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction = true)
        {
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle || !activated)
                return;

            if (player.SelectedDragableObject.Get() == null)
                return;

            // Anything that is not an ItemPickup yields null here, which never equals the id, so
            // no prompt is shown.
            if ((player.SelectedDragableObject.Get() as ItemPickup)?.ItemToAdd.Id != 271)
                return;

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Supply));

        }

        /// <summary>
        /// Unlike the other handlers this skips the activation and vehicle checks, so message slot
        /// 0 is always hidden and cleared.
        /// </summary>
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }

        public void Activate()
        {
            activated = true;
        }

        public void Deactivate()
        {
            activated = false;
        }
    }
}
