/*
 * Moves a third-person character by mouse click. A left click raycasts into the scene and sends
 * the NavMeshAgent to the hit point, and each frame the agent's desired velocity drives the
 * character until it is within stopping distance.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

public class PlayerController : MonoBehaviour
{
    public NavMeshAgent agent;
    public Camera cam;
    public ThirdPersonCharacter character;
    void Start()
    {
        agent.updateRotation = false;

        agent.CompleteOffMeshLink();
    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;

        if (Input.GetMouseButtonDown(0) && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
            agent.SetDestination(hit.point);

        if (agent.remainingDistance > agent.stoppingDistance)
            character.Move(agent.desiredVelocity, false, false);
        else
            character.Move(Vector3.zero, false, false);
    }
}
