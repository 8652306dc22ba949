/*
 * Interactable that starts the hacking minigame. While the player aims at it, it shows a
 * translated hint in the first crosshair message slot. When the aim moves away it hides that slot,
 * and on interaction it asks the linked MinigameObject to set up the minigame. The start and
 * update aim callbacks do nothing while the local player is dragging an object or playing the drag
 * animation.
 */
using UltimateSurvival;
using UnityEngine;

namespace  Evlemex.OccupyMars.QuestEventSystem.Hacking
{
    public class HackingMinigameEnabler : InteractableObject
    {
        [SerializeField] private MinigameObject minigameObject;
        
        [SerializeField] private KeyTranslation onHoverTranslation;
        
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;
 
            // Passes true for allowInteraction, whatever value the caller supplied.
            base.OnRaycastStart(player, true);
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);            
            // Text, colour and visibility are set again on every update, so a language change or a
            // change in allowInteraction shows up while the player is still aiming.
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(onHoverTranslation));
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            // After the slot is hidden, its text is reset to a single space.
            GameController.Crossair.listOfMessages[0].SetText(" ");
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            base.OnInteract(player);
            
            minigameObject.SetupMinigame();
        }
    }
}
