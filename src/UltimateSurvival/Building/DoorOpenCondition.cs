/*
 * Abstract test of whether a player may open a door, plus a refusal callback.
 */
namespace UltimateSurvival.Building
{
    using UnityEngine;

    public abstract class DoorOpenCondition : MonoBehaviour
    {
        public abstract bool CanOpenDoor(PlayerEventHandler player);

        public abstract void OnFailedToOpenDoor(PlayerEventHandler player);
    }
}
