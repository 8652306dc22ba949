/*
 * Notification sender that turns a warning icon on through ChangeWarningIconState(iconType, true,
 * true) and, when the message is not null, shows it with the given priority and panel type and no
 * color argument.
 */
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;

namespace Evlemex.OccupyMars.Core.Notification
{
	public class WeatherEventNotificationSender : INotificationSender
	{
		public void SendNotification(WarningIconType iconType, int notificationPriority,
			InfoPanelManager.MType type, string message)
		{
			MonoSingleton<NotificationController>.Instance.ChangeWarningIconState(iconType,
				true, true);

			if(message != null)
			{
				MonoSingleton<NotificationController>.Instance.ShowMessage(message, notificationPriority,
					true, type);
			}
		}

		public void StopNotification(WarningIconType warningIcon)
		{
		}
	}
}
