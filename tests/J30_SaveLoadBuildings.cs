using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J30: buildings saved and loaded. Two room pieces placed by the player, the second on the first one's socket, the
/// first built (it gets its building and room) and the second partly built, are saved (BuildingData.save with the save
/// event: records, progress, socket links, rooms) and restored in a new run (BuildingData.Load) with their ids, positions,
/// state, building, progress and links. A power cable end the player pulled out, let go and plugged in elsewhere is in its
/// new socket after the game's save and load.</summary>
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

    [Fact]
    public void CableEndLetGoAndPluggedElsewhereIsInItsNewSocketAfterALoad()
    {
        // Free play with a generator, a heater ahead of the player and a lamp (devices on the map, saved under their own keys), the
        // laid power cable's prefab and the player's hands with the cable tool.
        Socket generatorOut = null, heaterIn = null, lampIn = null;
        SinglePowerDevice lamp = null;
        var scene = GameScene.NewFreePlay(false, s =>
        {
            PowerCable(s);
            generatorOut = Device(GameScene.Generator(12f), 1, false, new Vector3(2, 0, 1));
            heaterIn = Device(J23_PowerTick.LampPost(), 2, true, new Vector3(0, 0, 1));
            lampIn = Device(lamp = J23_PowerTick.LampPost(), 3, true, new Vector3(-2, 0, 1));
        });
        scene.DataManager.ClickStartButton();
        var kind = scene.AddItem("Power Cable", 200, 50);
        scene.HotbarContainer.TryAddItem(kind, 15);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in

        // Drawn from the hotbar and plugged from the generator to the heater; saved and loaded.
        J19_HotbarEquip.Hold("Hotbar1", 1);
        var end = scene.Player.SelectedDragableObject.Get().GetComponent<PowerDragCable>();
        J22_CablesAndPipes.Plug(scene, generatorOut, end);
        J22_CablesAndPipes.Plug(scene, heaterIn, end.secondDragCable);
        scene = scene.SaveAndLoad();
        var start = Assert.Single(Object.FindObjectsOfType<PowerDragCable>(), p => !p.isEnd && p.gameObject.activeInHierarchy);
        Assert.Same(heaterIn, start.Socket);

        // Its heater end pulled out (interact), let go (cancel), picked up and plugged into the lamp; saved and loaded.
        J33_DragBuilder.Press(scene, "Interact");
        J33_DragBuilder.Press(scene, "Cancel");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Null(start.Socket);
        J22_CablesAndPipes.Plug(scene, lampIn, start);
        scene.SaveAndLoad();
        var loaded = Object.FindObjectsOfType<PowerDragCable>().Where(p => p.gameObject.activeInHierarchy).ToArray();
        Assert.Same(lampIn, Assert.Single(loaded, p => !p.isEnd).Socket);
        Assert.Same(generatorOut, Assert.Single(loaded, p => p.isEnd).Socket);
        Assert.True(lamp.isEnoughValue());
        Assert.False(heaterIn.GetComponentInParent<PowerPlugSocket>().Connected);
    }

    /// <summary>The player's body and hands with the cable tool, and the laid power cable's prefab (with what a building's load
    /// reads: EntityEventHandler, UnitVitals, a material on its tube; plugs with a collider, the small hold and a spark).</summary>
    internal static BuildingCable PowerCable(GameScene s)
    {
        J33_DragBuilder.Body(s, false);
        var piece = J22_CablesAndPipes.CablePrefab<PowerDragCable>("PowerCable");
        piece.gameObject.AddComponent<EntityEventHandler>(); // what a building's load reads: its vitals, its tube's material
        piece.gameObject.AddComponent<UnitVitals>();
        piece.GetComponent<CableSystemFreezeTube>().tubeRenderer.GetComponent<MeshRenderer>().material = new Material((Shader)null);
        foreach (var plug in piece.GetComponentsInChildren<PowerDragCable>(true)) // a plug is looked at, serialized for the small hold (its box gives the large one) and sparks
        {
            plug.gameObject.AddComponent<BoxCollider>();
            Set(plug, "animationSupportType", DragableObject.AnimationSupport.Small);
            plug.sparkParticle = BuildingPieces.Child(plug.gameObject, "Spark").AddComponent<ParticleSystem>();
        }
        Resources.Assets["Buildings/PowerCable"] = piece.gameObject;
        J22_CablesAndPipes.Hands(s, "Power Cable", piece);
        return piece;
    }

    /// <summary>A device on the map at <paramref name="at"/>, saved under its own key (<paramref name="id"/>), with its in or out power socket.</summary>
    internal static Socket Device(SinglePowerDevice device, int id, bool input, Vector3 at)
    {
        device.transform.position = at;
        device.useDefaultSave = false;
        device.notDefualtSaveId = id;
        return GameScene.PowerSocket(device, input);
    }

    static void Hits(BuildingPiece piece, int count)
    {
        var steps = piece.GetComponent<BuildStepByStep>();
        for (int i = 0; i < count; i++) { Assert.True(steps.TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
    }
}
