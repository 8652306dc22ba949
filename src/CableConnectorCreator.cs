/*
 * Spawns a power cable or a water pipe between two hub plugs and wires it up one frame later. Each
 * createCable overload loads a prefab from Resources, instantiates it and moves it to the parent
 * pose. It then raises OnCableSpawned, marks the piece Placed, bumps the shared static Y counter
 * and starts crateCableEnumerator on DataManager.Instance. The coroutine finds both plugs and lays
 * out the cable nodes. It binds each drag end to a plug node, sets its maximum length, attaches
 * the plugs at their socket offsets, freezes the end rotations and runs a final layout pass. Every
 * overload returns null, so the return value never tracks the wiring.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class CableConnectorCreator
{
    /// <summary>
    /// Shared by every instance and only ever grows, by 0.01 per spawn: after three spawns it reads
    /// 0.13. It sets only the Y of the first Instantiate position, which is overwritten by
    /// parentPosition straight after.
    /// </summary>
    public static float positionYCounter = 0.1f;
    /// <summary>
    /// Raised after the cable is instantiated and posed, but before SetState(Placed) and before any
    /// wiring, so subscribers always get an unconnected cable.
    /// </summary>
    public event System.Action<GameObject> OnCableSpawned;

    /// <summary>
    /// Power hubs use PowerHubManager and PowerDragCable, and every other substance uses the water
    /// types. realNodePosition picks the layout call that uses positionOffset, and it also picks
    /// the inverted second argument to FoundPowerPlug. middlePoints may stay null.
    /// </summary>
    IEnumerator crateCableEnumerator(BuildingCable spawned, SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, Vector3 positionOffset, List<Vector3> middlePoints = null, bool realNodePosition = false)
    {
        // Defers all wiring by one frame, so it runs after createCable has returned and after
        // SetState(Placed) has been applied.
        yield return null;

        // If either hub is null, the spawned cable is left in place but nothing is connected.
        if (endHub != null && startHub != null)
        {
            BasePlugSocket startPlug;
            BasePlugSocket endPlug;

            // Each plug is found by searching the building piece's hierarchy for a child named
            // hubName, then indexing that hub manager's plugs by plugIndex.
            if (substance == SubstanceType.Power)
            {
                startPlug = startHub.buildingPiece.transform.FindDeepChild(startHub.hubName).GetComponent<PowerHubManager>().plugs[startHub.plugIndex];
                endPlug = endHub.buildingPiece.transform.FindDeepChild(endHub.hubName).GetComponent<PowerHubManager>().plugs[endHub.plugIndex];
            }
            else
            {
                startPlug = startHub.buildingPiece.transform.FindDeepChild(startHub.hubName).GetComponent<WaterHubManager>().plugs[startHub.plugIndex];
                endPlug = endHub.buildingPiece.transform.FindDeepChild(endHub.hubName).GetComponent<WaterHubManager>().plugs[endHub.plugIndex];

            }


            // The layout and freeze calls below need the cable to be a CableSystemFreezeTube.
            CableSystemFreezeTube spawnedCableScript = spawned.Cable as CableSystemFreezeTube;
            // Filled in by reference by the first layout call, then handed back to
            // setPositionsFromScriptOnEnd once both ends are attached.
            bool direction = false;

            // Only this branch passes positionOffset on; the other layout call never receives the
            // offset.
            if (realNodePosition)
            {
                spawnedCableScript.setPositionsFromScriptRealNodesPositions(startPlug.transform.position, endPlug.transform.position, ref direction, middlePoints, positionOffset);
            }
            else
            {
                spawnedCableScript.setPositionsFromScript(startPlug.transform.position, endPlug.transform.position, ref direction, middlePoints);
            }

            if (substance == SubstanceType.Power)
            {
                // The true argument also finds drag-cable components on inactive children.
                var spawnedCableScriptStart = spawnedCableScript.ObjectInsideStart.GetComponentInChildren<PowerDragCable>(true);
                var spawnedCableScriptEnd = spawnedCableScript.ObjectInsideEnd.GetComponentInChildren<PowerDragCable>(true);

                spawnedCableScriptStart.IsLoaded = true;
                spawnedCableScriptEnd.IsLoaded = true;

                // Each drag end picks its node from its own isEnd flag, not from the object it
                // sits under: isEnd false takes the start node, true takes the end node.
                if (!spawnedCableScriptStart.isEnd)
                    spawnedCableScriptStart.plug = spawnedCableScript.GetStartNode();
                else
                    spawnedCableScriptStart.plug = spawnedCableScript.GetEndNode();

                if (!spawnedCableScriptEnd.isEnd)
                    spawnedCableScriptEnd.plug = spawnedCableScript.GetStartNode();
                else
                    spawnedCableScriptEnd.plug = spawnedCableScript.GetEndNode();

                // The length is scaled by the share of nodes that are not frozen, plus strech.
                // Example: CableLength 10, 20 nodes, 4 frozen gives 10 * 16/20 = 8, plus strech.
                // The float cast stops 16/20 from truncating to 0.
                spawnedCableScriptStart.maxLength = spawnedCableScript.CableLength * ((spawnedCableScript.NumberOfNodes - spawnedCableScript.numberOfFreezed) / (float)spawnedCableScript.NumberOfNodes) + spawnedCableScriptStart.strech;
                spawnedCableScriptEnd.maxLength = spawnedCableScript.CableLength * ((spawnedCableScript.NumberOfNodes - spawnedCableScript.numberOfFreezed) / (float)spawnedCableScript.NumberOfNodes) + spawnedCableScriptEnd.strech;

                // Only the power branch calls OnInteract on the two plugs, passing the local
                // player; the water branch goes straight to FoundPowerPlug.
                startPlug.OnInteract(GameController.LocalPlayer);
                endPlug.OnInteract(GameController.LocalPlayer);

                // The second argument is always the inverse of realNodePosition, and the third is
                // always true.
                if (realNodePosition)
                {
                    spawnedCableScriptStart.FoundPowerPlug(startPlug.Socket, false, true);

                }
                else
                {

                    spawnedCableScriptStart.FoundPowerPlug(startPlug.Socket, true, true);
                }
                // The socket's offset entry is looked up by the spawned piece's Name.
                Socket.PieceOffset offsetStart;
                startPlug.Socket.GetPieceOffsetByName(spawned.Name, out offsetStart);

                spawnedCableScriptStart.plug.Attach();
                // TransformVector applies the socket's rotation and scale but not its position, so
                // the offset is measured in socket space and then added to the socket's world
                // position. This pose is written after Attach.
                spawnedCableScriptStart.plug.transform.position = startPlug.Socket.transform.position + startPlug.Socket.transform.TransformVector(offsetStart.PositionOffset);
                spawnedCableScriptStart.plug.transform.rotation = startPlug.Socket.transform.rotation * offsetStart.RotationOffset;

                // Freezes whichever end of the cable this plug is on. The rotation is read after
                // the pose has been set, so the frozen value is the socket-aligned one.
                if (spawnedCableScriptStart.isEnd)
                {
                    spawnedCableScript.freezeRotationEnd = true;
                    spawnedCableScript.freezeRotationEndValue = spawnedCableScriptStart.plug.transform.rotation;
                }
                else
                {
                    spawnedCableScript.freezeRotationStart = true;
                    spawnedCableScript.freezeRotationStartValue = spawnedCableScriptStart.plug.transform.rotation;
                }


                // The same steps for the second hub, run after the first end is attached.
                if (realNodePosition)
                {
                    spawnedCableScriptEnd.FoundPowerPlug(endPlug.Socket, false, true);

                }
                else
                {

                    spawnedCableScriptEnd.FoundPowerPlug(endPlug.Socket, true, true);
                }
                Socket.PieceOffset offsetEnd;
                endPlug.Socket.GetPieceOffsetByName(spawned.Name, out offsetEnd);
                spawnedCableScriptEnd.plug.Attach();
                spawnedCableScriptEnd.plug.transform.position = endPlug.Socket.transform.position + endPlug.Socket.transform.TransformVector(offsetEnd.PositionOffset);
                spawnedCableScriptEnd.plug.transform.rotation = endPlug.Socket.transform.rotation * offsetEnd.RotationOffset;

                if (spawnedCableScriptEnd.isEnd)
                {
                    spawnedCableScript.freezeRotationEnd = true;
                    spawnedCableScript.freezeRotationEndValue = spawnedCableScriptEnd.plug.transform.rotation;
                }
                else
                {
                    spawnedCableScript.freezeRotationStart = true;
                    spawnedCableScript.freezeRotationStartValue = spawnedCableScriptEnd.plug.transform.rotation;
                }

                // Final layout pass, run after both ends are pinned, using the direction from the
                // first layout call.
                spawnedCableScript.setPositionsFromScriptOnEnd(direction);
            }
            else
            {
                // Mirrors the power branch with WaterDragCable, but without the OnInteract calls.
                var spawnedCableScriptStart = spawnedCableScript.ObjectInsideStart.GetComponentInChildren<WaterDragCable>(true);
                var spawnedCableScriptEnd = spawnedCableScript.ObjectInsideEnd.GetComponentInChildren<WaterDragCable>(true);
                spawnedCableScriptStart.IsLoaded = true;
                spawnedCableScriptEnd.IsLoaded = true;

                if (!spawnedCableScriptStart.isEnd)
                    spawnedCableScriptStart.plug = spawnedCableScript.GetStartNode();
                else
                    spawnedCableScriptStart.plug = spawnedCableScript.GetEndNode();

                if (!spawnedCableScriptEnd.isEnd)
                    spawnedCableScriptEnd.plug = spawnedCableScript.GetStartNode();
                else
                    spawnedCableScriptEnd.plug = spawnedCableScript.GetEndNode();

                // Same unfrozen-node ratio as in the power branch: 10 * 16/20 + strech for the
                // same numbers.
                spawnedCableScriptStart.maxLength = spawnedCableScript.CableLength * ((spawnedCableScript.NumberOfNodes - spawnedCableScript.numberOfFreezed) / (float)spawnedCableScript.NumberOfNodes) + spawnedCableScriptStart.strech;
                spawnedCableScriptEnd.maxLength = spawnedCableScript.CableLength * ((spawnedCableScript.NumberOfNodes - spawnedCableScript.numberOfFreezed) / (float)spawnedCableScript.NumberOfNodes) + spawnedCableScriptEnd.strech;

                if (realNodePosition)
                {
                    spawnedCableScriptStart.FoundPowerPlug(startPlug.Socket, false, true);

                }
                else
                {

                    spawnedCableScriptStart.FoundPowerPlug(startPlug.Socket, true, true);
                }
                Socket.PieceOffset offsetStart;
                startPlug.Socket.GetPieceOffsetByName(spawned.Name, out offsetStart);
                spawnedCableScriptStart.plug.Attach();
                spawnedCableScriptStart.plug.transform.position = startPlug.Socket.transform.position + startPlug.Socket.transform.TransformVector(offsetStart.PositionOffset);
                spawnedCableScriptStart.plug.transform.rotation = startPlug.Socket.transform.rotation * offsetStart.RotationOffset;

                if (spawnedCableScriptStart.isEnd)
                {
                    spawnedCableScript.freezeRotationEnd = true;
                    spawnedCableScript.freezeRotationEndValue = spawnedCableScriptStart.plug.transform.rotation;
                }
                else
                {
                    spawnedCableScript.freezeRotationStart = true;
                    spawnedCableScript.freezeRotationStartValue = spawnedCableScriptStart.plug.transform.rotation;
                }


                if (realNodePosition)
                {
                    spawnedCableScriptEnd.FoundPowerPlug(endPlug.Socket, false, true);

                }
                else
                {

                    spawnedCableScriptEnd.FoundPowerPlug(endPlug.Socket, true, true);
                }
                Socket.PieceOffset offsetEnd;
                endPlug.Socket.GetPieceOffsetByName(spawned.Name, out offsetEnd);
                spawnedCableScriptEnd.plug.Attach();
                spawnedCableScriptEnd.plug.transform.position = endPlug.Socket.transform.position + endPlug.Socket.transform.TransformVector(offsetEnd.PositionOffset);
                spawnedCableScriptEnd.plug.transform.rotation = endPlug.Socket.transform.rotation * offsetEnd.RotationOffset;

                if (spawnedCableScriptEnd.isEnd)
                {
                    spawnedCableScript.freezeRotationEnd = true;
                    spawnedCableScript.freezeRotationEndValue = spawnedCableScriptEnd.plug.transform.rotation;
                }
                else
                {
                    spawnedCableScript.freezeRotationStart = true;
                    spawnedCableScript.freezeRotationStartValue = spawnedCableScriptEnd.plug.transform.rotation;
                }

                // Final layout pass for the pipe, using the direction from the first layout call.
                spawnedCableScript.setPositionsFromScriptOnEnd(direction);

            }
        }
    }

    /// <summary>
    /// Has no middle points and leaves realNodePosition false, so positionOffset is passed along
    /// but never reaches a layout call.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation)
    {
        GameObject prefab;
        // Power uses the small cable prefab; any other substance uses the water tube prefab.
        if (substance == SubstanceType.Power)
            prefab = Resources.Load("Buildings/CableFreezeTubeSmall_buildable") as GameObject;
        else
            prefab = Resources.Load("Buildings/CableFreezeTubeWater_buildable") as GameObject;

        // The instance is first created at (10, positionYCounter, 10), then moved at once to the
        // parent pose.
        var spawn = GameObject.Instantiate(
               prefab.GetComponent<BuildingCable>(), Vector3.zero + new Vector3(10, positionYCounter, 10), Quaternion.identity
           ).GetComponent<BuildingCable>();

        spawn.transform.position = parentPosition;
        spawn.transform.rotation = parentRotation;




        OnCableSpawned?.Invoke(spawn.gameObject);

        // Placed state is set before the coroutine starts, so it is already in effect when the
        // wiring runs a frame later.
        spawn.SetState(PieceState.Placed, false, false);

        positionYCounter += 0.01f;

        // This class is not a MonoBehaviour, so the coroutine is hosted on DataManager.Instance
        // and lives as long as that object does.
        DataManager.Instance.StartCoroutine(crateCableEnumerator(spawn, substance, startHub, endHub, positionOffset));

        // Always null, whether or not the wiring later succeeds.
        return null;
    }

    /// <summary>
    /// Passes middlePoints and realNodepositions through to the coroutine; when realNodepositions
    /// is true, positionOffset is used by the layout.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, List<Vector3> middlePoints, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation, bool realNodepositions = false)
    {
        GameObject prefab;
        if (substance == SubstanceType.Power)
            prefab = Resources.Load("Buildings/CableFreezeTubeSmall_buildable") as GameObject;
        else
            prefab = Resources.Load("Buildings/CableFreezeTubeWater_buildable") as GameObject;

        var spawn = GameObject.Instantiate(
               prefab.GetComponent<BuildingCable>(), Vector3.zero + new Vector3(10, positionYCounter, 10), Quaternion.identity
           ).GetComponent<BuildingCable>();

        spawn.transform.position = parentPosition;
        spawn.transform.rotation = parentRotation;


        OnCableSpawned?.Invoke(spawn.gameObject);

        spawn.SetState(PieceState.Placed, false, false);

        positionYCounter += 0.01f;

        DataManager.Instance.StartCoroutine(crateCableEnumerator(spawn, substance, startHub, endHub, positionOffset, middlePoints, realNodepositions));

        return null;
    }

    /// <summary>
    /// Takes a snapshot of each Transform's world position at call time and delegates to the
    /// Vector3 overload. Later movement of those transforms is not picked up. middlePoints must not
    /// be null.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, List<Transform> middlePoints, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation, bool realNodepositions = false)
    {
        List<Vector3> transformMiddlePoints = new List<Vector3>();

        for (int i = 0; i < middlePoints.Count; i++)
        {
            transformMiddlePoints.Add(middlePoints[i].position);
        }

        return createCable(substance, startHub, endHub, transformMiddlePoints, positionOffset, parentPosition, parentRotation, realNodepositions);

    }


    /// <summary>
    /// Hands back the spawned cable right away; its wiring still runs a frame later.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, out BuildingCable spawnedCable, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation)
    {
        GameObject prefab;
        if (substance == SubstanceType.Power)
            prefab = Resources.Load("Buildings/CableFreezeTubeSmall_buildable") as GameObject;
        else
            prefab = Resources.Load("Buildings/CableFreezeTubeWater_buildable") as GameObject;

        var spawn = GameObject.Instantiate(
               prefab.GetComponent<BuildingCable>(), Vector3.zero + new Vector3(10, positionYCounter, 10), Quaternion.identity
           ).GetComponent<BuildingCable>();

        spawn.transform.position = parentPosition;
        spawn.transform.rotation = parentRotation;


        OnCableSpawned?.Invoke(spawn.gameObject);
        spawn.SetState(PieceState.Placed, false, false);

        positionYCounter += 0.01f;

        DataManager.Instance.StartCoroutine(crateCableEnumerator(spawn, substance, startHub, endHub, positionOffset));

        // Assigned after the coroutine starts, but that coroutine first yields, so the caller gets
        // the cable before either plug is attached.
        spawnedCable = spawn;

        return null;
    }

    /// <summary>
    /// Combines the middle-point layout with the out parameter, so the returned cable's wiring
    /// still runs a frame later.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, List<Vector3> middlePoints, out BuildingCable spawnedCable, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation, bool realNodepositions = false)
    {
        GameObject prefab;
        if (substance == SubstanceType.Power)
            prefab = Resources.Load("Buildings/CableFreezeTubeSmall_buildable") as GameObject;
        else
            prefab = Resources.Load("Buildings/CableFreezeTubeWater_buildable") as GameObject;

        var spawn = GameObject.Instantiate(
               prefab.GetComponent<BuildingCable>(), Vector3.zero + new Vector3(10, positionYCounter, 10), Quaternion.identity
           ).GetComponent<BuildingCable>();

        spawn.transform.position = parentPosition;
        spawn.transform.rotation = parentRotation;


        OnCableSpawned?.Invoke(spawn.gameObject);
        spawn.SetState(PieceState.Placed, false, false);

        positionYCounter += 0.01f;

        DataManager.Instance.StartCoroutine(crateCableEnumerator(spawn, substance, startHub, endHub, positionOffset, middlePoints, realNodepositions));

        spawnedCable = spawn;

        return null;
    }

    /// <summary>
    /// Converts the Transforms to world positions itself, taken at call time, rather than
    /// delegating to another overload; otherwise it matches the Vector3 overload with an out
    /// parameter.
    /// </summary>
    public YieldInstruction createCable(SubstanceType substance, ConnectedHubs startHub, ConnectedHubs endHub, List<Transform> middlePoints, out BuildingCable spawnedCable, Vector3 positionOffset, Vector3 parentPosition, Quaternion parentRotation, bool realNodepositions = false)
    {

        List<Vector3> transformMiddlePoints = new List<Vector3>();

        for (int i = 0; i < middlePoints.Count; i++)
            transformMiddlePoints.Add(middlePoints[i].position);


        GameObject prefab;
        if (substance == SubstanceType.Power)
            prefab = Resources.Load("Buildings/CableFreezeTubeSmall_buildable") as GameObject;
        else
            prefab = Resources.Load("Buildings/CableFreezeTubeWater_buildable") as GameObject;

        var spawn = GameObject.Instantiate(
               prefab.GetComponent<BuildingCable>(), Vector3.zero + new Vector3(10, positionYCounter, 10), Quaternion.identity
           ).GetComponent<BuildingCable>();

        spawn.transform.position = parentPosition;
        spawn.transform.rotation = parentRotation;

        OnCableSpawned?.Invoke(spawn.gameObject);
        spawn.SetState(PieceState.Placed, false, false);

        positionYCounter += 0.01f;

        DataManager.Instance.StartCoroutine(crateCableEnumerator(spawn, substance, startHub, endHub, positionOffset, transformMiddlePoints, realNodepositions));
        spawnedCable = spawn;

        return null;
    }

    /// <summary>
    /// Names one plug: hubName is the child searched for under buildingPiece, and plugIndex indexes
    /// that hub manager's plugs array.
    /// </summary>
    public class ConnectedHubs
    {
        public BuildingPiece buildingPiece;
        public string hubName;
        public int plugIndex;

        public ConnectedHubs(BuildingPiece buildingPiece, string hubName, int plugIndex)
        {
            this.buildingPiece = buildingPiece;
            this.hubName = hubName;
            this.plugIndex = plugIndex;
        }


    }
}
