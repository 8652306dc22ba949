/*
 * Mirrors NotificationController's collection into NotificationUI rows under content. Rows are
 * only ever added, never removed, and they are filled newest-first.
 */
using Evlemex.OccupyMars.UI.Notification;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Scripts.MainMenu
{
    public class NotificationGroupButton : MonoBehaviour
    {
        [SerializeField] private NotificationUI notificationUI;
        [SerializeField] private Transform content;
        
        /// <summary>
        /// Rows are reused across updates and never destroyed here.
        /// </summary>
        private readonly List<NotificationUI> notifications = new List<NotificationUI>();
        private bool isCompletedGroup;

        public void Init()
        {
            UpdateLog();
        }
        
        public void UpdateLog()
        {
            int count = MonoSingleton<NotificationController>.Instance.NotificationCollection.Count;
            int notificationsCount = notifications.Count;

            // Only the shortfall is instantiated. Example: 5 notifications and 3 rows create 2
            // more. If the collection shrinks, the extra rows stay active with their old text.
            if (count > notificationsCount)
            {
                for (int i = 0; i < count - notificationsCount; i++)
                {
                    NotificationUI notification = Instantiate(notificationUI, content);
                    notifications.Add(notification);
                }
            }
            
            SetText();
        }

        private void SetText()
        {
            int index = 0;
            // Copying first keeps Reverse from reordering the controller's own collection. [a, b,
            // c] is shown as c, b, a.
            List<Notification> notificationCollection = new List<Notification>(MonoSingleton<NotificationController>.Instance.NotificationCollection);
            notificationCollection.Reverse();
            
            foreach (var text in notificationCollection)
            {
                // Safe to index because UpdateLog ensures there are at least as many rows as
                // notifications.
                notifications[index].SetNotification(text.Day, text.Message, text.Time);
                notifications[index].gameObject.SetActive(true);
                index++;
            }
        }
    }
}
