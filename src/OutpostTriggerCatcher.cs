/*
 * Trigger on a room that reports overlaps to its OutpostRoom: colliders tagged OutpostRoom
 * register their grandparent as an adjacent room, objects named with GhostRoom register as ghost
 * rooms, and exits remove only adjacent rooms.
 */
using UnityEngine;

public class OutpostTriggerCatcher : MonoBehaviour
{
    public OutpostRoom outpostRoom;
   public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "OutpostRoom" && !other.gameObject.name.Contains("GhostRoom") && other.gameObject.active)
        {
            outpostRoom.AddAdjacentRoom(other.transform.parent.parent.gameObject);
        }
        else if(other.gameObject.name.Contains("GhostRoom") && other.gameObject.active)
        {
            outpostRoom.AddGhostRoom(other.gameObject);
        }



    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "OutpostRoom" && !other.gameObject.name.Contains("GhostRoom"))
        {
            outpostRoom.RemoveAdjacentRoom(other.transform.parent.parent.gameObject);
        }

    }
}
