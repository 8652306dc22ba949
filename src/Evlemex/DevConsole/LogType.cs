/*
 * Console message severities, in the DevConsole namespace, so they are a separate type from
 * UnityEngine's LogType.
 */
namespace Evlemex.DevConsole
{
    public enum LogType
    {
        WARNING,
        ERROR,
        INFO,
        DEBUG
    }
}
