using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J30: buildings saved and loaded. Two room pieces placed by the player, the second on the first one's socket, the
/// first built (it gets its building and room) and the second partly built, are saved (BuildingData.save with the save
/// event: records, progress, socket links, rooms) and restored in a new run (BuildingData.Load) with their ids, positions,
/// state, building, progress and links.</summary>
public class J30_SaveLoadBuildings : EngineTest
{
    [Fact]
    public void PiecesAndTheirLinksComeBackInANewRun()
    {
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 10, out _));
        var prefab = BuildingPieces.Module("Module", steel, 4, 2f);
        var first = BuildingPieces.Place(scene, prefab, new Vector3(0, 0, 0)); // the player looks 6 m ahead
        var front = first.pieceParameters.RoomHandler.Sockets[1]; // the room lists its sockets back to front
        var second = BuildingPieces.Place(scene, prefab, front.transform.position - new Vector3(0, 0, 6)); // looking at its front socket
        Assert.Equal(new Vector3(0, 0, 10), second.transform.position); // joined by the socket's offset
        var back = second.pieceParameters.RoomHandler.Sockets[0];
        Assert.Same(back, front.attachedSocked[0]);
        Assert.Same(front, back.attachedSocked[0]);
        Frames(1);
        Hits(first, 4); // finished: it gets a building with its room
        Hits(second, 2);
        Assert.NotNull(first.GetBuilding());

        DataManager.Instance.InvokeOnSaveData();
        BuildingData.save();
        int firstId = first.ID, secondId = second.ID;
        Assert.NotEqual(firstId, secondId);

        // A new run loads the save: the pieces come from their prefabs (Resources "Buildings/<name>").
        EngineHost.Reset();
        typeof(Language).GetProperty(nameof(Language.State)).SetValue(null, Language.InitializationState.NotInitialized);
        scene = GameScene.Build();
        steel = scene.AddItem("Steel", 10, 50);
        prefab = BuildingPieces.Module("Module", steel, 4, 2f);
        Resources.Assets["Buildings/Module"] = prefab.gameObject;
        DataManager.isLoadData = true;
        try
        {
            scene.DataManager.StartCoroutine(BuildingData.Load());
            for (int i = 0; i < 100 && BuildingData.GetProgress() < 1; i++) Frames(1);
        }
        finally { DataManager.isLoadData = false; Resources.Assets.Remove("Buildings/Module"); }
        var ids = scene.GameControllerSecond.SaveIDManager;
        var loadedFirst = ids.TryGetBuildingOfID(firstId);
        var loadedSecond = ids.TryGetBuildingOfID(secondId);
        Assert.Equal(new Vector3(0, 0, 6), loadedFirst.transform.position);
        Assert.Equal(new Vector3(0, 0, 10), loadedSecond.transform.position);
        Assert.Same(loadedSecond.pieceParameters.RoomHandler.Sockets[0], loadedFirst.pieceParameters.RoomHandler.Sockets[1].attachedSocked[0]);
        Assert.Same(loadedFirst.pieceParameters.RoomHandler.Sockets[1], loadedSecond.pieceParameters.RoomHandler.Sockets[0].attachedSocked[0]);
        Assert.Equal(PieceState.Builded, loadedFirst.State);
        Assert.NotNull(loadedFirst.GetBuilding());
        var loadedSteps = loadedSecond.GetComponent<BuildStepByStep>();
        Assert.Equal(2, loadedSteps.Progres);
        Assert.Equal(4, loadedSteps.CompletMax);
    }

    static void Hits(BuildingPiece piece, int count)
    {
        var steps = piece.GetComponent<BuildStepByStep>();
        for (int i = 0; i < count; i++) { Assert.True(steps.TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
    }
}
