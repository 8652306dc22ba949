// Stand-in for the Simple File Browser asset (namespace SimpleFileBrowser): there is no dialog to show, so a load dialog closes at once and answers the pick the host set (NextPick, used once), or nothing picked (Success false, Result null).
using System.Collections;
using UnityEngine;

namespace SimpleFileBrowser
{
    public class FileBrowser : MonoBehaviour
    {
        /// <summary>The browser's window, where a scene has one.</summary>
        public static GameObject explorerLayout;

        public static bool Success { get; private set; }
        public static string Result { get; private set; }
        public static bool IsOpen { get; private set; }

        /// <summary>Host side: the path the user picks in the next load dialog; null cancels it.</summary>
        public static string NextPick { get; set; }

        public static IEnumerator WaitForLoadDialog(bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            Result = NextPick;
            Success = Result != null;
            NextPick = null;
            IsOpen = false;
            yield break;
        }
    }
}
