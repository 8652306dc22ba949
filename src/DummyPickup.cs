/*
 * On a client, Start moves the object once by the StandardCords offset (currentX on x, currentY on
 * z) multiplied by shift, in the negative direction.
 */
using Mirror;
using UnityEngine;

public class DummyPickup : NetworkBehaviour
{
    [ClientCallback]
    private void Start()
    {
        if (!NetworkClient.active)
            return;

        AdjustWorldShifting();
    }

    void Update()
    {
    }

    [ContextMenu("Debug World Position")]
    public void WorldPos()
    {
        Debug.Log("DummyPickup pos: " + transform.position);
    }

    public void AdjustWorldShifting()
    {
        Debug.Log("DummyPickup AdjustWorldShifting " + StandardCords.currentX + " 0 " + StandardCords.currentY);

        // Example: with currentX 2, currentY -1 and shift 10, the object moves by (-20, 0, 10).
        transform.position -= new Vector3(StandardCords.currentX, 0, StandardCords.currentY) * StandardCords.shift;
        
    }
}
