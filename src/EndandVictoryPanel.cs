/*
 * Shows the victory screen. Start records when this component began and keeps the first instance
 * as the static one. SetVictory puts the local player to sleep and turns off raycasting, movement
 * and the build circle. It then fills in the completed mission count, elapsed play time and
 * profile name, shows the victory panel, and finally pauses the game and frees the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using PlayerProfile;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class EndandVictoryPanel : MonoBehaviour
{
    public static EndandVictoryPanel instance;
    public GameObject VictoryPanell;
    public GameObject EndPanel;
    public TextMeshProUGUI missionnumber, timefromstart, playername;

    public float timestart;

    void Start()
    {
        timestart = Time.time;
        if (instance == null) { instance=this; }
    }
    public void SetVictory()
    {
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        GameControllerSecond.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;

        missionnumber.text = EndGameView.MissionComplete.ToString();
        // Elapsed seconds include the saved time from earlier play. For 125 seconds the text is
        // "2:5", because the seconds are not zero-padded.
        timefromstart.text = ((int)(Time.time - timestart + EndGameView.Instance.savedtime) / 60).ToString() + ":" + ((int)(Time.time - timestart + EndGameView.Instance.savedtime) % 60).ToString();

        // If the profile cannot be loaded, the error is swallowed and the panel still opens with
        // the name field unchanged.
        try
        {
            PlayerProfileData playerProfileData = PlayerProfileDataLoader.GetPlayerProfileData();
            playername.text = playerProfileData.profileName;
        }
        catch
        {
        }
        VictoryPanell.SetActive(true);

        StartCoroutine(ShowCursor());
    }
    IEnumerator ShowCursor()
    {
        Time.timeScale = 0f;
        // The wait must use real time because timeScale is already zero, and a scaled wait would
        // never finish.
        yield return new WaitForSecondsRealtime(0.5f);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }
}
