/*
 * Drives the rover side of the campaign. Awake binds the semi trailer's snap point. Start takes
 * the rover enabler from the CrainManipulation singleton, hooks Init to campaign start and hooks
 * RefreshTargets to data loads. Init reads quest completion by mission name to set the door, give
 * the starter tomato and schedule delayed locking and unlocking, then moves the guidance target
 * transforms onto rover parts. The other public methods are hooks that end a quest step once its
 * condition holds, often after a short Invoke delay.
 */
using System.Collections;
using DevionGames.LevelEditor;
using UnityEngine;
using UltimateSurvival;
using Pyramid.Core;
using Evlemex.QuestSystem;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OpenCoop;

public class RoverInCampaign : MonoBehaviour
{
    [HideInInspector]
    public RoverEnabler enabler;
    ConteinerInventoryPanel roverInventory;

    [HeaderAttribute("Targets")]

    public Transform roverTarget;
    public Transform roverSteeringTarget;
    public Transform roverHelmetTarget;
    public Transform roverBedTarget;
    public Transform roverInventoyLeft;
    public Transform roverInventoyRight;

    public SemiTrailerData roverTrailer;
    RoverDoor door;
    Trailer semiTrailer;

    private void Awake()
    {
        // Needs an object tagged Semi Trailer whose root carries a Trailer; without one, Awake
        // throws.
        semiTrailer = GameObject.FindWithTag("Semi Trailer").transform.root.GetComponent<Trailer>();
        roverTrailer.snapAfterStart = semiTrailer.ParentPoint;
    }

    void Start()
    {
        enabler = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        roverInventory = enabler.transform.parent.GetComponentInChildren<ConteinerInventoryPanel>(true);

        MonoSingleton<QuestController>.Instance.OnCampaignInit += Init;
        
        door = enabler.roverDoor;

        DataManager.OnLoadData += RefreshTargets;
    }

    void OnDestroy()
    {
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= Init;
        }

