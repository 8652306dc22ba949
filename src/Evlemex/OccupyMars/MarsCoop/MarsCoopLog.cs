/*
 * Colour-tagged logging helpers. Only the string-sender Log has a body. In batch mode it writes a
 * plain line with a fixed prefix; otherwise it wraps the sender and message in rich-text colour
 * and bold tags. The extension overloads and both LogError overloads have empty bodies, so calls
 * to them produce no output. HideInCallstack keeps these frames out of the console callstack.
 */
using System.Diagnostics;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public static class MarsCoopLog
    {
        public enum LogColor
        {
            Cyan,
            Green,
            Yellow,
            Magenta,
            Red
        }

        [HideInCallstack]
        public static void Log(this object sender, string msg, LogColor color = LogColor.Cyan)
        {
        }
        [HideInCallstack]
        public static void LogError(this object sender, string msg)
        {
        }
        [HideInCallstack]
        public static void LogError(string senderName, string msg)
        {
        }
        [HideInCallstack]
        public static void Log(string senderName, string msg, LogColor color = LogColor.Cyan)
        {
            // Batch mode writes plain text with a marker prefix and no colour tags.
            if (Application.isBatchMode)
            {
                UnityEngine.Debug.LogError($"* % * % * % * % * % [{senderName}] {msg}");
                return;
            }
            

            // Every colour goes through Debug.LogError, so all messages appear as errors. For
            // example, Log("Room", "ready", LogColor.Green) prints "[Room] ready" in bold green.
            switch (color)
            {
                case LogColor.Cyan:
                    UnityEngine.Debug.LogError($"<color=cyan><b>[{senderName}]</b> {msg}</color>");
                    break;
                case LogColor.Green:
                    UnityEngine.Debug.LogError($"<color=green><b>[{senderName}]</b> {msg}</color>");
                    break;
                case LogColor.Yellow:
                    UnityEngine.Debug.LogError($"<color=yellow><b>[{senderName}]</b> {msg}</color>");
                    break;
                case LogColor.Magenta:
                    UnityEngine.Debug.LogError($"<color=magenta><b>[{senderName}]</b> {msg}</color>");
                    break;
                case LogColor.Red:
                    UnityEngine.Debug.LogError($"<color=red><b>[{senderName}]</b> {msg}</color>");
                    break;
            }
        }
        
        
    }
}
