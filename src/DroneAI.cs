/*
 * Runs a mining drone as a timed state machine that goes from waiting, out to a spot, mining, back
 * to the station drop spot, unloading and charging, then back to waiting. Update moves through at
 * most one state each time Time.time reaches nextStatusChange while the station is active. Each
 * step sets the next due time from the travel estimate, distance divided by agent speed, or from a
 * fixed wait. When no scanned spots remain, the drone simulates trips to the station's far-away
 * targets by hiding its model and waiting, and when the player is over 200 units away it teleports
 * instead of driving. Nav meshes are rebaked around the drone and around each target so the agent
 * has a surface to path on.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.AI;

public class DroneAI : MonoBehaviour
{
    [Header("Drone")]
    public GameObject Model;

    [Range(0, 10)] public float MovementSpeed = 1f;
    [Range(0, 100)] public float MiningSpeed = 30f;
    /// <summary>
    /// ChargeBattery raises this by one point per due tick until it reaches 100.
    /// </summary>
    [Range(0, 100)] public float BatteryLevel = 100f;

    /// <summary>
    /// Time at which ManageDroneState next acts; the first step can happen no earlier than 5 s into
    /// play.
    /// </summary>
    private float nextStatusChange = 5;


    //------------------------ Status
    public enum DroneState
    {
        waiting,
        goingOUT,
        mining,
        goingBack,
        loosingCargo,
        charging
    }

    public DroneState state;
    public bool simulating;
    /// <summary>
    /// True within 200 units of Player. It decides whether simulated return and charging teleport
    /// or drive visibly.
    /// </summary>
    public bool playerClose;
    private bool skip;

    public NavMeshAgent Agent;
    /// <summary>
    /// Next whole second at which ManageDroneMesh checks the drone's nav mesh.
    /// </summary>
    private float meshChecktime;

    //-------------------------
    [Header("Required Objects")]
    public DroneStation Station;
    /// <summary>
    /// Assigned by DroneStation.SpawnDrone together with Station; CheckNavmesh moves and rebakes
    /// this surface to follow the drone.
    /// </summary>
    public NavMeshSurface DroneMesh;
    public GameObject Player;

    /// <summary>
    /// Filled by DroneStation.ScanForResources; each real trip takes index 0 and removes it.
    /// </summary>
    public List<GameObject> Spots = new List<GameObject>();


    /// <summary>
    /// Current destination. RefreshTargetMesh moves TargetMeshClone here and bakes a nav mesh so
    /// the destination sits on a surface.
    /// </summary>
    public GameObject Target;
    public GameObject TargetMeshPrefab;
    public GameObject TargetMeshClone;

    //-------------------------


    private void Start()
    {
        // Target starts as the drone itself, so the target mesh clone is first placed at the
        // drone.
        Target = gameObject;
        TargetMeshClone = Instantiate(TargetMeshPrefab, Target.transform.position, Quaternion.identity);
        Agent = GetComponent<NavMeshAgent>();
        // Player is looked up by object name, and CheckPlayerAndTargets needs it to have been
        // found.
        Player = GameObject.Find("Male_Player");
        DroneStart();
    }

    public void DroneStart()
    {
    }

    private void CheckPlayerAndTargets()
    {
        var dist = Vector3.Distance(Player.transform.position, transform.position);
        // The drone falls back to simulated trips once every scanned spot has been used.
        // The mode is chosen only when a cycle starts, so it holds for the whole trip.
        if (state == DroneState.waiting && Spots.Count == 0)
        {
            simulating = true;
        }
        else if (state == DroneState.waiting)
        {
            simulating = false;
        }

        // For example, a player 250 units away gives playerClose false, so a simulated drone skips
        // driving back and to the charger.
        if (dist > 200)
        {
            playerClose = false;
        }
        else
        {
            playerClose = true;
        }
    }

    private void Update()
    {
        ManageDroneState();
        ManageDroneMesh();
    }

    private void ManageDroneMesh()
    {
        if (Time.time >= meshChecktime)
        {
            CheckNavmesh();
            // Rounds up to the next whole second: a check at 7.3 s schedules the next one at 8 s.
            meshChecktime = Mathf.FloorToInt(Time.time) + 1f;
        }
    }

    private void ManageDroneState()
    {
        // Nothing advances while the station is inactive, but the due time is kept, so the drone
        // acts on the first frame after reactivation.
        if (Time.time >= nextStatusChange)
            if (Station.StationActive)
            {
                skip = false;
                //checking distance to player for enabling the offmesh agent, if the player is far away drones will "jump"
                CheckPlayerAndTargets();

                if (state == DroneState.waiting) //this state starts the cycle
                {
                    if (simulating)
                        Target = Station.sendFarAway[Random.Range(0, 1)];
                    else
                    {
                        // A real trip takes the first spot, which the station's scan leaves as the
                        // nearest, and removes it so that spot is visited once.
                        Target = Spots[0];
                        Spots.Remove(Target);
                    }

                    RefreshTargetMesh();
                    Agent.SetDestination(Target.transform.position);
                    state = DroneState.goingOUT;
                    // The due time is the travel estimate: at 12.7 s, with 35 units to go and
                    // agent speed 3.5, the next step is at 12 + 10 = 22 s.
                    nextStatusChange = Mathf.FloorToInt(Time.time) + Vector3.Distance(Target.transform.position,
                        transform.position) / Agent.speed;
                    skip = true;
                    return;
                }

                if (state == DroneState.goingOUT && !skip)
                {
                    if (simulating)
                    {
                        // A simulated outbound trip hides the drone and stops the agent. Since its
                        // target is a far-away entry, TeleportDroneToTheTarget leaves the drone in
                        // place and waits 300 s.
                        Model.SetActive(false);
                        Agent.isStopped = true;
                        TeleportDroneToTheTarget(300);
                        state = DroneState.mining;
                    }
                    else
                    {
                        // A real trip keeps rescheduling for its estimated arrival until less than
                        // 5 s of travel remains, then switches to mining.
                        if (Vector3.Distance(Target.transform.position, transform.position) / Agent.speed > 5)
                        {
                            nextStatusChange = Mathf.FloorToInt(Time.time) + Vector3.Distance(
                                Target.transform.position,
                                transform.position) / Agent.speed;
                        }
                        else
                        {
                            state = DroneState.mining;
                        }
                    }

                    skip = true;
                    return;
                }

                if (state == DroneState.mining && !skip)
                {
                    if (simulating)
                    {
                        // Mining lasts 120 s when simulated and 20 s when real; in the real case
                        // the drone is shown again and the agent resumes.
                        nextStatusChange = Mathf.FloorToInt(Time.time) + 120;
                    }
                    else
                    {
                        Agent.isStopped = false;
                        Model.SetActive(true);
                        nextStatusChange = Mathf.FloorToInt(Time.time) + 20;
                    }

                    state = DroneState.goingBack;
                    skip = true;
                    return;
                }

                if (state == DroneState.goingBack && !skip)
                {
                    Target = Station.DropSpot;
                    RefreshTargetMesh();
                    Agent.SetDestination(Target.transform.position);
                    // On a simulated trip with the player far away the drone teleports to the drop
                    // spot; otherwise it drives there visibly and the next step waits for the
                    // travel estimate.
                    if (simulating && !playerClose)
                    {
                        TeleportDroneToTheTarget(300);
                    }
                    else
                    {
                        Model.SetActive(true);
                        Agent.isStopped = false;
                        nextStatusChange = Mathf.FloorToInt(Time.time) + Vector3.Distance(Target.transform.position,
                            transform.position) / Agent.speed;
                    }

                    state = DroneState.loosingCargo;
                    skip = true;
                    return;
                }

                if (state == DroneState.loosingCargo && !skip)
                {
                    // The drone is shown again unless the trip is simulated and the player is far
                    // away; charging is then due 2 s plus the travel estimate later.
                    if (!simulating || playerClose)
                    {
                        Model.SetActive(true);
                        Agent.isStopped = false;
                    }

                    state = DroneState.charging;
                    nextStatusChange = 2 + Mathf.FloorToInt(Time.time) + Vector3.Distance(Target.transform.position,
                        transform.position) / Agent.speed;
                    skip = true;
                    return;
                }

                if (state == DroneState.charging && !skip)
                {
                    // Far from the player, a simulated drone charges wherever it is. Otherwise it
                    // first drives to ChargeSpot, rechecks every 2 s until it is within 1 unit,
                    // then charges.
                    if (simulating && !playerClose)
                        ChargeBattery();
                    else if (Target != Station.ChargeSpot)
                    {
                        Target = Station.ChargeSpot;
                        RefreshTargetMesh();
                        Agent.isStopped = false;
                        Model.SetActive(true);
                        Agent.SetDestination(Target.transform.position);
                        nextStatusChange = 2 + Mathf.FloorToInt(Time.time) + Vector3.Distance(Target.transform.position,
                            transform.position) / Agent.speed;
                    }
                    else
                    {
                        if (Vector3.Distance(Target.transform.position, transform.position) > 1)
                        {
                            nextStatusChange = 2 + Mathf.FloorToInt(Time.time);
                        }
                        else
                            ChargeBattery();
                    }

                    return;
                }

                nextStatusChange = Mathf.FloorToInt(Time.time) + 10;
            }
    }

    private void ChargeBattery()
    {
        // Adds one point per second, so charging from 60 takes 40 ticks, about 40 s. At 100 the
        // due time is not moved, so the waiting step starts a new trip on the next frame.
        if (BatteryLevel < 100)
        {
            BatteryLevel += 1;
            nextStatusChange = Mathf.FloorToInt(Time.time) + 1;
        }
        else
        {
            skip = true;
            state = DroneState.waiting;
        }
    }

    private void TeleportDroneToTheTarget(float waitTime)
    {
        // Only a target more than 1 unit away that is not in the far-away list is teleported to,
        // and the next step is still timed as if the drone had travelled there. Otherwise the
        // drone stays put and waits waitTime seconds.
        if (Vector3.Distance(Target.transform.position, transform.position) > 1 &&
            !Station.sendFarAway.Contains(Target))
        {
            nextStatusChange = Mathf.FloorToInt(Time.time) + Vector3.Distance(Target.transform.position,
                transform.position) / Agent.speed;
            // The agent is disabled during the move so it does not keep its old position, then the
            // surface around the drone is rebaked at the new spot.
            Agent.enabled = false;
            transform.position = Target.transform.position;
            Agent.enabled = true;
            CheckNavmesh();
        }
        else
        {
            nextStatusChange = Mathf.FloorToInt(Time.time) + waitTime;
        }
    }

    private void RefreshTargetMesh()
    {
        TargetMeshClone.transform.position = Target.transform.position;
        TargetMeshClone.GetComponent<NavMeshSurface>().BuildNavMesh();
    }

    void CheckNavmesh()
    {
        // Rebakes only after the drone has moved at least 0.5 units from the surface's position,
        // and only while the station is active.
        if (Vector3.Distance(transform.position, DroneMesh.transform.position) >= .5 && Station.StationActive)
        {
            DroneMesh.transform.position = transform.position;
            DroneMesh.BuildNavMesh();
        }
    }

    #region oldMining

    /// <summary>
    /// Coroutine form of a trip. A real run heads for the first spot and removes it, while a
    /// simulated run drives to a far-away target, hides the model for 60 s after the travel
    /// estimate, then heads for the drop spot.
    /// </summary>
    IEnumerator MiningProcess()
    {
        if (!simulating)
        {
            Target = Spots[0];
            var mesh = Instantiate(TargetMeshPrefab, Target.transform.position, Quaternion.identity);
            mesh.GetComponent<NavMeshSurface>().BuildNavMesh();
            Agent.SetDestination(Target.transform.position);
            Debug.Log("Maybe time needed to get to the target: " +
                      (Vector3.Distance(Target.transform.position, transform.position) / Agent.speed).ToString());
            Spots.Remove(Target);
        }
        else
        {
            Target = Station.sendFarAway[Random.Range(0, 1)];
            var mesh = Instantiate(TargetMeshPrefab, Target.transform.position, Quaternion.identity);
            mesh.GetComponent<NavMeshSurface>().BuildNavMesh();
            Agent.SetDestination(Target.transform.position);
            yield return new WaitForSeconds(Vector3.Distance(Target.transform.position, transform.position) /
                                            Agent.speed);
            Model.SetActive(false);
            yield return new WaitForSeconds(60);
            Target = Station.DropSpot;
            Agent.SetDestination(Target.transform.position);
        }
    }

    #endregion

    #region destroying

    void OnDestroy()
    {
    }

    #endregion
}
