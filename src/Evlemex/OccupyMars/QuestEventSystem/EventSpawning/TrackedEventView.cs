using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using Button = UnityEngine.UI.Button;
using Toggle = UnityEngine.UI.Toggle;
namespace Evlemex.OccupyMars.QuestEventSystem.EventSpawning {
    /// <summary>
    /// List row for one tracked event. Follow and read changes are written straight into the shared
    /// TrackedEventData object.
    /// </summary>
    public class TrackedEventView : MonoBehaviour, IReadMessage, IPointerClickHandler, ISubmitHandler {
        [field: SerializeField] public Button Button { get; private set; }
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private Toggle follow;
        [SerializeField] private GameObject isNewIndicator;
        private GameObject target;

        TrackedEventData trackedEventData;
        
        public void Initialize(TrackedEventData trackedEventData, ISpawnedEventNotMono spawnedEvent)
        {
            header.text = spawnedEvent.GetHeader();
            description.text = spawnedEvent.GetDescription();
            header.fontStyle = FontStyles.Normal;
            description.fontStyle = FontStyles.Normal;
            target = spawnedEvent.GetTarget();
            this.trackedEventData = trackedEventData;
            // Ended events show the toggle on and ignore the saved Follow value.
            if (trackedEventData.isEnded)
            {
                follow.isOn = true;
                return;
            }
            follow.isOn = trackedEventData.Follow;
        }

        /// <summary>
        /// Bound to the toggle. It adds or removes the event target as a mission marker, so
        /// Initialize must have set target first.
        /// </summary>
        public void OnFollowClick(bool value)
        {
            if (value)
            {
                MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(target.transform, TargetType.Mission);
            }
            else
            {
                TargetManager.RemoveTransformTarget(target.transform);
            }

            trackedEventData.Follow = value;
        }

        public void ToggleFollow()
        {
            follow.isOn = !follow.isOn;
            OnFollowClick(follow.isOn);
        }

        /// <summary>
        /// Shows the new indicator only for unread events. It never hides it.
        /// </summary>
        public void SetMessageNewest()
        {
            if(!trackedEventData.isNew)
                return;
            
            isNewIndicator.SetActive(true);
        }

        public void SetMessageAlreadyRead()
        {
            trackedEventData.isNew = false;
            isNewIndicator.SetActive(false);
        }

        /// <summary>
        /// Clicking or submitting the row marks the event as read.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            SetMessageAlreadyRead();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            SetMessageAlreadyRead();
        }
    }
}
