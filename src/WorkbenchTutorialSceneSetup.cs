/*
 * Prepares the workbench tutorial scene: Start places the player at the spawn point, flags the
 * workbench for its tutorial, sets day and night lengths and the time, and waits for data loading
 * to finish. Then, after a camera blend reset and one real second, it sets the clock, marks the
 * player inside, marks the workbench built and opens it for the player.
 */
using System.Collections;
using UnityEngine;
using UltimateSurvival;
using UniStorm;
using Newtonsoft.Json.Linq;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.InputSystem;
using UltimateSurvivalMod;


public class WorkbenchTutorialSceneSetup : MonoBehaviour
{
    [SerializeField] private WBench.WorkbenchEnable workbench;
    [SerializeField] private Transform playerSpawnTransform;
    void Start()
    {
        DataManager.OnLoadFinish += StartTutorial;
        workbench.WorkbenchController.launchTutorial = true;
        GameController.LocalPlayer.transform.position = playerSpawnTransform.position;
        GameController.LocalPlayer.transform.rotation = playerSpawnTransform.rotation;
        UniStormSystem.Instance.NightLength = 1f;
        UniStormSystem.Instance.DayLength = 1000;
        UniStormSystem.Instance.m_TimeFloat = 0.5f;
    }

    private void StartTutorial()
    {
        StartCoroutine(StartUsingWorkbench(1));
    }

    private IEnumerator StartUsingWorkbench(float delay)
    {
        CameraBlend.instance.ResetBlend(true);
        // Realtime wait, so it runs out even when time scale is 0.
        yield return new WaitForSecondsRealtime(delay);
        CameraBlend.instance.Init(false, null, 10f);
        MainTimeControler.MinuteUpdate(20, 12);
        GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Inside;
        workbench.BuildingPiece.SetState(PieceState.Builded, false, false);
        workbench.OnInteract(GameController.LocalPlayer);
    }

    public void EndTutorial()
    {
        StartCoroutine(TutorialHelper.Instance.LoadMainMenu(3f));
    }

    private void OnDestroy()
    {
        // Unsubscribes so the load event no longer calls this destroyed component.
        DataManager.OnLoadFinish -= StartTutorial;
    }
}
