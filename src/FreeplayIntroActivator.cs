/*
 * Plays the freeplay landing-capsule timeline at the start of a new freeplay game, triggered by
 * DataManager's start-button event. PlayIntroLandingCapsule blocks the tablet key, hides the
 * player and HUD, freezes input and sound, and clears the fog. FinishIntroLandingCapsule, reached
 * near the timeline's end or through the skip callback, restores them and waits for the player to
 * land. Landing starts a coroutine that keeps asking for the tablet to open on the quest log,
 * plays an alert, and lifts the tablet block four seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Playables;

public class FreeplayIntroActivator : MonoBehaviour
{
    [SerializeField] private PlayableDirector freeplayLandingCapsule;
    [SerializeField] private GameObject cameraCutscenes;
    [SerializeField] private List<GameObject> objectsToSetVisible;
    /// <summary>
    /// Animators under this object, inactive ones included. They stay disabled until the intro
    /// plays, and are disabled again only after the tablet has opened.
    /// </summary>
    List<Animator> cutsceneAnimators = new List<Animator>();
    private GameObject actor;
    /// <summary>
    /// Read in Start, before the intro sets the fog to 0, and written back by EnableFog.
    /// </summary>
    private float fogDensityStartValue;

    void Start()
    {
        cutsceneAnimators.AddRange(GetComponentsInChildren<Animator>(includeInactive: true));
        ChangeAnimatorsEnableStatus(false);
        fogDensityStartValue = RenderSettings.fogDensity;
        GameControllerSecond.CutscenesDirectors.SetFreeplayIntroActivator(this);
        // Only a new freeplay game hooks the intro to the start button. A loaded game or another
        // mode does not.
        if (DataManager.Instance.GetMode() == GameMode.FreePlay && DataManager.createNewGame)
        {
            DataManager.OnStartButtonClick += PlayIntroLandingCapsule;
        }
    }

    public void PlayIntroLandingCapsule()
    {
        // The Tablet key stays blocked through the whole intro and landing. Only
        // WaitForPlayerLandAbsolutly removes the block.
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(
            new Utils.KeyBlocker.BlockedKey("Tablet"));
        ChangeAnimatorsEnableStatus(true);
        freeplayLandingCapsule.gameObject.SetActive(true);
        // Fog is cleared for the capsule shots. EnableFog later brings back the value saved in
        // Start.
        RenderSettings.fogDensity = 0;
        GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishIntroLandingCapsule);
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
        cameraCutscenes.SetActive(true);
        freeplayLandingCapsule.Play();
        // There is no skip flag here, so each play starts the end-of-timeline wait.
        StartCoroutine(WaitForFinishTimeline());
        TipsController.Instance.HidePanel();
    }

    IEnumerator WaitForFinishTimeline()
    {
        // Finishes 3 seconds before the timeline's end. For a 20 s timeline, the finish runs once
        // the time passes 17.
        while (Math.Abs(freeplayLandingCapsule.duration - freeplayLandingCapsule.time) > 3)
        {
            yield return null;
        }

        FinishIntroLandingCapsule();
    }

    public void FinishIntroLandingCapsule()
    {
        GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
        cameraCutscenes.SetActive(false);
        GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
        GameControllerSecond.Instance.RaycastManager.enabled = true;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = true;
        GameController.LocalPlayer.GetComponent<CameraTypeToggler>().canChangeCamera = true;
        SoundManager.Instance.background = true;
        SoundManager.Instance.musicAudio.Play();
        SoundManager.Instance.PlayLoop(SoundManager.Instance.musicAudio, SoundManager.Instance.IntroBackGroundLoop);
        MouseLook.Instance.locked = false;
        GameControllerSecond.helmetGUI.SetHUDForIntro(true);
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
        GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(true);
        GameControllerSecond.controllerGUI.SetCroshairVisible(true);
        freeplayLandingCapsule.gameObject.SetActive(false);
        SetActorObject(true);
        EnableFog();
        foreach (var VARIABLE in objectsToSetVisible)
        {
            VARIABLE.SetActive(true);
        }

        // Unsubscribing here keeps a later start-button event from replaying the intro.
        DataManager.OnStartButtonClick -= PlayIntroLandingCapsule;
        // Subscribed only once the intro ends. The handler removes itself on the first landing, so
        // it runs once.
        GameController.LocalPlayer.GetComponent<PlayerVitals>().PlayerLanded += EnableTabletAfterIntro;
    }

    void EnableTabletAfterIntro() => StartCoroutine(WaitForPlayerLandAbsolutly());

    IEnumerator WaitForPlayerLandAbsolutly()
    {
        GameController.LocalPlayer.GetComponent<PlayerVitals>().PlayerLanded -= EnableTabletAfterIntro;
        // Retries every half second until the touchscreen reports open, so a request that does not
        // take effect is repeated.
        while (!MonoSingleton<PlayerTouchscreen>.Instance.opened)
        {
            yield return new WaitForSeconds(0.5f);
            MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.OpenTabletAtSection("QuestLog");
            
        }
        
        // This is true whenever the loop has exited, so the alert plays each time the coroutine
        // reaches this point.
        if (MonoSingleton<PlayerTouchscreen>.Instance.opened)
        {
            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[112], 0.0f);
        }
        
        ChangeAnimatorsEnableStatus(false);
        // A real-time wait, so the key unblocks after 4 seconds even when the time scale is 0.
        yield return new WaitForSecondsRealtime(4);
        MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey("Tablet");
    }

    public void SetActorObject(bool value)
    {
        PlayerAnimatorController.Instance.gameObject.SetActive(value);
    }

    void OnDestroy()
    {
        // OnStartButtonClick is reached through the type, so it outlives this object. Removing the
        // handler keeps the event from holding a destroyed component; removing an absent handler
        // does nothing.
        DataManager.OnStartButtonClick -= PlayIntroLandingCapsule;
    }

    public void EnableFog()
    {
        RenderSettings.fogDensity = fogDensityStartValue;
    }

    void ChangeAnimatorsEnableStatus(bool status)
    {
        foreach (var animator in cutsceneAnimators)
        {
            animator.enabled = status;
        }
    }
}
