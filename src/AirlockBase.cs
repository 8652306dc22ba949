/*
 * Base for airlock doors. It tracks which of two trigger points the player entered last and uses
 * that to report whether the player is inside or outside. While the door is open, a
 * once-per-second coroutine makes the first two rooms of the piece's room handler swap pressure
 * and temperature. A separate decompression loop repeatedly decompresses the first room against
 * the second until it is stopped. SetEndDoorConfiguration places the in and out points on the room
 * handler's sockets according to which of them are end doors. Derived classes can override the
 * empty virtual hooks and WaitForAnimationEnd; ForceEndAnimation starts WaitForAnimationEnd only
 * when forceCloseOpen is set.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class AirlockBase : InteractableObject
{
    public Animator AirlockAnimator;
    public bool isEndDoor;
    public AirlockInOutRoomPoint inRoomPoint;
    public AirlockInOutRoomPoint outRoomPoint;
    public PieceParameters pieceParameters;

  
    public GameObject dustMaskIn;
    public GameObject dustMaskOut;


    public bool sideSwitched;


    [SerializeField] protected IrisEventListener irisEventListener;
    public IrisEventListener IrisEventListener => irisEventListener;

    
    /// <summary>
    /// Disables any AudioSource on this object at startup, so a derived Awake must call base.Awake
    /// to keep this.
    /// </summary>
    public virtual void Awake() {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.enabled = false;
        }
      
    }
    /// <summary>
    /// Writes the player's state to GameControllerSecond. With no in-room point it changes nothing.
    /// If the in-room point is inactive, the player counts as outside; SetEndDoorConfiguration
    /// leaves it inactive when every entry is an end door. Otherwise the state follows isInside.
    /// </summary>
    public void setPlayerinOrOutRoom()
    {
        if (inRoomPoint == null)
        {
            return;
        }
        if (!inRoomPoint.gameObject.activeSelf)
        {

            UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside;

            return;
        }

        if (isInside())
        {
            UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Inside;
        }
        else
        {
            UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside;
        }
    }

    /// <summary>
    /// Makes the same decision as setPlayerinOrOutRoom but returns it instead of storing it, and a
    /// missing in-room point reports Inside.
    /// </summary>
    public UltimateSurvivalMod.GameControllerSecond.PlayerState chceckPlayerinOrOutRoom()
    {
        if (inRoomPoint == null)
        {
            return UltimateSurvivalMod.GameControllerSecond.PlayerState.Inside;
        }
        if (!inRoomPoint.gameObject.activeSelf)
        {
            return UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside;
        }

        if (isInside())
        {
            return UltimateSurvivalMod.GameControllerSecond.PlayerState.Inside;
        }
        else
        {
            return UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside;
        }
    }

    /// <summary>
    /// True when there is no in-room point, or when the in-room point is the one of the pair the
    /// player entered last; each entry flips lastEnter between the two points.
    /// </summary>
    public bool isInside()
    {
        if (inRoomPoint == null)
        {
            return true;
        }
        if (inRoomPoint.lastEnter)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs only with at least two rooms, and stops any running swap coroutine first so each
    /// airlock has at most one swapping loop.
    /// </summary>
    public void startSwap()
    {
        if (pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            if (swappingCoroutine != null)
                StopCoroutine(swappingCoroutine);
            swappingCoroutine = StartCoroutine(swapping());
        }

    }

    /// <summary>
    /// Ends the swap loop and clears the SwapWithOut and SwapWithIn flags on both of the first two
    /// rooms.
    /// </summary>
    public void stopSwap()
    {
        if (pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            StopCoroutine(swappingCoroutine);
            pieceParameters.RoomHandler.Rooms[0].SwapWithOut = false;
            pieceParameters.RoomHandler.Rooms[1].SwapWithOut = false;

            pieceParameters.RoomHandler.Rooms[0].SwapWithIn = false;
            pieceParameters.RoomHandler.Rooms[1].SwapWithIn = false;
        }
    }

    /// <summary>
    /// An already running decompression goes through stopDecompress, which restarts the rooms'
    /// pressure coroutines, before a fresh loop begins.
    /// </summary>
    public void startDecompress()
    {
        if (pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            if (decompressionCoroutine != null)
            {
                this.stopDecompress();
            }
            decompressionCoroutine = StartCoroutine(decompress());
        }
    }

    /// <summary>
    /// Does nothing unless decompression is running. Otherwise it restarts the pressure coroutines
    /// that the loop keeps stopping, ends the loop, and clears the controller's doorDecompression
    /// reference.
    /// </summary>
    public void stopDecompress()
    {

        if (decompressionCoroutine != null && pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            var room = pieceParameters.RoomHandler.Rooms[0];
            var roomSecond = pieceParameters.RoomHandler.Rooms[1];

            room.startPressureCor();
            roomSecond.startPressureCor();

            StopCoroutine(decompressionCoroutine);
            GameController.Instance.doorDecompression = null;
            decompressionCoroutine = null;
        }
    }

    /// <summary>
    /// Every second, restarts the pressure and temperature coroutines of the first two rooms and
    /// has the first room swap pressure and temperature with the second. Runs until stopSwap stops
    /// it.
    /// </summary>
    IEnumerator swapping()
    {
        var room = pieceParameters.RoomHandler.Rooms[0];
        var roomSecond = pieceParameters.RoomHandler.Rooms[1];
        
        while (true)
        {
            room.startPressureCor();
            roomSecond.startPressureCor();

            room.startTemperatureCor();
            roomSecond.startTemperatureCor();

            room.swapPressureAndTemperature(roomSecond);
            yield return new WaitForSeconds(1);
        }

    }

    /// <summary>
    /// Every second, stops both rooms' pressure coroutines and calls Decompress on the first room
    /// with the second room and this airlock. stopDecompress restarts those coroutines.
    /// </summary>
    IEnumerator decompress()
    {
        var room = pieceParameters.RoomHandler.Rooms[0];
        var roomSecond = pieceParameters.RoomHandler.Rooms[1];

        while (true)
        {
            room.stopPressureCor();
            roomSecond.stopPressureCor();
            room.Decompress(roomSecond,this);
            yield return new WaitForSeconds(1);
        }

    }

    /// <summary>
    /// Animator state names that ForceEndAnimation hands to WaitForAnimationEnd.
    /// </summary>
    private string irisOpenAnimationName = "IrisOpen";
    private string irisClosedAnimationName = "IrisClosed";

    protected Coroutine forceCloseOpenCoroutine;
    /// <summary>
    /// When false, ForceEndAnimation returns without doing anything.
    /// </summary>
    [SerializeField] private bool forceCloseOpen;
    private Coroutine swappingCoroutine;
    private Coroutine decompressionCoroutine;

    /// <summary>
    /// Entry i matches room handler socket i, and isEndDoor is true if any entry is true. For an
    /// end door, both dust masks show, the out point goes to the end-door socket, and the in point
    /// shows only at a non-end-door socket; sideSwitched follows whether the last end-door socket
    /// handled is index 1. Example: [false, true] puts the in point on socket 0, the out point on
    /// socket 1 and sets sideSwitched. With no end door (including an empty array), the masks hide,
    /// the out point uses socket 0 and the in point socket 1.
    /// </summary>
    public void SetEndDoorConfiguration(bool[] isEndDoorValue)
    {
        bool isAnyoneEndDoor = false;
        for (int i = 0; i < isEndDoorValue.Length; i++)
        {
            if (isEndDoorValue[i])
            {
                isEndDoor = true;
                isAnyoneEndDoor = true;

                break;
            }
        }

        if (!isAnyoneEndDoor)
        {

            isEndDoor = false;
        }

        if (isEndDoor)
        {
            dustMaskIn.SetActive(true);
            dustMaskOut.SetActive(true);
            inRoomPoint.gameObject.SetActive(false);
            for (int i = 0; i < isEndDoorValue.Length; i++)
            {
                if (isEndDoorValue[i])
                {
                    if (i == 1)
                    {
                        sideSwitched = true;
                    }
                    else
                    {

                        sideSwitched = false;
                    }
                    SetRoomPointTransform(outRoomPoint, i);

                }
                else
                {
                    inRoomPoint.gameObject.SetActive(true);
                    SetRoomPointTransform(inRoomPoint, i);
                }
            }

        }
        else
        {
            dustMaskIn.SetActive(false);
            dustMaskOut.SetActive(false);


            sideSwitched = false;
            SetRoomPointTransform(outRoomPoint, 0);

            inRoomPoint.gameObject.SetActive(true);
            SetRoomPointTransform(inRoomPoint, 1);
        }

    }

    /// <summary>
    /// Copies the socket's local position with x and y scaled by 1.3 and z unchanged, plus the
    /// socket's world rotation. Example: a socket at (2, 0, 1) puts the point at (2.6, 0, 1).
    /// </summary>
    protected void SetRoomPointTransform(AirlockInOutRoomPoint point, int socketId)
    {

        point.transform.localPosition = new Vector3(pieceParameters.RoomHandler.Sockets[socketId].transform.localPosition.x * 1.3f, pieceParameters.RoomHandler.Sockets[socketId].transform.localPosition.y * 1.3f, pieceParameters.RoomHandler.Sockets[socketId].transform.localPosition.z);
        point.transform.rotation = pieceParameters.RoomHandler.Sockets[socketId].transform.rotation;

    }

    public virtual void closeByAnother() { 
    }

    public virtual void waitForClose() { 
    }

    public virtual void CheckIsPlayerInsideToSave() {
    }

    public virtual void closeAnother() { 
    }

    public virtual void OpenOcclusionPortal() { 
    }

    public virtual void CloseOcclusionPortal() { 
    }

    /// <summary>
    /// Stops a pending forced end-animation coroutine, if there is one, and clears its handle.
    /// </summary>
    public void StopEndAnimation()
    {
        if (forceCloseOpenCoroutine != null)
        {
            StopCoroutine(forceCloseOpenCoroutine);
            forceCloseOpenCoroutine = null;
        }
    }

    /// <summary>
    /// Replaces any earlier forced wait with a new one for the IrisOpen or IrisClosed state.
    /// </summary>
    public void ForceEndAnimation(bool open)
    {
        if (!forceCloseOpen)
        {
            return;
        }

        if (forceCloseOpenCoroutine != null)
        {
            StopCoroutine(forceCloseOpenCoroutine);
        }

        forceCloseOpenCoroutine = null;

        if (open)
        {
            forceCloseOpenCoroutine = StartCoroutine(WaitForAnimationEnd(irisOpenAnimationName));
        }
        else
        {
            forceCloseOpenCoroutine = StartCoroutine(WaitForAnimationEnd(irisClosedAnimationName));
        }

    }

    /// <summary>
    /// The base version waits one frame and clears forceCloseOpenCoroutine, ignoring stateName.
    /// </summary>
    protected virtual IEnumerator WaitForAnimationEnd(string stateName)
    {
        yield return null;

        forceCloseOpenCoroutine = null;
    }

    
}
