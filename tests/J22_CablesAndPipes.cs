using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>
/// J22: the player carrying a power cable plugs its ends in at two power sockets (PowerPlugSocket.OnInteract: a closed
/// socket opens first, an open one takes the carried end → BaseHubManager.PlugIn): a generator's out socket to a room's
/// in socket links them and the room gets the generator's power; a cable from one generator's out socket to another's
/// out socket is refused. CableSystemFPObject.On_Draw (the player equips cable, FPManager draws the cable tool): a cable
/// takes 15 from hand and inventory, too little is refused; the player holds the laid cable's end. WaterPlugSocket.OnInteract:
/// a drawn pipe's ends plugged in at a pump's out socket and a tank's in socket link pump and tank. By the player's keys alone
/// (the hotbar key draws the cable, interact looking at a socket opens it and plugs the carried end, interact looking at a
/// plugged end pulls it out, cancel lets it go): an end refused at a pump's water socket stays carried; plugged into a lamp,
/// pulled out, plugged into another lamp and pulled out there, then let go, it is free and nothing is carried.
/// </summary>
public class J22_CablesAndPipes : EngineTest
{
    [Fact]
    public void CableLinksOutToInAndRefusesOutToOut()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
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
        Assert.Equal(6f / 6, grid.getValueGained(), 3); // the tick's 10 minutes of the room's 6 an hour (the generator gives 12 / 6)

