/*
 * Detects when the player's capsule overlaps level geometry and moves the player out.
 * CheckIfStuckAndTeleport stores the capsule bottom as probeOrigin and runs an overlap test. If
 * the capsule is blocked, it either returns the player to a caller-supplied previous position,
 * which happens only inside a building, or it starts the FindSafePosition coroutine. That
 * coroutine probes rings of eight directions at growing distances. CheckPosition snaps each
 * candidate to the ground and tests it with a taller capsule, and the player is teleported to the
 * first clear spot. The capsule endpoint fields are shared scratch state, overwritten by both the
 * stuck check and every probe.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class PlayerAntiStuck : MonoBehaviour
{
    [SerializeField] private CharacterController characterController;
    [SerializeField] private PlayerData playerData;
    [SerializeField] private PlayerRagdollController ragdollController;
    /// <summary>
    /// Colliders in this object's hierarchy are never counted as obstacles.
    /// </summary>
    [SerializeField] private RagdollProp ragdollProp;

    [Space]
    [SerializeField] private float maxTeleportDistance;
    [SerializeField] private LayerMask obstacleLayerMask;

    private Vector3 capsuleColliderBottom = new Vector3();
    private Vector3 capsuleColliderTop = new Vector3();
    /// <summary>
    /// Capsule bottom at the moment the player was found stuck. Every probe offsets from it, so it
    /// must be set before FindSafePosition runs.
    /// </summary>
    private Vector3 probeOrigin = new Vector3();

    private bool playerIsInsideBuilding;

    /// <summary>
    /// Four axis and four diagonal directions. The diagonals are normalized so each probe in a ring
    /// lies the same distance from probeOrigin.
    /// </summary>
    private Vector3[] raycastDirections = new Vector3[8]
    {
        Vector3.forward,
        Vector3.back,
        Vector3.right,
        Vector3.left,
        (Vector3.forward + Vector3.right).normalized,
        (Vector3.forward + Vector3.left).normalized,
        (Vector3.back + Vector3.right).normalized,
        (Vector3.back + Vector3.left).normalized,
    };

    /// <summary>
    /// Height of the capsule tested at each candidate spot, measured up from its snapped ground
    /// point. FindSafePosition resets it to 3 before searching.
    /// </summary>
    private float obstacleCheckHeight = 3f;

#region TESTING RIGIDBODIES
    private List<GameObject> tempObjList = new List<GameObject>();

    #endregion

    /// <summary>
    /// Returns true whenever the player is found stuck, whether it teleports at once or starts a
    /// search that finishes on later frames. False means nothing was done.
    /// </summary>
    public bool CheckIfStuckAndTeleport(Vector3? playerPreviousPosition = null)
    {
        // Cancels a search still running from an earlier call, so two searches never both teleport
        // the player.
        StopAllCoroutines();

        Vector3 characterControllerPosition = characterController.gameObject.transform.position;

        playerIsInsideBuilding = MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside;

        float radiusEpsilon = 0.05f;

        // Sphere centres of the capsule, pulled in by 0.05. With radius 0.5 and height 2, the
        // bottom centre is 0.45 and the top centre 1.5 above the pivot.
        capsuleColliderBottom = characterControllerPosition + Vector3.up * (characterController.radius - radiusEpsilon);
        capsuleColliderTop = characterControllerPosition + Vector3.up * (characterController.height - radiusEpsilon - (characterController.radius - radiusEpsilon));
        probeOrigin = capsuleColliderBottom;

        if (!CheckIfStuck())
        {
            return false;
        }

        // The back-teleport is used only indoors. Outdoors, or with no previous position, the
        // radial search runs instead.
        if (playerPreviousPosition != null && playerIsInsideBuilding)
        {
            TeleportToPreviousPosition(playerPreviousPosition.Value + new Vector3(0f, 0.05f, 0f));
            return true;
        }

        StartCoroutine(FindSafePosition());
        return true;
    }

    private bool CheckIfStuck()
    {
        Collider[] hitColliders = GameControllerSecond.MemoryBuffer.OverlapCast;
        // The radius is shrunk by 0.1, so a capsule that merely touches a wall or floor is not
        // reported as stuck. Hits beyond the buffer's length are not returned by the NonAlloc
        // call.
        int numColliders = Physics.OverlapCapsuleNonAlloc(capsuleColliderBottom, capsuleColliderTop, characterController.radius - 0.1f, hitColliders, obstacleLayerMask, QueryTriggerInteraction.Ignore);

        for (int i = 0; i < numColliders; i++)
        {
            if (IsCollisionAnObstacle(hitColliders[i]))
            {
                Debug.Log($"Player stuck in: {hitColliders[i].gameObject.name}");
                return true;
            }
        }

        return false;
    }

    private bool IsCollisionAnObstacle(Collider collider)
    {
        // Only colliders outside the ragdoll prop and outside the player's controller hierarchy
        // count as obstacles.
        if (collider.transform.IsChildOf(ragdollProp.transform))
        {
            return false;
        }
        if (collider.gameObject == characterController.gameObject)
        {
            return false;
        }

        if (collider.transform.IsChildOf(characterController.transform))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The probe point is the shared capsuleColliderBottom field. Each call places it relative to
    /// the player's capsule bottom recorded when the stuck check ran.
    /// </summary>
    private bool CheckPosition(Vector3 direction, float distance, out Vector3 position)
    {
        // A distance of 0 probes probeOrigin itself, so all eight directions of the first ring
        // test the same point.
        capsuleColliderBottom = probeOrigin + direction * (distance);

        // When this returns false, position still receives the probe point, but FindSafePosition
        // ignores it. On success, the bottom is replaced by the snapped ground point.
        if (!Extensions.SnapToTerrain(capsuleColliderBottom, 100f, 100f, out var surfaceHit, out capsuleColliderBottom))
        {
            position = capsuleColliderBottom;
            return false;
        }

        position = capsuleColliderBottom;

        // The top centre sits obstacleCheckHeight minus radius above the bottom. With radius 0.5
        // and height 3, that is 2.5.
        capsuleColliderTop = capsuleColliderBottom + Vector3.up * (obstacleCheckHeight - 0.05f - (characterController.radius - 0.05f));

        Collider[] hitColliders = GameControllerSecond.MemoryBuffer.OverlapCast;
        // The full radius is used here, unlike the stuck test, so a candidate must be clear across
        // the whole capsule width.
        int numColliders = Physics.OverlapCapsuleNonAlloc(capsuleColliderBottom, capsuleColliderTop, characterController.radius, hitColliders, obstacleLayerMask, QueryTriggerInteraction.Ignore);

        for (int i = 0; i < numColliders; i++)
        {
            if (IsCollisionAnObstacle(hitColliders[i]))
            {
                return false;
            }
        }

        return true;
    }

    private void TeleportToPreviousPosition(Vector3 previousPosition)
    {
        TeleportPlayer(previousPosition, 0f);
        Debug.Log("Teleporting stuck player back to where he was standing.");
    }

    private IEnumerator FindSafePosition()
    {
        bool foundSafePosition = false;
        Vector3 foundPosition;
        float checkedDistance = 0;

        obstacleCheckHeight = 3;

        while (!foundSafePosition)
        {
            // One ring per frame: all eight directions are tried at checkedDistance, then the
            // coroutine yields before widening the ring by 2.
            for (int i = 0; i < raycastDirections.Length; i++)
            {
                foundSafePosition = CheckPosition(raycastDirections[i], checkedDistance, out foundPosition);

                if (foundSafePosition)
                {
                    TeleportPlayer(foundPosition, checkedDistance);
                    yield break;
                }
            }

            yield return null;

            checkedDistance += 2f;
            // The limit is inclusive. With maxTeleportDistance 10, the ring at 10 is still tried
            // and 12 ends the search after at most 48 probes; the player then stays where they
            // are.
            if (checkedDistance > maxTeleportDistance)
            {
                Debug.Log($"Couldn't find valid position to teleport stuck player!");
                yield break;
            }
        }
    }

    private void TeleportPlayer(Vector3 position, float distance)
    {
        Debug.Log($"Found valid position to teleport stuck player: {position}, distance: {distance}");

        // Clears the driven velocity so earlier motion is not applied after the move. The distance
        // argument is used only in the log.
        GameControllerSecond.CCDriven.m_CurrentVelocity = Vector3.zero;
        GameController.LocalPlayer.transform.position = position;
    }

    /// <summary>
    /// Marker helper: destroys the earlier markers held in tempObjList, then places a white and a
    /// yellow sphere, scaled to the controller radius, at p1 and p2. Their colliders are removed so
    /// the markers take no part in physics queries.
    /// </summary>
    private void spawnCheckRagdolledPositionObject(Vector3 p1, Vector3 p2)
    {
        if (tempObjList == null)
        {
            tempObjList = new List<GameObject>();
        }

        foreach (var gameObject in tempObjList)
        {
            Destroy(gameObject);
        }

        var go1 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Destroy(go1.GetComponent<Collider>());

        var go2 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Destroy(go2.GetComponent<Collider>());

        go1.GetComponent<MeshRenderer>().material.color = Color.white;
        go2.GetComponent<MeshRenderer>().material.color = Color.yellow;

        tempObjList.Add(go1);
        tempObjList.Add(go2);

        go1.transform.localScale = new Vector3(characterController.radius, characterController.radius, characterController.radius);
        go1.transform.position = p1;

        go2.transform.localScale = new Vector3(characterController.radius, characterController.radius, characterController.radius);
        go2.transform.position = p2;
    }

    /// <summary>
    /// Marker sized to the clearance capsule, twice the radius wide and obstacleCheckHeight tall,
    /// and raised by half its height so its base sits at pos. It is yellow for null, green for true
    /// and red for false.
    /// </summary>
    private void spawnCheckTeleportPositionObject(Vector3 pos, bool? noCollisions)
    {
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.transform.localScale = new Vector3(characterController.radius * 2, obstacleCheckHeight, characterController.radius * 2);
        go.transform.position = pos + new Vector3(0f, obstacleCheckHeight / 2, 0f);
        go.name = "Test123";
        Destroy(go.GetComponent<Collider>());
        tempObjList.Add(go);

        if (noCollisions == null)
        {
            go.GetComponent<MeshRenderer>().material.color = Color.yellow;
        }
        else if(noCollisions.Value)
        {
            go.GetComponent<MeshRenderer>().material.color = Color.green;
        }
        else
        {
            go.GetComponent<MeshRenderer>().material.color = Color.red;
        }
    }
}
