/*
 * Opens and closes a set of doors one after another as the player enters and leaves this trigger
 * area, working as a PlayerTriggerArea subclass. Start caches the inside area and disables each
 * door's own DoOnInteract component, and the coroutines here call OnInteract on the doors
 * directly. OnCounterChangeFrom0 reports the door state to the inside area and starts OpenDoors.
 * OnCounterSetTo0 starts CloseDoors. Both coroutines first wait for every door to settle, then
 * toggle the doors with delayTime between each, in an order that depends on whether the player is
 * inside the last elevator. The isOpened flag, written only by the coroutines, decides which
 * handler may proceed.
 */
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.Core;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Script handling triggerable in/o doors opener.
/// </summary>
public class ITSDoorsOpener : PlayerTriggerArea
{
    #region Editor Fields

    /// <summary>
    /// List of doors to open.
    /// </summary>
    [SerializeField] private List<Evlemex.OccupyMars.Utils.DoOnInteract> doorsToOpen = new List<Evlemex.OccupyMars.Utils.DoOnInteract>();

    /// <summary>
    /// OnDoorsOpen event.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent OnDoorsOpen;

    /// <summary>
    /// OnDoorsClose event.
    /// </summary>
    [SerializeField] private UnityEngine.Events.UnityEvent OnDoorsClose;

    /// <summary>
    /// Mode of working
    /// </summary>
    [SerializeField] private bool outsideDoors = false;
    /// <summary>
    /// When set, both coroutines also wait for each door's BlockInteraction to clear before any
    /// door is toggled.
    /// </summary>
    [SerializeField] private bool elevatorDoors = false;
    /// <summary>
    /// Mode of enabling interactions
    /// </summary>
    [SerializeField] public bool blockInteraction = false;
    #endregion

    #region Local Fields
    /// <summary>
    /// Own current area.
    /// </summary>
    private ITSInsideArea currentArea;
    /// <summary>
    /// is Opened flag.
    /// </summary>
    private bool isOpened = false;

    /// <summary>
    /// Opener delay.
    /// </summary>
    private float delayTime = 1f;
    #endregion

    #region Unity Methods

    /// <summary>
    /// Runs before the first trigger event, so currentArea and delayTime are ready when the
    /// handlers use them.
    /// </summary>
    private void Start()
    {
        // The explicit cast requires the base area to be an ITSInsideArea, or to be null. Any
        // other type throws InvalidCastException here.
        currentArea = (ITSInsideArea)CurrentInsideArea;

        // With a single door there is nothing to stagger, so the wait after each door drops to
        // zero. Three doors keep 1 second each, so OnDoorsOpen fires about 3 seconds after the
        // doors settle.
        if (doorsToOpen.Count == 1)
            delayTime = 0f;

        // Only the DoOnInteract component is disabled. OpenDoors and CloseDoors still call its
        // OnInteract method directly.
        if(doorsToOpen.Count>0)
            foreach (Evlemex.OccupyMars.Utils.DoOnInteract door in doorsToOpen)
                door.enabled = false;
    }
    #endregion

    #region Virtual Methods

    /// <summary>
    /// On counter change from 0 state.
    /// Starting doors opening sequence.
    /// </summary>
    protected override void OnCounterChangeFrom0()
    {
        // The base bookkeeping runs first, so it still happens when the guard below ignores the
        // event.
        base.OnCounterChangeFrom0();

        // An open request is refused while isOpened is still true. That includes the whole closing
        // sequence, because CloseDoors clears the flag only at its end.
        if (isOpened || doorsToOpen.Count == 0 || blockInteraction)
            return;

        base.OnCounterChangeFrom0();
        // Inside doors always report false to the area. Outside doors pass whatever
        // currentArea.OutsideDoorOpened() returns.
        if (!outsideDoors)
            CurrentInsideArea.onDoorOpenClose(false);
        else
            CurrentInsideArea.onDoorOpenClose(currentArea.OutsideDoorOpened());
        // The same delayTime from Start is used for both opening and closing.
        StartCoroutine(OpenDoors(doorsToOpen, delayTime));
    }

    /// <summary>
    /// On counter reset to 0 state.
    /// Starting doors closing sequence.
    /// </summary>
    protected override void OnCounterSetTo0()
    {
        // As in the opening handler, the base call comes before the guard.
        base.OnCounterSetTo0();

        // Closing needs isOpened, which OpenDoors sets only after every door has settled.
        if (!isOpened || doorsToOpen.Count == 0 || blockInteraction)
            return;

        // Inside doors take this area out of the controller's PlayerTriggersAreas list before
        // closing.
        if (!outsideDoors)
            GameControllerSecond.Instance.InsideAreaController.PlayerTriggersAreas.Remove(this);
        else if (currentArea.OutsideDoorOpened()==true)
            base.OnCounterSetTo0();

        StartCoroutine(CloseDoors(doorsToOpen, delayTime));
    }
    #endregion

