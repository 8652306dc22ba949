/*
 * Drives the timed escape from the destroyed base. It starts and restarts a helmet countdown and
 * raises events for the quest start, the restart, the ladder, the rocket and the two checkpoints.
 * When the player comes back at a checkpoint, it also resets the doors, the blocking panel and the
 * trigger colliders. Scene triggers and quest logic call the public methods, and other scripts
 * subscribe to the events or fetch the serialized transforms and missions through the getters.
 * When the countdown expires, OnTimerEnd applies radiation damage. Bonus seconds from the rocket
 * leg and from repeated deaths are kept in fields and added to later timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cakeslice;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.OccupyMars.UI;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class QuestReferenceGetterDestroyedBase : MonoSingleton<QuestReferenceGetterDestroyedBase>
{
    #region Events

    public event Action OnStartQuest;
    public event Action OnRestartQuest;
    public event Action OnLadderClimb;
    public event Action OnRocketTriggerEnter;
    public event Action OnCheckpointOneEnter;
    public event Action OnCheckpointTwoEnter;
    public event Action OnCheckpointOneLoad;
    public event Action OnCheckpointTwoLoad;

    #endregion

    #region Fields

    [SerializeField]
    private List<Transform> getToTheRocketDestroyedBase = new List<Transform>();
    [SerializeField]
    private List<Transform> getToTheCapsuleDestroyedBase = new List<Transform>();
    [SerializeField]
    private List<Transform> getToTheElevatorDestroyedBase = new List<Transform>();
    [SerializeField]
    private List<Transform> getInsideTheCapsuleDestroyedBase = new List<Transform>();
    [SerializeField]
    private List<Transform> getLadderDestroyedBase = new List<Transform>();
    
    [Header("TriggersHolder")]
    [SerializeField]
    GameObject allTriggersHolder;

    [SerializeField]
    GameObject getToTheRocketTrigger;

    //List of doors near the launchpad
    [Header("Doors")]
    [SerializeField]
    List<InteracMoveToPos> rocketDoors = new List<InteracMoveToPos>();

    //List of levers for closing doors, foreach is linked to foreach door
    [SerializeField]
    List<DoOnInteractAirlock> rocketLevers = new List<DoOnInteractAirlock>();

    /// <summary>
    /// Closed by RestartDoors if it is still open when a checkpoint reloads.
    /// </summary>
    [SerializeField] Door elevatorHatch;

    /// <summary>
    /// Receives the Drop trigger in AfterGoToCapsuleQuest and is rewound to its default pose by
    /// RestartDoors, except when restarting at checkpoint two.
    /// </summary>
    [SerializeField] Animator blockingPanelAnimator;

    [Header("Mission references")]
    [SerializeField]
    private Mission goToRocketQuest;

    [SerializeField]
    private Mission goToTheCapsuleQuest;

    [SerializeField]
    private Mission climbLadderQuest;

    [Header("Mission Audio")]
    [SerializeField]
    private AudioSource rocketAudio;

    /// <summary>
    /// Guards that make each checkpoint-enter event fire at most once per instance; nothing in this
    /// class clears them.
    /// </summary>
    private bool checkpointOneEntered;
    private bool checkpointTwoEntered;

    /// <summary>
    /// timerBonusTime is read from the countdown the first time AfterGoToTheRacketQuest runs and is
    /// kept afterwards. deadsBonusTime becomes 15 once the timer expires while EscapeDeadsCount is
    /// 3.
    /// </summary>
    private bool bonusTimeCalculated;
    private int timerBonusTime;
    private int deadsBonusTime;
    
    /// <summary>
    /// Written from outside through EscapeDeadsCount; this class only reads it in OnTimerEnd.
    /// </summary>
    private int escapeDeadsCount;

    #endregion

    #region Properties

    public int EscapeDeadsCount
    {
        get { return escapeDeadsCount;}
        set { escapeDeadsCount = value;}
    }

    #endregion

    public void StartQuestsEscapingFromDestroyedBase()
    {
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        // OnTimerEnd is the expiry callback. The first argument, 100 here, is raised by bonus
        // seconds in the restart and rocket-leg calls.
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.InitTimer(100, 45, 15, OnTimerEnd);
        OnStartQuest?.Invoke();
    }

    public void RestartQuestsEscapingFromDestroyedBase(SetupDestroyedBase.Checkpoint checkPoint)
    {
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        // After the 15-second death bonus has been granted, a restart begins from 115 instead of
        // 100.
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.InitTimer(100 + deadsBonusTime, 45, 15, OnTimerEnd);
        OnRestartQuest?.Invoke();

        // Trigger colliders are switched off for one real-time second while the scene resets
        // around the respawned player.
        StartCoroutine(RestartQuestTriggers());
        
        // Only the two checkpoints raise a load event; a restart from Start relies on
        // OnRestartQuest alone.
        switch (checkPoint)
        {
            case SetupDestroyedBase.Checkpoint.Start:
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointOne:
                OnCheckpointOneLoad?.Invoke();
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointTwo:
                OnCheckpointTwoLoad?.Invoke();
                break;
        }
    }

    public void RestartDoors(SetupDestroyedBase.Checkpoint checkPoint)
    {
        // Doors and levers are paired by index, so rocketLevers needs at least as many entries as
        // rocketDoors; interacting with the paired lever closes an open door.
        for (int i = 0; i < rocketDoors.Count; i++)
        {
            if (rocketDoors[i].opened)
            {
                rocketLevers[i].OnInteract(GameController.LocalPlayer.GetComponent<PlayerEventHandler>());
            }
        }

        if (elevatorHatch.IsOpen)
        {
            elevatorHatch.forceUse(GameController.LocalPlayer, false);
        }

        // At checkpoint two the blocking panel keeps its current state. Otherwise Rebind followed
        // by Update(0) puts its animator back to the default pose at once.
        if (checkPoint == SetupDestroyedBase.Checkpoint.CheckPointTwo) return;
        
        blockingPanelAnimator.Rebind();
        blockingPanelAnimator.Update(0);
    }

    public IEnumerator RestartQuestTriggers()
    {
        // Only the first transform of each list is used, so each of these lists needs at least one
        // entry.
        Collider capsuleTriggerCollider = getToTheCapsuleDestroyedBase[0].GetComponent<Collider>();
        Collider rocketTriggerCollider = getToTheRocketTrigger.GetComponent<Collider>();
        Collider insideCapsuleTriggerCollider = getInsideTheCapsuleDestroyedBase[0].GetComponent<Collider>();
        Collider elevatorTriggerCollider = getToTheElevatorDestroyedBase[0].GetComponent<Collider>();
        
        
        if (capsuleTriggerCollider != null)
            capsuleTriggerCollider.enabled = false;
        if (rocketTriggerCollider != null)
            rocketTriggerCollider.enabled = false;
        if (insideCapsuleTriggerCollider != null)
            insideCapsuleTriggerCollider.enabled = false;
        if (elevatorTriggerCollider != null)
            elevatorTriggerCollider.enabled = false;


        // A real-time wait, so the second elapses even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(1);
        if (capsuleTriggerCollider != null)
            capsuleTriggerCollider.enabled = true;
        if (rocketTriggerCollider != null)
            rocketTriggerCollider.enabled = true;
        if (insideCapsuleTriggerCollider != null)
            insideCapsuleTriggerCollider.enabled = true;
        if (elevatorTriggerCollider != null)
            elevatorTriggerCollider.enabled = true;
    }

    public void LadderClimbed()
    {
        OnLadderClimb?.Invoke();
    }

    public void CheckpointOneEntered()
    {
        // Repeat entries are ignored, so OnCheckpointOneEnter is raised only on the first entry.
        if (checkpointOneEntered) return;
        OnCheckpointOneEnter?.Invoke();
        checkpointOneEntered = true;
    }

    public void CheckpointTwoEntered()
    {
        if (checkpointTwoEntered) return;
        
        OnCheckpointTwoEnter?.Invoke();
        checkpointTwoEntered = true;
    }

    public void RocketTriggerEntered()
    {
        OnRocketTriggerEnter?.Invoke();
        // Unlike the checkpoint events, this event and the sound fire on every entry into the
        // rocket trigger.
        rocketAudio.Play();
    }

    public void OnTimerEnd()
    {
        // Applies 10000 points of radiation damage to the local player when the countdown runs
        // out.
        GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000, null, Vector3.zero, Vector3.zero, 0), EntityEventHandler.DamageType.Radiation, true);
        // Only an exact count of 3 grants the 15 bonus seconds, and the bonus stays set for all
        // later timers.
        if (EscapeDeadsCount == 3)
            deadsBonusTime = 15;
    }

    public void AfterGoToTheRacketQuest()
    {
        if (!bonusTimeCalculated)
        {
            // Leftover seconds are banked only once. With 20 seconds left, the next timer starts
            // at 130 + 20 + deadsBonusTime.
            timerBonusTime = GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.secondsLeft;
            bonusTimeCalculated = true;
        }
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.InitTimer(130 + timerBonusTime + deadsBonusTime, 45, 15, OnTimerEnd);
    }

    public void AfterGoToCapsuleQuest()
    {
        // The countdown is reset and not restarted, which ends the timed part, and the radiation
        // warning is stopped.
        blockingPanelAnimator.SetTrigger("Drop");
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        WarningPanel.Instance.StopWarning(WarningType.radiation);
    }

    public void EnableAllQuestTriggers(bool value)
    {
        // Switches every quest trigger under the shared parent on or off at once.
        allTriggersHolder.SetActive(value);
    }



    /// <summary>
    /// The getters return the serialized lists themselves, so a caller that edits a list changes
    /// this component's data.
    /// </summary>
    public List<Transform> GetGoToTheRocketTransformDestroyedBase()
    {
        return getToTheRocketDestroyedBase;
    }

    public List<Transform> GetGoToTheCapsuleDestroyedBase()
    {
        return getToTheCapsuleDestroyedBase;
    }

    public List<Transform> GetGoToTheElevator()
    {
        return getToTheElevatorDestroyedBase;
    }

    public List<Transform> GetInsideTheCapsuleDestroyedBase()
    {
        return getInsideTheCapsuleDestroyedBase;
    }

    public List<Transform> GetClimbLadderTransform()
    {
        return getLadderDestroyedBase;
    }

    public Mission GetClimbLadderQuest()
    {
        return climbLadderQuest;
    }

    public Mission GetGoToCapsuleQuest()
    {
        return goToTheCapsuleQuest;
    }

    public Mission GetGoToRocketQuest()
    {
        return goToRocketQuest;
    }
}
