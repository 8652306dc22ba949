/*
 * Specialises the frozen-end cable for a building cable drawn by a TubeRenderer. init rebuilds
 * every node from PrefabNode and parents the end plugs under the first and last nodes. The
 * setPositionsFromScript methods lay out a new cable with a CableLength of 0.25 per node, and
 * onSave/onLoad store node positions and length under a key built from the BuildingCable ID.
 * Placement and loading both force doInit true, refresh the tube and call changeIsStop; after
 * placement, the caller hands the returned doInit value to setPositionsFromScriptOnEnd.
 * PreformSubstep runs the inherited Verlet and constraint steps over the free part only while the
 * cable is not stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PlayFab.ClientModels;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Animations;
using Debug = UnityEngine.Debug;

public class CableSystemFreezeTube : CableSystemFreeze
{


    public TubeRenderer tubeRenderer;

    public LineRenderer lineRendererToMinimap;



    [SerializeField]
    private BuildingCable buildingCable;

    public BuildingCable BuildingCable {
        get => buildingCable;
        set => buildingCable = value;
    }

    /// <summary>
    /// Sets one node's sphere collider from IsCollisions and CollisionRadius. In both cases it
    /// makes the collider ignore the local player's collider, so GameController.LocalPlayer must
    /// exist when this runs.
    /// </summary>
    public override void regenerateColiders(int index)
    {
        SphereCollider sphereCollider = CableNodes[index].SphereCollider;
        if (IsCollisions)
        {
            sphereCollider.enabled = true;
            sphereCollider.center = new Vector3(0f, 0f, 0f);
            sphereCollider.radius = CollisionRadius;
        }
        else
        {
            sphereCollider.enabled = false;
        }

        var player = GameController.LocalPlayer;


        Physics.IgnoreCollision(sphereCollider, player.GetComponent<Collider>());
    }

    /// <summary>
    /// Replaces each node object made by InitList with a fresh PrefabNode instance at the same
    /// world position. The new node copies the old one's name and attached/free state and gets the
    /// rigidbody drag and mass; then the old object is destroyed. OldPosition equals LocalPosition,
    /// so the first Verlet step adds no velocity term. Needs at least two nodes so that indices 0,
    /// 1, NumSegments − 1 and NumSegments exist.
    /// </summary>
    public override void init()
    {
        InitList();
        // NumSegments is derived here from NumberOfNodes before any loop below uses it.
        NumSegments = NumberOfNodes - 1;
        int nodeCount = NumSegments + 1;

        for (int i = 0; i < nodeCount; i++)
        {
            Transform tempTransform = GameObject.Instantiate(PrefabNode, Vector3.zero, Quaternion.identity);
            var oldPos = CableNodes[i].transform.position;
            var node = tempTransform.GetComponent<CableSystemNode>();
            node.transform.parent = transform;
            node.transform.position = oldPos;
            node.OldPosition = node.LocalPosition;
            node.name = CableNodes[i].name;
            node.Rigidbody.drag = nodeRigidbodyDrag;
            node.Rigidbody.mass = NodeMass;
            if (CableNodes[i].IsFree)
            {
                node.Free();
            }
            else
            {
                node.Attach();
            }
            Destroy(CableNodes[i].gameObject);
            CableNodes[i] = node;
        }
        for (int i = 0; i < NumSegments + 1; i++)
        {
            regenerateColiders(i);
        }
        // Every node gets a ParentConstraint. The two nodes at each end keep theirs in variables
        // to hand to the plugs, and the loop covers indices 2 through Count − 3.
        var parentConstraintEnd = CableNodes[NumSegments].gameObject.AddComponent<ParentConstraint>();
        var parentConstraintEndSecond = CableNodes[NumSegments - 1].gameObject.AddComponent<ParentConstraint>();
        var parentConstraintStart = CableNodes[0].gameObject.AddComponent<ParentConstraint>();
        var parentConstraintStartSecond = CableNodes[1].gameObject.AddComponent<ParentConstraint>();

        for (int i = 2; i < CableNodes.Count - 2; i++)
        {
            CableNodes[i].gameObject.AddComponent<ParentConstraint>();
        }

        if (ObjectInsideEnd != null)
        {
            IDragCable dragCable = ObjectInsideEnd.GetComponentInChildren<IDragCable>();
            // The end plug is parented under the last node at zero offset so it moves with that
            // node. Its drag component receives its own end's two constraints and the opposite
            // end's two.
            objectInsideEnd.transform.parent = CableNodes[NumSegments].transform;
            ObjectInsideEnd.transform.localPosition = new Vector3(0f, 0f, 0f);
            if (dragCable != null)
            {
                dragCable.AttachConstraints(parentConstraintEnd, parentConstraintEndSecond);
                dragCable.AttachOppositeConstraints(parentConstraintStart, parentConstraintStartSecond);
                dragCable.IgnoreCollisionWithPlug();
            }
        }
        if (ObjectInsideStart != null)
        {
            IDragCable dragCable = ObjectInsideStart.GetComponentInChildren<IDragCable>();
            // Same wiring for the start plug, with the start and end constraints swapped.
            objectInsideStart.transform.parent = CableNodes[0].transform;
            ObjectInsideStart.transform.localPosition = new Vector3(0f, 0f, 0f);
            if (dragCable != null)
            {
                dragCable.AttachConstraints(parentConstraintStart, parentConstraintStartSecond);
                dragCable.AttachOppositeConstraints(parentConstraintEnd, parentConstraintEndSecond);
                dragCable.IgnoreCollisionWithPlug();
            }
        }

        regenerateLength();
        regenerateCollisionWithOtherNodes();
        regenerateLayer();

        started = true;
    }



    /// <summary>
    /// Has no body, so the call to it in init does nothing for this type.
    /// </summary>
    public override void regenerateCollisionWithOtherNodes()
    {
    }

    public override void initLineRenderer()
    {



    }

    /// <summary>
    /// Writes one local position per node plus CableLength as a CableSystemES2_V1 record. The array
    /// is sized by NumberOfNodes while the loop runs over CableNodes.Count, so the two must match.
    /// The plug loop needs both ObjectInsideStart and ObjectInsideEnd to be set and each to hold an
    /// IDragCable.
    /// </summary>
    public override void onSave()
    {
        base.onSave();

        Vector3[] positions = new Vector3[NumberOfNodes];

        for (int i = 0; i < CableNodes.Count; i++)
        {
            positions[i] = new Vector3(CableNodes[i].LocalPosition.x, CableNodes[i].LocalPosition.y, CableNodes[i].LocalPosition.z);

        }

        // Plugs save their own data before the cable data is written. Each end's plug is found
        // through ObjectInsideStart/End, as init finds it: a plug once let go is no longer under
        // the cable.
        foreach (var objectInside in new[] { ObjectInsideStart, ObjectInsideEnd })
        {
            objectInside.GetComponentInChildren<IDragCable>().OnSave();
        }


        // The key is the BuildingSpecificData file with tag CableSys plus the building ID. LoadV1
        // and onLoad build the same string, so changing one means changing all three.
        ES2.Save(new CableSystemES2_V1(positions, CableLength), $"BuildingSpecificData?tag=CableSys{buildingCable.ID}");
    }

    /// <summary>
    /// Rebuilds the cable from the saved record: NumberOfNodes and CableLength are set before
    /// regenerate runs. Each node then takes its saved position, with OldPosition equal to it, so
    /// no velocity carries over. Any exception is logged and swallowed, leaving whatever state had
    /// been reached.
    /// </summary>
    private void LoadV1()
    {
        try
        {
            
        CableSystemES2_V1 load = ES2.Load<CableSystemES2_V1>($"BuildingSpecificData?tag=CableSys{buildingCable.ID}");

        NumberOfNodes = load.positions.Length;

        CableLength = load.length;
        regenerate();
        for (int i = 0; i < CableNodes.Count; i++)
        {
            CableNodes[i].LocalPosition = load.positions[i];
            CableNodes[i].OldPosition = CableNodes[i].LocalPosition;
        }
        }
        catch (Exception)
        {
            Debug.LogError("Broken Cable system during load!");
        }
    }

    /// <summary>
    /// Returns true when loading has finished, and false when a plug is still waiting for a
    /// building ID or a plug failed to load. With no saved record, only base.onLoad runs and its
    /// waitingForBuildingID decides the result. doInit is forced true while the saved cable is
    /// rebuilt and restored near the end.
    /// </summary>
    public override bool onLoad(out bool waitingForBuildingID)
    {
        try
        {

            
        base.onLoad(out waitingForBuildingID);

        bool tempDoInit = doInit;
        doInit = true;
        if (ES2.Exists($"BuildingSpecificData?tag=CableSys{buildingCable.ID}"))
        {
            LoadV1();
            tubeRenderer.methodInsideOnWillRender();
            changeIsStop();

            
            IDragCable[] components = GetComponentsInChildren<IDragCable>();

            for (int i = 0; i < components.Length; i++)
            {
                // If a plug fails without waiting for a building ID, loading stops with false;
                // when the failing plug is the second one, the first is force-disconnected as
                // well.
                if (!components[i].OnLoad(out waitingForBuildingID))
                {
                    if (!waitingForBuildingID)
                    {
                        if (i == 1)
                        {
                            components[i-1].ForceDisconnect();
                        }
                        return false;
                    }
                }
            }

            bool isDisconnected = false;

            // isDisconnected becomes true when any plug has a Socket or is waiting for a building
            // ID. The two changeStopAfterTime calls, with 0 and 3, are made only when neither is
            // true for every plug.
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].Socket != null || components[i].IsWaitingForBuildingID)
                {
                    isDisconnected = true;
                }
            }
            if (!isDisconnected)
            {
                changeStopAfterTime(0f);
                changeStopAfterTime(3f);
            }
            
            tubeRenderer.rotationAndDrawing();
            
            doInit = tempDoInit;
            // Any plug still waiting makes the result false with waitingForBuildingID set to true.
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].IsWaitingForBuildingID)
                {
                    waitingForBuildingID = true;
                    return false;
                }
            }
        }
        }
       catch (Exception e)
        {
            // Clearing the flag makes the method return true after any exception.
            waitingForBuildingID = false;
            Debug.LogError("Broken Cable system during load!");
        }
        return !waitingForBuildingID;
    }

    /// <summary>
    /// Lays the cable through the given points, one node per point, with a CableLength of 0.25 per
    /// node. Each node's LocalPosition is its point minus positionOffset: for example, (5, 1, 3)
    /// with offset (4, 0, 2) gives (1, 1, 1). doInit is left true here.
    /// </summary>
    public void setPositionsFromScriptRealNodesPositions(Vector3 startPoint, Vector3 endPoint, ref bool doInitTemp,
        List<Vector3> nodePositions, Vector3 positionOffset)
    {
        bool tempDoInit = doInit;
        doInit = true;
        NumberOfNodes = nodePositions.Count;
        CableLength = NumberOfNodes * 0.25f;
        regenerate();

       

        for (int i = 0; i < CableNodes.Count; i++)
        {
            CableNodes[i].LocalPosition = new Vector3(nodePositions[i].x -positionOffset.x, nodePositions[i].y -positionOffset.y, nodePositions[i].z -positionOffset.z);
            CableNodes[i].OldPosition = CableNodes[i].LocalPosition;
        }


        tubeRenderer.methodInsideOnWillRender();
        changeIsStop();
    }
    /// <summary>
    /// Lays a new cable from startPoint to endPoint, optionally through middlePoints, with one node
    /// per whole 0.25 of path length and CableLength rounded down to that multiple. It then drops
    /// the nodes onto the ground. doInitTemp receives the doInit value from before the call, for
    /// the caller to pass to setPositionsFromScriptOnEnd.
    /// </summary>
    public void setPositionsFromScript(Vector3 startPoint, Vector3 endPoint, ref bool doInitTemp,
      List<Vector3> middlePoints = null)
    {
        bool tempDoInit = doInit;
        doInit = true;
        if (middlePoints == null)
        {
            float distance = Vector3.Distance(startPoint, endPoint);
            // Example: a distance of 2.6 gives 10 nodes and a CableLength of 2.5.
            NumberOfNodes = (int)(distance / 0.25f);
            distance = NumberOfNodes * 0.25f;

           CableLength = distance;
            
            regenerate();

            for (int i = 0; i < CableNodes.Count; i++)
            {
                // t = (0.5 + i)/Count places nodes at segment centres, so for 10 nodes t runs
                // 0.05, 0.15 … 0.95, and no node sits exactly on startPoint or endPoint.
                CableNodes[i].Position = Vector3.Lerp(startPoint, endPoint, (0.5f + i) / CableNodes.Count);
                RaycastHit hit;
                // Casts straight down up to 50 units against dragCableRaycastMask, ignoring
                // triggers. Interior nodes are placed 0.03 above the hit, while the two end nodes
                // move only halfway toward that point.
                Physics.Raycast(CableNodes[i].transform.position, Vector3.down, out hit, 50,
                    MonoSingleton<GameControllerSecond>.Instance.dragCableRaycastMask, QueryTriggerInteraction.Ignore);

                if (i == 0 || i == CableNodes.Count - 1)
                {
                    CableNodes[i].transform.position = Vector3.Lerp(CableNodes[i].transform.position, hit.point + new Vector3(0, 0.03f, 0), 0.5f);

                }
                else
                {
                    CableNodes[i].transform.position = hit.point + new Vector3(0, 0.03f, 0);

                }

            }
        }
        else
        {
            // Collects the leg lengths (start to first point, between points, last point to end)
            // and their total, which sets the node count as in the branch above.
            List<float> distances = new List<float>();
            distances.Add(Vector3.Distance(startPoint, middlePoints[0]));
            float distance = distances.Last();
            for (int i = 0; i < middlePoints.Count - 1; i++)
            {
                distances.Add(Vector3.Distance(middlePoints[i], middlePoints[i + 1]));
                distance += distances.Last();
            }
            distances.Add(Vector3.Distance(middlePoints[middlePoints.Count - 1], endPoint));
            distance += distances.Last();



            NumberOfNodes = (int)(distance / 0.25f);
            distance = NumberOfNodes * 0.25f;

            CableLength = distance;
            regenerate();
            int x = 0;
            int y = x;
            // Each leg gets floor(leg/total·Count) nodes, accumulated in end, and the last leg
            // takes whatever remains. Example: legs of 1.0 and 1.5 give 10 nodes. The first leg
            // gets nodes 0–3 at t 0.125…0.875, and nodes 4–9 run from the middle point to endPoint
            // with t = (0.5 + x − 4)/6.
            int end = (int)(distances[0] / distance * CableNodes.Count);
            for (; x < end; x++)
            {
                CableNodes[x].Position = Vector3.Lerp(startPoint, middlePoints[0], (0.5f + x) / (end - y));


                RaycastHit hit;
                Physics.Raycast(CableNodes[x].transform.position, Vector3.down, out hit, 50,
                    MonoSingleton<GameControllerSecond>.Instance.dragCableRaycastMask, QueryTriggerInteraction.Ignore);

                if (x == 0)
                {
                    CableNodes[x].transform.position = Vector3.Lerp(CableNodes[x].transform.position, hit.point + new Vector3(0, 0.03f, 0), 0.5f);
                }
                else
                {
                    CableNodes[x].transform.position = hit.point + new Vector3(0, 0.03f, 0);

                }
            }
            for (int i = 0; i < middlePoints.Count - 1; i++)
            {
                // y marks the first node of the current leg so that t restarts from that leg's
                // start; middle legs drop every node fully onto the ground.
                y = x;
                end += (int)(distances[i + 1] / distance * CableNodes.Count);

                for (; x < end; x++)
                {
                    CableNodes[x].Position = Vector3.Lerp(middlePoints[i], middlePoints[i + 1], (0.5f + x - y) / (end - y));
                    RaycastHit hit;
                    Physics.Raycast(CableNodes[x].transform.position, Vector3.down, out hit, 50,
                        MonoSingleton<GameControllerSecond>.Instance.dragCableRaycastMask, QueryTriggerInteraction.Ignore);
                    CableNodes[x].transform.position = hit.point + new Vector3(0, 0.03f, 0);
                }

            }
            y = x;
            for (;x < CableNodes.Count;x++)
            {
                CableNodes[x].Position = Vector3.Lerp(middlePoints[middlePoints.Count - 1], endPoint, (0.5f + x - y) / (CableNodes.Count - y));

                RaycastHit hit;
                Physics.Raycast(CableNodes[x].transform.position, Vector3.down, out hit, 50,
                    MonoSingleton<GameControllerSecond>.Instance.dragCableRaycastMask, QueryTriggerInteraction.Ignore);

                // Only the final node blends halfway, matching node 0 on the first leg.
                if (x == CableNodes.Count -1)
                {
                    CableNodes[x].transform.position = Vector3.Lerp(CableNodes[x].transform.position, hit.point + new Vector3(0, 0.03f, 0), 0.5f);

                }
                else
                {
                    CableNodes[x].transform.position = hit.point + new Vector3(0, 0.03f, 0);

                }
            }
        }




        // With the nodes placed, the tube is refreshed and changeIsStop is called, as in the other
        // placement method.
        tubeRenderer.methodInsideOnWillRender();

        changeIsStop();

        doInitTemp = tempDoInit;
    }

    /// <summary>
    /// Second half of placement: draws the tube and restores doInit to the value
    /// setPositionsFromScript returned in doInitTemp.
    /// </summary>
    public void setPositionsFromScriptOnEnd(bool doInitTemp)
    {

        tubeRenderer.rotationAndDrawing();
        doInit = doInitTemp;
    }



    void OnDestroy()
    {
    }

    /// <summary>
    /// Draws the cable on the minimap as a line through every node's world position raised 9 units,
    /// tinted with color. It reads NumberOfNodes entries of CableNodes.
    /// </summary>
    public void showOnMiniMap(Color color)
    {
        lineRendererToMinimap.gameObject.SetActive(true);
        lineRendererToMinimap.positionCount = NumberOfNodes;

        for (int i = 0; i < NumberOfNodes; i++)
        {
            lineRendererToMinimap.SetPosition(i, CableNodes[i].Position + new Vector3(0, 9, 0));
        }

        lineRendererToMinimap.material.color = color;
    }
    public void hideOnMiniMap()
    {
        lineRendererToMinimap.gameObject.SetActive(false);
    }


    /// <summary>
    /// Runs one simulation substep only while the cable is not stopped. The node range covers the
    /// free nodes plus the frozen node next to them; with 10 nodes and 3 frozen from the end, it
    /// covers 0–7. Every node in range gets SetTargetPositionOnStart before integration and
    /// solving, but only free nodes then move to their targets.
    /// </summary>
    protected override void PreformSubstep()
    {
        if (!IsStoped)
        {
            int nodeCount = NumSegments + 1;
            int startNumOfNodes = 0;
            int endNumOfNodes = nodeCount;
            if (freezeFromStart)
            {
                startNumOfNodes += numberOfFreezed - 1;
                if (startNumOfNodes < 0)
                    startNumOfNodes = 0;
            }
            else
            {
                endNumOfNodes = endNumOfNodes - (numberOfFreezed - 1);
                if (endNumOfNodes > nodeCount)
                    endNumOfNodes = nodeCount;
            }
            for (int i = startNumOfNodes; i < endNumOfNodes; i++)
            {
                CableNodes[i].SetTargetPositionOnStart();
            }

            VerletIntegrate();
            SolveConstraints();
            for (int i = startNumOfNodes; i < endNumOfNodes; i++)
            {
                CableSystemNode node = CableNodes[i];
                if (node.IsFree)
                {
                    node.GoToTarget();
                }
            }
        }
    }


}
