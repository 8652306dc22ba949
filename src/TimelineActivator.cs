/*
 * Drives the intro base-presentation cutscene for a new campaign game. On Start, a campaign whose
 * new-game tag is 0 is prepared: the player is deactivated, a black image and post-processing
 * objects are shown, occlusion portals are disabled and NPC animators enabled.
 * PlayBasePresentation stops the music, registers the skip handler and plays the timeline while a
 * coroutine polls for its end. FinishBasePresentation, reached from that poll or from a skip,
 * restores the player, music, weather, quests and room objects, then re-enables portals and resets
 * the irises.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Rendering.PostProcessing;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.GameSettings;

public class TimelineActivator : MonoBehaviour
{
    public static TimelineActivator instance;
    public PlayableDirector basePresentation;
    public List<GameObject> introObjects;
    public GameObject cameraCutscenes;
    public IntroBase.BaseOptymalizer baseOptymalizer;
    public List<GameObject> postProcess;
    public Transform startTransform;
    public IntroBase.IntroMissionController missionController;
    public IntroBase.IntroRoomsController introRoomController;

    public GameObject blackImage;

    public IntroRoomNPCAnimatorActivator npcAnimatorActivator;

    /// <summary>
    /// Read from the static GameControllerSecond.unistorm when this component is constructed, so it
    /// holds whatever that field contained at that moment.
    /// </summary>
    UniStorm.UniStormSystem weatherSystem = UltimateSurvivalMod.GameControllerSecond.unistorm;

    [SerializeField] private List<IntroBase.IntroIrisOpener> irisesToReInit;

    /// <summary>
    /// Filled once in Awake; FindObjectsOfType returns only active objects, and this fixed array is
    /// what DisableAllPortals and EnableAllPortals toggle.
    /// </summary>
    private OcclusionPortal[] portals;

    private void Awake()
    {
        instance = this;
        portals = GameObject.FindObjectsOfType<OcclusionPortal>();
    }
    void Start()
    {
        // Only a campaign game whose new-game tag exists and equals 0 gets prepared; the tag value
        // is logged at error level.
        if (DataManager.Instance.PlayerPrefsManager.HasNewGameStartedTag() && DataManager.Instance.GetMode() == GameMode.Campaign)
        {
            Debug.LogError("timeline " + DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag());
            if (DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 0)
            {
                PrepareForCutscene();
            }
        }
    }


    /// <summary>
    /// Blacks out the view, turns on post-processing, hides occlusion portals and turns on every
    /// intro NPC animator while the player is inactive.
    /// </summary>
    public void PrepareForCutscene()
    {
        Utils.PlayerActivator.instance.DeactivatePlayer();
        blackImage.SetActive(true);
        PostProcessActiveState(true);

        DisableAllPortals();

        npcAnimatorActivator.EnableAllAnimators();
    }
    public void PlayBasePresentation()
    {

        UltimateSurvivalMod.GameControllerSecond.helmetGUI.AssignTranslucentImageSource();

        UltimateSurvival.MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
        MonoSingleton<SoundManager>.Instance.background = false;
        MonoSingleton<SoundManager>.Instance.musicAudio.Stop();
        // Registers FinishBasePresentation as the skip callback; FinishBasePresentation
        // deinitializes it again first thing.
        UltimateSurvivalMod.GameControllerSecond.CutscenesDirectors.skipCutscene.Init(FinishBasePresentation);
            cameraCutscenes.SetActive(true);
            basePresentation.Play();
            StartCoroutine(WaitForFinishTimeline());
        // Sets the weather system's time value to 0.5 for the presentation.
        weatherSystem.m_TimeFloat = 0.5f;
    }
    IEnumerator WaitForFinishTimeline()
    {
        // Ends the cutscene once the remaining time is within 3.25 s; for example, a 60 s timeline
        // finishes when time passes 56.75 s.
        while (System.Math.Abs(basePresentation.duration - basePresentation.time) > 3.25f)
        {
            yield return null;
        }

        FinishBasePresentation();
    }
    private IEnumerator WaitForSkipBasePresentation()
    {
        yield return null;

        FinishBasePresentation();
    }
    /// <summary>
    /// Restores gameplay after the cutscene: the player is activated before being moved to
    /// startTransform, and the quest controller and mission controller are started before the intro
    /// objects are hidden.
    /// </summary>
    public void FinishBasePresentation()
    {
        Debug.LogError("finish");
        UltimateSurvivalMod.GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
        
        introRoomController.ActivateWholeTerrain();
        introRoomController.DeactivateBots();
        npcAnimatorActivator.DisableAnimatorsInRoom(1);
        UltimateSurvivalMod.GameControllerSecond.CutscenesDirectors.ReturnAfterIntro();
        Utils.PlayerActivator.instance.ActivatePlayer();
        PostProcessActiveState(false);

        UltimateSurvivalMod.GameControllerSecond.TargetManager.Clear();
        Evlemex.OccupyMars.QuestSystem.QuestController.Instance.StartAfterIntro();
        missionController.Init();
        UltimateSurvival.GameController.LocalPlayer.transform.position = startTransform.position;
        cameraCutscenes.SetActive(false);
        basePresentation.gameObject.SetActive(false);

        
        //weatherbase update from force 7 39
        UltimateSurvivalMod.GameControllerSecond.unistorm.updateFromForce(7, 39);
        //turning on main music
        MonoSingleton<SoundManager>.Instance.background = true;
        MonoSingleton<SoundManager>.Instance.musicAudio.Play();
        MonoSingleton<SoundManager>.Instance.PlayLoop(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.IntroBackGroundLoop);        
        MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet = true;
        MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;


        // Hides every intro-only object listed in introObjects.
        foreach (GameObject go in introObjects)
        {
            go.SetActive(false);
        }

        introRoomController.ShowObjectsAfterIntro();
        // Applies the current always-render-environment graphics value to the rooms before the
        // room objects and room 14 are activated.
        introRoomController.OnAlwaysRenderEnviromentChanged(Evlemex.OccupyMars.GameSettings.Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
        introRoomController.ActivateRoomsObjects();
        introRoomController.ActivateRoom(14);
        QualityController.Instance.SetEnviromentRenderState(true);

        // Reverses DisableAllPortals from PrepareForCutscene.
        EnableAllPortals();
        ResetIrises();
    }

    private void EnableAllPortals()
    {
        foreach(OcclusionPortal port in portals)
        {
            port.gameObject.SetActive(true);
        }
    }
    private void DisableAllPortals()
    {
        foreach (OcclusionPortal port in portals)
        {
            port.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles every object in postProcess; PrepareForCutscene passes true and
    /// FinishBasePresentation passes false.
    /// </summary>
    public void PostProcessActiveState(bool isActive)
    {
        foreach (GameObject go in postProcess)
        {
            go.SetActive(isActive);
        }
    }


    public void SetNotNeededObjectsState(bool isActive)
    {
        baseOptymalizer.ProcessActivate(isActive);
    }

    /// <summary>
    /// Stops the polling coroutine first, so FinishBasePresentation does not run a second time when
    /// the timeline later nears its end.
    /// </summary>
    public void SkipBasePresentation()
    {
        StopAllCoroutines();
        FinishBasePresentation();

    }

    private void ResetIrises()
    {
        // A null irisesToReInit list is skipped, so no irises are reset.
        if(irisesToReInit != null)
        {
            foreach(IntroBase.IntroIrisOpener iris in irisesToReInit)
            {
                iris.ResetToClosedAsDefault();
            }
        }
    }
}
