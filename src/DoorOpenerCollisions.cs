/*
 * Moves a hinged door and its lever one degree per step about the local X axis, and keeps the
 * hangar's room and player state in line with whether the door is open. TryOpenDoor and
 * TryCloseDoor each start a coroutine for a single step, so continuous motion comes from repeated
 * calls; each new step stops the one in progress. A collision with a non-ignored layer during
 * motion reverses direction through an automatic coroutine, which blocks manual steps until
 * StopOpeningClosing clears its handle. Reaching the open or closed condition calls OnDoorOpened
 * or OnDoorClosed, which raise OnDoorChange.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingRoomSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class DoorOpenerCollisions : MonoBehaviour
{
    /// <summary>
    /// Receives the new open state each time OnDoorOpened or OnDoorClosed runs.
    /// </summary>
    public delegate void DoorEventHandler(bool isOpen);

    public DoorEventHandler OnDoorChange;

    [SerializeField] protected Transform doorObject;
    public GameObject Lever;
    [SerializeField] protected Collider trigger;
    private bool isOpen;
    /// <summary>
    /// Counts overlapping trigger colliders whose layer is outside ignoreLayerMask. Trigger enter
    /// adds one and trigger exit subtracts one.
    /// </summary>
    protected int currentCollisions = 0;
    [SerializeField] private Hangar hangar;
    [SerializeField] private LayerMask ignoreLayerMask;
    [SerializeField] private LayerMask ignoreLayerMaskDoorCollisionWhileClosing;
    [SerializeField] private LayerMask ignoreLayerMaskDoorCollisionWhileOpening;
    [SerializeField] private Rigidbody doorRigidbody;

    public enum MoveType
    {
        Opening,
        Closing,
        None
    }

    public Transform DoorObject => doorObject;

    /// <summary>
    /// Stays None when no step is running. Each enumerator sets it at the start and resets it after
    /// its fixed-update wait, and Hangar polls it through isMoving.
    /// </summary>
    protected MoveType moveType = MoveType.None;
    protected Coroutine openingCor;
    /// <summary>
    /// Set only by ForceStopOpeningClosing and cleared only by StopOpeningClosing. While it is
    /// non-null, TryOpenDoor, TryCloseDoor and further forced reversals do nothing.
    /// </summary>
    protected Coroutine automaticMoveCor;

    public bool IsOpen { get => isOpen; set => isOpen = value; }
    public Collider Trigger { get => trigger; set => trigger = value; }
    [SerializeField] protected DoorOpenerPanel doorOpenerPanel;

    private void Awake()
    {
        // Registers this opener with the panel when one is assigned; OnDestroy undoes the
        // registration.
        if (doorOpenerPanel)
            doorOpenerPanel.Init(this);
    }

    private void OnDestroy()
    {
        if (doorOpenerPanel)
            doorOpenerPanel.DeInit(this);
    }

    public bool isMoving()
    {
        if (moveType == MoveType.None) return false;
        else return true;
    }

    [ContextMenu("Open")]
    public void TryOpenDoor()
    {
        if (automaticMoveCor == null)
        {
            // Stopping the previous step first means openingCor tracks a single manual step.
            if (openingCor != null)
                StopCoroutine(openingCor);

            openingCor = StartCoroutine(OpeningEnumerator());
        }
    }

    [ContextMenu("Close")]
    public void TryCloseDoor()
    {
        if (automaticMoveCor == null)
        {
            if (openingCor != null)
                StopCoroutine(openingCor);

            openingCor = StartCoroutine(ClosingEnumerator());
        }
    }

    /// <summary>
    /// Only clears the handle. It does not stop the automatic coroutine, which finishes its single
    /// step on its own.
    /// </summary>
    public void StopOpeningClosing()
    {
        automaticMoveCor = null;
    }

    public void ForceStopOpeningClosing()
    {
        // Does nothing while save data is loading, so collisions during a load cannot reverse the
        // door.
        if (DataManager.isLoadData) return;

        if (automaticMoveCor == null)
        {
            if (openingCor != null)
                StopCoroutine(openingCor);
            openingCor = null;

            // Reverses direction: an opening door is sent closing, and a closing or idle door is
            // sent opening.
            if (moveType == MoveType.Opening)
                automaticMoveCor = StartCoroutine(AutomaticClosingEnumerator());
            else
                automaticMoveCor = StartCoroutine(AutomaticOpeningEnumerator());
        }
    }

    protected System.Collections.IEnumerator OpeningEnumerator()
    {

        // The rigidbody is non-kinematic only during the one fixed-update wait of each step, then
        // is made kinematic again.
        doorRigidbody.isKinematic = false;
        moveType = MoveType.Opening;
        // OnDoorOpened fires on the first opening step, not when the door reaches a limit.
        if (!isOpen)
            OnDoorOpened();
        // The one-degree turn of door and lever happens only when local Y is not approximately 180
        // or local X is above 47. Otherwise only the state updates and the wait run.
        if (!Mathf.Approximately(doorObject.localEulerAngles.y, 180) || doorObject.localEulerAngles.x > 47)
        {
            Lever.transform.Rotate(new Vector3(1, 0, 0), 1);
            doorObject.Rotate(1, 0, 0);
            Debug.Log(doorObject.localEulerAngles);
        }
        yield return new WaitForFixedUpdate();
        doorRigidbody.isKinematic = true;
        openingCor = null;
        moveType = MoveType.None;
    }

    protected System.Collections.IEnumerator ClosingEnumerator()
    {
        doorRigidbody.isKinematic = false;
        moveType = MoveType.Closing;
        if (doorObject.localEulerAngles.x > 1 || Mathf.Approximately(doorObject.localEulerAngles.y, 180))
        {
            Lever.transform.Rotate(new Vector3(1, 0, 0), -1);
            doorObject.Rotate(-1, 0, 0);
        }

        // OnDoorClosed runs only once local X is 1 or less after this step, and only if the door
        // was open.
        if (doorObject.localEulerAngles.x <= 1 && isOpen)
            OnDoorClosed();
        yield return new WaitForFixedUpdate();
        doorRigidbody.isKinematic = true;
        openingCor = null;
        moveType = MoveType.None;
    }

    /// <summary>
    /// Performs the same step as OpeningEnumerator but never clears automaticMoveCor, so manual
    /// control stays blocked until StopOpeningClosing.
    /// </summary>
    protected System.Collections.IEnumerator AutomaticOpeningEnumerator()
    {
        doorRigidbody.isKinematic = false;
        moveType = MoveType.Opening;
        if (!isOpen)
            OnDoorOpened();
        if (!Mathf.Approximately(doorObject.localEulerAngles.y, 180) || doorObject.localEulerAngles.x > 47)
        {
            Lever.transform.Rotate(new Vector3(1, 0, 0), 1);
            doorObject.Rotate(1, 0, 0);
            Debug.Log(doorObject.localEulerAngles);
        }
        yield return new WaitForFixedUpdate();
        doorRigidbody.isKinematic = true;
        moveType = MoveType.None;
    }

    protected System.Collections.IEnumerator AutomaticClosingEnumerator()
    {
        doorRigidbody.isKinematic = false;
        moveType = MoveType.Closing;
        if (doorObject.localEulerAngles.x > 1 || Mathf.Approximately(doorObject.localEulerAngles.y, 180))
        {
            Lever.transform.Rotate(new Vector3(1, 0, 0), -1);
            doorObject.Rotate(-1, 0, 0);
            Debug.Log(doorObject.localEulerAngles);
        }

        if (doorObject.localEulerAngles.x <= 1 && isOpen)
            OnDoorClosed();
        yield return new WaitForFixedUpdate();
        doorRigidbody.isKinematic = true;
        moveType = MoveType.None;
    }

    /// <summary>
    /// Public because Hangar.Load calls it to restore an open door. The player-state and
    /// hangar-object updates are skipped while DataManager.isLoadData is set, but the room flags,
    /// zero pressure and event always apply.
    /// </summary>
    public void OnDoorOpened()
    {

        // Both handlers need a PieceParameters on the hangar whose RoomHandler has at least one
        // room, since they index Rooms[0] directly.
        PieceParameters param = hangar.GetComponent<PieceParameters>();
        param.RoomHandler.IsAlwaysOutside = true;

        param.RoomHandler.Rooms[0].setPressure(0);
        param.RoomHandler.Rooms[0].CheckInsideState();
        param.RoomHandler.Rooms[0].RegenerateInsideState();
        param.CheckForDangerEffects(true, false, false);
        if (!DataManager.isLoadData)
        {
            GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
            BuildingRoomSelector.Instance.ActualRoomController.SetPlayerOutside();
            hangar.setObjectsInsideHangar(false);
        }
        isOpen = true;
        Debug.Log("odOpened");

        CallEventDoorWasChange(isOpen);
    }

    /// <summary>
    /// Unlike OnDoorOpened, this has no loading check. It always sets the player inside, enables
    /// the dust mask and marks hangar contents safe.
    /// </summary>
    protected void OnDoorClosed()
    {
        PieceParameters param = hangar.GetComponent<PieceParameters>();
        param.RoomHandler.IsAlwaysOutside = false;
        param.RoomHandler.Rooms[0].CheckInsideState();
        param.RoomHandler.Rooms[0].RegenerateInsideState();
        param.RoomHandler.Rooms[0].startPressureCor();

        GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Inside;
        hangar.PieceParameters.RoomHandler.Rooms[0].setPlayerInside(hangar.PieceParameters);
        MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
        hangar.setObjectsInsideHangar(true);
        param.CheckForDangerEffects(false, false, false);
        isOpen = false;
        Debug.Log("odClosed");

        CallEventDoorWasChange(isOpen);
    }

    public void SetLeverRotationByDoorRotation()
    {
        // Lever X follows door X plus 90, so a door at 30 gives a lever at 120. Lever Y and Z are
        // kept.
        Lever.transform.localEulerAngles =
            new Vector3(90f + DoorObject.localEulerAngles.x, Lever.transform.localEulerAngles.y,
                Lever.transform.localEulerAngles.z);
    }

    public void OnCollisionEnter(Collision collision)
    {
        // The test mask != (mask | bit) is true when the collider's layer is not in the mask. Each
        // direction uses its own mask, and only non-ignored layers force a reversal.
        if (moveType == MoveType.Closing && ignoreLayerMaskDoorCollisionWhileClosing != (ignoreLayerMaskDoorCollisionWhileClosing | (1 << collision.gameObject.layer)))
            ForceStopOpeningClosing();
        if (moveType == MoveType.Opening && ignoreLayerMaskDoorCollisionWhileOpening != (ignoreLayerMaskDoorCollisionWhileOpening | (1 << collision.gameObject.layer)))
            ForceStopOpeningClosing();
        Debug.Log("collision" + collision.gameObject);
    }
    private void OnTriggerEnter(Collider other)
    {
        // Passes this object's OnTriggerExit to ReliableOnTriggerExit as the callback for this
        // collider.
        ReliableOnTriggerExit.NotifyTriggerEnter(other, gameObject, OnTriggerExit);
        if (ignoreLayerMask != (ignoreLayerMask | (1 << other.gameObject.layer)))
            currentCollisions++;
    }
    private void OnTriggerExit(Collider other)
    {
        ReliableOnTriggerExit.NotifyTriggerExit(other, gameObject);
        if (ignoreLayerMask != (ignoreLayerMask | (1 << other.gameObject.layer)))
            currentCollisions--;
    }
    private void CallEventDoorWasChange(bool isOpen)
    {
        Debug.Log("call");
        if (OnDoorChange != null)
            OnDoorChange(isOpen);
    }
}
