/*
 * Takes Spotty to a charging point and plugs it in. On entry it searches for a recharge place, or
 * targets the connected cable if Spotty is already charging. LogicUpdate walks there, stops, and
 * plays the self-plug animation. Until charging starts, it checks that the target cable's paired
 * power unit is still available, and clears the target otherwise so the next frame searches again.
 * With no target or no reachable path it reports no free plugs and returns to the previous state;
 * leaving the state unplugs any cable.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty go for recharging
    /// </summary>
    public class RechargeState : SpottyState
    {
        public RechargeState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyRechargeState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyRechargeTaskDisc);
            // isCanRecharge is true, so the base update leaves a connected cable alone in this
            // state.
            this.isCanRecharge = true;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            if (!spottyAI.IsCharging)
            {
                spottyAI.STC.SetTarget(spottyAI.STC.FindRechargePlace(transform.position), true, true);
            }
            else
            {
                spottyAI.STC.SetTarget(spottyAI.ConnectedCable.gameObject, false, true);
            }

            spottyAI.StopDistance = 1.5f;
            powerConsumption = 0.015f;
        }

        public override System.Type LogicUpdate()
        {
            // A lost target triggers a new search, and any cable still held is released so that
            // Spotty can plug in somewhere else.
            if (spottyAI.STC.Target == null)
            {
                spottyAI.STC.SetTarget(spottyAI.STC.FindRechargePlace(transform.position), true);

                if(spottyAI.ConnectedCable != null)
                {
                    spottyAI.ConnectedCable.disconnectAutomatically();
                }
            }

            System.Type result = base.LogicUpdate();
            if (result != null)
                return result;

            if (spottyAI.STC.Target == null || !isPathReachable)
            {
                return NoFreePlugs();
            }
            else
            {
                spottyAI.STC.GoToTarget(spottyAI.STC.Target);

                // At the plug, with no cable yet, Spotty freezes, turns with a 45 degree yaw
                // offset and plays the plug animation once.
                if (spottyAI.AgentML.IsAtTarget() && spottyAI.ConnectedCable == null && spottyAI.IsSpottyAvailable())
                {
                    spottyAI.StopDistance = 1.5f;
                    spottyAI.AgentML.EnableMovement(false);
                    spottyAI.STC.FaceToTarget(spottyAI.STC.Target.transform, new Vector3(0, 45, 0));
                    if (!spottyAI.IsAnimationCalled)
                    {
                        spottyAI.PlayAnimation(1, "Spotty|SelfPlug", false);
                    }
                }
                else if (!spottyAI.AgentML.IsAtTarget())
                {
                    // While approaching, the stop distance drops to 0.5, so the agent gets close
                    // before the 1.5 is restored at arrival.
                    spottyAI.AgentML.EnableMovement(true);
                    spottyAI.StopDistance = 0.5f;
                }

                if (!spottyAI.IsCharging)
                {
                    // The target must be a PowerDragCable whose second cable's unit is available;
                    // otherwise the target is cleared and a new search runs next frame.
                    PowerDragCable powerDragCable = spottyAI.STC.Target.GetComponent<PowerDragCable>();
                    if (powerDragCable == null || !spottyAI.STC.IsPowerUnitAvailable(powerDragCable.secondDragCable))
                    {
                        spottyAI.STC.SetTarget(null);
                    }
                }
            }

           
            return null;
        }

        public override void OnStateExit()
        {
            base.OnStateExit();

            // Unplugging happens after the base exit, so no charging state outlives this one.
            if(spottyAI.ConnectedCable != null)
            {
                spottyAI.ConnectedCable.disconnectAutomatically();
            }
        }
    }
}
