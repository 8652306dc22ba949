/*
 * Callback receiving the NotificationType of a message once it is displayed.
 */
namespace Evlemex.OccupyMars.UI.Notification
{
    public interface INotification
    {
        void OnMessageDisplayed(NotificationType type);
    }
}
