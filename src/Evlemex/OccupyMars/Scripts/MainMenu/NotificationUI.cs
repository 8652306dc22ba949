/*
 * Writes a notification's day, time and message into three text fields.
 */
using TMPro;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.MainMenu
{
    public class NotificationUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI day;
        [SerializeField] private TextMeshProUGUI time;
        [SerializeField] private TextMeshProUGUI message;

        /// <summary>
        /// The parameters come in the order day, message, time; the time is passed last.
        /// </summary>
        public void SetNotification(string dayText, string messageText, string timeText)
        {
            day.text = dayText;
            message.text = messageText;
            time.text = timeText;
        }
    }
}
