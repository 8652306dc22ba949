/*
 * A draggable crate part that can be linked to an ItemContainer and reports, through
 * IBlockableInteraction, whether moving it is blocked. It is blocked only while a container is
 * assigned and that container holds items. When a blocked move is attempted, it pushes a red,
 * low-priority console message and plays an interface sound. Other code assigns and clears the
 * container.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.Utils.Keys;

namespace _01_TelsaRen.Scripts.Car
{
    public class DragVehicleCrate : DragBuilderPart, IBlockableInteraction
    {
        [UnityEngine.SerializeField]
        private KeyTranslation cantMoveCrateWithItemsKey;
        
        private ItemContainer assignedContainer;
        
        public void AssignContainer(ItemContainer container)
        {
            assignedContainer = container;
        }

        public void RemoveAssignedContainer()
        {
            assignedContainer = null;
        }

        private void ShowInteractionBlockedMessage()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(
                Language.Get(cantMoveCrateWithItemsKey), 
                Values.NotificationValue.LOW_PRIORITY, 
                false, 
                UnityEngine.Color.red,
                16,
                InfoPanelManager.MType.Info);
        }

        public void OnInteractionBlocked()
        {
            ShowInteractionBlockedMessage();
            MonoSingleton<SoundManager>.Instance.PlayClip(
                MonoSingleton<SoundManager>.Instance.interfaceSounds, 
                MonoSingleton<SoundManager>.Instance.interfaceClips, 
                6, 
                false);
        }
        
        /// <summary>
        /// With no container assigned, the crate can always be moved; an assigned but empty
        /// container also returns false.
        /// </summary>
        public bool IsInteractionBlocked()
        {
            if (assignedContainer == null)
                return false;
            if (assignedContainer.IsEmpty() == false)
                return true;
            return false;
        }
    }
}
