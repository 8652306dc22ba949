using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>
/// J22: the player carrying a power cable plugs its ends in at two power sockets (PowerPlugSocket.OnInteract: a closed
/// socket opens first, an open one takes the carried end → BaseHubManager.PlugIn): a generator's out socket to a room's
/// in socket links them and the room gets the generator's power; a cable from one generator's out socket to another's
/// out socket is refused.
/// </summary>
public class J22_CablesAndPipes : EngineTest
{
    [Fact]
    public void CableLinksOutToInAndRefusesOutToOut()
    {
        var scene = GameScene.Build();
        J94_Helmet.Body(scene); // the player's animated body, which carries what he drags
        Frames(2);
        var room = GameScene.Room("Workshop");
        var grid = room.GetComponent<SinglePowerDevice>();
        grid.isConsume = true;
        grid.valuePerHour = 6f;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);

        var (start, end) = Cable();
        Plug(scene, GameScene.PowerSocket(GameScene.Generator(12f), false), start);
        var roomIn = Plug(scene, GameScene.PowerSocket(grid, true), end);
        Assert.True(roomIn.Connected);
        Assert.Same(grid.inHub, end.connectedHub);
        Assert.True(grid.isEnoughValue());
        Assert.True(grid.getValueGained() > 0f);

        var (start2, end2) = Cable();
        Plug(scene, GameScene.PowerSocket(GameScene.Generator(5f), false), start2);
        var otherOut = Plug(scene, GameScene.PowerSocket(GameScene.Generator(5f), false), end2);
        Assert.False(otherOut.Connected);
        Assert.Null(end2.connectedHub);
    }

    /// <summary>The player opens the socket, picks up the cable end and plugs it in.</summary>
    static PowerPlugSocket Plug(GameScene scene, Socket socket, PowerDragCable carried)
    {
        var plug = socket.GetComponentInParent<PowerPlugSocket>();
        plug.OnInteract(scene.Player);
        Frames(120);
        carried.OnInteract(scene.Player); // picked up
        plug.OnInteract(scene.Player);
        Frames(2);
        return plug;
    }

    static (PowerDragCable, PowerDragCable) Cable()
    {
        var cable = new GameObject("PowerCable");
        var start = BuildingPieces.Child(cable, "Start").AddComponent<PowerDragCable>();
        var end = BuildingPieces.Child(cable, "End").AddComponent<PowerDragCable>();
        var storage = ScriptableObject.CreateInstance<ElecSubsDataStorage>();
        Set(start, "elecSubsDataStorage", storage);
        Set(end, "elecSubsDataStorage", storage);
        GameScene.Deserialized(cable);
        start.secondDragCable = end;
        end.secondDragCable = start;
        end.isEnd = true;
        start.sparkParticle = BuildingPieces.Child(start.gameObject, "Spark").AddComponent<ParticleSystem>();
        end.sparkParticle = BuildingPieces.Child(end.gameObject, "Spark").AddComponent<ParticleSystem>();
        return (start, end);
    }
}
