/*
 * Interaction point for a landmark. Looking at it shows its localized prompt in crosshair message
 * slot 0; interacting plays an interface sound, runs the base interaction and asks the linked
 * LandMarkSpawnedObject for its items. While the player is dragging an object, interaction and
 * raycast start and update are ignored.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class LandMarkInteractable : InteractableObject
    {
        [SerializeField]
        private KeyTranslation InteractionText = KeyTranslation.None;
        [SerializeField]
        private LandMarkSpawnedObject landMarkSpawnedObject;

        public override void OnInteract(PlayerEventHandler player)
        {
            // Dragging blocks the interaction entirely, including the sound.
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

            base.OnInteract(player);
            landMarkSpawnedObject.TryGetItems();
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            base.OnRaycastStart(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(this.InteractionText));
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// Not gated on dragging, so the prompt is always hidden and cleared when the look ends,
        /// even if dragging began meanwhile.
        /// </summary>
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }
    }
}
