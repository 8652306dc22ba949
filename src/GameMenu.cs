/*
 * Pause-menu panel: each time it is enabled it readies the save-slot buttons in its children, and
 * its handlers hide the touchscreen, return to the main menu, quit, or reload the last scene.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.ChangePanel;


public class GameMenu : ChangePanel
{
    private SetSaveDataInPipboy dataPiboy;
    public override void Enable(bool asMaster)
    {
        base.Enable(asMaster);
        // Looked up once and cached for later enables.
        if (dataPiboy == null)
        {
            dataPiboy = GetComponentInChildren<SetSaveDataInPipboy>();
        }
        dataPiboy.PrepareButtons();
    }
    public void BackToGame()
    {
        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
    }

    public void BackToMainManu()
    {
        DataManager.Instance.BackToMainManu();
    }

    public void ExitToWindows()
    {
        Application.Quit();
    }

    public void ResetMission()
    {
        DataManager.Instance.LoadLastScene();
    }
}
