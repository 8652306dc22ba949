/*
 * One module of an outpost, tracking the rooms and ghost rooms its trigger catchers touch, whether
 * it has a door and whether that door is open. From these it derives selfStand (no neighbors),
 * isLastDoor (a door with exactly one neighbor) and opened (any ghost room), and reports changes
 * to its OutpostRoot, whose AffectPlayer reads these flags. The room expects to sit two levels
 * below its root.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutpostRoom : MonoBehaviour
{
    public OutpostRoot outpostRoot;
    public List<GameObject> adjacentRooms = new List<GameObject>();
    public List<GameObject> GhostRooms = new List<GameObject>();
    public bool isPlayerInRoom;
    public bool hasDoor;
    public bool isDoorOpen;
    public bool isLastDoor;
    public bool selfStand;
    public bool opened;
    public bool haveGhostRoomNeightbors;
    public GameObject triggers;
    public GameObject ghostRoom;
    int neightbors;
   
    bool openClose;
    public float affectDistance = 3.0f;
    /// <summary>
    /// First pass of the root's initialization: triggers come on and the room registers with the
    /// root two levels up; Init2 runs only after every room has done this.
    /// </summary>
    [ContextMenu("Init")]
    public void Init()
    {
        triggers.SetActive(true);
        outpostRoot = transform.parent.parent.GetComponent<OutpostRoot>();
        outpostRoot.AddOutpostRoom(gameObject);
    }
    public void Init2()
    {
        triggers.transform.GetChild(0).gameObject.SetActive(true);
        CheckIfLastDoor();
      
    }
    public void DeInit()
    {
        triggers.SetActive(false);
    }

    public void AddAdjacentRoom(GameObject newAdjacentRoom)
    {

        // Self and duplicates are ignored; only this side adds the link, since the other room's
        // own catcher adds the reverse, but both rooms re-check their door role.
        if (!adjacentRooms.Contains(newAdjacentRoom) && newAdjacentRoom != gameObject)
        {
            adjacentRooms.Add(newAdjacentRoom);

            newAdjacentRoom.transform.GetComponent<OutpostRoom>().CheckIfLastDoor();
            CheckIfLastDoor();
        }
    }

    public void AddGhostRoom(GameObject ghostRoom)
    {
        if (!GhostRooms.Contains(ghostRoom))
        {
            GhostRooms.Add(ghostRoom);
            haveGhostRoomNeightbors = true;
        }
    }

    public void RemoveAdjacentRoom(GameObject adjacentRoomToRemove)
    {
        // Removal is mutual: the other room removes this one and calls back here, where the
        // Contains check ends the recursion; then both re-check doors and exposure is recomputed.
        if (adjacentRooms.Contains(adjacentRoomToRemove) && adjacentRoomToRemove!=this)
        {
            adjacentRooms.Remove(adjacentRoomToRemove);

            adjacentRoomToRemove.GetComponent<OutpostRoom>().RemoveAdjacentRoom(gameObject);
            CheckIfLastDoor();

            adjacentRoomToRemove.GetComponent<OutpostRoom>().CheckIfLastDoor();

            outpostRoot.AffectPlayer();
        }
    }

    public void SelfStandCheck() {
        neightbors = adjacentRooms.Count;
        if (neightbors == 0) { selfStand = true; } else{ selfStand = false; }
    }

    void OnDestroy()
    {
        // The ghost room is detached first so it isn't destroyed along with this object and
        // becomes visible in its place.
        DetachGhostRoom();

        if (outpostRoot != null)
        {
            outpostRoot.RemoveOutpostRoom(gameObject);
        }
    }

    public void SetPlayerInRoom(bool isPlayerInRoom)
    {
        this.isPlayerInRoom = isPlayerInRoom;
    }
    public void SetDoorExistence(bool hasDoor)
    {
        this.hasDoor = hasDoor;

        outpostRoot.OnDoorStateChange(this);
        CheckIfLastDoor();
    }
    public void SetDoorState(bool isDoorOpen)
    {
        if (outpostRoot != null)
        {
            SelfStandCheck();

            this.isDoorOpen = isDoorOpen;

            // A single neighbor marks this as the last door; such a room reports through
            // OnEndRoomDoorOpened, which re-runs exposure whether the door opened or closed.
            if(neightbors == 1) {
                isLastDoor = true;
            }

            if (isLastDoor)
            {
                outpostRoot.OnEndRoomDoorOpened(this);
            }
            else
            {
                outpostRoot.OnDoorStateChange(this);
            }

        }
    }

    /// <summary>
    /// With a door, one neighbor makes it the last door, more makes it not, and none makes the room
    /// self-standing; without a door isLastDoor keeps its value. opened is set when ghost rooms
    /// exist and is never cleared by this class.
    /// </summary>
    public void CheckIfLastDoor() {
        SelfStandCheck();
        if (hasDoor)
        {
            if (neightbors == 1) { isLastDoor = true; }
            else if (neightbors > 1) { isLastDoor = false; } else { selfStand = true; }
        }
        
        if (GhostRooms.Count != 0)
        {
            opened = true;
        } 
    }

    public void CheckIfLastDoorChange() {
        if (!selfStand)
        {
            bool prevState = isLastDoor;

            // The root is notified only on a change, for example when a door room goes from two
            // neighbors to one.
            isLastDoor = (hasDoor && adjacentRooms.Count == 1);

            if (prevState != isLastDoor)
            {
                outpostRoot.CheckBaseSeal(this);
            }
        }
    }

    [ContextMenu("ChangeDoorState")]
    public void ChangeDoorState()
    {
    }

   public void ChangeDoorStateStep(bool state)
    {
        if (state)
        {
            DoorOpen();
        }
        else
        {
            DoorClose();
        }
    }

    public void DoorOpen() { SetDoorState(true); }
    public void DoorClose() { SetDoorState(false); }


    public void SetDoorState() {

        // openClose starts false, so the first call opens the door and the next one closes it.
        openClose = !openClose;
        SetDoorState(openClose);

        if ((outpostRoot != null))
        {
            outpostRoot.AffectPlayer();
        }

    }

    public void DetachGhostRoom()
    {
        // With no cached root, the ghost room moves under a parent root if one exists; otherwise
        // it is unparented to the scene root. Either way it is then shown.
        if(ghostRoom == null) { return; }

        if (!outpostRoot)
        {
            if (transform.GetComponentInParent<OutpostRoot>())
            {
                outpostRoot = transform.GetComponentInParent<OutpostRoot>();
                ghostRoom.transform.SetParent(outpostRoot.transform);
            }

        }
        else
        {
            ghostRoom.transform.SetParent(null);
        }

        ghostRoom.SetActive(true);
    }
}
