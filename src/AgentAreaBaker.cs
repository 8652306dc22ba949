/*
 * Keeps a NavMesh baked around the local player. Start looks up the scene object named
 * NavMesh_Spotty, and each frame, once the player is distanceToUpdate or more away from that
 * surface, the surface is moved onto the player and rebuilt. If no such object exists, nothing is
 * ever baked.
 */
using UnityEngine;
using UnityEngine.AI;
using UltimateSurvival;

public class AgentAreaBaker : MonoBehaviour
{
    private GameObject player;
    private NavMeshSurface surface;
    public NavMeshSurface Surface => surface;

    [SerializeField]
    private SpottyTargetController spottyTargetController;

    [SerializeField]
    private float distanceToUpdate = 5f;

    [SerializeField]
    private GameObject navMeshPrefab;


    #region Unity_Calls
    private void Awake()
    {
        NavMesh.pathfindingIterationsPerFrame = 500;
    }

    private void Start()
    {
        player = GameController.LocalPlayer.gameObject;
        GameObject nv = GameObject.Find("NavMesh_Spotty");
        if (nv != null)
        {
            surface = nv.GetComponent<NavMeshSurface>();
        }
    }

    private void Update()
    {
        if (surface)
        {
            // With the default of 5, a rebuild happens only after the player is 5 units from the
            // last bake point.
            if (Vector3.Distance(player.transform.position, surface.transform.position)>=distanceToUpdate)
            {
                UpdateNavMesh();
            }
        }
    }
    #endregion

    private void UpdateNavMesh()
    {
        surface.transform.position = player.transform.position;
        surface.BuildNavMesh();
    }
}
