/*
 * Runs the rocket explosion timeline as a cutscene. PlayExplosionCutscene hands the view to the
 * cutscene camera, freezes input, sound, HUD and the weather system, and swaps the fog.
 * FinishExplosionCutscne undoes all of that and moves the game into freeplay. The finish is
 * reached from WaitForFinishTimeline near the timeline's end, or through the callback given to
 * skipCutscene.Init. Fog values and the camera object live in fields between these calls, so Start
 * must run before a play and each play should be closed by one finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Evlemex.DevConsole;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Playables;
using UnityStandardAssets.ImageEffects;

[Cheatable(activeIfInDebugOrDev: true)]
public class ExplosionCutsceneActivator : MonoBehaviour
{
    [SerializeField] private PlayableDirector explosionTimeline;
    [SerializeField] private GameObject cameraCutscenes;
    [SerializeField] private DepthOfField depthOfField;
    [SerializeField] private UniStorm.UniStormSystem uniStormSystem41;
    [SerializeField] private Light sun;
    [SerializeField] private List<GameObject> objectsToSetDisable;
    [SerializeField] private List<GameObject> objectsToSetVisible;
    [SerializeField] private Color fogSandStormColor;
    [SerializeField] private Transform insideRocketPosition;
    [SerializeField] private GameObject actor;
    [SerializeField] private GameObject playerCopy;
    [SerializeField] private CinematicGradientColors launchRocketColorGradient;
    [SerializeField] private CinematicGradientColors impactWaveColorGradient;

    /// <summary>
    /// PlayExplosionCutscene saves the fog density and color just before it overrides them, and
    /// FinishExplosionCutscne writes them back.
    /// </summary>
    private float fogDensityStartValue;
    private Color fogBaseColor;
    /// <summary>
    /// The world camera object is cached in Start. The play turns it off and the finish turns it
    /// back on, so Start must have run before a play.
    /// </summary>
    private GameObject mainCamera;

    /// <summary>
    /// Every Animator under this object, inactive ones included. They are enabled only between a
    /// play and its finish.
    /// </summary>
    List<Animator> cutsceneAnimators = new List<Animator>();

    public PlayableDirector ExplosionTimeline => explosionTimeline;

    void Start()
    {
        // includeInactive also picks up animators on children that are switched off now and shown
        // later. Disabling them at once keeps them from running before the cutscene starts.
        cutsceneAnimators.AddRange(GetComponentsInChildren<Animator>(includeInactive: true));
        ChangeAnimatorsEnableStatus(false);
        mainCamera = GameController.WorldCamera.gameObject;
    }


    [Cheat("SkipIntroBase", "Debug")]
    public void SkipIntroBase()
    {
        // Passing false keeps the end-of-timeline wait, so the cutscene still finishes on its own.
        PlayExplosionCutscene(false);
    }

    public void PlayExplosionCutscene(bool skipFinish = false)
    {
        ChangeAnimatorsEnableStatus(true);
        // Registers the finish as the skip callback, so skipping runs the same teardown as a
        // natural end.
        GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishExplosionCutscne);
        GameControllerSecond.cameraTypeToggler.TPPCameraScript.enabled = false;
        SetUniStormSystem41(false);
        cameraCutscenes.SetActive(true);
        mainCamera.SetActive(false);
        explosionTimeline.gameObject.SetActive(true);
        explosionTimeline.Play();
        // The save must come before the overwrite. A second play without a finish in between would
        // save the cutscene values, and the finish would then restore those.
        fogDensityStartValue = RenderSettings.fogDensity;
        RenderSettings.fogDensity = 0.0011f;
        fogBaseColor = RenderSettings.fogColor;
        RenderSettings.fogColor = fogSandStormColor;
        // Muted here and re-enabled in the finish, in step with the camera swap.
        GameController.WorldCamera.GetComponent<AudioListener>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        GameControllerSecond.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;
        SoundManager.Instance.StopAllCoroutines();
        SoundManager.Instance.background = false;
        SoundManager.Instance.musicAudio.Stop();
        MouseLook.Instance.locked = true;
        GameControllerSecond.helmetGUI.SetHUDForIntro(false);
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(false);
        GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(false);
        GameControllerSecond.controllerGUI.SetHUD2Visible(false);
        GameControllerSecond.controllerGUI.SetTipsControllerVisible(false);
        // With skipFinish true, only the skip callback or an outside call to
        // FinishExplosionCutscne ends the cutscene.
        if (!skipFinish) StartCoroutine(WaitForFinishTimeline());
    }

    IEnumerator WaitForFinishTimeline()
    {
        // Checked once per frame. It exits once the playhead is within 2 seconds of the end: for a
        // 30 s timeline, time 28.5 gives 1.5 and the finish runs. The finish then stops the
        // timeline, so those last seconds do not play.
        while (Math.Abs(explosionTimeline.duration - explosionTimeline.time) > 2)
        {
            yield return null;
        }

        FinishExplosionCutscne();
    }

    /// <summary>
    /// Reverses each change made by PlayExplosionCutscne's counterpart. It then places the player
    /// copy inside the rocket, resets the actor, shows and hides the listed objects, unlocks the
    /// achievement and starts freeplay.
    /// </summary>
    public void FinishExplosionCutscne()
    {
        GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
        SetPlayerTransform(insideRocketPosition);
        ResetActorTransform();
        explosionTimeline.gameObject.SetActive(false);
        explosionTimeline.Stop();
        cameraCutscenes.SetActive(false);
        mainCamera.SetActive(true);
        GameController.WorldCamera.GetComponent<AudioListener>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
        GameControllerSecond.Instance.RaycastManager.enabled = true;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = true;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = true;
        GameControllerSecond.cameraTypeToggler.TPPCameraScript.enabled = true;
        SoundManager.Instance.background = true;
        SoundManager.Instance.musicAudio.Play();
        SoundManager.Instance.PlayLoop(SoundManager.Instance.musicAudio, SoundManager.Instance.IntroBackGroundLoop);
        MouseLook.Instance.locked = false;
        GameControllerSecond.helmetGUI.SetHUDForIntro(true);
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
        GameControllerSecond.controllerGUI.SetIndicatorsPanelVisible(true);
        GameControllerSecond.controllerGUI.SetHUD2Visible(true);
        GameControllerSecond.controllerGUI.SetTipsControllerVisible(true);
        RenderSettings.fogDensity = fogDensityStartValue;
        RenderSettings.fogColor = fogBaseColor;
        // Null entries are skipped, so unassigned or destroyed objects in either list do not stop
        // the teardown.
        foreach (var VARIABLE in objectsToSetVisible)
        {
            if (VARIABLE != null) VARIABLE.SetActive(true);
        }

        GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_HOUSTON_PROBLEM);

        foreach (var VARIABLE in objectsToSetDisable)
        {
            if (VARIABLE != null) VARIABLE.SetActive(false);
        }

        SetUniStormSystem41(true);
        ChangeAnimatorsEnableStatus(false);
        // These two freeplay hand-over calls come after every cutscene setting has been restored.
        Freeplay.Data.FreeplayStartConditions.SetupBaseCampainValues();
        DataManager.Instance.FreeplayAfterIntro(true);
    }

    public void SetActorObject(bool value)
    {
        PlayerAnimatorController.Instance.gameObject.SetActive(value);
    }

    public void SetUniStormSystem41(bool value)
    {
        // Turns both the component and its whole GameObject off, and back on, together.
        uniStormSystem41.enabled = value;
        uniStormSystem41.gameObject.SetActive(value);
    }

    public void SetSunIntesity(float value)
    {
        sun.intensity = value;
    }

    public void SetPlayerTransform(Transform newTransform)
    {
        // Moves playerCopy, not the actor, copying its world position and rotation from the
        // target.
        playerCopy.transform.position = newTransform.position;
        playerCopy.transform.rotation = newTransform.rotation;
    }

    public void ResetActorTransform()
    {
        // Zero local position and identity rotation put the actor back at its parent's origin,
        // clearing any offset the timeline left.
        actor.transform.localPosition = Vector3.zero;
        actor.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public void PlaySolderingAnimation(string animation)
    {
        // Normalized time 1 starts the named state on layer 0 at the end of its clip.
        actor.GetComponent<Animator>().Play(animation, 0, 1f);
    }

    public void PlayCoverFaceAnimAnimation(string animation)
    {
        // Same call as PlaySolderingAnimation, with the state name supplied by the caller.
        actor.GetComponent<Animator>().Play(animation, 0, 1f);
    }

    public void PlayCoverFaceFallAnimAnimation(string animation)
    {
        // Blends into the state with a transition of 0.15 in normalized time on layer 0. It enters
        // the state halfway through its clip (offset 0.5).
        actor.GetComponent<Animator>().CrossFade(animation, 0.15f, 0, 0.5f);
    }

    public void PlayIdleAnimation()
    {
        // Uses Play's default layer and time for the Locomotion state.
        actor.GetComponent<Animator>().Play("Locomotion");
    }

    public void SetActiveDepthOfField(bool value)
    {
        depthOfField.enabled = value;
    }

    public void SetBlurSmoothly(float finalAperture)
    {
        // The blend runs as a coroutine on this object. Two calls in a row start two blends that
        // both write the aperture each frame.
        StartCoroutine(SetBlurValueSmoothly(finalAperture));
    }

    public void SetBlurValue(float startValue)
    {
        depthOfField.aperture = startValue;
    }

    IEnumerator SetBlurValueSmoothly(float finalAperture)
    {
        // Starts from the current aperture, so the 7 s blend begins wherever the last value left
        // off.
        var startAperture = depthOfField.aperture;
        float elapsed = 0f;
        float duration = 7f;
        while (elapsed < duration)
        {
            // Example: blending from 0.5 to 0.1, at 3.5 s elapsed the fraction is 0.5 and the
            // aperture is 0.3. It uses scaled time, so a time scale of 0 pauses the blend.
            depthOfField.aperture = Mathf.Lerp(startAperture, finalAperture, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop stops before the fraction reaches 1, so the exact target is set here.
        depthOfField.aperture = finalAperture;
    }

    public void SetUnistormTimeForExplosionCutscene(int hour)
    {
        // Forces the UniStorm clock with the given hour and a fixed 11, then freezes time flow so
        // the sky stays put during the cutscene.
        GameControllerSecond.unistorm.updateFromForce(hour, 11);
        GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Disabled;
    }
    
    public void SetUnistormTimeFlow(bool isTimeFlow)
    {
        if (isTimeFlow) GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Enabled;
        else GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Disabled;
    }

    public void SetTransformForDOF(Transform transform)
    {
        depthOfField.focalTransform = transform;
    }

    public void SetDOFFocalSize(float size)
    {
        depthOfField.focalSize = size;
    }

    public void SetGradientForLaunchRocketCutscen()
    {
        // Writes all three ambient colors from the launch preset. The impact-wave method below
        // swaps in its own preset the same way.
        RenderSettings.ambientSkyColor = launchRocketColorGradient.skyColor;
        RenderSettings.ambientGroundColor = launchRocketColorGradient.groundColor;
        RenderSettings.ambientEquatorColor = launchRocketColorGradient.equatorColor;
    }

    public void SetGradientForImpactWaveCutscen()
    {
        RenderSettings.ambientSkyColor = impactWaveColorGradient.skyColor;
        RenderSettings.ambientGroundColor = impactWaveColorGradient.groundColor;
        RenderSettings.ambientEquatorColor = impactWaveColorGradient.equatorColor;
    }

    void ChangeAnimatorsEnableStatus(bool status)
    {
        // Called with false in Start and in the finish, and with true at play, so the animators
        // run only during the cutscene.
        foreach (var animator in cutsceneAnimators)
        {
            animator.enabled = status;
        }
    }
}
