/*
 * Forwards player interaction to UnityEvents wired in the inspector. OnInteract alternates between
 * OnIteract and OnIteractAgain, but only when OnIteractAgain has persistent listeners. It also
 * subscribes OnCancelUsing to the input handler's static cancel event, so a cancel input fires
 * OnCancel once. Interaction passes only when not blocked and after the cooldown measured from the
 * last accepted interaction. The result of that check also gates the hold and end events. The
 * raycast callbacks show a translated prompt on the crosshair label.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.Utils
{
    public class DoOnInteract : InteractableObject
    {
        [SerializeField] protected UnityEvent OnIteract;
        [SerializeField] protected UnityEvent OnIteractAgain;
        [SerializeField] protected UnityEvent OnCancel;
        [SerializeField] protected UnityEvent OnInteractHoldEvent;
        [SerializeField] protected UnityEvent OnInteractEndEvent;
        
        [SerializeField] public KeyTranslation InteractionText = KeyTranslation.None;

        protected bool interactionStartSuccess;
        [HideInInspector] public bool isUsing = false;
        [SerializeField] protected float timeAfterInteract = 0;
        protected float lastTimeInteract;
        private bool blockInteraction = false;
        public bool BlockInteraction { get => blockInteraction; set => blockInteraction = value; }
        
        /***------------------------------------------------------------------------------------------------------***/
        public override void OnInteract(PlayerEventHandler player)
        {
            // Sitting blocks interaction here, while the raycast prompt callbacks check only
            // dragging.
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.Sit.Active)
                return;
            
            // InteractCondition also records interactionStartSuccess, which OnInteractHold and
            // OnInteractEnd read later.
            if (!InteractCondition())
                return;

            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

            // The cooldown stamp is set only for accepted interactions. With timeAfterInteract 2
            // and a press at 10s, the next press is accepted at 12s or later.
            lastTimeInteract = Time.time;

            if (isUsing)
            {
                if (OnIteractAgain != null)
                    OnIteractAgain.Invoke();

                isUsing = false;
            }
            else
            {
                if (OnIteract != null)
                    OnIteract.Invoke();

                // Only inspector (persistent) listeners are counted here, so with none the object
                // stays out of the "using" state and every press fires OnIteract.
                if(OnIteractAgain.GetPersistentEventCount() > 0)
                    isUsing = true;
                
                if (OnCancel != null)
                {
                    // Removing before adding keeps a single subscription no matter how many times
                    // the player interacts.
                    PlayerInputHandler.OnCancel -= OnCancelUsing;
                    PlayerInputHandler.OnCancel += OnCancelUsing;
                }
            }
        }
        public override void OnInteractHold(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.Sit.Active)
                return;
            
            // If blockInteraction made the last check fail early, interactionStartSuccess still
            // holds its value from the check before.
            if (interactionStartSuccess && OnInteractHoldEvent != null)
                OnInteractHoldEvent.Invoke();
        }
        public override void OnInteractEnd(PlayerEventHandler player)
        {
            if (interactionStartSuccess && OnInteractEndEvent != null)
                OnInteractEndEvent.Invoke();
        }

        protected virtual bool InteractCondition()
        {
            if (blockInteraction)
                return false;
            
            // With the default timeAfterInteract of 0, this is true for any press at or after the
            // previous one.
            interactionStartSuccess = (Time.time >= (lastTimeInteract + timeAfterInteract));
                return interactionStartSuccess;
        }

        private void OnDestroy()
        {
            // The cancel event is static, so it would keep calling this component after
            // destruction unless it is removed here.
            PlayerInputHandler.OnCancel -= OnCancelUsing;            
        }

        public void OnCancelUsing()
        {
            if (OnCancel != null)
                OnCancel.Invoke();
            
            // It unsubscribes itself, so one cancel input fires OnCancel once per interaction that
            // subscribed.
            PlayerInputHandler.OnCancel -= OnCancelUsing;
        }
        
        /***------------------------------------------------------------------------------------------------------***/
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            base.OnRaycastStart(player, allowInteraction);

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(InteractionText));
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            base.OnRaycastUpdate(player, allowInteraction);

            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            // The text is cleared as well as hidden, so no stale prompt remains for the next
            // object.
            GameController.Crossair.listOfMessages[0].SetText("");
        }
        
        /********Debuging***********/
        [ContextMenu("OnInteractExecute")]
        public void OnInteractExecute()
        {
            // This inspector context-menu entry fires OnIteract directly, skipping the drag, block
            // and cooldown checks, the sound and the isUsing toggle.
            OnIteract.Invoke();
        }
    }
}
