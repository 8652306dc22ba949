/*
 * A wall panel that falls away when damaged, and that, dragged onto a damaged panel's socket of
 * the same segment form, swaps places with it and snaps into that socket undamaged.
 */
using UltimateSurvival;
using UnityEngine;

public class WallPanelFallAway : WallPanel
{
    public override void setDamage(bool newDamage)
    {
        if (newDamage)
        {
            // Moves the panel 0.11 along local z, then hands a Rigidbody, if present, to physics
            // so it can fall.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + 0.11f);
            if (GetComponent<Rigidbody>())
                GetComponent<Rigidbody>().isKinematic = false;
        }
        else {
            // The local transform is reset so the panel sits at its socket's origin, then its
            // Rigidbody is made kinematic again.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            if (GetComponent<Rigidbody>())
                GetComponent<Rigidbody>().isKinematic = true;
        }
        damaged = newDamage;
    }

    public override void setDamageContext()
    {
        setDamage(true);
    }

    public void OnTriggerEnter(Collider other)
    {
        WallPanelSocket newWallPanelSocket = other.GetComponent<WallPanelSocket>();
        // Only the panel the local player is dragging reacts, and only at a socket holding a
        // damaged panel whose segment form matches this panel's.
        if (GameController.LocalPlayer.SelectedDragableObject.Get() == this && newWallPanelSocket && newWallPanelSocket.wallPanel.damaged && newWallPanelSocket.GetComponentInParent<WallPanelSegment>().form == GetComponentInParent<WallPanelSegment>().form)
        {
            GameController.LocalPlayer.DragObject.TryStop();
            newWallPanelSocket.wallPanel.transform.parent = GetComponentInParent<WallPanelSocket>().transform;
            GetComponentInParent<WallPanelSocket>().wallPanel = newWallPanelSocket.wallPanel;
            newWallPanelSocket.wallPanel = this;
            transform.parent = newWallPanelSocket.transform;
            // Setting the parent keeps world position, so this reset is what snaps the panel into
            // its new socket.
            setDamage(false);

        }
    }
}
