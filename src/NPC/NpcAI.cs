/*
 * Moves an NPC around the NavMesh between scene objects carrying TargetTag and drives the
 * ThirdPersonCharacter from the agent's desired velocity. Start collects the targets, picks a
 * random starting index and sends the agent there. Update picks the next random target once the
 * agent is within one unit, then animates. While day is false, every trip goes to the first
 * collected target instead.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace NPC
{
    public class NpcAI : MonoBehaviour
    {
        public ThirdPersonCharacter npc;
        public NavMeshAgent agent;

        public string Specialization = "None";

        public string TargetTag = "NPCtarget";

        public bool day = true;

        public List<GameObject> pointsObj = new List<GameObject>();
        public List<string> NPCAction = new List<string>(new string[] { "FixDamage", "CollectResource" });

        public int destPoint;

        private void OnBecameVisible()
        {
            enabled = true;
        }
        void Start()
        {
            npc = GetComponent<ThirdPersonCharacter>();
            agent = GetComponent<NavMeshAgent>();

            TargetSetup();

            // The agent plans the path but does not turn the transform; turning comes from
            // ThirdPersonCharacter.Move in AnimateNPC.
            agent.updateRotation = false;

            destPoint = Random.Range(0, pointsObj.Count);
            GotoNextPoint();
        }
        void Update()
        {
            if (!agent.pathPending && (agent.remainingDistance < 1f))
            {
                GotoNextPoint();
            }

            AnimateNPC();
        }
        void LinkController()
        {
            if (agent.isOnOffMeshLink)
            {
                agent.speed = 0.3f;
                return;
            }

            agent.speed = 0.2f;
        }

        void TargetSetup()
        {
            pointsObj.AddRange(GameObject.FindGameObjectsWithTag(TargetTag));
        }
        void GotoNextPoint()
        {
            if (pointsObj.Count == 0)
            {
                return;
            }

            if (day)
            {
                agent.destination = pointsObj[destPoint].transform.position;
            }
            else
            {
                agent.destination = pointsObj[0].transform.position;
            }

            // Chooses the index used by the next call. Integer Random.Range excludes the upper
            // bound, so with 3 targets this is 0, 1 or 2, and the current point can be picked
            // again.
            destPoint = (Random.Range(0, pointsObj.Count)) % pointsObj.Count;

        }

        void AnimateNPC()
        {
            if (agent.remainingDistance > agent.stoppingDistance)
            {
                npc.Move(agent.desiredVelocity, false, false);
            }
            else
            {
                npc.Move(Vector3.zero, false, false);
            }
        }
    }
}
