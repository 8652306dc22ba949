using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    /// <summary>
    /// Player takes this handler by pressing E. From now he can charge his battery depending on set mode
    /// </summary>
    public class SuitBatteryChargingHandler : InteractableObject
    {
        private enum PowerSource
        {
            PowerContainer,
            Hangar,
            SinglePowerDevice,
            PowerUsageController
        }
        
        [SerializeField] private PowerSource powerSource;
        [SerializeField] private PowerContainer powerContainer;
        [SerializeField] private DoorOpenerPanel hangarDoorOpenerPanel;
        [SerializeField] private SinglePowerDevice singlePowerDevice;
        [SerializeField] private bool checkIfHangarSocketHasOutputSet;
        [Header("Translation")]
        // Text that appears when player clicks a charging handler
        [SerializeField] private KeyTranslation interactionText;
        
        
        public SinglePowerDevice SinglePowerDevice
        {
            get => singlePowerDevice;
            set => singlePowerDevice = value;
        }
        
        private float lastTimeInteract;
        private bool isUsing;

        
        /// <summary>
        /// Called when panel is trying to charge from battery element - space pressed
        /// </summary>
        /// <param name="socketId">Socket to go to</param>
        public void StartCharging(int socketId)
        {
            HandleInteract(socketId);
        }

        /// <summary>
        /// Called when panel is trying to charge from battery element - space unpressed
        /// </summary>
        public void StopCharging()
        {
            OnCancelUsing();
        }

        private void ChargeFromHangar(bool charge, int? socketId)
        {
            singlePowerDevice.stopChargingSuit();
            if (!charge)
                return;
            
            // When the check is on, charging starts only if the door panel has more than zero
            // output set for this socket. Otherwise the player gets the no-power console message.
            // A null socket (E pressed on the handler) has no socket to check, as for the container.
            if(checkIfHangarSocketHasOutputSet == true)
            {
                if (!socketId.HasValue || hangarDoorOpenerPanel.TargetDistribution[socketId.Value] > 0)
                    singlePowerDevice.startChargingSuit();
                else
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower));
            }
            else
                singlePowerDevice.startChargingSuit();
        }

        private void ChargeFromPowerContainer(bool charge, int? socketId)
        {
            powerContainer.stopChargingSuit();
            if (!charge)
                return;
            
            // A null socket comes from pressing E through OnInteract, and uses the plug overload
            // that takes no socket. The panel passes an explicit socket id.
            if (socketId == null)
                powerContainer.startChargingSuitPlug();
            else
                powerContainer.startChargingSuitPlug(socketId.Value);
        }

        private void ChargeFromSinglePowerDevice(bool charge, int? socketId)
        {
            singlePowerDevice.stopChargingSuit();
            if (!charge)
                return;
            
            singlePowerDevice.startChargingSuit();
        }
        
        
        /// <summary>
        /// Every source path stops charging first and starts again only when shouldCharge is true,
        /// so repeated StartCharging calls restart the charge instead of stacking it.
        /// PowerUsageController has no case and falls to default, which does nothing.
        /// </summary>
        private void Charge(bool shouldCharge, int? socketId)
        {
            switch (powerSource)
            {
                case PowerSource.PowerContainer:
                    ChargeFromPowerContainer(shouldCharge, socketId);
                    break;
                case PowerSource.Hangar:
                    ChargeFromHangar(shouldCharge, socketId);
                    break;
                case PowerSource.SinglePowerDevice:
                    ChargeFromSinglePowerDevice(shouldCharge, socketId);
                    break;
                default:
                    return;
            }
        }

        
        private void HandleInteract(int? socketId)
        {
            // While the player drags an object or its drag animation plays, interaction is ignored
            // entirely: no sound and no charging.
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;
            
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips, (int)SoundManager.Sounds.OpenPopup, false);
            
            // isUsing makes sure OnCancel is subscribed only once, however many times the player
            // interacts or the panel calls StartCharging.
            if (!isUsing)
            {
                isUsing = true;
                PlayerInputHandler.OnCancel += OnCancelUsing;
            }

            Charge(true, socketId);
        }

        private void OnCancelUsing()
        {
            if (isUsing)
            {
                isUsing = false;
                PlayerInputHandler.OnCancel -= OnCancelUsing;
            }
            
            // Stop is issued even when isUsing was already false, so a cancel always leaves the
            // selected source not charging.
            Charge(false, null);
        }

        
        public override void OnInteract(PlayerEventHandler player)
        {
            HandleInteract(null);
        }
        

        public override void OnInteractEnd(PlayerEventHandler player)
        {
            OnCancelUsing();
        }
        
        
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            //This UI part could get wrecked when "You Can't Interact" sooner. Just an extra precausion + metal chestpiece damage debug can't be seen that well
            if(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
            
            base.OnRaycastStart(player, allowInteraction);
            GameController.Crossair.listOfMessages[(int)CrosshairManager.Message.InteractHand].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[(int)CrosshairManager.Message.InteractHand].SetText(Language.Get(interactionText));
        }
        
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            //This UI part could get wrecked when "You Can't Interact" sooner. Just an extra precausion + metal chestpiece damage debug can't be seen that well
            if(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
            
            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[(int)CrosshairManager.Message.InteractHand].UpdateTextColor(allowInteraction);
        }
        
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            // This runs even while dragging, unlike start and update, so the hand prompt is always
            // hidden and cleared when the ray leaves.
            GameController.Crossair.listOfMessages[(int)CrosshairManager.Message.InteractHand].Toggle(false, false);
            GameController.Crossair.listOfMessages[(int)CrosshairManager.Message.InteractHand].SetText("");
        }
        
        private void OnDestroy()
        {
            // Removing a handler that was never added is a no-op in C#, so this is harmless when
            // charging was never started.
            PlayerInputHandler.OnCancel -= OnCancelUsing;
        }
    }
}
