namespace Evlemex.DevConsole
{
    public interface IDeveloperConsoleFacade
    {
        void Show();
        void Hide();

        /// <summary>
        /// LogType here is Evlemex.DevConsole.LogType, not the UnityEngine enum.
        /// </summary>
        void Log(LogType type, string message);
    }
}
