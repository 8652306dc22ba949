/*
 * Spawns one drone with its own nav mesh at the drop spot, then scans a sphere around the station
 * for resource objects and hands them to the drone as mining spots, with the nearest first. Start
 * runs SpawnDrone before ScanForResources because the scan writes into the spawned drone's Spots
 * list.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.AI;

public class DroneStation : MonoBehaviour
{
    [Header("Required Objects")]
    public GameObject DronePrefab;
    public GameObject DroneMeshPrefab;
    public GameObject DropSpot;
    public GameObject ChargeSpot;

    /// <summary>
    /// DroneAI advances its states and rebakes its nav mesh only while this is true.
    /// </summary>
    public bool StationActive;
    public bool ShowScanSphereRange;

    [Header("Don't put anything here")]
    public GameObject DroneClone;

    public GameObject DroneMeshClone;

    [Range(0, 1000)] public float ScanRange = 100;
    public List<GameObject> sendFarAway = new List<GameObject>();

    private void Start()
    {
        SpawnDrone();
        ScanForResources();
    }

    void SpawnDrone()
    {
        DroneMeshClone = Instantiate(DroneMeshPrefab, DropSpot.transform.position, Quaternion.identity);
        DroneMeshClone.GetComponent<NavMeshSurface>().BuildNavMesh();
        // The drone is placed 0.5 units above the drop spot on the freshly baked surface, and its
        // DroneMesh and Station are set right after it is spawned.
        DroneClone = Instantiate(DronePrefab, DropSpot.transform.position + new Vector3(0, 0.5f), Quaternion.identity);
        DroneClone.GetComponent<DroneAI>().DroneMesh = DroneMeshClone.GetComponent<NavMeshSurface>();
        DroneClone.GetComponent<DroneAI>().Station = this;
    }

    public void ScanForResources()
    {
        DroneAI DAI = DroneClone.GetComponent<DroneAI>();
        // Hits go into a shared buffer, so at most its length are seen. Only colliders whose name
        // contains ResourcesProjector become spots, and they are appended to the drone's existing
        // list.
        int size = Physics.OverlapSphereNonAlloc(transform.position, ScanRange,
            GameControllerSecond.MemoryBuffer.OverlapCast);

        for (int i = 0; i < size; i++)
            if (GameControllerSecond.MemoryBuffer.OverlapCast[i].name.Contains("ResourcesProjector"))
                DAI.Spots.Add(GameControllerSecond.MemoryBuffer.OverlapCast[i].gameObject);

        
        //sorting to ensure that the first target will be the nearest to the drone
        for(int i = DAI.Spots.Count - 2; i >= 0; i--)
            if (Vector3.Distance(DAI.gameObject.transform.position, DAI.Spots[i].transform.position)>Vector3.Distance(DAI.gameObject.transform.position, DAI.Spots[i+1].transform.position))
            {
                // One backward pass of adjacent swaps carries the nearest spot to index 0 but
                // leaves the rest only partly ordered: distances 30, 10, 20 become 10, 30, 20.
                GameObject hep = DAI.Spots[i];
                DAI.Spots[i] = DAI.Spots[i + 1];
                DAI.Spots[i+1] = hep;
            }
    }

    public void OnDrawGizmos()
    {
        if (ShowScanSphereRange)
        {
            // Draws the scan range as a wire sphere in the editor when the toggle is on.
            Gizmos.DrawWireSphere(gameObject.transform.position, ScanRange);
        }
    }
}
