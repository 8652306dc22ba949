/*
 * Runs the warehouse fire sequence and the CO2 scrubber board steps after it.
 * BeforePickingUpFireExtinguisher starts the fire, turns off knobs and NPCs, plays alarm and fire
 * music, shows warnings, and adds a NewIntroFire whose PutOutFireQuestEnd event calls
 * AfterPuttingFireOut. That handler clears the fire, raises TurnOffAlarmLights, brings up the
 * scrubber board, removes the warnings, ends the stop-fire mission and stops the music.
 * AfterTakingBoardOut then clears the forced break and ends the board mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cakeslice;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.TabletUI;
using Evlemex.OccupyMars.Utils;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;


public class QuestReferenceGetterWarehouse2 : QuestReferenceGetter
{
    [SerializeField]
    private CO2ScrubberBoardController scrubberBoardController;

    [SerializeField]
    private GameObject scrubberBoard;

    [SerializeField]
    private Fire fire;

    [SerializeField]
    private Mission stopFireMission;

    [SerializeField]
    private Mission takeBoardOutTakeScrubberBoardMission;

    [SerializeField]
    private GameObject gaugeBatteryDoctorBingoQuestGameObject;

    [SerializeField]
    private List<Transform> warehouse2PickupFireExtinguisher = new List<Transform>();

    [SerializeField]
    private List<Transform> warehouse2PutOutFire = new List<Transform>();

    [SerializeField]
    private List<Transform> warehouse2PickupBrokenPCB = new List<Transform>();

    [SerializeField]
    private List<DoOnInteract> doOnInteractKnobs;

    [SerializeField]
    private GameObject scrubberScreen;

    [SerializeField]
    private List<GameObject> npcsToTurnOff;

    [SerializeField]
    private MusicPlayer fireMusicPlayer;

    /// <summary>
    /// Static, so all instances share it. It is true from the start of the fire until
    /// AfterPuttingFireOut, and the delayed music replay after a save load reads it.
    /// </summary>
    public static bool putOutFireQuest = false;

    private NewIntroFire newIntroFire;
    private InteriorsToChange interiorsToChange;
    public event Action TurnOffAlarmLights;

    private void Start()
    {
        // InteriorsToChange is optional; when the component is absent, the NPCs are not removed
        // from it.
        interiorsToChange = this.gameObject.GetComponent<InteriorsToChange>();
    }

    #region Magic methods not accessible in other classes

    /// <summary>
    /// Use this method to add quest specific logic before N.A. It will start right after confirmation about bonus xp earned.
    /// </summary>
    public void AfterPickingUpFireExtinguishers()
    {
        // nothing
    }

    /// <summary>
    /// Use this method to add quest specific logic before quest name: WarehouseStopFireQuest.
    /// </summary>
    public void AfterPuttingFireOutTurnScrubberBoard()
    {
        scrubberBoard.SetActive(true);
        // forceBroke is set here and cleared again in AfterTakingBoardOut.
        scrubberBoardController.forceBroke = true;
        scrubberBoardController.enabled = true;
    }

    /// <summary>
    /// Use this method to add quest specific logic before quest name: WarehouseTankPickUpQuest.
    /// </summary>
    public void AfterTakingBoardOut()
    {
        scrubberBoardController.forceBroke = false;
        scrubberBoardController.BoardTankPickupQuestActive = false;

        MonoSingleton<QuestController>.Instance.QuestEnd(takeBoardOutTakeScrubberBoardMission);
    }

    public void BeforePickingUpFireExtinguisher()
    {
        // The NPCs are removed from the interior-change list before they are deactivated below.
        if(interiorsToChange)
        {
            foreach(GameObject npc in npcsToTurnOff)
            {
                interiorsToChange.RemoveSingleObjectFromObjectsToChange(npc);
            }
        }
        foreach (DoOnInteract doOnInteract in doOnInteractKnobs)
        {
            doOnInteract.enabled = false;
        }
        foreach (GameObject npc in npcsToTurnOff)
        {
            npc.SetActive(false);
        }
        scrubberBoardController.BoardTankPickupQuestActive = true;
        scrubberScreen.SetActive(false);
        putOutFireQuest = true;
        // In a fresh session the alarm and fire music start at once. While loading a save,
        // playback is left to PlayeFireMusicOnLoad.
        if (!DataManager.isLoadData){
        	SoundManager.Instance.PlayClip(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[107]);
        	SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, fireMusicPlayer);
        } else {
        	StartCoroutine(PlayeFireMusicOnLoad());
        }
        WarningIconsView.Instance.ChangeIconState(WarningIconType.Warning, true, true);
        PipboyWarning.Instance.ShowPanel();
        fire.transform.parent.gameObject.SetActive(true);
        // A NewIntroFire component is added to the fire on each call, and Init runs before the
        // quest-end handler is attached.
        newIntroFire = fire.gameObject.AddComponent<NewIntroFire>();
        newIntroFire.Init();
        newIntroFire.PutOutFireQuestEnd += AfterPuttingFireOut;
    }

    #endregion

    #region Fire quest methods

    /// <summary>
    /// Use this method to add quest specific logic before puting out the fire.. It will start right after pickup extinguisher quest ends.
    /// </summary>
    public void AfterPuttingFireOut()
    {
        fire.FireToDisable.Clear();
        // Detaching keeps this handler from running again if the fire component raises the event
        // later.
        newIntroFire.PutOutFireQuestEnd -= AfterPuttingFireOut;
        TurnOffAlarmLights?.Invoke();
        // The scrubber board step begins as soon as the fire is out.
        AfterPuttingFireOutTurnScrubberBoard();
        putOutFireQuest = false;
        WarningIconsView.Instance.ChangeIconState(WarningIconType.Warning, false, true);
        PipboyWarning.Instance.HidePanel();
        MonoSingleton<QuestController>.Instance.QuestEnd(stopFireMission);
        fireMusicPlayer.MusicFinished();
    }

    /// <summary>
    /// Coroutine that plays fire music if player loads the save
    /// </summary>
    private IEnumerator PlayeFireMusicOnLoad() {
    	// The flag is checked one frame later, so the music starts only if putOutFireQuest is
    	// still true at that point.
    	yield return null;
    	if (putOutFireQuest){
        	SoundManager.Instance.PlayClip(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[107]);
        	SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, fireMusicPlayer);
        }
    }

    #endregion

    #region Getters

    /// <summary>
    /// The getters return the serialized lists and object directly.
    /// </summary>
    public List<Transform> GetWarehouse2PickupBrokenPCB()
    {
        return warehouse2PickupBrokenPCB;
    }

    public List<Transform> GetWarehouse2PickupFireExtinguisher()
    {
        return warehouse2PickupFireExtinguisher;
    }

    public List<Transform> GetWarehouse2PutOutFire()
    {
        return warehouse2PutOutFire;
    }

    public GameObject GetGameObjectGaugeBatteryDoctorBingoQuest()
    {
        return gaugeBatteryDoctorBingoQuestGameObject;
    }

    #endregion
}
