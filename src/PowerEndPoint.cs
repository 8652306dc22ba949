using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival.Electricity;
using UnityEngine;

/// <summary>
/// Endpoint that reports whether it sits under the same hierarchy root as the main hub.
/// </summary>
public class PowerEndPoint : PowerHubManager
{
    public GameObject mainHub;
    private bool connected;

    public bool isConnected => connected;

    protected override void Start()
    {
        // The hub is looked up by scene object name, and again while it is missing; the base Start is not called.
        mainHub = GameObject.Find("MainHub_buildable");
    }

    private void FixedUpdate()
    {
        if (mainHub == null)
        {
            mainHub = GameObject.Find("MainHub_buildable");
            if (mainHub == null)
            {
                connected = false;
                return;
            }
        }

        Debug.Log(mainHub.transform.root);
        // Rechecked every physics step, so moving the endpoint to another root disconnects it at
        // once.
        if (this.transform.root == mainHub.transform.root)
        {
            connected = true;
        }
        else
        {
            connected = false;
        }

        Debug.Log(isConnected);
    }
}
