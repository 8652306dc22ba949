/*
 * Casts two parallel rays across the box between firstPoint and secondPoint and reports a hit on
 * the crane's layers. The endpoints are recomputed on each raycast call so the rays follow the
 * moving transforms.
 */
using UnityEngine;
using UltimateSurvival;

public class RayBox : MonoBehaviour
{
    public enum MoveType {Left, Right, Up, Down, Forward, Backward, ArmDown, ArmUp};
    public MoveType moveType;
    public Transform firstPoint;
    public Transform secondPoint;
    public float height;
    Vector3 firstRayStartPoint;
    Vector3 secondRayStartPoint;

    Vector3 firstRayEndPoint;
    Vector3 secondRayEndPoint;
    Vector3 firstRayDirection;
    Vector3 secondRayDirection;
    float rayDistance;
    LayerMask currentLayerMask;
    public LayerMask ignornigLayers = 0;
    public bool actived = true;
    public bool addToCraneList = true;
    void recalculate() {
        firstRayStartPoint = firstPoint.position;
        // The second ray is shifted by the gap in local x between the points. With local x values
        // 1 and -1, the offset is 2 units along the right axis, and both rays end height units
        // above secondPoint.
        secondRayStartPoint = firstPoint.position - (firstPoint.right * (firstPoint.localPosition.x - secondPoint.localPosition.x));
        firstRayEndPoint = secondPoint.position + (secondPoint.up * height);
        secondRayEndPoint = secondPoint.position + (secondPoint.right * (firstPoint.localPosition.x - secondPoint.localPosition.x)) + (secondPoint.up * height);
        firstRayDirection = firstRayEndPoint - firstRayStartPoint;
        secondRayDirection = secondRayEndPoint - secondRayStartPoint;
        rayDistance = Vector3.Distance(firstRayStartPoint, firstRayEndPoint);
    }
    void Start() {
        recalculate();
        // XOR flips the ignored bits: a crane mask of 0110 with ignornigLayers 0010 gives 0100.
        currentLayerMask = MonoSingleton<CrainManipulation>.Instance.rayboxesLayerMask ^ ignornigLayers;
    }
    public bool raycast() {
        if(actived) {
            recalculate();
            RaycastHit hit;
            // Trigger colliders are skipped, both rays use the first ray's length, and the second
            // ray is cast only if the first misses.
            return Physics.Raycast(firstRayStartPoint, firstRayDirection, out hit, rayDistance, currentLayerMask, QueryTriggerInteraction.Ignore) || Physics.Raycast(secondRayStartPoint, secondRayDirection, out hit, rayDistance, currentLayerMask, QueryTriggerInteraction.Ignore);
        }
        return false;
    }
}
