/*
 * Notification sender that WeatherEventSystem creates in Awake: sending turns the warning icon on
 * and shows any non-null message in red, and stopping turns that same icon off, which ResetWeather
 * does when an event ends.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.UI.Notification;

namespace Evlemex.OccupyMars.Core.Notification
{
	public class WeatherSystemNotificationSender : INotificationSender
	{
		public void SendNotification(WarningIconType iconType, int notificationPriority, InfoPanelManager.MType type, string message)
		{
			MonoSingleton<NotificationController>.Instance.ChangeWarningIconState(iconType, true, false);

			// A null message changes only the icon, which is how StartSavedWeather resumes an
			// event without repeating the alert text.
			if(message != null){
				MonoSingleton<NotificationController>.Instance.ShowMessage(message, notificationPriority, 
				true, Color.red, type);
			}
		}

		public void StopNotification(WarningIconType warningIcon)
		{
			MonoSingleton<NotificationController>.Instance.ChangeWarningIconState(warningIcon, false, false);
		}
	}
}
