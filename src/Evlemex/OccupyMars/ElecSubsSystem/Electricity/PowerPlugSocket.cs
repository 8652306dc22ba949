/*
 * A power socket that the player can open, close, plug a dragged cable into, or use for suit
 * charging. OnInteract picks one action per interaction and then waits out a cooldown.
 * OnRaycastStart shows the matching prompt, prefixed with the 1-based plug number when the parent
 * hub has more than one plug. getIdInPlugs finds this socket among its parent PowerHubManager's
 * plugs, both for that prompt and for the slot that suit charging uses. OnConnect is virtual so
 * subclasses can change how the cable end is attached.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerPlugSocket : BasePlugSocket
    {
        [SerializeField] protected UnityEvent DoOnConnectCable;

        /// <summary>
        /// Returns this socket's index in the parent hub's plugs list and writes the list length
        /// into plugsCount. Without a hub it reports one plug at index 0. If the socket is not in
        /// the list, IndexOf gives -1.
        /// </summary>
        public override int getIdInPlugs(ref int plugsCount)
        {
            var hub = GetComponentInParent<PowerHubManager>();
            if (hub == null)
            {
                plugsCount = 1;
                return 0;
            }
            else
            {
                plugsCount = hub.plugs.Count;
                return hub.plugs.IndexOf(this);
            }
        }

        /// <summary>
        /// Loading replays a normal interaction.
        /// </summary>
        public override void OnInteractLoad(PlayerEventHandler player)
        {
            OnInteract(player);
        }
        public override void OnInteract(PlayerEventHandler player)
        {
            // Nothing happens during the cooldown or while a cable is already connected.
            if (Time.time > m_NextTimeCanInteract && !Connected)
            {
                // A broken socket ignores interaction entirely, including opening and closing.
                if (socketStatus == PlugSocketStatus.Broken){
                    return;
                }
                // While open, the priority is: connect a held cable, then the attached
                // interactable use, then close the socket.
                if (Open)
                {
                    IDragCable findCable;
                    // A cable connects only if the player holds a dragable object carrying an
                    // IDragCable and canConnectCable is set. The hotbar selection is reset before
                    // connecting.
                    if(GameController.LocalPlayer.SelectedDragableObject.Get() != null && GameController.LocalPlayer.SelectedDragableObject.Get().TryGetComponent(out findCable) && canConnectCable)
                    {
                        UltimateSurvivalMod.GameControllerSecond.hotbar.resetSelectedSlot();
                        DoOnConnectCable.Invoke();
                        OnConnect(findCable);
                        return;
                    }
                    if (InteractableUse != null)
                    {
                        interactableUseStarted = true;
                        // The suit charging handler receives this socket's plug index instead of
                        // the player; tmp only absorbs the plug count.
                        if(interactableUse is SuitBatteryChargingHandler battChg)
                        {
                            int tmp = 0;
                            battChg.StartCharging(getIdInPlugs(ref tmp));

                        }
                        else
                            InteractableUse.OnInteract(player);
                        
                        return;
                    }
                    // Stops any running door animation, starts one toward the opposite of the
                    // current open state and sets the next allowed interaction time.
                    StopAllCoroutines();
                    StartCoroutine(C_DoAnimation(!m_Open, false));
                    m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;
                    if (m_Open)
                        MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorOpen);
                    else
                        MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorClose);
                    return;
                }
                // A closed socket can only be toggled.
                StopAllCoroutines();
                StartCoroutine(C_DoAnimation(!m_Open, false));
                m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;
                if (m_Open)
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorOpen);
                else
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorClose);
            }
        }
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastStart(player, allowInteraction);

            // Connected sockets hide the prompt text.
            if (Connected)
            {
                GameController.Crossair.listOfMessages[0].Toggle(false, allowInteraction);
                toogle = false;
                GameController.Crossair.listOfMessages[0].SetText("");
            }
            else
            {
                int plugCount = 0;
                // ldx is the 1-based plug number shown in the prompt. For example, the third plug
                // of a four-plug hub gets the prefix "3" and a newline; a hubless or single-plug
                // socket shows no number.
                int ldx = getIdInPlugs(ref plugCount) + 1;
                GameController.Crossair.m_CurrentCrosshair.SetActive(false);
                GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                toogle = true;
                if (Open)
                {
                    // The prompt mirrors the priority in OnInteract: connect, then close when
                    // there is no interactable use, otherwise charge suit.
                    if(GameController.LocalPlayer.SelectedDragableObject.Get()  != null && GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<IDragCable>() != null && canConnectCable)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((plugCount > 1 ? ldx.ToString() + "\n" : "") + Language.Get(KeyTranslation.ConnectPlug));
                    }
                    else if(InteractableUse == null)
                        GameController.Crossair.listOfMessages[0].SetText((plugCount > 1 ? ldx.ToString() + "\n" : "") + Language.Get(KeyTranslation.CloseSocket));
                    else
                        GameController.Crossair.listOfMessages[0].SetText((plugCount > 1 ? ldx.ToString() + "\n" : "") + Language.Get(KeyTranslation.ChargeSuit));
                }else
                    GameController.Crossair.listOfMessages[0].SetText((plugCount > 1 ? ldx.ToString() + "\n" : "") + Language.Get(KeyTranslation.OpenSocket));
            }
            // The HP circle shows currentHP as a fraction of 100.
            MonoSingleton<HPCirclePanel>.Instance.fillImage(currentHP / 100f);
            MonoSingleton<HPCirclePanel>.Instance.show();
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// If the cable accepts this socket, and the cable's opposite end is waiting to be picked
        /// up, the flag is cleared and the local player interacts with that end.
        /// </summary>
        protected virtual void OnConnect(IDragCable connectingDragCable)
        {
            if (connectingDragCable.FoundPowerPlug(Socket, true, true)) //sets foundCableKey
            {
                if (connectingDragCable.GetOppositeCable().ReadyToPickUp)
                {
                    connectingDragCable.GetOppositeCable().ReadyToPickUp = false;
                    connectingDragCable.GetOppositeCable().OnInteract(GameController.LocalPlayer);
                }
            }
        }
    }
}
