/*
 * Player trigger for one outpost room: on enable it uses the root's OutpostInsideArea as its
 * current inside area, and when its counter leaves or returns to zero it flags the room and tells
 * the root that the player entered or left.
 */
using UnityEngine;
using Evlemex.OccupyMars.Core;

public class OutpostPlayerRoomTrigger : PlayerTriggerArea
{
    public OutpostRoom outpostRoom;
    OutpostInsideArea currentArea;

    void OnEnable()
    {
        CurrentInsideArea = outpostRoom.outpostRoot.gameObject.GetComponent<OutpostInsideArea>();
        currentArea = (OutpostInsideArea)CurrentInsideArea;
    }

    protected override void OnCounterChangeFrom0()
    {
        base.OnCounterChangeFrom0();

        outpostRoom.SetPlayerInRoom(true);
        outpostRoom.outpostRoot.OnPlayerEnterRoom(outpostRoom);
    }

    protected override void OnCounterSetTo0()
    {
        base.OnCounterSetTo0();

        outpostRoom.SetPlayerInRoom(false);
        outpostRoom.outpostRoot.OnPlayerExitRoom(outpostRoom);
    }

}
