/*
 * When a collider tagged Player enters or leaves this trigger while the local player is dragging
 * an object that has an IDragCable component, that drag is stopped.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    public class DragCableDropTrigger : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Player") && GameController.LocalPlayer.SelectedDragableObject.Get() != null)
            {
                if(GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<IDragCable>() != null)
                {
                    GameController.LocalPlayer.DragObject.TryStop();
                }
            }
        }
        void OnTriggerExit(Collider other)
        {
            // Leaving runs the same check, so crossing the trigger in either direction ends a
            // cable drag.
            OnTriggerEnter(other);
        }
    }
}
