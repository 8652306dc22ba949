/*
 * Holds the Spotty robot in place. On entry it targets its own object, stops agent movement and
 * shows the pet collider. Each logic tick it hides the collider while a cable is connected and
 * switches its logic on or off as the player enters or leaves the view radius. On exit it restores
 * logic, movement and a hidden collider.
 */
using UltimateSurvival.CollisionSensing;
using UnityEngine;
using UnityEngine.Events;

namespace FSM.Spotty
{
    public class StayState : SpottyState
    {
        public UnityEvent PetSoundEvent => petSoundEvent;

        UnityEvent petSoundEvent = new UnityEvent();

        public StayState(SpottyAI spottyAI) : base(spottyAI)
        {
            stateDisplayName = Language.Get(KeyTranslation.SpottyStayState);
            taskDisplayName = Language.Get(KeyTranslation.SpottyStayTaskDisc);

            isCanRecharge = true;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            spottyAI.STC.SetTarget(gameObject, false, true);
            spottyAI.AgentML.EnableMovement(false);

            spottyAI.PetSpottyCollider.SetActive(true);

            // Set after base.OnStateEnter, so this zero is the value in force once entry finishes.
            powerConsumption = 0;
        }

        public override System.Type LogicUpdate()
        {
            // A non-null type from the base is a requested transition and takes priority over this
            // state's own handling.
            System.Type parentType = base.LogicUpdate();
            if (parentType != null)
                return parentType;

            if (spottyAI.ConnectedCable != null)
                spottyAI.PetSpottyCollider.SetActive(false);
            else
                spottyAI.PetSpottyCollider.SetActive(true);

            spottyAI.STC.GoToTarget(gameObject);

            // The logic flag only flips on a real change: it turns off when it is on and the
            // player is out of view, and on when it is off and the player is in view. In every
            // other case the collider keeps the value chosen by the cable check above.
            if (spottyAI.IsSpottyEnabled && 
                !spottyAI.STC.InPlayerViewRadius)
            {
                spottyAI.SetActiveLogic(false);
                spottyAI.PetSpottyCollider.SetActive(false);
            }
            else if (!spottyAI.IsSpottyEnabled && 
                spottyAI.STC.InPlayerViewRadius)
            {
                spottyAI.SetActiveLogic(true);
                spottyAI.PetSpottyCollider.SetActive(true);
            }

            return null;
        }

        public override void OnStateExit()
        {
            // Logic is re-enabled unconditionally because LogicUpdate may have left it switched
            // off.
            spottyAI.SetActiveLogic(true);
            spottyAI.AgentML.EnableMovement(true);

            spottyAI.PetSpottyCollider.SetActive(false);

            base.OnStateExit();
        }
    }
}
