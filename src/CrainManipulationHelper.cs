/*
 * Holds one blocked flag per direction, which the trigger colliders below it set and clear; clear
 * resets all six at once. The CrainManipulation in the parents is looked up in Start and read
 * after each new contact.
 */
using UnityEngine;

public class CrainManipulationHelper : MonoBehaviour
{
    private CrainManipulation crainManipulation;
    public CrainSection m_Section;
    public bool left;
    public bool right;
    public bool up;
    public bool down;
    public bool forward;
    public bool backward;
    void Start()
    {
        crainManipulation = GetComponentInParent<CrainManipulation>();
    }
    /// <summary>
    /// A flag that is already set blocks its opposite, so each opposing pair is never both set
    /// through this method. For example, with right true, a Left contact leaves left false.
    /// </summary>
    public void onColidEnter(CrainManipulationColider.MoveType moveType) {
        if(moveType == CrainManipulationColider.MoveType.Left) {
            if(right == false)left = true;
        }
        if(moveType == CrainManipulationColider.MoveType.Right) {
            if(left == false)right = true;
        }
        if(moveType == CrainManipulationColider.MoveType.Up) {
            if(down == false)up = true;
        }
        if(moveType == CrainManipulationColider.MoveType.Down) {
            if(up == false)down = true;
        }
        if(moveType == CrainManipulationColider.MoveType.Forward) {
            if(backward == false)forward = true;
        }
        if(moveType == CrainManipulationColider.MoveType.Backward) {
            if(forward == false)backward = true;
        }
        // Reads CanUse and discards the value, so only the work done by the getter itself matters
        // here.
        _ = crainManipulation.CanUse;
    }
    /// <summary>
    /// Exit clears the flag unconditionally and keeps no count of overlaps, so one exit frees the
    /// direction even if another contact remains.
    /// </summary>
    public void onColidExit(CrainManipulationColider.MoveType moveType) {
        if(moveType == CrainManipulationColider.MoveType.Left) {
            left = false;
        }
        if(moveType == CrainManipulationColider.MoveType.Right) {
            right = false;
        }
        if(moveType == CrainManipulationColider.MoveType.Up) {
            up = false;
        }
        if(moveType == CrainManipulationColider.MoveType.Down) {
            down = false;
        }
        if(moveType == CrainManipulationColider.MoveType.Forward) {
            forward = false;
        }
        if(moveType == CrainManipulationColider.MoveType.Backward) {
            backward = false;
        }
    }
    public void clear() {
        left=right=up=down=forward=backward=false;
    }
}
