using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;

namespace Evlemex.OccupyMars.FuseManagement
{
    /// <summary>
    /// Forwards hover to UnityEvents along with the index, the enter type and the box, so one
    /// handler can serve both fuses and switches.
    /// </summary>
    public class FusePointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Hard bound for processing type of point enter in pointpad controller.
        /// </summary>
        public enum EnterType
        {
            Fuse,
            Switch
        }

        [SerializeField]
        private DevicePowerUsageFuseBox fuseBox;

        /// <summary>
        /// Type of Device fuse logic.
        /// </summary>
        [SerializeField]
        private EnterType enterType;

        /// <summary>
        /// Index of object to select.
        /// </summary>
        [SerializeField]
        private int fuseIndex;

        [SerializeField]
        private UnityEvent<int, EnterType, DevicePowerUsageFuseBox> onPointerEnterUnityEvent;

        [SerializeField]
        private UnityEvent<int, EnterType, DevicePowerUsageFuseBox> onPointerExitUnityEvent;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The null check covers an event field that was never serialized.
            onPointerEnterUnityEvent?.Invoke(fuseIndex, enterType, fuseBox);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExitUnityEvent?.Invoke(fuseIndex, enterType, fuseBox);
        }
    }
}
