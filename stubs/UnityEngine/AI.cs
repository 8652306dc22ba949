// Stand-in for Unity's navigation (UnityEngine.AIModule and the NavMeshComponents package, UnityEngine.AI): agents keep their destination and settings but are not moved; there is no baked navmesh, so sampling and path queries find nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>
    /// Imitates Unity's navigation types as plain holders of settings, with no pathfinding behind
    /// them.
    /// </summary>
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum NavMeshObstacleShape { Capsule, Box }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public struct OffMeshLinkData
    {
        public bool valid { get; internal set; }
        public bool activated { get; internal set; }
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { m_Corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static int pathfindingIterationsPerFrame { get; set; } = 100;
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) { path.ClearCorners(); return false; }
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask) { hit = default; return false; }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;
        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => Vector3.zero;
        public Vector3 nextPosition { get => transform.position; set => transform.position = value; }
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public bool pathPending => false;
        public NavMeshPath path { get; set; } = new NavMeshPath();
        /// <summary>The agent is never moved, so what remains is the straight way from where it stands.</summary>
        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;
        public Vector3 destination { get => m_HasPath ? m_Destination : transform.position; set => SetDestination(value); }

        /// <summary>
        /// Always accepts the target and returns true, even with no navmesh. Unity instead returns
        /// false and logs an error when the agent is not on a navmesh.
        /// </summary>
        public bool SetDestination(Vector3 target) { m_Destination = target; m_HasPath = true; return true; }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        /// <summary>
        /// Moves the transform by the full offset with no navmesh constraint, unlike Unity, which
        /// keeps the agent on the navmesh.
        /// </summary>
        public void Move(Vector3 offset) => transform.position += offset;
        public void CompleteOffMeshLink() { }
        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { hit = default; return false; }
    }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }

    /// <summary>Bakes nothing.</summary>
    public class NavMeshSurface : Behaviour
    {
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; } = new Vector3(0f, 2f, 0f);
        public LayerMask layerMask { get; set; } = -1;
        public void BuildNavMesh() { }
        public AsyncOperation UpdateNavMesh(object data) { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
