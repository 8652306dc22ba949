/*
 * Extends CableSystem so that a run of numberOfFreezed nodes at one end of the cable stays
 * attached while the rest simulate. The run counts from node 0 when freezeFromStart is true,
 * otherwise from the last node. The public change methods attach and free nodes and switch their
 * sphere colliders off and on. VerletIntegrate, SolveConstraints and getDistanceFromFreeze read
 * the same count and end to choose which indices to touch, so writing those two fields directly
 * would leave the nodes' attach states out of step with them. SolveConstraints also adds a
 * second-neighbour spacing rule on top of the base distance constraint.
 */
using System;
using DG.Tweening;
using PlayFab.ClientModels;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class CableSystemFreeze : CableSystem
{


    /// <summary>
    /// Valid range is 0..CableNodes.Count, because every loop uses it directly as a node index or a
    /// loop bound.
    /// </summary>
    public int numberOfFreezed = 0;
    /// <summary>
    /// True means the frozen run is indices 0..numberOfFreezed-1. False means it is the last
    /// numberOfFreezed indices, reached as NumberOfNodes - i - 1.
    /// </summary>
    public bool freezeFromStart = true;
    [HideInInspector]
    public bool freezeRotationStart = false;
    [HideInInspector]
    public bool freezeRotationEnd = false;
    [HideInInspector]
    public Quaternion freezeRotationStartValue;
    [HideInInspector]
    public Quaternion freezeRotationEndValue;

    /// <summary>
    /// Multiplier on SegmentLength that gives the minimum distance SolveDistanceConstraint2nd
    /// allows between nodes two apart; with SegmentLength 0.25 that minimum is about 0.4535.
    /// </summary>
    public float stiffnessNewParam = 1.814f;



    /// <summary>
    /// After the base toggles IsStoped, stopping attaches every node outside the frozen run and
    /// disables its collider, so the whole cable is held still. Resuming frees only those same
    /// nodes, so the frozen run stays attached either way.
    /// </summary>
    public override void changeIsStop()
    {
        base.changeIsStop();
        if (IsStoped)
        {
            if (freezeFromStart)
            {
                // Starts at numberOfFreezed because the nodes before it were already attached by
                // changeNumberOfFreezed.
                for (int i = numberOfFreezed; i < CableNodes.Count; i++)
                {
                    CableNodes[i].Attach();
                    CableNodes[i].SphereCollider.enabled = false;
                }
            }
            else
            {
                for (int i = numberOfFreezed; i < CableNodes.Count; i++)
                {
                    // Mirror of the loop above: with 10 nodes and 3 frozen, i runs 3..9 and the
                    // index runs from 6 down to 0.
                    CableNodes[NumberOfNodes - i - 1].Attach();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = false;
                }
            }


            if (ObjectInsideEnd != null)
            {
                if (!freezeRotationEnd)
                {
                    // The plug is pointed along the direction from the second-to-last node to the
                    // plug, continuing the last segment.
                    ObjectInsideEnd.transform.rotation = Quaternion.LookRotation(ObjectInsideEnd.transform.position - CableNodes[NumberOfNodes - 2].transform.position);

                }
                else
                {
                    // Here the last node itself is rotated and the plug's local rotation is reset,
                    // so the plug takes the node's rotation. This relies on the plug being
                    // parented under that node, as CableSystemFreezeTube.init does.
                    CableNodes[NumberOfNodes -1].transform.rotation = freezeRotationEndValue;
                    ObjectInsideEnd.transform.localRotation = Quaternion.identity;
                }

            }
            if (ObjectInsideStart != null)
            {
                if (!freezeRotationStart)
                {
                    // Same as the end plug, using node 1 as the neighbour that the start plug
                    // faces away from.
                    ObjectInsideStart.transform.rotation = Quaternion.LookRotation(ObjectInsideStart.transform.position - CableNodes[1].transform.position);
                }
                else
                {
                    CableNodes[0].transform.rotation = freezeRotationStartValue;
                    ObjectInsideStart.transform.localRotation = Quaternion.identity;

                }
            }


        }
        else
        {
            // Frees the same indices the stop branch attached and turns their colliders back on.
            if (freezeFromStart)
            {
                for (int i = numberOfFreezed; i < CableNodes.Count; i++)
                {
                    CableNodes[i].Free();
                    CableNodes[i].SphereCollider.enabled = true;
                }
            }
            else
            {
                for (int i = numberOfFreezed; i < CableNodes.Count; i++)
                {
                    CableNodes[NumberOfNodes - i - 1].Free();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Adds a capsule along the node's local Z axis (direction 2) spanning 0 to 0.24 forward, since
    /// the center of 0.12 is half the height. It then turns the node toward the next node so the
    /// capsule lies along the segment. The last node gets no capsule because it has no next node.
    /// For any index above 0, the previous node is also re-aimed at this one, so a capsule on that
    /// node lies along its own segment.
    /// </summary>
    public void addCapsuleColliderToFreeze(int nodeIndex)
    {
        if (nodeIndex < CableNodes.Count - 1)
        {
            var c = CableNodes[nodeIndex].gameObject.AddComponent<CapsuleCollider>();
            c.height = 0.24f;
            c.radius = 0.08f;
            c.center = new Vector3(0f, 0f, 0.12f);
            c.direction = 2;
            CableNodes[nodeIndex].transform.LookAt(CableNodes[nodeIndex + 1].transform);
            // The capsule ignores the first collider found under each plug, so plugs and capsules
            // do not collide.
            if (ObjectInsideStart)
                Physics.IgnoreCollision(c, ObjectInsideStart.GetComponentInChildren<Collider>());
            if (ObjectInsideEnd)
                Physics.IgnoreCollision(c, ObjectInsideEnd.GetComponentInChildren<Collider>());
        }
        if (nodeIndex > 0)
            CableNodes[nodeIndex - 1].transform.LookAt(CableNodes[nodeIndex].transform);
    }
    public void removeCapsuleColliderToFreeze(int nodeIndex)
    {
        // Removes this node's CapsuleCollider; Unity's Destroy takes effect at the end of the
        // frame.
        UnityEngine.Object.Destroy(CableNodes[nodeIndex].gameObject.GetComponent<CapsuleCollider>());
    }

    /// <summary>
    /// Zmienia na zamrozone od końca(ostatni obiekt skryptowy/gameobject) lub od początku
    /// </summary>
    public void changeFromFreeze(bool newfreezeFromStart)
    {
        // Moves the frozen run to the other end and keeps its size: with 10 nodes and 3 frozen,
        // switching to the start frees 9, 8 and 7, then attaches 0, 1 and 2. Freeing runs first,
        // so an index that falls in both runs ends up attached. Passing the current value does
        // nothing.
        if (newfreezeFromStart != freezeFromStart)
        {
            if (newfreezeFromStart)
            {
                for (int i = 0; i < numberOfFreezed; i++)
                {
                    CableNodes[NumberOfNodes - i - 1].Free();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = true;
                }

                for (int i = 0; i < numberOfFreezed; i++)
                {
                    CableNodes[i].Attach();
                    CableNodes[i].SphereCollider.enabled = false;
                }

            }
            else
            {
                for (int i = 0; i < numberOfFreezed; i++)
                {
                    CableNodes[i].Free();
                    CableNodes[i].SphereCollider.enabled = true;
                }

                for (int i = 0; i < numberOfFreezed; i++)
                {
                    CableNodes[NumberOfNodes - i - 1].Attach();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = false;
                }
            }
            freezeFromStart = newfreezeFromStart;
        }
    }

    /// <summary>
    /// zmienia ilość zamrożonych obiektów skryptowych/game objectów
    /// </summary>
    public void changeNumberOfFreezed(int newCount)
    {
        // Growing attaches only the newly covered indices and shrinking frees only the uncovered
        // ones, counting from the frozen end. With freezeFromStart false, 10 nodes and a change
        // from 2 to 4, indices 7 and 6 are attached. An equal count changes nothing.
        if (newCount > numberOfFreezed)
        {
            if (freezeFromStart)
            {
                for (int i = numberOfFreezed; i < newCount; i++)
                {
                    CableNodes[i].Attach();
                    CableNodes[i].SphereCollider.enabled = false;
                }
            }
            else
            {
                for (int i = numberOfFreezed; i < newCount; i++)
                {
                    CableNodes[NumberOfNodes - i - 1].Attach();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = false;
                }
            }
            numberOfFreezed = newCount;
        }
        else if (newCount < numberOfFreezed)
        {
           
            if (freezeFromStart)
            {
                for (int i = newCount; i < numberOfFreezed; i++)
                {
                    CableNodes[i].Free();
                    CableNodes[i].SphereCollider.enabled = true;
                }
            }
            else
            {
                for (int i = newCount; i < numberOfFreezed; i++)
                {
                    CableNodes[NumberOfNodes - i - 1].Free();
                    CableNodes[NumberOfNodes - i - 1].SphereCollider.enabled = true;
                }
            }
            numberOfFreezed = newCount;
        }
    }


    /// <summary>
    /// Advances only nodes outside the frozen run; numIterations is the node count. Each free
    /// node's target becomes Position plus GravityFactor plus (OldPosition − LocalPosition)·Drag.
    /// OldPosition then keeps the pre-step LocalPosition for the next step. Attached nodes in range
    /// get no new target here.
    /// </summary>
    protected override void VerletIntegrate()
    {
        int numIterations = NumSegments + 1;
        int startNumOfNodes = 0;
        int endNumOfNodes = numIterations;
        if (freezeFromStart)
        {
            startNumOfNodes += numberOfFreezed;
        }
        else
        {
            endNumOfNodes -= numberOfFreezed;
        }

        for (int i = startNumOfNodes; i < endNumOfNodes; i++)
        {
            CableSystemNode node = CableNodes[i];
            if (node.IsFree)
            {
                Vector3 velocity = (node.OldPosition - node.LocalPosition) * Drag;
                node.OldPosition = node.LocalPosition;
                node.TargetPosition = node.Position + GravityFactor + velocity;
            }
        }
    }

    /// <summary>
    /// Relaxes the segments SolverIterations times. The range starts one segment before the first
    /// free node, or ends one segment after the last free node, so the segment joining the frozen
    /// run to the free part is still solved. For example, 3 nodes frozen from the start give
    /// startLoop 2; 3 nodes frozen from the end of a 10-node cable give endLoop 7, with last pair
    /// 6–7. With none frozen, the clamps keep the range at 0..NumSegments.
    /// </summary>
    protected override void SolveConstraints()
    {
        for (int times = 0; times < SolverIterations; times++)
        {
            int endLoop = NumSegments;
            int startLoop = 0;
            if (freezeFromStart)
            {
                startLoop = numberOfFreezed - 1;
                if (startLoop < 0)
                    startLoop = 0;
            }
            else
            {
                endLoop = endLoop - (numberOfFreezed - 1);
                if (endLoop > NumSegments)
                    endLoop = NumSegments;
            }

            for (int i = startLoop; i < endLoop; i++)
            {
                CableSystemNode nodeA = CableNodes[i];
                CableSystemNode nodeB = CableNodes[i + 1];
                SolveDistanceConstraint(nodeA, nodeB);
                // From the second segment on, nodes i-1 and i+1 are also kept a minimum distance
                // apart, which resists folding the cable back on itself.
                if (i >= 1)
                {
                    nodeA = CableNodes[i - 1];
                    SolveDistanceConstraint2nd(nodeA, nodeB);
                }
            }
        }
    }

    /// <summary>
    /// One-sided rule: it only pushes the nodes apart when they are closer than
    /// SegmentLength·stiffnessNewParam by at least SegmentLengthError, and never pulls them
    /// together. Example with SegmentLength 0.25: the limit is 0.4535. At 0.4 apart, stretch is
    /// −0.0535 and correction is about −0.134, so two free nodes each move about 0.027 outward and
    /// reach the limit.
    /// </summary>
    protected virtual void SolveDistanceConstraint2nd(CableSystemNode NodeA, CableSystemNode NodeB)
    {
        Vector3 offset = NodeB.TargetPosition - NodeA.TargetPosition;
        float magnitude = offset.magnitude;
        float stretch = magnitude - SegmentLength * stiffnessNewParam;
        if (stretch >= 0f || Mathf.Abs(stretch) < SegmentLengthError)
        {
            return;
        }
        float correction = stretch / magnitude;
        // correction is negative here, so the subtraction moves the free node away. An attached node
        // never moves, and two free nodes share the correction equally.
        if (!NodeA.IsFree)
        {
            if (NodeB.IsFree)
            {
                NodeB.TargetPosition -= correction * offset;
            }
        }
        else if (!NodeB.IsFree)
        {
            NodeA.TargetPosition += correction * offset;
        }
        else
        {
            Vector3 halfCorrection = correction * 0.5f * offset;
            NodeA.TargetPosition += halfCorrection;
            NodeB.TargetPosition -= halfCorrection;
        }
    }

    ///<summary>
    ///zwraca odległość od zamrożonego obiektu skryptowego/gameobjet od tego z wolnej strony
    /// </summary>
    public float getDistanceFromFreeze()
    {
        // Returns the straight-line distance in local space between the free node next to the
        // frozen run and the far free end. Frozen from the start, it spans index numberOfFreezed
        // to the last node; otherwise it spans node 0 to index NumSegments − numberOfFreezed, the
        // last free node.
        if (freezeFromStart)
        {
            return (CableNodes[numberOfFreezed].LocalPosition- CableNodes[NumSegments].LocalPosition).magnitude;
        }
        else
        {
            return (CableNodes[0].LocalPosition - CableNodes[NumSegments - numberOfFreezed].LocalPosition).magnitude;
        }
    }


}
