/*
 * Runs the scripted cutscenes as coroutines that, in varying combinations, hide HUD canvases, put
 * the player to sleep, swap the world camera for the Cinemachine brain and play a timeline, then
 * poll its time every frame until it is near the end. The uprising and soldering scenes hand
 * SkipCutscene on the same object their finish method, so holding the skip key and reaching the
 * end share one restore path. At startup, campaign games with the new-game tag hook either the
 * fresh intro or the after-load intro to the start button event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using DG.Tweening;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using Evlemex.OccupyMars.UI.Notification;
using Rewired.Demos;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.XR;
using Color = UnityEngine.Color;
using Cinemachine;
using UnityEngine.Playables;

public class CutscenesDirector : MonoBehaviour
{
    public IntroController introController;
    [HideInInspector]
    public SkipCutscene skipCutscene;

    [Header("PostProcess")]
    public List<GameObject> postProcesses;

    [Header("Cutscene")]
    public GameObject actor;
    public SkinnedMeshRenderer Helm;
    public PlayableDirector[] _cutscens;
    public CinemachineBrain brain;
    public GameObject _BlackScreen;
    public NoiseSettings noise;
    public Canvas canvasDialog;

    [Header("Cutscene explode rocket")]
    public List<ParticleSystem> _rocketFX = new List<ParticleSystem>();
    /// <summary>
    /// Fixed slots in _cutscens; the array needs at least six entries because the soldering slot is
    /// index 5.
    /// </summary>
    private int indexCutRocketExplode = 2;
    private int indexCutUprising = 3;
    private int indexCutSendSignal = 4;
    private int indexCutSoldering = 5;

    [Header("Cutscene SOS")]
    public CinemachineVirtualCamera virtualCam;
    public GameObject CanvasAntenna;
    public GameObject CanvasAntenna2;

    public ParticleSystem _smokeFX;

    /// <summary>
    /// Set once the soldering alert sound has started and never cleared here, so that sound and
    /// music start at most once per component.
    /// </summary>
    bool isPlaySFX = false;

    [HideInInspector]
    public Hotbar _hotbar;

    private GameObject mainCamera;

    [Header("Start Kamera z drugiej cutscenki")]
    public CinemachineVirtualCamera _CutSOSVirtualCam;
    public Transform _CutSOSTarget;

    [Header("SolderingCutscene")]
    public Transform soldering;

    [SerializeField]
    private ExplosionCutsceneActivator explosionCutscensActivator;
    [SerializeField]
    private FreeplayIntroActivator freeplayIntroActivator;
    [SerializeField]
    private EscapeFromDestroyBaseActivator escapeFromDestroyBaseActivator;

    private HelmetGUI HelmetImageOverlay;
    private CanvasGroup Canvas1;

    /// <summary>
    /// Set when the after-cutscene load has been requested; once true, the soldering and rocket
    /// polling loops stop requesting it, so a skip followed by the timeline's end loads only once.
    /// </summary>
    private bool scenIsLoad = false;
    private float step;
    private bool shake;

    void Awake()
    {
        // Registered in Awake so other components can reach it from their Start, which runs after
        // every Awake in the scene.
        GameControllerSecond.CutscenesDirectors = this;
    }

    void Start()
    {
        // Must sit on the same GameObject; the skip-enabled scenes call Init and Deinit on it
        // without a null check.
        skipCutscene = gameObject.GetComponent<SkipCutscene>();

        HelmetImageOverlay = GameControllerSecond.helmetGUI;
        // First CanvasGroup under the helmet overlay; scenes set its alpha to 0 to hide the
        // overlay and back to 1 to show it.
        Canvas1 = HelmetImageOverlay.gameObject.GetComponentInChildren<CanvasGroup>();

        _hotbar = GameControllerSecond.hotbar;

        mainCamera = GameController.WorldCamera.gameObject;

        // Outside campaign games with the new-game tag no start-button handler is added, so
        // neither intro method runs from the start button.
        if (DataManager.Instance.PlayerPrefsManager.HasNewGameStartedTag() && DataManager.Instance.GetMode() == GameMode.Campaign)
        {
            GameController.WorldCamera.GetComponent<AudioListener>().enabled = false;
            // A fresh intro plays only when the destroyed-base quest mode is off and the tag reads
            // 0; any other tag value, for example 1 as written by ReturnAfterIntro, takes the
            // after-load path. Removing the other handler keeps just one of the two subscribed.
            if (!DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest) &&  DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 0)
            {
                DataManager.OnStartButtonClick += StartIntroNewSystem;
                DataManager.OnStartButtonClick -= LoadIntroNewSystem;
            }
            else
            {
                DataManager.OnStartButtonClick += LoadIntroNewSystem;
                DataManager.OnStartButtonClick -= StartIntroNewSystem;
            }
        }
    }

    public ExplosionCutsceneActivator GetExplosionCutscensActivator()
    {
        return explosionCutscensActivator;
    }

    public FreeplayIntroActivator GetFreeplayIntroActivator()
    {
        return freeplayIntroActivator;
    }

    public void SetFreeplayIntroActivator(FreeplayIntroActivator activator)
    {
        freeplayIntroActivator = activator;
    }

    public EscapeFromDestroyBaseActivator GetscapeFromDestroyBaseActivator()
    {
        return escapeFromDestroyBaseActivator;
    }

    public void SetEscapeFromDestroyBaseActivator(EscapeFromDestroyBaseActivator activator)
    {
        escapeFromDestroyBaseActivator = activator;
    }

    private void OnDestroy()
    {
        // The event is static, so handlers are removed here to stop it calling into a destroyed
        // component.
        DataManager.OnStartButtonClick -= StartIntroNewSystem;
        DataManager.OnStartButtonClick -= LoadIntroNewSystem;
    }

    [ContextMenu("Start Intro")]
    public void StartIntro()
    {
        Debug.Log("Start INTRO");
        _BlackScreen.SetActive(true);

        canvasDialog.sortingOrder = 0;
        mainCamera.SetActive(false);

        TimelineActivator.instance.PlayBasePresentation();
   
        _BlackScreen.SetActive(false);
        SetPostProcessState(false);
        GameControllerSecond.TargetManager.HideAllTargets();
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(false);
    }

    [ContextMenu("Start Intro")]
    public void StartIntroNewSystem()
    {
        Debug.LogError("Start INTRO NEW SYSTEM");
        MonoSingleton<IntroBaseNewSystemInitializer>.Instance.PrepereIntroBasePresentation();
    }

    [ContextMenu("Start Intro")]
    public void LoadIntroNewSystem()
    {
        Debug.LogError("LOAD INTRO NEW SYSTEM");
        // Does nothing when the initializer singleton is absent.
        if (MonoSingleton<IntroBaseNewSystemInitializer>.Instance)
        {
            MonoSingleton<IntroBaseNewSystemInitializer>.Instance.FinishIntroBasePresentationAfterLoad();
        }
    }

    /// <summary>
    /// Same removal as OnDestroy; used once the soldering scene finishes so the start button no
    /// longer triggers an intro.
    /// </summary>
    private void UnloadIntroLoadEvents()
    {
        DataManager.OnStartButtonClick -= StartIntroNewSystem;
        DataManager.OnStartButtonClick -= LoadIntroNewSystem;
    }

    /// <summary>
    /// Po zakoñczeniu intro uruchamia pozosta³e cutscenki.
    /// </summary>
    public void PlayAfterIntroCutscenes()
    {
        StartCoroutine(PlayAllAfterIntroCutscenes());
    }
    /// <summary>
    /// Chains the explosion, escape and landing-capsule scenes. Each next step waits until fewer
    /// than 2 s of the scene before it remain, e.g. 28 s into a 30 s timeline.
    /// </summary>
    private IEnumerator PlayAllAfterIntroCutscenes()
    {
        GetExplosionCutscensActivator().PlayExplosionCutscene(true);
        // Polls each frame; the difference is taken as an absolute value, so the wait ends within
        // 2 s on either side of the end.
        while (Math.Abs(explosionCutscensActivator.ExplosionTimeline.duration - explosionCutscensActivator.ExplosionTimeline.time) > 2)
        {
            yield return null;
        }

        // Clears the skip handler and any partial hold before the next scene starts.
        skipCutscene.Deinit();
        GetscapeFromDestroyBaseActivator().PlayEscapeCutscene(true);

        while (Math.Abs(escapeFromDestroyBaseActivator.EscapeTimeline.duration - escapeFromDestroyBaseActivator.EscapeTimeline.time) > 2)
        {
            yield return null;
        }

        skipCutscene.Deinit();
        GetFreeplayIntroActivator().PlayIntroLandingCapsule();
    }

    public void ReturnAfterIntro()
    {
        Debug.LogError("ReturnAfterIntro");
        mainCamera.SetActive(true);
        brain.gameObject.SetActive(false);

        // Tag 1 makes the next Start take the after-load intro path instead of the fresh intro.
        DataManager.Instance.PlayerPrefsManager.SetNewGameStartedTag(1);
        // Only the first post-process object is re-enabled here, so the list must have at least
        // one entry.
        postProcesses[0].SetActive(true);
        // Only the fresh-intro handler is removed; LoadIntroNewSystem stays subscribed if it was
        // added.
        DataManager.OnStartButtonClick -= StartIntroNewSystem;

        SoundManager.Instance.background = true;
        GameControllerSecond.TargetManager.ShowAllTargets();
        GameControllerSecond.helmetGUI.EnableFPPMode();
        GameControllerSecond.controllerGUI.SetPanelControlsVisible(true);
    }

    public void SetPostProcessState(bool isActive)
    {
        foreach (var postProcess in postProcesses)
        {
            postProcess.SetActive(isActive);
        }
    }

    [ContextMenu("Start cutscene with explosion")]
    public void StartCutsceneWithExplosion()
    {
        Debug.Log("StartCutsceneWithExplosion");
        GameControllerSecond.TargetManager.HideAllTargets();
        // Skipping and the timeline's own end both go through FinishCutsceneSoldering.
        skipCutscene.Init(FinishCutsceneSoldering);
        StartCoroutine(CutsceneSoldering());
    }

    IEnumerator CutsceneSoldering()
    {
        GameControllerSecond.TargetManager.HideAllTargets();
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        Canvas1.alpha = 0;
        GUIController.Instance.gameObject.GetComponentInChildren<CanvasGroup>().alpha = 0;

        // A sorting order of 999 draws the black screen canvas above canvases with lower orders;
        // the uprising scene sets it back to 10.
        _BlackScreen.GetComponent<Canvas>().sortingOrder = 999;

        _cutscens[indexCutSoldering].Play();

        // Runs until within 0.1 s of the end. With a 20 s timeline the alert sound starts once
        // past 17.5 s and the finish runs past 19.8 s, unless a skip already set scenIsLoad.
        while (Math.Abs(_cutscens[indexCutSoldering].duration - _cutscens[indexCutSoldering].time) > 0.1f)
        {
            yield return null;

            if (Math.Abs(_cutscens[indexCutSoldering].duration - _cutscens[indexCutSoldering].time) < 2.5f && isPlaySFX == false)
            {
                isPlaySFX = true;
                    SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.clips[0]);
                    SoundManager.Instance.PlayLoopForTime(SoundManager.Instance.musicAudio, SoundManager.Instance.AlertbackGroundLoop, 0, 500);
            }
            if (Math.Abs(_cutscens[indexCutSoldering].duration - _cutscens[indexCutSoldering].time) < 0.2f && scenIsLoad == false)
            {
                FinishCutsceneSoldering();
            }
        }
    }

    private void FinishCutsceneSoldering()
    {
        UnloadIntroLoadEvents();
        skipCutscene.Deinit();
        _cutscens[indexCutSoldering].Stop();
        // Set before the load so the polling loop in CutsceneSoldering does not call this method
        // again.
        scenIsLoad = true;
        DataManager.Instance.LoadAfterCutscene();
    }

    /// <summary>
    /// Waits 0.75 s, switches to the Cinemachine camera and plays the rocket timeline; the load is
    /// requested once fewer than 2 s remain, e.g. at 8 s of a 10 s timeline, and only if scenIsLoad
    /// was still false.
    /// </summary>
    IEnumerator RocketExplosion()
    {
        yield return new WaitForSeconds(.75f);

        Canvas1.alpha = 0;
        _BlackScreen.GetComponent<Canvas>().sortingOrder = 999;

        mainCamera.SetActive(false);
        brain.gameObject.SetActive(true);
        _cutscens[indexCutRocketExplode].Play();

        introController.gameObject.SetActive(true);
        introController.VP.gameObject.SetActive(true);

        while (Math.Abs(_cutscens[indexCutRocketExplode].duration - _cutscens[indexCutRocketExplode].time) > 0.1f)
        {
            yield return null;

            if (Math.Abs(_cutscens[indexCutRocketExplode].duration - _cutscens[indexCutRocketExplode].time) < 2 && scenIsLoad == false)
            {
                scenIsLoad = true;
                DataManager.Instance.LoadAfterCutscene();
                Debug.Log("EndOfCutscene");
            }
        }
    }

    [ContextMenu("Start uprising cutscene")]
    public void StartCutsceneAfterExplode()
    {
        Debug.Log("StartCutsceneAfterExplode");
        soldering.gameObject.SetActive(false);

        // A zero time scale is raised to 1 before the scene starts; any other value is left as it
        // is.
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }

        DataManager.Instance.UnblockCanSaveLoad();
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();

        // Moves the actor's root transform to the spawn point in the destroyed base.
        actor.transform.root.position = GameController.Instance.spawnInDestroyedBase.transform.position;
        actor.transform.root.rotation = GameController.Instance.spawnInDestroyedBase.transform.rotation;

        _BlackScreen.GetComponent<Canvas>().sortingOrder = 10;
        canvasDialog.sortingOrder = 0;
        _BlackScreen.SetActive(true);

        mainCamera.SetActive(false);
        brain.gameObject.SetActive(true);

        skipCutscene.Init(FinishCutsceneInDestroyedBase);
        // Started by name, so renaming the coroutine breaks this call without a compile error; it
        // can also be stopped by the same string.
        StartCoroutine("CutsceneInDestroyedBase");
    }

    IEnumerator CutsceneInDestroyedBase()
    {
        // Waits frame by frame until MapMagicObject is assigned before touching the player and
        // camera.
        while (!GameControllerSecond.Instance.MapMagicObject)
        {
            yield return null;
        }

        GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;

        if (_hotbar != null)
        {
            _hotbar.enabled = false;
        }
        yield return null;

        Canvas1.alpha = 0;
        GUIController.Instance.gameObject.GetComponentInChildren<CanvasGroup>().alpha = 0;

        GameController.Crossair.m_CurrentCrosshair.SetActive(false);
        WeatherEventSystem.Instance.StartSavedWeather(WeatherType.SAND_STORM, 15, true);

        if (!Helm.enabled)
        {
            Helm.enabled = true;
        }
        mainCamera.SetActive(false);
        brain.gameObject.SetActive(true);

        // Lowers the actor by 0.92 units and hands movement to the animation's root motion;
        // FinishCutsceneInDestroyedBase resets both.
        actor.transform.localPosition = new Vector3(0f, -0.92f, 0f);
        actor.GetComponent<Animator>().applyRootMotion = true;

        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();

        _cutscens[indexCutUprising].Play();

        // Stops 5 s before the end, e.g. at 7 s of a 12 s timeline; the finish method then stops
        // the director, cutting the rest.
        while (Math.Abs(_cutscens[indexCutUprising].duration - _cutscens[indexCutUprising].time) > 5.0f)
        {
            yield return null;
        }

        FinishCutsceneInDestroyedBase();
    }

    /// <summary>
    /// Reached either from the coroutine or from the skip key, so it must undo everything the
    /// coroutine set up: camera, actor offset, root motion, hotbar and player state.
    /// </summary>
    private void FinishCutsceneInDestroyedBase()
    {
        _cutscens[indexCutUprising].Stop();
        skipCutscene.Deinit();

        SoundManager.Instance.PlayLoopForTime(SoundManager.Instance.musicAudio, SoundManager.Instance.AlertbackGroundLoop, 0, 500);

        introController.cinemaEffect.GetComponent<CinemaEffect>().StartBarsAnimation();

        _BlackScreen.SetActive(false);

        brain.gameObject.SetActive(false);
        mainCamera.SetActive(true);

        DataManager.Instance.ChangeUIMask(false);

        actor.transform.localPosition = new Vector3(0f, 0f, 0f);
        actor.transform.localRotation = Quaternion.Euler(Vector3.zero);
        actor.GetComponent<Animator>().applyRootMotion = false;

        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Dust, true, false);
        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Warning, false, false);

        if (_hotbar != null)
        {
            _hotbar.enabled = true;
        }

        GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
        Helm.enabled = false;

        // The remaining HUD restore runs one second later through Invoke, which looks the method
        // up by its name.
        Invoke("DoAfterFinishGettingUP", 1.0f);
    }

    void DoAfterFinishGettingUP()
    {
        Canvas1.alpha = 1;

        GameControllerSecond.damageGUI.crashHelmet(true);
        GUIController.Instance.GetComponentInChildren<CanvasGroup>().alpha = 1;

        GameControllerSecond.helmetGUI.OnChanged_Temperature();
        GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[3]);
        GameControllerSecond.TargetManager.ShowAllTargets();

        // Fires the one-minute update once immediately if anything is subscribed.
        if (MainTimeControler.OneMinuteUpdateEvent != null)
        {
            MainTimeControler.OneMinuteUpdateEvent();
        }
        
        // Started on DataManager rather than here, so the autosave coroutine keeps running even if
        // this object is disabled or destroyed during the 5 s wait.
        DataManager.Instance.StartCoroutine(DataManager.Instance.SaveFileManager.AutoSave(waitTime: 5));
    }

    public void StartCutsceneSOSSignal()
    {
        // Divides the current stress value by 3, e.g. 90 becomes 30, then ends the current
        // tutorial quest.
        actor.transform.root.GetComponent<StressController>()._StressValue /= 3;
        TutorialController.Instance.QuestEnd();
    }

    IEnumerator CutsceneSOSSignal()
    {
        // Fetches the world camera again if the cached reference was lost.
        if (mainCamera == null)
        {
            mainCamera = GameController.WorldCamera.gameObject;
        }

        if (_hotbar != null)
        {
            _hotbar.enabled = false;
        }
        Canvas1.alpha = 0;
        GUIController.Instance.gameObject.GetComponentInChildren<CanvasGroup>().alpha = 0;

        GameController.Crossair.m_CurrentCrosshair.SetActive(false);

        if (!Helm.enabled)
        {
            Helm.enabled = true;
        }
        actor.GetComponentInParent<PlayerInputHandler>().enabled = false;
        actor.transform.root.GetComponent<PlayerData>().SleepPlayer();

        // In third-person mode the TPP camera object is turned off during the scene and turned
        // back on at the end.
        if (actor.transform.root.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.TPP)
        {
            actor.transform.root.GetComponent<CameraTypeToggler>().TPPCamera.SetActive(false);
        }
        // The virtual camera starts at the main camera's pose so the cut begins from the player's
        // current view.
        _CutSOSVirtualCam.transform.position = mainCamera.transform.position;
        _CutSOSVirtualCam.transform.rotation = mainCamera.transform.rotation;
        mainCamera.SetActive(false);

        brain.gameObject.SetActive(true);

        _cutscens[indexCutSendSignal].Play();

        Animator m_animator = actor.GetComponent<Animator>();

        while (Math.Abs(_cutscens[indexCutSendSignal].duration - _cutscens[indexCutSendSignal].time) > 0.2f)
        {
            // While more than 0.2 s remain: once fewer than 31.5 s remain and the actor is over
            // 0.2 units from the target, it is tweened toward it with walkDirection 0.5; otherwise
            // walkDirection is 0. With a 40 s timeline the walk can start at 8.5 s.
            if (Vector3.Distance(actor.transform.position, _CutSOSTarget.position) > 0.2f && Math.Abs(_cutscens[indexCutSendSignal].duration - _cutscens[indexCutSendSignal].time) < 31.5f)
            {
                actor.transform.DOMove(_CutSOSTarget.position, 5).SetEase(Ease.OutCubic);
                actor.transform.DORotate(_CutSOSTarget.transform.rotation.eulerAngles, 1);
                m_animator.SetFloat("walkDirection", .5f);
            }
            else
            {
                m_animator.SetFloat("walkDirection", 0);
            }
            yield return null;
        }
        Debug.Log("end cutscene 2");

        Canvas1.alpha = 1;
        GUIController.Instance.gameObject.GetComponentInChildren<CanvasGroup>().alpha = 1;
        
        GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        // Resets the actor's local offset and rotation that the tweens changed.
        actor.transform.localPosition = Vector3.zero;
        actor.transform.localRotation = Quaternion.Euler(Vector3.zero);

        brain.gameObject.SetActive(false);
        mainCamera.SetActive(true);

        if (_hotbar != null)
        {
            _hotbar.enabled = true;
        }

        actor.transform.root.GetComponent<PlayerData>().StartGame();

        actor.transform.root.GetComponent<StressController>()._StressValue /= 3;

        // Re-enables the TPP camera in third-person mode when it is off; otherwise the helmet mesh
        // is hidden again.
        if (!actor.transform.root.GetComponent<CameraTypeToggler>().TPPCamera.activeSelf && (actor.transform.root.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.TPP))
        {
            actor.transform.root.GetComponent<CameraTypeToggler>().TPPCamera.SetActive(true);
        }
        else
        {
            Helm.enabled = false;
        }

        actor.GetComponentInParent<PlayerInputHandler>().enabled = true;

        TutorialController.Instance.QuestEnd();
    }

    /// <summary>
    /// Stops emission and disables the object 5 s later, leaving time for particles already emitted
    /// to play out.
    /// </summary>
    void StopSmoke()
    {
        _smokeFX.Stop();
        Invoke("DisableSmoke", 5f);
    }

    void DisableSmoke()
    {
        _smokeFX.gameObject.SetActive(false);
    }
}
