// Stand-in for the Simple File Browser asset (namespace SimpleFileBrowser): there is no dialog to show, so a load dialog closes at once with nothing picked (Success false, Result null).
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

        public static IEnumerator WaitForLoadDialog(bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            Success = false;
            Result = null;
            IsOpen = false;
            yield break;
        }
    }
}
