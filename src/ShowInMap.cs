/*
 * Marks an object for the minimap by moving it between two layers; Awake lays it flat and shows it
 * at once.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;
public class ShowInMap : MonoBehaviour
{
    public bool isVisible;

    private void Awake()
    {
        transform.rotation = Quaternion.Euler(90,0,0);
        Show();
    }

    [ContextMenu("SHOW")]
    public void Show()
    {
        // Already on the minimap layer: return before isVisible is set.
        if(gameObject.layer == Values.LayerValue.MINIMAP)
            return;
        isVisible = true;
        gameObject.layer = Values.LayerValue.MINIMAP;
    }

    [ContextMenu("HIDE")]
    public void Hide()
    {
        gameObject.layer = Values.LayerValue.MINIMAP_HIDE;
        isVisible = false;
    }
}
