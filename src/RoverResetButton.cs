/*
 * Puts the built rover and its trailer back at two spawn transforms set in the inspector, copying
 * position and rotation, and does nothing while the vehicle spawner reports no rover built.
 */
using System.Runtime.CompilerServices;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Networking;

public class RoverResetButton : MonoBehaviour
{
    [SerializeField]
    private Transform vehicleSpawnPosition;
    [SerializeField]
    private Transform trailerSpawnPosition;
    public void ResetRover()
    {
        if(!VehiclesSpawner.Instance.RoverBuilded){
            return;
        }

        // The rover root is the parent of the crane's rover enabler, and the trailer is that
        // enabler's tyl object.
        GameObject rov = CrainManipulation.Instance._roverEnabler.transform.parent.gameObject;
        GameObject trail = CrainManipulation.Instance._roverEnabler.tyl;
        
        rov.transform.position = vehicleSpawnPosition.position;
        rov.transform.rotation = vehicleSpawnPosition.rotation;

        trail.transform.position = trailerSpawnPosition.position;
        trail.transform.rotation = trailerSpawnPosition.rotation;


        
    }
}