        // Removing a handler that was never added does nothing, so these lines run whether or not
        // Init or PrepareEatMission added them.
        MonoSingleton<GameEvents>.Instance.OnSleepCompleted -= AfterSleep;
        MonoSingleton<GameEvents>.Instance.OnConsumed -= OnEat;
        DataManager.OnLoadData -= RefreshTargets;
    }

    /// <summary>
    /// If "1 FindRover" is ended, the door is unlocked only while "2 OpenRoverDoor" can be ended.
    /// Otherwise the door is prepared and the trailer snapped for a fresh campaign.
    /// </summary>
    void Init()
    {
        if (MonoSingleton<QuestController>.Instance.CheckIsEnd("1 FindRover"))
        {
            if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("2 OpenRoverDoor"))
                door.UnlockDoor();
        }
        else
        {
            door.PrepareForCampaigne();
            roverTrailer.snapToTarget();
        }

        if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("2 Eat"))
            AddTommatoItem();

        if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("5 Take a nap"))
            MonoSingleton<GameEvents>.Instance.OnSleepCompleted += AfterSleep;

        if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("4 FindTools"))
            Invoke("LockRover", 0.3f);

        // The 0.3 s and 0.5 s delays make LockRover run before UnlockRoverInteraction, so
        // interaction is unlocked after the lock has been applied.
        if(!MonoSingleton<QuestController>.Instance.CheckIsEnd("5 ConnectKeeper"))
        {
            Invoke("LockRover", 0.3f);
            Invoke("UnlockRoverInteraction", 0.5f);
        }

        RefreshTargets();
    }

    public void RefreshRoverSteeringTarget()
    {
        roverSteeringTarget.position = enabler.transform.position;
    }

    public void ContainerSnap()
    {
        roverTrailer.snapToTarget();
    }

    /// <summary>
    /// Each step reads rover parts. Any exception, for example from a missing Bed or from fewer
    /// than 13 pickupCupboardItems, is logged and stops the remaining steps, so later targets keep
    /// their old positions.
    /// </summary>
    [ContextMenu("Refresh targets")]
    public void RefreshTargets()
    {
        try
        {
            // Example: a door at (2, 0, 5) puts roverTarget at (2, 1, 5).
            roverTarget.position = new Vector3(enabler.roverDoor.transform.position.x, 
                enabler.roverDoor.transform.position.y + 1, enabler.roverDoor.transform.position.z);

            roverSteeringTarget.position = enabler.transform.position;

            RoverData data = enabler.transform.root.GetComponent<RoverData>();

            if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("4 TakeHelmet"))
            {
                roverHelmetTarget.position = data.pickupCupboardItems[0].gameObject.transform.position;
            }

            roverBedTarget.position = enabler.transform.root.GetComponentInChildren<Bed>().transform.position;

            roverInventoyLeft.transform.position = enabler.transform.root.GetComponent<ContainerData>()._cointainer.transform.parent.transform.position;

            // The right-hand inventory target sits 0.25 below the parent of cupboard item 12.
            Vector3 pos = data.pickupCupboardItems[12].transform.parent.gameObject.transform.position;
            roverInventoyRight.transform.position = new Vector3(pos.x, pos.y - 0.25f, pos.z); 
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    [SerializeField]
    Transform containerTarget;
    [SerializeField]
    Transform roverContainer;

    /// <summary>
    /// Does nothing when roverContainer is not assigned.
    /// </summary>
    public void RefreshContainerTarget()
    {
        if(roverContainer)
        {
            containerTarget.transform.position = roverContainer.transform.position;
        }
    }

    public void UnlockDoor()
    {
        BetterDebug.Log("Campaign", " UnlockDoor");
        door.UnlockDoor();
    }

    void LockRover()
    {
        BetterDebug.Log("Campaign", "LockDoor");

        enabler.PrepareForCampaigne();
    }

    /// <summary>
    /// Interaction is unlocked in every case. The "5 ConnectKeeper" check is scheduled only when
    /// the semi trailer is up; otherwise the attach-trailer error panel is shown.
    /// </summary>
    [ContextMenu("UnlockRoverInteraction")]
    public void UnlockRoverInteraction()
    {
        BetterDebug.Log("Campaign", " UnlockRoverInteraction");

        enabler.UnlockInteraction();

        if(!semiTrailer.isUp)
        {
            MonoSingleton<CrainManipulation>.Instance.RPC.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.attachTrailer);
            return;
        }

        Invoke("CheckConnectTrailerMission",0.3f);
    }

    void CheckConnectTrailerMission()
    {
        if(MonoSingleton<QuestController>.Instance.CheckCanSetEnd("5 ConnectKeeper"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("5 ConnectKeeper");
        }
    }

    [ContextMenu("UnlockRoverDrive")]
    public void UnlockRoverDrive()
    {
        BetterDebug.Log("Campaign", " UnlockRoverDrive");

        enabler.UnlockDrive();
    }

    [ContextMenu("ADD Tommato")]
    void AddTommatoItem()
    {
        roverInventory.SetItemTommatoToAdd();
    }

    /// <summary>
    /// Removes itself after ending the nap quest, so it fires once.
    /// </summary>
    void AfterSleep(int hour)
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("5 Take a nap");
        MonoSingleton<GameEvents>.Instance.OnSleepCompleted -= AfterSleep;
    }

    public void PrepareEatMission()
    {
        MonoSingleton<GameEvents>.Instance.OnConsumed += OnEat;
    }

    /// <summary>
    /// Any consumed item other than the five listed ends "2 Eat". Eating a Tomato, for instance,
    /// does not.
    /// </summary>
    void OnEat(string eatItem, ulong amount)
    {
        if(
            eatItem != "Oxygen Bottle" &&
            eatItem != "Water Bottle" &&
            eatItem != "Tomato" &&
            eatItem != "Carbon dioxide Bottle" &&
            eatItem != "FirstAidKit")
            MonoSingleton<QuestController>.Instance.QuestEnd("2 Eat");
    }

    public void CheckIsKeeperConnected()
    {
        Invoke("TakeKeeperEnd", 0.3f);
    }

    /// <summary>
    /// Ends "TakeKeeper" only when the Trailer on the tyl object reports a Tipper connected.
    /// </summary>
    void TakeKeeperEnd()
    {
        if(enabler.tyl.GetComponent<Trailer>().WhatIsConnected == Trailer.SemiTruckType.Tipper)
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("TakeKeeper");
        }
    }

    /// <summary>
    /// When "10 PutRockInTrailer" is already ended, the coroutine ends the given mission after 0.3
    /// s.
    /// </summary>
    public void CheckKipperStack(Mission mission)
    {
        if (MonoSingleton<QuestController>.Instance.CheckIsEnd("10 PutRockInTrailer"))
        {
            StartCoroutine(SkipRocksMissions(mission));
        }
    }

    IEnumerator SkipRocksMissions(Mission mission)
    {
        yield return new WaitForSeconds(0.3f);

        MonoSingleton<QuestController>.Instance.QuestEnd(mission);
    }
}
