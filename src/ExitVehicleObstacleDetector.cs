/*
 * Finds a place where the player can leave a vehicle without ending up inside geometry. BakeRays
 * must run first: it turns the edges of this object's mesh into a deduplicated list of local-space
 * segments. GetNonObstructedExitPosition then places that wireframe at each exit point in list
 * order and raycasts along every edge. It returns the first exit point with no solid hit, offset
 * by playerPositionRelativeToThisObject. If every point is blocked it returns null, and
 * GetDefaultExitPosition gives a position above this object instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExitVehicleObstacleDetector : MonoBehaviour, ILightVehicleReference {

    [SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    private Mesh obstacleDetectorMesh;
    /// <summary>
    /// Added to the chosen exit point's position; the default puts the player 2 below that point.
    /// </summary>
    [SerializeField] private Vector3 playerPositionRelativeToThisObject = new Vector3(0, -2.0f, 0);
    [SerializeField] private Vector3 obstacleDetectorWorldRotationOnDetect = new Vector3(0.0f, 0.0f, 0.0f);
    [SerializeField] private Vector3 defaultExitPositionRelativeToThisObject = new Vector3(0, 1.0f, 0);
    [SerializeField] private List<Transform> vehicleExitPoints;
    [SerializeField] private List<BakedRay> bakedRays;
    /// <summary>
    /// BakeRays throws for meshes with more vertices than this.
    /// </summary>
    private readonly int maxNumberOfVertices = 100;

    public LightVehicleReferencesHolder LightVehicleReferenceHolder { get => _lightVehicleReferenceHolder; set => _lightVehicleReferenceHolder = value; }
    private Mesh ObstacleDetectorMesh {
        get {
            if (obstacleDetectorMesh == null) {
                obstacleDetectorMesh = GetComponent<MeshFilter>().mesh;
            }
            return obstacleDetectorMesh;
        }
    }

    private void Awake() {
        // The mesh only supplies the detector's shape, so its renderer is switched off on Awake.
        GetComponent<MeshRenderer>().enabled = false;
    }


    public void BakeRays() {
        Vector3[] vertices = ObstacleDetectorMesh.vertices;
        if (vertices.Length > maxNumberOfVertices) {
            throw new Exception($"Number of vertices cannot be greater than {maxNumberOfVertices}");
        }

        Debug.Log("=== number of vertices: " + vertices.Length);
        int[] triangles = ObstacleDetectorMesh.triangles;
        bakedRays = new List<BakedRay>();

        // Each triangle contributes its three edges, and shared edges are kept once, so a quad
        // made of two triangles yields 5 rays, not 6.
        for (int i = 0; i < triangles.Length; i += 3) {
            Vector3 p1 = vertices[triangles[i]];
            Vector3 p2 = vertices[triangles[i + 1]];
            Vector3 p3 = vertices[triangles[i + 2]];

            TryAddBakedRay(new BakedRay(p1, p2));
            TryAddBakedRay(new BakedRay(p2, p3));
            TryAddBakedRay(new BakedRay(p1, p3));
        }
    }


    private void TryAddBakedRay(BakedRay ray) {
        // Contains relies on BakedRay.Equals, which treats an edge and its reverse as the same
        // edge.
        if (!bakedRays.Contains(ray)) {
            bakedRays.Add(ray);
        }
    }


    public Nullable<Vector3> GetNonObstructedExitPosition() {
        foreach (Transform vehicleExitPoint in vehicleExitPoints) {
            if (!IsObstacleDetected(vehicleExitPoint)) {
                return vehicleExitPoint.position + playerPositionRelativeToThisObject;
            }
        }

        return null;
    }

    public Vector3 GetDefaultExitPosition() {
        Debug.LogError("VEHICLE GET DEFAULT EXIT POSITION");
        return transform.position + defaultExitPositionRelativeToThisObject;
    }


    private bool IsObstacleDetected(Transform vehicleExitPoint) {
        // The exit point's world rotation is overwritten with a fixed orientation before testing,
        // so the wireframe has the same orientation whatever the vehicle's tilt.
        vehicleExitPoint.rotation = Quaternion.Euler(obstacleDetectorWorldRotationOnDetect);
        
        foreach (BakedRay bakedRay in bakedRays) {
            Vector3 p1 = vehicleExitPoint.TransformPoint(bakedRay.startPoint);
            Vector3 p2 = vehicleExitPoint.TransformPoint(bakedRay.endPoint);
            Vector3 distance = p2 - p1;

            // Each ray is exactly as long as its edge, so only geometry crossing the wireframe
            // counts.
            if(DidHit(p1, distance, Vector3.Distance(p1, p2))) {
                return true;
            }
        }

        return false;
    }


    private bool DidHit(Vector3 origin, Vector3 direction, float maxDistance) {
        RaycastHit raycastHit = new RaycastHit();
        int layerMask = 1717725697;

        // Trigger colliders do not block an exit; only solid hits do.
        if (Physics.Raycast(new Ray(origin, direction), out raycastHit, maxDistance, layerMask) && !raycastHit.collider.isTrigger) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Serializable so that the baked rays are stored with the component.
    /// </summary>
    [Serializable]
    public struct BakedRay {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public BakedRay(Vector3 startPoint, Vector3 endPoint) {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            // Endpoints closer than this count as the same point, in either orientation.
            float maxDistance = 0.00001f;

            BakedRay otherBakedRay = (BakedRay)obj;
            return Vector3.Distance(startPoint, otherBakedRay.startPoint) < maxDistance && Vector3.Distance(endPoint, otherBakedRay.endPoint) < maxDistance || Vector3.Distance(startPoint, otherBakedRay.endPoint) < maxDistance && Vector3.Distance(endPoint, otherBakedRay.startPoint) < maxDistance;

        }

    }

}
