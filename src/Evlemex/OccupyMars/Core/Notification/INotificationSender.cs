/*
 * Declares sending a notification with an icon, an int priority, a message type and text, and
 * stopping it by icon.
 */
namespace Evlemex.OccupyMars.Core.Notification
{
    public interface INotificationSender
    {
        void SendNotification(WarningIconType iconType,int notificationPriority, InfoPanelManager.MType type, string message);

        void StopNotification(WarningIconType warningIcon);
    }
}
