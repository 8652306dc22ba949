/*
 * Save record carrying notifications as one string, set through the one-argument constructor.
 */
using System;

namespace Evlemex.OccupyMars.Scripts.UI.Notification {

    [Serializable]
    public class NotificationES2 {
        public string Notifications;

        public NotificationES2()
        {
        }

        public NotificationES2(string notifications)
        {
            Notifications = notifications;
        }
    }
}
