using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J31: a piece destroyed by a fatal hit (its EntityEventHandler's ChangeHealth → Death) deletes its saved record
/// (BuildingData.DeleteData) and announces the destruction; the other piece's record stays. A destroyed room between two
/// others splits their building in two; a destroyed corner of a square of four rooms leaves the other three one room with one
/// water and one oxygen section. A destroyed hull room takes its leaks, open or not, with it. A device destroyed by a
/// fatal hit (UnitVitals.basicDeathMethod) rolls up its cable: the cable's items lie as a pickup and no plug of it is left,
/// not even an end let go at the scene root, and an end the player carries is let go.</summary>
public class J31_DestroyPiece : EngineTest
{
    [Fact]
    public void FatalHitDeletesOnlyThatPiecesRecord()
    {
        var scene = GameScene.Build();
        var prefab = BuildingPieces.Plain("Crate");
        var first = BuildingPieces.Place(scene, prefab, new Vector3(0, 0, 0));
        var second = BuildingPieces.Place(scene, prefab, new Vector3(10, 0, 0));
        Assert.NotEqual(first.ID, second.ID);
        BuildingData.save();
        Assert.True(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.True(ES2.Exists("BuildingData?tag=" + second.ID));

        var destroyed = new List<string>();
        scene.GameEvents.OnBuildingDestroyed += destroyed.Add;
        var entity = first.GetComponent<EntityEventHandler>();
        Hit(entity, -30f); // not fatal: the piece stands
        Assert.Equal(70f, entity.Health.Get());
        Assert.True(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.Empty(destroyed);

        Hit(entity, -500f);
        Assert.Equal(0f, entity.Health.Get());
        Assert.False(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.True(ES2.Exists("BuildingData?tag=" + second.ID));
        Assert.Equal(new[] { "Crate" }, destroyed);
    }

    [Fact]
    public void DestroyedMiddleRoomSplitsTheBuilding()
    {
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 12, out _));
        var prefab = BuildingPieces.Module("Module", steel, 4, 2f);
        var rooms = new List<BuildingPiece> { BuildingPieces.Place(scene, prefab, Vector3.zero) };
        for (int i = 0; i < 2; i++) // each next one on the front socket of the last
            rooms.Add(BuildingPieces.Place(scene, prefab, rooms[i].pieceParameters.RoomHandler.Sockets[1].transform.position - new Vector3(0, 0, 6)));
        Frames(1);
        foreach (var room in rooms)
            for (int i = 0; i < 4; i++) { Assert.True(room.GetComponent<BuildStepByStep>().TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
        Assert.Same(rooms[0].GetBuilding(), rooms[2].GetBuilding());

        Hit(rooms[1].GetComponent<EntityEventHandler>(), -5000f);
        Frames(2);
        Assert.True(rooms[1] == null);
        Assert.NotNull(rooms[0].GetBuilding());
        Assert.NotSame(rooms[0].GetBuilding(), rooms[2].GetBuilding());
    }

    [Fact]
    public void DestroyedCornerOfARingLeavesOneWaterAndOneOxygenSection()
    {
        // Four room pieces in a square, each joined to two others: the one destroyed leaves its two neighbours in one room.
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 16, out _));
        var prefab = Hub(BuildingPieces.Module("Hub", steel, 4, 2f), 2f);
        var corner = BuildingPieces.Place(scene, prefab, Vector3.zero);
        BuildingPiece On(BuildingPiece piece, string socket) // the player six steps behind the socket, looking at it
            => BuildingPieces.Place(scene, prefab, piece.GetComponentsInChildren<Socket>().First(s => s.name == socket).transform.position - new Vector3(0, 0, 6));
        var east = On(corner, "Right");
        var north = On(corner, "Front");
        var far = On(east, "Front");
        var rooms = new List<BuildingPiece> { corner, east, north, far };
        Frames(1);
        foreach (var room in rooms)
            for (int i = 0; i < 4; i++) { Assert.True(room.GetComponent<BuildStepByStep>().TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
        Assert.Contains(far.GetComponentsInChildren<Socket>().First(s => s.name == "Left").attachedSocked, s => s.Piece == north); // the square closed
        Assert.All(rooms, r => Assert.Same(corner.GetBuilding(), r.GetBuilding()));

        Hit(corner.GetComponent<EntityEventHandler>(), -5000f);
        Frames(2);
        Assert.True(corner == null);
        var building = east.GetBuilding();
        Assert.Same(building, north.GetBuilding());
        Assert.Same(building, far.GetBuilding());
        Assert.Single(building.Rooms);
        Assert.Single(building.WaterSections);
        Assert.Single(building.OxygenSections);
        Assert.All(rooms.Skip(1), r => Assert.Same(building.WaterSections[0], r.pieceParameters.WaterSection));
    }

    /// <summary>The room piece with a socket on each side too (left and right, taking the piece by the opposite one), and its floor
    /// on the building pieces' layer, as the square piece's prefab holds them.</summary>
    static BuildingPiece Hub(BuildingPiece piece, float half)
    {
        foreach (var (side, x, other) in new[] { ("Right", half, "Left"), ("Left", -half, "Right") })
        {
            var s = BuildingPieces.Child(piece.gameObject, side);
            s.transform.localPosition = new Vector3(x, 0, 0);
            var offset = new Socket.PieceOffset(piece, new Vector3(x, 0, 0), Vector3.zero);
            GameScene.Set(offset, "m_ConnectedSocketName", other);
            s.AddComponent<Socket>().PieceOffsets.Add(offset);
        }
        var floor = piece.gameObject.AddComponent<BoxCollider>();
        floor.center = new Vector3(0, -0.5f, 0);
        floor.size = new Vector3(2 * half, 0.1f, 2 * half);
        piece.gameObject.layer = 8;
        return piece;
    }

    [Fact]
    public void DestroyedHullRoomTakesItsLeaks()
    {
        var scene = GameScene.Build();
        var room = J35_RepairHullAndSockets.HullRoom(scene, new Vector3(30f, 0f, 0f));
        Hit(room.GetComponent<EntityEventHandler>(), -70f); // 70% of four leaks: two open
        Assert.Equal(2, Object.FindObjectsOfType<Buildings.Damage.HullDamage>().Count(d => d.isBroken));

        Hit(room.GetComponent<EntityEventHandler>(), -500f);
        Frames(2);
        Assert.True(room == null);
        Assert.Empty(Object.FindObjectsOfType<Buildings.Damage.HullDamage>());
    }

    [Fact]
    public void DestroyedDeviceRollsUpItsCableWithTheEndLetGo()
    {
        // Free play with a generator that dies by a fatal hit (its vitals' death) and a heater ahead of the player, the laid power
        // cable's prefab (its item lies as a pickup) and the player's hands with the cable tool.
        Socket generatorOut = null, heaterIn = null;
        EntityEventHandler generator = null;
        ItemData kind = null;
        var scene = GameScene.NewFreePlay(false, s =>
        {
            var piece = J30_SaveLoadBuildings.PowerCable(s);
            piece.itemName = "Power Cable";
            kind = s.AddItem(piece.itemName, 200, 50);
            kind.WorldObject = BuildingPieces.Child(piece.transform.parent.gameObject, "CablePickup");
            kind.WorldObject.AddComponent<SimpleItemPickup>().m_DefaultItem = kind.Name;
            var device = GameScene.Generator(12f);
            generator = device.gameObject.AddComponent<EntityEventHandler>();
            device.gameObject.AddComponent<EntityDeathHandler>().DoOnDeath.AddListener(device.gameObject.AddComponent<UnitVitals>().basicDeathMethod);
            generatorOut = J30_SaveLoadBuildings.Device(device, 1, false, new Vector3(2, 0, 1));
            heaterIn = J30_SaveLoadBuildings.Device(J23_PowerTick.LampPost(), 2, true, new Vector3(0, 0, 1));
        });
        scene.DataManager.ClickStartButton();
        scene.HotbarContainer.TryAddItem(kind, 15);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in

        // Drawn from the hotbar, plugged from the generator to the heater; the heater end pulled out (interact) and let go (cancel).
        J19_HotbarEquip.Hold("Hotbar1", 1);
        var start = scene.Player.SelectedDragableObject.Get().GetComponent<PowerDragCable>();
        var end = start.secondDragCable;
        J22_CablesAndPipes.Plug(scene, generatorOut, start);
        J22_CablesAndPipes.Plug(scene, heaterIn, end);
        J33_DragBuilder.Press(scene, "Interact");
        J33_DragBuilder.Press(scene, "Cancel");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Null(end.transform.parent);
        scene.Player.transform.position = new Vector3(0, 0, -1); // a step back, looking at it where the hold let it go
        J33_DragBuilder.Press(scene, "Interact"); // the let-go end taken again: carried when the generator dies
        Assert.Same(end, scene.Player.SelectedDragableObject.Get());

        Hit(generator, -500f);
        Frames(2);
        Assert.Equal(15, Assert.Single(Object.FindObjectsOfType<SimpleItemPickup>()).ItemToAdd.CurrentInStack);
        Assert.True(end == null && start == null, "a plug of the rolled-up cable is left");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.False(scene.Player.DragObject.Active, "the drag of the destroyed end goes on");
        Assert.True(scene.Body.NoPickupTypeChosen, "the hold's pickup type is kept");
    }

    [Fact]
    public void DestroyedLockerHandsItsItemsToTheBackpackAndTheRestToTheHotbar()
    {
        // A locker (a piece whose vitals keep a container) holding 30 steel; the backpack has room for 10 more.
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        var prefab = BuildingPieces.Plain("Locker");
        Object.DestroyImmediate(prefab.GetComponent<GenericVitals>());
        var vitals = prefab.gameObject.AddComponent<PieceVitals>();
        prefab.gameObject.AddComponent<EntityDeathHandler>().DoOnDeath.AddListener(vitals.basicDeathMethod);
        var data = scene.Container(prefab.gameObject, "Shelf", 1).gameObject.AddComponent<ContainerData>();
        data._cointainer = data.GetComponent<UltimateSurvival.GUISystem.ItemContainer>();
        Set(vitals, "containersDataToSave", new List<ContainerData> { data });
        GameScene.Deserialized(prefab.gameObject);
        var locker = BuildingPieces.Place(scene, prefab, Vector3.zero);
        var shelf = locker.GetComponentInChildren<UltimateSurvival.GUISystem.ItemContainer>();
        shelf.Setup(); // as its panel sets its slot up
        Assert.True(shelf.TryAddItem(steel, 30));
        int room = scene.Backpack.ItemHolders.Count * 50;
        Assert.True(scene.Backpack.TryAddItem(steel, room - 10));

        Hit(locker.GetComponent<EntityEventHandler>(), -500f);
        Frames(2);
        Assert.Equal(room, scene.Backpack.GetItemCount("Steel"));
        Assert.Equal(20, scene.HotbarContainer.GetItemCount("Steel"));
    }

    static void Hit(EntityEventHandler entity, float delta)
        => entity.ChangeHealth.Try(new HealthEventData(delta), EntityEventHandler.DamageType.Default, true);
}