    #region Local Methods
    /// <summary>
    /// Coroutine for doors closing.
    /// </summary>
    /// <param name="doors">List of doors.</param>
    /// <param name="delay">Time delay between each door.</param>
    /// <returns>Enumerator for Coroutine</returns>
    IEnumerator CloseDoors(List<Evlemex.OccupyMars.Utils.DoOnInteract> doors, float delay)
    {
        // The settle wait walks the doorsToOpen field, not the doors parameter. The only caller
        // passes that same field, so both lists match.
        foreach (var door in doorsToOpen)
        {
            if (door.GetComponent<OccPortalToogleDelayer>().IsChangingState)
            {
                // WaitUntil checks the condition once per frame. The next door is inspected only
                // after this one stops changing state.
                yield return new WaitUntil(() => {
                return !door.GetComponent<OccPortalToogleDelayer>().IsChangingState;
                });
            }
            if (door.BlockInteraction && elevatorDoors)
            {
                yield return new WaitUntil(() =>
                {
                    return !door.BlockInteraction;
                });
            }
        }
        // Unity's bool conversion treats a missing or destroyed LastElevator as false. Inside the
        // elevator the doors close from index 0 up, and otherwise from the last index down. Each
        // order is the reverse of how OpenDoors opens them in the same mode.
        if (ElevatorModeHandler.Instance.LastElevator && ElevatorModeHandler.Instance.LastElevator.IsPlayerInside)
        {
            for (int i = 0; i < doors.Count; i++)
            {
                // Only doors with a delayer whose portal is open are toggled, so here OnInteract
                // acts as a close. Doors that are already closed are skipped.
                if (doors[i].GetComponent<OccPortalToogleDelayer>() && doors[i].GetComponent<OccPortalToogleDelayer>().occPort.open)
                {
                    doors[i].OnInteract(GameController.LocalPlayer);
                }
                // The wait runs for skipped doors as well, so the sequence time is always the door
                // count times delay.
                yield return new WaitForSeconds(delay);
            }
        }
        else 
        {
            for (int i = doors.Count -1; i >= 0; i--)
            {
                if (doors[i].GetComponent<OccPortalToogleDelayer>() && doors[i].GetComponent<OccPortalToogleDelayer>().occPort.open)
                {
                    doors[i].OnInteract(GameController.LocalPlayer);
                }
                yield return new WaitForSeconds(delay);
            }
        }

        // The close event fires only after the last door's wait.
        if (OnDoorsClose != null)
            OnDoorsClose.Invoke();

        // Clearing the flag last lets a new open request through only once every door has been
        // handled.
        isOpened = false;
    }

    /// <summary>
    /// Coroutine for doors opening.
    /// </summary>
    /// <param name="doors">List of doors.</param>
    /// <param name="delay">Time delay between each door.</param>
    /// <returns>Enumerator for Coroutine</returns>
    IEnumerator OpenDoors(List<Evlemex.OccupyMars.Utils.DoOnInteract> doors, float delay)
    {
        foreach (var door in doors)
        {
            if (door.GetComponent<OccPortalToogleDelayer>().IsChangingState)
            {
                yield return new WaitUntil(() => {
                    return !door.GetComponent<OccPortalToogleDelayer>().IsChangingState;
                });
            }
            if (door.BlockInteraction && elevatorDoors)
            {
                yield return new WaitUntil(() => {
                return !door.BlockInteraction;
                });
            }
        }

        // Set before any door is toggled, so a close request is accepted from here on, even while
        // the loop below is still opening doors.
        isOpened = true;

        // Inside the elevator the doors open from the last index down, and otherwise from index 0
        // up.
        if (ElevatorModeHandler.Instance.LastElevator && ElevatorModeHandler.Instance.LastElevator.IsPlayerInside)
            {
            for (int i = doors.Count - 1; i >= 0; i--)
            {
                // Only closed portals are toggled, so OnInteract acts as an open.
                if (doors[i].GetComponent<OccPortalToogleDelayer>() && !doors[i].GetComponent<OccPortalToogleDelayer>().occPort.open)
                {
                    doors[i].OnInteract(GameController.LocalPlayer);
                }
                yield return new WaitForSeconds(delay);
            }
        }
        else
        {
            for (int i = 0; i < doors.Count; i++)
            {
                if (doors[i].GetComponent<OccPortalToogleDelayer>() && !doors[i].GetComponent<OccPortalToogleDelayer>().occPort.open)
                {
                    doors[i].OnInteract(GameController.LocalPlayer);
                }
                yield return new WaitForSeconds(delay);
            }
        }

        // Fires after the last door's delay, not when the first door starts opening.
        if (OnDoorsOpen != null)
            OnDoorsOpen.Invoke();
    }


    /// <summary>
    /// Re-enables this object's BoxCollider so the trigger can count the player again. The
    /// blockInteraction flag is not changed.
    /// </summary>
    public void UnblockInteraction()
    {
        gameObject.GetComponent<BoxCollider>().enabled = true;
    }
    /// <summary>
    /// Disabling the BoxCollider stops new trigger events from reaching the counter handlers.
    /// </summary>
    public void BlockInteraction()
    {
        gameObject.GetComponent<BoxCollider>().enabled = false;
    }
    #endregion

}
