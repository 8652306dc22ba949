/*
 * Socket that holds a reference to its current wall panel.
 */
using UnityEngine;

public class WallPanelSocket : MonoBehaviour
{
    public WallPanel wallPanel;
}
