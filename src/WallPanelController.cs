/*
 * Finds the wall panels under this object and damages randomly chosen ones on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallPanelController : UnityEngine.MonoBehaviour
{
    List<WallPanel> wallPanels = new List<WallPanel>();

    void Start()
    {
        GetComponentsInChildren(wallPanels);
    }

    [ContextMenu("damage")]
    public void randDamage()
    {
        // Thirty picks with possible repeats; with 40 panels, a value of 0.5 gives index 20.
        for (int i = 0; i < 30; i++)
        {

            int rand = (int)(Random.value * wallPanels.Count);
            wallPanels[rand].setDamage(true);
        }
    }
}