        var (start2, end2) = Cable();
        Plug(scene, GameScene.PowerSocket(GameScene.Generator(5f), false), start2);
        var otherOut = Plug(scene, GameScene.PowerSocket(GameScene.Generator(5f), false), end2);
        Assert.False(otherOut.Connected);
        Assert.Null(end2.connectedHub);
    }

    [Fact]
    public void PowerCableEndIsRefusedAtAWaterSocket()
    {
        var scene = GameScene.Build();
        Frames(2);
        var pump = Water("Pump", d => { d.isProduce = true; d.valuePerHour = 5f; });
        var (start, end) = Cable();
        Plug(scene, GameScene.PowerSocket(GameScene.Generator(12f), false), start);
        end.OnInteract(scene.Player);
        var water = pump.outHub.GetComponentInChildren<WaterPlugSocket>();
        water.OnInteract(scene.Player);
        Frames(2);
        Assert.False(water.Connected);
        Assert.Null(end.Socket);
        var other = GameScene.Generator(5f);
        Assert.True(Plug(scene, GameScene.PowerSocket(other, true), end).Connected);
        Assert.Same(other.inHub, end.connectedHub);
    }

    [Fact]
    public void EndPluggedByThePlayerIsLetGoByCancelOnceTakenOut()
    {
        // Free play with a lamp ahead of the player, another 3 m to his right, a pump 3 m to his left, the laid power
        // cable's prefab and the player's hands with the cable tool.
        Socket lampIn = null, otherIn = null;
        var scene = GameScene.NewFreePlay(false, s =>
        {
            J30_SaveLoadBuildings.PowerCable(s);
            var lamp = J23_PowerTick.LampPost();
            lamp.transform.position = new Vector3(0, 0, 1);
            lampIn = GameScene.PowerSocket(lamp, true);
            var other = J23_PowerTick.LampPost();
            other.transform.position = new Vector3(3, 0, 1);
            otherIn = GameScene.PowerSocket(other, true);
            Water("Pump", d => d.isProduce = true).transform.position = new Vector3(-3, 0, 1);
        });
        scene.DataManager.ClickStartButton();
        scene.HotbarContainer.TryAddItem(scene.AddItem("Power Cable", 200, 50), 30);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in

        J19_HotbarEquip.Hold("Hotbar1", 1); // drawn, its end carried
        var end = scene.Player.SelectedDragableObject.Get().GetComponent<PowerDragCable>();
        var start = end.secondDragCable;
        var animator = scene.Body.GetComponent<Animator>();
        Assert.Equal(end.GetDragId(), animator.GetInteger("pickupType")); // the hold it is carried in
        J33_DragBuilder.Press(scene, "Interact"); // the hold plays
        scene.Player.transform.position = new Vector3(-3, 0, 0); // looking at the pump's water socket
        J33_DragBuilder.Press(scene, "Interact"); // refused, still carried
        Assert.Same(end, scene.Player.SelectedDragableObject.Get());
        Assert.True(scene.Player.DragObject.Active);
        Assert.Same(scene.Body.largeDragObjectParent, end.transform.parent);
        scene.Player.transform.position = Vector3.zero;
        PlugByKeys(scene);
        Assert.Same(lampIn, end.Socket);
        Assert.All(end.GetComponentsInChildren<Transform>(true), t => Assert.Equal(0, t.gameObject.layer)); // off the hands' layer
        J33_DragBuilder.Press(scene, "Interact"); // pulled out, in the player's hold
        Assert.Same(scene.Body.largeDragObjectParent, end.transform.parent);
        J33_DragBuilder.Press(scene, "Interact"); // the socket left open takes it back
        Assert.Same(lampIn, end.Socket);
        J33_DragBuilder.Press(scene, "Interact"); // pulled out
        scene.Player.transform.position = new Vector3(3, 0, 0); // looking at the other lamp
        PlugByKeys(scene);
        Assert.Same(otherIn, end.Socket);
        J33_DragBuilder.Press(scene, "Interact"); // pulled out
        J33_DragBuilder.Press(scene, "Hotbar1"); // a second cable drawn, its end taken instead
        Assert.NotSame(end, scene.Player.SelectedDragableObject.Get());
        Assert.True(scene.Player.DragObject.Active);
        Assert.False(PlayerInputHandler.BlockInteraction);
        Assert.NotSame(scene.Body.largeDragObjectParent, end.transform.parent); // the first one let go
        J33_DragBuilder.Press(scene, "Cancel"); // let go
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Null(end.Socket);
        Assert.False(otherIn.GetComponentInParent<PowerPlugSocket>().Connected);
        Assert.False(lampIn.GetComponentInParent<PowerPlugSocket>().Connected);
        Assert.Null(end.connectedHub);
        scene.Player.transform.position = new Vector3(0, 0, -2); // looking at the first cable's other end
        J33_DragBuilder.Press(scene, "Interact");
        Assert.Same(start, scene.Player.SelectedDragableObject.Get());
        Assert.Same(scene.Body.largeDragObjectParent, start.transform.parent);
        Assert.Equal(start.GetDragId(), animator.GetInteger("pickupType"));
    }

    /// <summary>Interact looking at a closed socket opens it; once open, Interact plugs the carried end in.</summary>
    static void PlugByKeys(GameScene scene)
    {
        J33_DragBuilder.Press(scene, "Interact");
        Frames(120);
        J33_DragBuilder.Press(scene, "Interact");
    }

    /// <summary>The player opens the socket, picks up the cable end and plugs it in.</summary>
    internal static PowerPlugSocket Plug(GameScene scene, Socket socket, PowerDragCable carried)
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

    [Fact]
    public void DrawingTheCableTakesItFromHandAndInventoryAndTooLittleIsRefused()
    {
        var scene = GameScene.Build();
        var kind = scene.AddItem("Power Cable", 200, 50);
        Hands(scene, kind.Name, CablePrefab<PowerDragCable>("PowerCable"));
        scene.HotbarContainer.TryAddItem(kind, 10);
        scene.Backpack.TryAddItem(kind, 4);
        Frames(2);

        Assert.True(scene.Hotbar.TrySelectSlot(0)); // 14 cable: too little
        Frames(2);
        Assert.Equal(10, scene.HotbarContainer.GetItemCount(kind.Name));
        Assert.Equal(4, scene.Backpack.GetItemCount(kind.Name));
        Assert.Null(scene.Player.EquippedItem.Get()); // put away
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        scene.HotbarContainer.TryAddItem(kind, 1); // 15, landing in the selected slot as a pickup does with the backpack full
        Frames(2);
        Assert.Null(scene.Player.SelectedDragableObject.Get()); // nothing drawn without the key
        Assert.Equal(11, scene.HotbarContainer.GetItemCount(kind.Name));

        scene.Backpack.TryAddItem(kind, 7);
        Assert.True(scene.Hotbar.TrySelectSlot(0)); // 22: the same slot again draws it
        Frames(2);
        Assert.Equal(0, scene.HotbarContainer.GetItemCount(kind.Name));
        Assert.Equal(7, scene.Backpack.GetItemCount(kind.Name));
        var held = scene.Player.SelectedDragableObject.Get().GetComponent<PowerDragCable>();
        Assert.NotNull(held.GetComponentInParent<BuildingCable>());
        Assert.True(held.isEnd);

        // 5 in hand, none in the backpack, 20 in the next hotbar slot: the 10 missing come from that slot.
        scene.Player.SelectedDragableObject.Set(null);
        scene.Backpack.RemoveItems(kind.Name, 7, out _);
        scene.HotbarContainer.ItemHolders[0].SetItem(new SavableItem(kind, 5));
        scene.HotbarContainer.ItemHolders[1].SetItem(new SavableItem(kind, 20));
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        Frames(2);
        Assert.Equal(10, scene.HotbarContainer.GetItemCount(kind.Name));
    }

    [Fact]
    public void PipeLinksPumpToTank()
    {
        var scene = GameScene.Build();
        var kind = scene.AddItem("Pipe", 201, 50);
        Hands(scene, kind.Name, CablePrefab<WaterDragCable>("Pipe"));
        scene.HotbarContainer.TryAddItem(kind, 15);
        var pump = Water("Pump", d => { d.isProduce = true; d.valuePerHour = 5f; });
        var tank = Water("Tank", d => d.isStore = true);
        Frames(2);

        scene.Player.ChangeEquippedItem.Try(scene.HotbarContainer.ItemHolders[0].CurrentItem, false);
        Frames(2);
        var end = scene.Player.SelectedDragableObject.Get().GetComponent<WaterDragCable>();
        pump.outHub.GetComponentInChildren<WaterPlugSocket>().OnInteract(scene.Player);
        Frames(30);
        end.secondDragCable.OnInteract(scene.Player); // the other end picked up
        tank.inHub.GetComponentInChildren<WaterPlugSocket>().OnInteract(scene.Player);
        Frames(30);
        Assert.Same(pump.outHub, end.connectedHub);
        Assert.Same(tank.inHub, end.secondDragCable.connectedHub);
        Assert.Equal(SubstanceType.Water, end.SubstanceType);
        Assert.Contains(pump.connectedUnits, c => c.unit == tank);
        Assert.Contains(tank.connectedUnits, c => c.unit == pump);
    }

    /// <summary>The player's hands (FPManager) holding the cable tool, which lays <paramref name="prefab"/>.</summary>
    internal static void Hands(GameScene scene, string item, BuildingCable prefab)
    {
        var hands = BuildingPieces.Child(scene.Player.gameObject, "FPManager");
        var tool = BuildingPieces.Child(hands, item).AddComponent<CableSystemFPObject>();
        Set(tool, "m_ObjectName", item);
        tool.cablePrefab = prefab.gameObject;
        hands.AddComponent<FPManager>();
        RoverPanel();
    }

    /// <summary>The rover's panel, whose light trigger tells the cable tool whether the player is in the rover.</summary>
    internal static void RoverPanel()
    {
        var rover = new GameObject("Driving");
        rover.SetActive(false);
        GameScene.RoverPanel(CrainManipulation.Instance, rover.AddComponent<RoverEnabler>());
    }

    /// <summary>A laid cable's prefab (under an inactive holder, as assets stay out of the scene): a tube of nodes with a plug at each end.</summary>
    internal static BuildingCable CablePrefab<T>(string name) where T : MonoBehaviour, IDragCable
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var node = BuildingPieces.Child(holder, "Node").AddComponent<CableSystemNode>();
        var go = BuildingPieces.Child(holder, name);
        var piece = go.AddComponent<BuildingCable>();
        piece.m_PieceName = name;
        var tube = go.AddComponent<CableSystemFreezeTube>();
        piece.Cable = tube;
        tube.BuildingCable = piece;
        Set(tube, "prefabNode", node.transform);
        Set(tube, "numberOfNodes", 4);
        var renderer = BuildingPieces.Child(go, "Tube");
        renderer.AddComponent<MeshRenderer>();
        tube.tubeRenderer = renderer.AddComponent<TubeRenderer>();
        tube.tubeRenderer.cable = tube;
        var storage = ScriptableObject.CreateInstance<ElecSubsDataStorage>();
        foreach (var field in new[] { "objectInsideStart", "objectInsideEnd" })
        {
            var plug = BuildingPieces.Child(go, field).AddComponent<T>();
            Set(plug, "elecSubsDataStorage", storage);
            Set(plug, "isEnd", field == "objectInsideEnd");
            Set(tube, field, plug.gameObject);
        }
        GameScene.Deserialized(go);
        return piece;
    }

    /// <summary>A water device as its prefab holds it: an in and an out hub, each with a water plug and its socket.</summary>
    internal static SingleWaterDevice Water(string name, System.Action<SingleWaterDevice> settings)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var device = go.AddComponent<SingleWaterDevice>();
        settings(device);
        Hubs(device);
        GameScene.Deserialized(go);
        go.SetActive(true);
        return device;
    }

    /// <summary>A water device's in and out hubs, each with a water plug and its socket.</summary>
    internal static void Hubs(SingleWaterDevice device)
    {
        var go = device.gameObject;
        foreach (var side in new[] { "inHub", "outHub" })
        {
            var hub = BuildingPieces.Child(go, side).AddComponent<WaterHubManager>();
            hub.currentDeviceObj = go;
            var plug = BuildingPieces.Child(hub.gameObject, "Plug");
            plug.AddComponent<BoxCollider>();
            var plugSocket = plug.AddComponent<WaterPlugSocket>();
            Set(plugSocket, "socket", BuildingPieces.Child(plug, "Socket").AddComponent<Socket>());
            Set(plugSocket, "substanceType", SubstanceType.Water);
            Set(device, side, hub);
        }
    }
}
