/*
 * Finds the local player's RemoteController, including inactive children, caches the
 * VehiclesControllerHandler on its object, and returns it, or null while either is missing; each
 * ControllerDevice registers itself through this on Start.
 */
using BehaviorDesigner.Runtime;
using Devdog.QuestSystemPro;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Handlers.Getters
{
    public class RemoteControllerGetter : HandlerGetter<VehiclesControllerHandler>
    {
        private VehiclesControllerHandler controllerHandler;
        private RemoteController remoteController;

        public override VehiclesControllerHandler GetController()
        {
            if (remoteController == null)
            {
                remoteController = GameController.LocalPlayer.GetComponentInChildren<RemoteController>(true);
            }

            // A destroyed component compares equal to null in Unity, so either field is looked up
            // again after its object is destroyed.
            if (remoteController != null && controllerHandler == null)
            {
                controllerHandler = remoteController.GetComponent<VehiclesControllerHandler>();
            }
            return controllerHandler;
        }
    }
}
