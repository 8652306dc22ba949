/*
 * Immutable value holding one notification's day, message and time strings, all set at
 * construction.
 */
namespace Evlemex.OccupyMars.UI.Notification
{
    public struct Notification
    {
        public string Day { get; }
        public string Message { get; }
        public string Time { get; }

        public Notification(string day, string message, string time)
        {
            Day = day;
            Message = message;
            Time = time;
        }
    }
}
