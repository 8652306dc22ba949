/*
 * Reports trigger contacts to the CrainManipulationHelper found in its parents, tagged with this
 * collider's moveType. The handlers are virtual so subclasses can filter which colliders count.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

public class CrainManipulationColider : MonoBehaviour
{
    [HideInInspector]
    public CrainManipulationHelper helper;
    public enum MoveType {Left, Right, Up, Down, Forward, Backward};
    public MoveType moveType;
    void Awake()
    {
        helper = GetComponentInParent<CrainManipulationHelper>();
    }
    protected virtual void OnTriggerEnter(Collider other) {
        if(other.isTrigger)return;
        // Objects on the crane-collider layer that carry RockStats are not counted as contacts.
        if(other.gameObject.layer == Values.LayerValue.CRAIN_COLLIDERS && other.GetComponent<RockStats>())return;
        helper.onColidEnter(moveType);
    }
    protected virtual void OnTriggerExit(Collider other) {
        if(other.isTrigger)return;
        if(other.gameObject.layer == Values.LayerValue.CRAIN_COLLIDERS && other.GetComponent<RockStats>())return;
        helper.onColidExit(moveType);
    }
}
