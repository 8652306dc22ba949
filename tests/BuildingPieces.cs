using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// Building piece prefabs as their prefab files hold them (under an inactive holder, as assets stay out of the scene): a
/// piece built step by step from the required items, its finished model hidden until built, one build stage.
/// </summary>
public static class BuildingPieces
{
    static GameObject s_Holder;

    /// <summary>A piece with health (it can be destroyed), built as soon as it is placed.</summary>
    public static BuildingPiece Plain(string name)
    {
        if (!s_Holder) { s_Holder = new GameObject("Prefabs"); s_Holder.SetActive(false); Object.DontDestroyOnLoad(s_Holder); }
        if (!Resources.Load("NPCcontroller/NPCcontroller")) Resources.Assets["NPCcontroller/NPCcontroller"] = Child(s_Holder, "NPCcontroller"); // the prefab each building holder makes (Resources)
        var go = Child(s_Holder, name);
        go.AddComponent<EntityEventHandler>();
        go.AddComponent<GenericVitals>();
        var piece = go.AddComponent<BuildingPiece>();
        piece.m_PieceName = name;
        GameScene.Deserialized(go);
        return piece;
    }

    public static BuildingPiece StepByStep(string name, ItemData item, int amount)
    {
        var piece = Plain(name);
        var go = piece.gameObject;
        var steps = go.AddComponent<BuildStepByStep>();
        var stages = ScriptableObject.CreateInstance<BuldingStages>();
        stages.BuildingName = name;
        stages.BuildingStages.Add(Child(s_Holder, name + "Stage0"));
        stages.m_Position = new List<Vector3> { Vector3.zero };
        stages.m_Rotation = new List<Vector3> { Vector3.zero };
        stages.m_Scale = new List<Vector3> { Vector3.one };
        stages.m_RequiredComponents.Add(new BuildingRequiredComponents(item, amount));
        steps.m_BuildStage = stages;
        steps.TargetObject = Child(go, "Model");
        GameScene.Deserialized(go);
        return piece;
    }

    /// <summary>
    /// A room piece (PieceParameters) built step by step, with a socket at each end (front and back, <paramref name="half"/>
    /// from its centre); each socket takes another such piece by its opposite socket.
    /// </summary>
    public static BuildingPiece Module(string name, ItemData item, int amount, float half)
    {
        var piece = StepByStep(name, item, amount);
        var go = piece.gameObject;
        Object.DestroyImmediate(go.GetComponent<GenericVitals>());
        go.AddComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>(); // its lights and air use power
        var parameters = go.AddComponent<PieceParameters>();
        var death = go.AddComponent<EntityDeathHandler>(); // a destroyed piece is removed, its room and building told
        death.DoOnDeath.AddListener(parameters.basicDeathMethod);
        GameScene.Set(death, "m_DestroyOnDeath", true);
        piece.pieceParameters = parameters;
        GameScene.Set(parameters, "noFogZone", Child(go, "NoFogZone")); // the room's inside
        foreach (var (end, z, other) in new[] { ("Front", half, "Back"), ("Back", -half, "Front") })
        {
            var s = Child(go, end);
            s.transform.localPosition = new Vector3(0, 0, z);
            var socket = s.AddComponent<Socket>();
            var offset = new Socket.PieceOffset(piece, new Vector3(0, 0, z), Vector3.zero);
            GameScene.Set(offset, "m_ConnectedSocketName", other);
            socket.PieceOffsets.Add(offset);
        }
        GameScene.Deserialized(go);
        GameScene.Set(parameters.RoomHandler, "pieceParameters", parameters);
        GameScene.Set(parameters.RoomHandler, "parentOfSockets", go.transform);
        return piece;
    }

    /// <summary>The player selects the piece, looks where to put it, and places it (the place attempt).</summary>
    public static BuildingPiece Place(GameScene scene, BuildingPiece prefab, Vector3 at)
    {
        scene.Player.transform.position = at;
        scene.Player.SelectedBuildable.Set(prefab);
        EngineHost.Frame(); // the preview follows the view
        if (!scene.Player.PlaceObject.Try()) return null;
        EngineHost.Frame();
        return scene.Player.GetComponent<PlayerBuilder>().m_BuildingHelpers.LastBuilded;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
