/*
 * Loads the developer console prefab from an asset bundle at startup. Each frame it then reads
 * keyboard input to open or close the console, accept autocomplete predictions and step through
 * earlier commands. Opening the console also puts the local player to sleep and frees the cursor,
 * and closing it restarts the player. All input handling is skipped when the console could not be
 * created, because consoleViewController then stays null.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.DevConsole
{
    public class DeveloperToolsEnabler : SerializedMonoBehaviour
    {
        /// <summary>
        /// Supplies the hold keys, the trigger key and the autocomplete key read in Update.
        /// </summary>
        [SerializeField] private DeveloperToolsSettings developerConsoleSettings;

        private IConsoleViewController consoleViewController;

        private void Awake()
        {
            // Streaming assets are tried first, with the persistent data folder as the fallback.
            // If neither file loads, no console exists and Update does nothing.
            var bundleLoaded = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/devconsole.bundle");
            if (bundleLoaded == null)
            {
                bundleLoaded = AssetBundle.LoadFromFile(Application.persistentDataPath + "/devconsole.bundle");
            }
            if (bundleLoaded != null)
            {
                GameObject prefab = bundleLoaded.LoadAsset<GameObject>("DevConsole.prefab");
                if (prefab != null)
                {
                    GameObject go = Instantiate(prefab);
                    go.transform.SetAsLastSibling();

                    consoleViewController = go.GetComponentInChildren<IConsoleViewController>();
                    // The console starts hidden, so the first trigger press shows it.
                    consoleViewController.Hide();
                }

                // The bundle is unloaded even when the prefab is missing.
                StartCoroutine(UnloadBundle(bundleLoaded));
            }
        }

        private IEnumerator UnloadBundle(AssetBundle bundle)
        {
            yield return null; // waits for the next frame
            // Passing false frees the bundle but keeps assets already loaded from it, so the
            // instantiated console survives.
            bundle.Unload(false);
        }

        public void Update()
        {
            if (consoleViewController != null)
            {
                if (AreHoldButtonsPressed())
                {
                    ToggleConsole();
                }
                TryToAutoComplete();
                TryInsertPreviousCommand();
            }
        }

        /// <summary>
        /// Checks if all defined in inspector keys ar pressed down
        /// </summary>
        /// <returns>Returns true if all are pressed, false otherwise</returns>
        private bool AreHoldButtonsPressed()
        {
            // Starts true, so an empty holdKeys list counts as all held and the trigger key alone
            // toggles the console.
            var areHoldButtonsPressed = true;
            for (var i = 0; i < developerConsoleSettings.holdKeys.Count; i++)
            {
                if (!Input.GetKey(developerConsoleSettings.holdKeys[i]))
                {
                    areHoldButtonsPressed = false;
                }
            }
            return areHoldButtonsPressed;
        }

        private void ToggleConsole()
        {
            // Acts only on the frame the trigger key goes down, and only after Update has
            // confirmed that every hold key is held.
            if (Input.GetKeyDown(developerConsoleSettings.consoleTriggerKey))
            {
                if (!consoleViewController.Enabled)
                {
                    consoleViewController.Show();
                    GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
                else
                {
                    GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
                    consoleViewController.Hide();
                }
            }
        }

        private void TryToAutoComplete()
        {
            if (Input.GetKeyDown(developerConsoleSettings.autoCompleteKey) && consoleViewController.Enabled)
            {
                consoleViewController.InsertPrediction();
            }
        }

        private void TryInsertPreviousCommand()
        {
            if (!consoleViewController.Enabled)
                return;
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Up passes -1 and Down passes +1 to move the selection through earlier commands.
                consoleViewController.TryChangeSelectedPreviousCommand(-1);
            } else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                consoleViewController.TryChangeSelectedPreviousCommand(1);
            }
        }
    }
}
