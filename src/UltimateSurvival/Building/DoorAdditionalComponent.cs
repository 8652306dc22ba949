/*
 * Door add-ons told of a door's interaction and animation end.
 */
namespace UltimateSurvival.Building
{
    using UnityEngine;

    public abstract class DoorAdditionalComponent : MonoBehaviour
    {
        public abstract bool OnInteract(Door door);

        public abstract void OnAnimationEnded(Door door);
    }
}
