/*
 * Plays the get-up timeline as a cutscene behind a two-second black screen, taking the player's
 * view, input, sound and HUD away while it runs. FinishGetUpCutsceneActivatorTimeline is reached
 * near the timeline's end or through the skip callback. It restores them, brings back the fog
 * density saved in Start, and raises OnCutsceneEnd. The first-person camera found at play time is
 * kept in a field for the finish to turn back on, so a finish needs a play before it.
 */
using System;
using System.Collections;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Playables;

public class GetUpCutsceneActivator : MonoBehaviour
{
    [SerializeField] private PlayableDirector getUpCutsceneActivatorTimeline;
    [SerializeField] private GameObject cameraCutscenes;
    [SerializeField] private System.Collections.Generic.List<GameObject> objectsToSetVisible;
    [SerializeField] private GameObject blackImage;
    /// <summary>
    /// Set when the cutscene plays, and null until then.
    /// </summary>
    GameObject FPPCamera;
    private float fogDensityStartValue;

    /// <summary>
    /// Raised last in the finish, after player and HUD state is restored, so handlers see the game
    /// back in normal play.
    /// </summary>
    public event Action OnCutsceneEnd;

    void Start()
    {
        fogDensityStartValue = RenderSettings.fogDensity;
    }
    public void StartGetUpCutscene()
    {
        StartCoroutine(PlayCutscene());
    }

    private IEnumerator PlayCutscene()
    {
        var _blackScreen = GameControllerSecond.CutscenesDirectors._BlackScreen;
        _blackScreen.SetActive(true);
        PlayGetUpCutsceneCutscene();
        // The cutscene starts under the black screen, which lifts 2 real-time seconds later
        // regardless of the time scale.
        yield return new WaitForSecondsRealtime(2);
        _blackScreen.SetActive(false);
    }

    /// <summary>
    /// Called here only with the default, so the end-of-timeline wait always starts.
    /// </summary>
    private void PlayGetUpCutsceneCutscene(bool skipFinish = false)
    {
        FPPCamera = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera;
        // The first-person camera is switched off rather than the world camera, and the finish
        // turns this same object back on.
        FPPCamera.SetActive(false);
        cameraCutscenes.SetActive(true);
        getUpCutsceneActivatorTimeline.gameObject.SetActive(true);
        GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishGetUpCutsceneActivatorTimeline);
        GameController.WorldCamera.GetComponent<AudioListener>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        GameControllerSecond.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;
        GameController.LocalPlayer.GetComponent<CameraTypeToggler>().canChangeCamera = false;
        SoundManager.Instance.StopAllCoroutines();
        SoundManager.Instance.background = false;
        SoundManager.Instance.musicAudio.Stop();
        MouseLook.Instance.locked = true;
        GameControllerSecond.helmetGUI.SetHUDForIntro(false);
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(false);
        GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(false);
        GameControllerSecond.controllerGUI.SetCroshairVisible(false);
        SetActorObject(false);
        getUpCutsceneActivatorTimeline.Play();
        TipsController.Instance.HidePanel();
        if (!skipFinish)
        {
            StartCoroutine(WaitForFinishTimeline());
        }
    }

    IEnumerator WaitForFinishTimeline()
    {
        // Finishes 2 seconds before the end: with a 12 s duration, time 10.2 gives 1.8 and the
        // loop exits.
        while (Math.Abs(getUpCutsceneActivatorTimeline.duration - getUpCutsceneActivatorTimeline.time) > 2)
        {
            yield return null;
        }

        FinishGetUpCutsceneActivatorTimeline();
    }

    public void FinishGetUpCutsceneActivatorTimeline()
    {
        GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
        cameraCutscenes.SetActive(false);
        GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
        GameControllerSecond.Instance.RaycastManager.enabled = true;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = true;
        GameController.LocalPlayer.GetComponent<CameraTypeToggler>().canChangeCamera = true;
        FPPCamera.SetActive(true);
        SoundManager.Instance.background = true;
        SoundManager.Instance.musicAudio.Play();
        SoundManager.Instance.PlayLoop(SoundManager.Instance.musicAudio, SoundManager.Instance.IntroBackGroundLoop);
        MouseLook.Instance.locked = false;
        GameControllerSecond.helmetGUI.SetHUDForIntro(true);
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
        GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(true);
        GameControllerSecond.controllerGUI.SetCroshairVisible(true);
        getUpCutsceneActivatorTimeline.gameObject.SetActive(false);
        SetActorObject(true);
        // Restores the value read in Start, replacing anything SetFogDensity set during the
        // timeline.
        RenderSettings.fogDensity = fogDensityStartValue;
        OnCutsceneEnd?.Invoke();
    }

    public void SetActorObject(bool value)
    {
        PlayerAnimatorController.Instance.gameObject.SetActive(value);
    }

    /// <summary>
    /// Writes the global fog density directly. The finish overwrites it with the value saved in
    /// Start.
    /// </summary>
    public void SetFogDensity(float value) => RenderSettings.fogDensity = value;
}
