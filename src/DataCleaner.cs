/*
 * Resets saved Rewired input settings when an older version tag is stored: at start it checks the
 * tag, waits one second, clicks the reset popup and loads default joystick, keyboard and mouse
 * maps for player 0. Closing that popup opens an info popup when the stored version was 30 or
 * lower.
 */
using UnityEngine;

public class DataCleaner : MonoBehaviour {
    [SerializeField] private PopUpController popUpResetInput;
    [SerializeField] private PopUpController popUpRockInfo;
    [SerializeField] private bool clerarAllPlayerPrefs;
    
    private int lastRewiredDataVersion;

    /// <summary>
    /// Resets only when the flag is set and a tag exists but differs from 41; short-circuiting
    /// means IsCurrentVersionNumber always reads a stored tag here.
    /// </summary>
    public void OnStartDataCleaner() {
        bool playerPrefsContainsRewiredTag = DataManager.Instance.PlayerPrefsManager.HasRewiredDataVersionTag();
        if (clerarAllPlayerPrefs && playerPrefsContainsRewiredTag && IsCurrentVersionNumber() == false) {
            StartCoroutine(OnStartDataCleanerCoroutine());
        }
    }

    private System.Collections.IEnumerator OnStartDataCleanerCoroutine() {
        yield return new WaitForSeconds(1);
        popUpResetInput.MainButtonClick();
        CleanPrefs();
    }

    public void CleanPrefs() {
        DataManager.Instance.PlayerPrefsManager.DeleteRewiredPrefs();
        Rewired.Player rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        rewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Joystick);
        rewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
        rewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Mouse);
        // Writing 41 after deleting the prefs makes the next start check match, so the reset is
        // skipped.
        DataManager.Instance.PlayerPrefsManager.SetRewiredDataVersionTag(41);
    }

    private bool IsCurrentVersionNumber() {
        if (DataManager.Instance.PlayerPrefsManager.HasRewiredDataVersionTag() == false) {
            lastRewiredDataVersion = 41;
            return false;
        }

        lastRewiredDataVersion = DataManager.Instance.PlayerPrefsManager.GetRewiredDataVersionTag();

        if (lastRewiredDataVersion != 41) {
            return false;
        } else {
            return true;
        }
    }

    /// <summary>
    /// Uses the version captured by IsCurrentVersionNumber: a saved tag of 30 gives true, 31 gives
    /// false.
    /// </summary>
    private bool IsCurrentVersionOlderThanThirty() {
        if (lastRewiredDataVersion <= 30) {
            return true;
        }
        else {
            return false;
        }
    }

    public void OnCloseResetInputPopUp() {
        if (IsCurrentVersionOlderThanThirty()) {
            StartCoroutine(OpenRockInfoPopUp());
        } else {
            popUpResetInput.ClosePopUp();
        }
    }
    private System.Collections.IEnumerator OpenRockInfoPopUp() {
        popUpResetInput.ClosePopUp();
        // Waits the reset popup's Duration plus 0.05 seconds so it has closed before the info
        // popup opens.
        yield return new WaitForSeconds(popUpResetInput.Duration + 0.05f);
        popUpRockInfo.MainButtonClick();
    }
}
