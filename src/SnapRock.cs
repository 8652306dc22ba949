/*
 * Snaps its transform to the terrain via SnapToTerrain with DownDistance 100 and UpDistance 1500;
 * SnapingActivator calls it, and the context menu can too.
 */
using UltimateSurvival;
using UnityEngine;

public class SnapRock : MonoBehaviour
{
    private int UpDistance = 1500;
    private int DownDistance = 100;

    [ContextMenu("Snap")]
    public void Snap()
    {
        RaycastHit hit;
        transform.SnapToTerrain(DownDistance, UpDistance, out hit);
    }
}
