/*
 * Watches the base building this object sits under and spawns its NPCs. It also hands navigation
 * for the object named SpottyRemi between that object's own area baker and the base
 * NavMeshSurface. Start looks up the Spotty objects by name and the parent's BuildingHolder, then
 * polls CheckBuildings every ten seconds; once the base is big enough to spawn, the polling stops.
 * Update keeps buildingsSize, the total piece count, in step with the building at most once per
 * fifteen seconds. RefreshMesh uses that count to decide whether to refit the surface and trigger
 * to the base's extents and rebake.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival.Building;
using UnityEngine.AI;
using Evlemex.OccupyMars.BuildingRoomSystem;

namespace NPC
{
    public class NpcControler : MonoBehaviour
    {
        private int buildingsSize;

        [Header("NPC's")]
        public List<GameObject> NpcObjects = new List<GameObject>();
        public List<NpcAI> NpcList = new List<NpcAI>();
        public List<GameObject> BasicTargets = new List<GameObject>();

        public string TargetTag = "NPCtarget";

        public List<GameObject> EndOfBase = new List<GameObject>();

        [Header("Spotty")]
        public GameObject spotty;
        public NavMeshSurface Surface;
        public GameObject spottyMesh;
        public BoxCollider trigger;

        public bool enter = true;
        public bool stay = true;
        public bool exit = true;

        /// <summary>
        /// Time in seconds before which DoEverySek ignores piece-count changes.
        /// </summary>
        float nextUpdate = 1;

        protected BuildingHolder building;

        void Start()
        {
            spotty = GameObject.Find("SpottyRemi");
            spottyMesh = GameObject.Find("Spotty Mesh");

            // The parent must carry a BuildingHolder, because every later method reads
            // building.Rooms.
            building = base.gameObject.transform.parent.GetComponent<BuildingHolder>();
            // Invoked by name, so renaming CheckBuildings breaks this call and the CancelInvoke
            // inside CheckBuildings without a compile error.
            InvokeRepeating("CheckBuildings", 10.0f, 10.0f);
        }

        void Update()
        {
            DoEverySek(15);
        }

        /// <summary>
        /// Counts pieces every frame but only stores the count when the time gate is open, and only
        /// a changed count moves the gate. Example: a count going from 4 to 5 at Time.time 20.7
        /// sets buildingsSize to 5 and nextUpdate to 20 + 15 = 35, so further changes wait until
        /// 35.
        /// </summary>
        void DoEverySek(float sek)
        {
            int count = 0;
            foreach (var item in building.Rooms)
            {
                count += item.Pieces.Count;
            }

            if (Time.time >= nextUpdate)
            {
                if (buildingsSize != count)
                {
                    buildingsSize = count;

                    nextUpdate = Mathf.FloorToInt(Time.time) + sek;
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (enter == true)
            {
                if (other.gameObject.name == "SpottyRemi")
                {
                    // Inside the base, the shared NavMeshSurface replaces the Spotty's own baker
                    // and its mesh is hidden; OnTriggerExit restores both.
                    spotty.GetComponent<AgentAreaBaker>().enabled = false;
                    Surface.enabled = true;

                    Debug.Log("Spotty: entered");
                    Debug.Log(other.gameObject.name);

                    spottyMesh.SetActive(false);
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (exit == true)
            {
                if (other.gameObject.name == "SpottyRemi")
                {
                    spotty.GetComponent<AgentAreaBaker>().enabled = true;

                    Debug.Log("Spotty: exit");
                    Debug.Log(other.gameObject.name);

                    spottyMesh.SetActive(true);

                    Surface.enabled = false;
                }
            }
        }

        void ReEnableSurface()
        {
            Surface.enabled = true;
        }



        void CheckBuildings()
        {
            int CapsuleRoomCount = 0, npcTargets = 0;

            foreach (var room in building.Rooms)
            {
                foreach (var item in room.Pieces)
                {
                    // Instantiated pieces carry the "(Clone)" suffix, so only exact clones of that
                    // prefab are counted.
                    if (item.name == "CapsuleLivingRoom(Clone)")
                    {
                        CapsuleRoomCount++;
                    }
                    if (item.transform.Find("BuildTarget/npcTarget") != null || item.transform.Find("Target/npcTarget") != null)
                    {
                        npcTargets++;
                    }
                }
            }

            // Spawning needs at least ten capsule living rooms and one piece with an NPC target.
            // Ten NPCs are then parented here and polling ends, so this runs at most once.
            if (CapsuleRoomCount >= 10 && npcTargets >= 1)
            {
                SetUpBasicTargets();
                NpcSpawner.Spawn(NpcObjects, BasicTargets, 10, base.gameObject.transform);
                CancelInvoke("CheckBuildings");
            }
        }
        void SetUpBasicTargets()
        {
            BasicTargets.Clear();

            print("Setting up targets: ");
            foreach (var room in building.Rooms)
            {
                foreach (var item in room.Pieces)
                {
                    Debug.Log("Trying to find npcTargets: ");
                    try
                    {
                        // Transform.Find returns null for a missing path, so .gameObject throws
                        // and the catch tries the second layout. Each piece adds at most one
                        // target, preferring BuildTarget.
                        GameObject target = item.transform.Find("BuildTarget/npcTarget").gameObject;

                        BasicTargets.Add(target);
                    }
                    catch (System.Exception)
                    {
                        try
                        {
                            GameObject target = item.transform.Find("Target/npcTarget").gameObject;

                            BasicTargets.Add(target);
                        }
                        catch (System.Exception e)
                        {
                            Debug.Log(e + "\n No gameobjects found");
                        }
                    }

                }
            }
        }

        public void RefreshMesh()
        {
            if (buildingsSize > 3)
            {
                EndOfBase.Clear();

                // All four extremes start at the first piece of the first room, so that room must
                // hold a piece, and one piece may fill several slots of EndOfBase.
                GameObject posX = building.Rooms[0].Pieces[0].gameObject;
                GameObject posZ = building.Rooms[0].Pieces[0].gameObject;
                GameObject negX = building.Rooms[0].Pieces[0].gameObject;
                GameObject negZ = building.Rooms[0].Pieces[0].gameObject;

                foreach (var room in building.Rooms)
                {
                    foreach (var piece in room.Pieces)
                    {
                        if (piece.gameObject.transform.position.z < negZ.transform.position.z)
                        {
                            negZ = piece.gameObject;
                        }
                        if (piece.gameObject.transform.position.z > posZ.transform.position.z)
                        {
                            posZ = piece.gameObject;
                        }

                        if (piece.gameObject.transform.position.x < negX.transform.position.x)
                        {
                            negX = piece.gameObject;
                        }
                        if (piece.gameObject.transform.position.x > posX.transform.position.x)
                        {
                            posX = piece.gameObject;
                        }
                    }
                }

                EndOfBase.Add(negX); EndOfBase.Add(posX); EndOfBase.Add(posZ); EndOfBase.Add(negZ);

                // Example: pieces spanning x from -10 to 20 and z from 0 to 40 give a size of (60,
                // 10, 70) and a centre at x 5, z 20; the trigger then becomes (55, 10, 65).
                Surface.size = new Vector3(Mathf.Abs(posX.transform.position.x - negX.transform.position.x) + 30,10,Mathf.Abs(posZ.transform.position.z - negZ.transform.position.z) + 30);
                gameObject.transform.position = new Vector3((posX.transform.position.x + negX.transform.position.x) / 2, posX.transform.position.y, (posZ.transform.position.z + negZ.transform.position.z) / 2);

                trigger.size = Surface.size - new Vector3(5, 0, 5);
                
                Surface.BuildNavMesh();

                Debug.Log("Refreshing Base navmesh");
            }
        }
    }
}
