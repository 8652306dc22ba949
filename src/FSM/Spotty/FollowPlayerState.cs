/*
 * Keeps Spotty next to the player. It targets the player, walks to within the stop distance, then
 * plays an idle look-around and enables the pet collider. When Spotty is out of the player's view
 * radius or stuck, PrepareTeleport freezes movement and starts a teleport coroutine on spottyAI;
 * back in view, it stops the coroutine and restores movement. teleportCoroutineRef is the one
 * handle both paths share, so only one teleport runs at a time. Riding a vehicle or being plugged
 * into a cable hands control to the Stay state.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty follows and idles near the player
    /// The start state when Spotty is spawned
    /// Is changed when Spotty don't in player view radius
    /// </summary>
    public class FollowPlayerState : SpottyState
    {
        private Coroutine teleportCoroutineRef;
        /// <summary>
        /// Marks that this state started the idle animation, so that only this animation is
        /// cancelled when Spotty walks off.
        /// </summary>
        private bool isIdleCalled;

        public FollowPlayerState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyFollowState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyFollowTaskDisc);
            this.isCanRecharge = true;
            isIdleCalled = false;
        }

        public override void OnStateEnter()
        {   
            base.OnStateEnter();

            teleportCoroutineRef = null;
            spottyAI.STC.SetTarget(spottyAI.Player, true, true);
            
            // Any cable is unplugged on entry; a cable still connected later sends Spotty to Stay.
            if(spottyAI.ConnectedCable)
            {
                spottyAI.DisconnectCable();
            }

            // A 4-unit stop distance keeps Spotty a short way from the player instead of right
            // against them.
            spottyAI.StopDistance = 4f;
            powerConsumption = 0.015f;
        }

        public override System.Type LogicUpdate()
        {
            System.Type result = base.LogicUpdate();
            if (result != null)
                return result;

            if(GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            {
                return spottyAI.Stay.GetType();
            }

            if(spottyAI.ConnectedCable)
            {
                return spottyAI.Stay.GetType();
            }

            if (spottyAI.IsSpottyEnabled)
            {
                // The two flags are opposites. Together with the stuck check, exactly one branch
                // runs each frame: out of view or stuck starts the teleport, and in view and not
                // stuck cancels it.
                bool isTeleport = !spottyAI.STC.InPlayerViewRadius;
                bool isStayNear = spottyAI.STC.InPlayerViewRadius;

                if (isTeleport || spottyAI.AgentML.IsStucked)
                {
                    PrepareTeleport(teleportCoroutineRef, true);
                }
                else if (isStayNear && !spottyAI.AgentML.IsStucked)
                {
                    PrepareTeleport(teleportCoroutineRef,false);
                }

                spottyAI.STC.GoToTarget(spottyAI.STC.Target);

                // The pet collider is active only while Spotty stands idle at the player.
                if (spottyAI.AgentML.IsAtTarget() && spottyAI.IsSpottyAvailable())
                {
                    spottyAI.PetSpottyCollider.SetActive(true);
                    if (!spottyAI.IsAnimationCalled)
                    {
                        spottyAI.PlayAnimation(10, "Spotty|Idle_LookAround", false, false);
                        isIdleCalled = true;
                    }
                }
                else
                {
                    // The idle call is cancelled only once no animation is playing, so a
                    // look-around already in progress is allowed to finish.
                    if (!spottyAI.IsPlayingAnimations && isIdleCalled)
                    {
                        spottyAI.CancelAnimationCall();
                        isIdleCalled = false;
                    }
                    spottyAI.PetSpottyCollider.SetActive(false);
                }
            }

            return null;
        }
      
        /// <summary>
        /// Restores logic, hides the pet collider, and cancels any pending teleport; passing false
        /// also re-enables movement.
        /// </summary>
        public override void OnStateExit()
        {
            spottyAI.SetActiveLogic(true);
            spottyAI.PetSpottyCollider.SetActive(false);
           
            PrepareTeleport(teleportCoroutineRef, false);
            base.OnStateExit();
        }

        /// <summary>
        /// Starts a teleport only if no handle exists, and stops one only if a handle exists. In
        /// every case it sets movement to the opposite of isTeleport.
        /// </summary>
        private void PrepareTeleport(Coroutine teleportCoroutine, bool isTeleport)
        {
            if (teleportCoroutine == null && isTeleport)
            {
                teleportCoroutineRef = spottyAI.StartCoroutine(spottyAI.TeleportSpottyToPlayer(2f, 15f));
            }
            else if (teleportCoroutineRef != null && !isTeleport)
            {
                spottyAI.StopCoroutine(teleportCoroutineRef);
                teleportCoroutineRef = null;
            }

            spottyAI.AgentML.EnableMovement(!isTeleport);
        }
    }
}
