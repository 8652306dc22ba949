using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>
/// J32: a base of two rooms joined by an airlock with a second airlock at the far end, built piece by piece. The
/// middle door opened (AirlockOpener.OnInteract) settles pressure and temperature between the rooms; the end door is
/// refused while it is open; closed again, the end door opened counts the player outside and vents its room.
/// </summary>
public class J32_Airlocks : EngineTest
{
    [Fact]
    public void DoorsSettleRoomsAndEndDoorVents()
    {
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 50, out _));
        var module = BuildingPieces.Module("Module", steel, 1, 2f);
        Set(module.pieceParameters, "volume", 100);
        var door = Airlock(BuildingPieces.Module("Airlock", steel, 1, 2f));
        foreach (var (a, b) in new[] { (module, door), (door, module) }) // each takes the other on its ends
            foreach (var socket in a.GetComponentsInChildren<Socket>(true))
            {
                var offset = new Socket.PieceOffset(b, socket.PieceOffsets[0].PositionOffset, Vector3.zero);
                Set(offset, "m_ConnectedSocketName", socket.name == "Front" ? "Back" : "Front");
                socket.PieceOffsets.Add(offset);
            }
        var pieces = new[] { BuildingPieces.Place(scene, module, Vector3.zero) };
        foreach (var prefab in new[] { door, module, door })
        {
            var last = pieces[pieces.Length - 1];
            pieces = [.. pieces, BuildingPieces.Place(scene, prefab, last.pieceParameters.RoomHandler.Sockets[1].transform.position - new Vector3(0, 0, 6))];
        }
        Frames(1);
        foreach (var piece in pieces) { Assert.True(piece.GetComponent<BuildStepByStep>().TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
        var middle = (AirlockOpener)pieces[1].airlock;
        var end = (AirlockOpener)pieces[3].airlock;
        var first = pieces[0].pieceParameters.RoomHandler.Rooms[0];
        var second = pieces[2].pieceParameters.RoomHandler.Rooms[0];
        Assert.NotSame(first, second);
        Assert.False(middle.isEndDoor);
        Assert.True(end.isEndDoor);
        first.setPressure(100f); first.setTemperature(21f);
        second.setPressure(20f); second.setTemperature(-20f);

        middle.OnInteract(scene.Player);
        Frames(200);
        Assert.True(first.getPressure() < 100f && second.getPressure() > 20f);
        Assert.Equal(first.getPressure(), second.getPressure(), 3); // settled
        Assert.True(first.getTemperature() < 21f && second.getTemperature() > -20f);
        Assert.Equal(first.getTemperature(), second.getTemperature(), 3);

        end.OnInteract(scene.Player); // one airlock open already
        Assert.False(end.AirlockAnimator.GetBool("Open"));

        middle.OnInteract(scene.Player);
        Assert.False(scene.GameControllerSecond.isDoorOpen);
        second.setPressure(100f);
        end.OnInteract(scene.Player);
        Assert.True(end.AirlockAnimator.GetBool("Open"));
        Assert.Equal(GameControllerSecond.PlayerState.Outside, scene.GameControllerSecond.PlayerState1);
        Frames(200);
        Assert.True(second.getPressure() < 100f);
        Assert.True(first.getPressure() > second.getPressure()); // the middle door closed keeps the first room
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the building holders made their NPC controllers: nothing threw
    }

    /// <summary>An airlock piece as its prefab holds it: the door with its animator and the in and out room points.</summary>
    static BuildingPiece Airlock(BuildingPiece piece)
    {
        var go = piece.gameObject;
        var opener = go.AddComponent<AirlockOpener>();
        opener.AirlockAnimator = go.AddComponent<Animator>();
        opener.pieceParameters = piece.pieceParameters;
        opener.dustMaskIn = BuildingPieces.Child(go, "DustIn");
        opener.dustMaskOut = BuildingPieces.Child(go, "DustOut");
        opener.inRoomPoint = BuildingPieces.Child(go, "In").AddComponent<AirlockInOutRoomPoint>();
        opener.outRoomPoint = BuildingPieces.Child(go, "Out").AddComponent<AirlockInOutRoomPoint>();
        opener.inRoomPoint.secondPoint = opener.outRoomPoint;
        opener.outRoomPoint.secondPoint = opener.inRoomPoint;
        piece.airlock = opener;
        GameScene.Deserialized(go);
        return piece;
    }
}
