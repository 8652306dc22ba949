using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J33: the drag builder. A loose part the player looks at and takes by interact (DragBuilderPart.OnInteract, once the
/// animator holds it) goes through the hotbar into his hands (Hotbar.TrySelectSlot → DragableObject.TakeObjectFromHotbar). Carried
/// against a free socket of the frame (the trigger the engine reports), interact snaps it in (onSnap, hooked on InteractOnce by the
/// contact): progress 1/2, then 2/2, and the frame reports OnDragBuilderFinish. A part the socket has no offset for is refused, and
/// let go (cancel) it is back in the hotbar. A frame with a part mounted is saved with it and loaded back, also after a second
/// save and load (PickableItemsManager), and without it once taken off; a part carried is saved as one lying in the world, a part
/// put back is not. A leg taken off the finished frame is in the hands with its socket free, and mounted again finishes it again. A
/// mounted leg quick-picked (PlayerInputHandler → doOnTimeEnd) leaves the frame for the backpack; one taken off and refused for a
/// full inventory is saved as lying loose.</summary>
public class J33_DragBuilder : EngineTest
{
    [Fact]
    public void PartsSnappedIntoTheFrameAssembleIt()
    {
        var scene = GameScene.Build();
        Hands(scene);
        scene.AddItem("Frame", 35);
        var leg = Prefab(scene, "Leg", 33);
        Prefab(scene, "Wheel", 35);

        // The frame ahead of the player: two sockets that each take a leg, one unit to either side.
        var frame = Frame(leg, null, new Vector3(0, 0, 2));
        var go = frame.gameObject;
        var sockets = frame.GetSockets();
        var finished = new List<string>();
        scene.GameEvents.OnDragBuilderFinish += finished.Add;
        Frames(2);

        // A leg lying in front of the player taken by interact: it is in his hands, not in the hotbar.
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        var held = Assert.IsType<DragBuilderPart>(scene.Player.SelectedDragableObject.Get());
        Assert.Same(held, GameController.DragableController.CurrentDragBuilderPart);
        Assert.Equal("Leg", held.ItemName);
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("Leg"));

        // Carried against the first socket, interact mounts it there: 1 of 2, the hands and hotbar are empty.
        Snap(scene, sockets[0].Socket);
        Assert.Equal(1, frame.progress);
        Assert.Same(sockets[0].Socket, held.socket);
        Assert.Same(go.transform, held.transform.parent);
        Assert.Equal(sockets[0].Socket.transform.position + new Vector3(0, 0.5f, 0), held.transform.position);
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("Leg"));
        Assert.Empty(finished);

        // The wheel has no place on the frame: touching a socket and interacting does nothing; let go, it is back in the hotbar.
        Part("Wheel", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        var wheel = (DragBuilderPart)scene.Player.SelectedDragableObject.Get();
        Snap(scene, sockets[1].Socket);
        Assert.Equal(1, frame.progress);
        Assert.Null(wheel.socket);
        Press(scene, "Cancel");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Wheel"));

        // A second leg: the first socket, taken, refuses it; the second takes it and the frame is done.
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        var leg2 = (DragBuilderPart)scene.Player.SelectedDragableObject.Get();
        Snap(scene, sockets[0].Socket);
        Assert.Equal(1, frame.progress);
        Snap(scene, sockets[1].Socket);
        Assert.Equal(2, frame.progress);
        Assert.Same(sockets[1].Socket, leg2.socket);
        Assert.Equal(new[] { "Frame" }, finished);
    }

    [Fact]
    public void PartTakenOffTheFinishedFrameCanBeMountedAgain()
    {
        var scene = GameScene.Build();
        Hands(scene);
        scene.AddItem("Frame", 35);
        var frame = Frame(Prefab(scene, "Leg", 33), null, new Vector3(1, 0, 2)); // its first socket straight ahead
        var sockets = frame.GetSockets();
        var finished = new List<string>();
        scene.GameEvents.OnDragBuilderFinish += finished.Add;
        Frames(2);
        for (int i = 0; i < 2; i++) { Part("Leg", new Vector3(0, 0, 1)); Press(scene, "Interact"); Snap(scene, sockets[i].Socket); }
        Assert.Equal(new[] { "Frame" }, finished);

        // The player looks at the first leg (above its socket's trigger) and takes it: it is in his hands, its socket free.
        scene.Player.transform.position = new Vector3(0, 0.65f, 0);
        Press(scene, "Interact");
        Assert.Equal("Leg", Assert.IsType<DragBuilderPart>(scene.Player.SelectedDragableObject.Get()).ItemName);
        Assert.Equal(1, frame.progress);
        Assert.False(sockets[0].Socket.notSnap);

        // Back where he stood, he mounts it again: the frame is finished again.
        scene.Player.transform.position = Vector3.zero;
        Snap(scene, sockets[0].Socket);
        Assert.Equal(2, frame.progress);
        Assert.Equal(new[] { "Frame", "Frame" }, finished);
    }

    [Fact]
    public void AnotherPartsKeyPutsTheCarriedPartBack()
    {
        var scene = GameScene.Build();
        Body(scene, false);
        Prefab(scene, "Leg", 33);
        Prefab(scene, "Wheel", 34);
        J19_HotbarEquip.Draw(scene, scene.AddItem("Drill", 30), PlayerTools.HandDrill); // the drill in the first slot, drawn by its key
        scene.Database.FindItemByName("Wheel", out var wheel);
        Assert.True(scene.HotbarContainer.TryAddItem(wheel, 1)); // the wheel in the second slot

        // The wheel's key with the drill drawn: the wheel is held and the drill put away; let go, the wheel is back.
        Press(scene, "Hotbar2");
        Assert.Equal("Wheel", Assert.IsType<DragBuilderPart>(scene.Player.SelectedDragableObject.Get()).ItemName);
        Assert.Null(scene.Player.EquippedItem.Get());
        Press(scene, "Cancel");

        // A leg taken by interact, then the wheel's key: the leg is back in the hotbar, the wheel in the hands (its emptied slot not selected).
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        Press(scene, "Hotbar2");
        Assert.Equal("Wheel", Assert.IsType<DragBuilderPart>(scene.Player.SelectedDragableObject.Get()).ItemName);
        Assert.Null(scene.Hotbar.GetSelectedSlot());
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Leg"));
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("Wheel"));

        // Let go: both are in the hotbar once, nothing held.
        Press(scene, "Cancel");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Leg"));
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Wheel"));
    }

    [Fact]
    public void FrameIsCarriedUnderItsHold()
    {
        // A frame with its prefab's hold type (none set) ahead of the player, taken by interact: it is under the large hold.
        var scene = GameScene.Build();
        Hands(scene);
        scene.AddItem("Frame", 35);
        var frame = Frame(Prefab(scene, "Leg", 33), null, new Vector3(0, 0, 1));
        Frames(2);
        Press(scene, "Interact");
        Assert.Same(frame, scene.Player.SelectedDragableObject.Get());
        Assert.Same(scene.Body.largeDragObjectParent, frame.transform.parent);

        // Cancel lets it go and the interact key is free again.
        Press(scene, "Cancel");
        Assert.Null(scene.Player.SelectedDragableObject.Get());
        Assert.Null(frame.transform.parent);
        Assert.False(PlayerInputHandler.BlockInteraction);
    }

    [Fact]
    public void PartlyBuiltFrameIsKeptThroughTwoSavesAndLoads()
    {
        var scene = FreePlay(out var frame);

        // A leg taken and mounted (1 of 2); saved and loaded, then saved and loaded again: the frame is there with its leg.
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        Snap(scene, frame.GetSockets()[0].Socket);
        for (int i = 0; i < 2; i++)
        {
            scene = scene.SaveAndLoad();
            Assert.Equal(1, Assert.Single(Object.FindObjectsOfType<DragBuilder>(), f => f.gameObject.activeInHierarchy).progress);
        }

        // Looking at the leg, the player takes it off by interact and lets it go into the hotbar; saved and loaded: the frame holds no leg, the leg is in the hotbar only.
        scene.Player.transform.position = new Vector3(-1, 0.65f, 0);
        Press(scene, "Interact");
        Press(scene, "Cancel");
        scene = scene.SaveAndLoad();
        Assert.Equal(0, Assert.Single(Object.FindObjectsOfType<DragBuilder>(), f => f.gameObject.activeInHierarchy).progress);
        Assert.DoesNotContain(Object.FindObjectsOfType<DragBuilderPart>(), p => p.gameObject.activeInHierarchy);
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Leg"));
    }

    [Fact]
    public void PartQuickPickedOrRefusedLeavesTheFrameAndIsSavedOnce()
    {
        var scene = FreePlay(out var frame);
        var socket = frame.GetSockets()[0].Socket;
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        Snap(scene, socket);

        // Looking at the leg, the quick-pickup key held with interact: the leg is in the backpack, the frame at 0 of 2, its socket free.
        var input = Rewired.ReInput.players.GetPlayer(0);
        scene.Player.transform.position = new Vector3(-1, 0.65f, 0);
        input.SetButtonState("QuickPickup", true);
        Press(scene, "Interact");
        input.SetButtonState("QuickPickup", false);
        Assert.Equal(1, scene.Backpack.GetItemCount("Leg"));
        Assert.Equal(0, frame.progress);
        Assert.False(socket.notSnap);

        // A second leg mounted there; backpack and hotbar full, it is taken off by interact and refused.
        scene.Player.transform.position = Vector3.zero;
        Part("Leg", new Vector3(0, 0, 1));
        Press(scene, "Interact");
        Snap(scene, socket);
        scene.Backpack.TryAddItem("Boulder", 99, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 99, out _);
        scene.Player.transform.position = new Vector3(-1, 0.65f, 0);
        Press(scene, "Interact");

        // Saved and loaded: the frame holds no leg, the second lies in the world once, the first is in the backpack.
        scene = scene.SaveAndLoad();
        Assert.Equal(0, Assert.Single(Object.FindObjectsOfType<DragBuilder>(), f => f.gameObject.activeInHierarchy).progress);
        Assert.Single(Object.FindObjectsOfType<DragBuilderPart>(), p => p.gameObject.activeInHierarchy);
        Assert.Equal(1, scene.Backpack.GetItemCount("Leg"));
    }

    [Fact]
    public void CarriedPartIsSavedOnce()
    {
        // Free play with the leg's item and prefab; a leg in the hotbar.
        var scene = GameScene.NewFreePlay(false, s => { Body(s); Prefab(s, "Leg", 33); });
        scene.DataManager.ClickStartButton();
        EngineHost.Frame(1f);
        scene.Database.FindItemByName("Leg", out var leg);
        Assert.True(scene.HotbarContainer.TryAddItem(leg, 1));

        // Taken by its key and carried, saved and loaded: it lies in the world once, not in the hotbar.
        Press(scene, "Hotbar1");
        scene = scene.SaveAndLoad();
        var part = Assert.Single(Object.FindObjectsOfType<DragBuilderPart>(), p => p.gameObject.activeInHierarchy);
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("Leg"));

        // Rolled ahead of the player, taken by interact and let go (cancel), then taken by its key and let go, saved and loaded: it is in the hotbar only.
        part.transform.position = new Vector3(0, 0, 1);
        Press(scene, "Interact");
        Press(scene, "Cancel");
        Press(scene, "Hotbar1");
        Press(scene, "Cancel");
        scene = scene.SaveAndLoad();
        Assert.DoesNotContain(Object.FindObjectsOfType<DragBuilderPart>(), p => p.gameObject.activeInHierarchy);
        Assert.Equal(1, scene.HotbarContainer.GetItemCount("Leg"));
    }

    /// <summary>Free play with the leg's, the frame's and a boulder's items and the prefabs; a frame on the base's floor ahead of the player.</summary>
    internal static GameScene FreePlay(out DragBuilder frame)
    {
        var scene = GameScene.NewFreePlay(false, s => { Body(s); s.AddItem("Boulder", 37); var p = Prefab(s, "Leg", 33); s.AddItem("Frame", 36).WorldObject = Frame(p, p.transform.parent, Vector3.zero).gameObject; });
        scene.DataManager.ClickStartButton();
        EngineHost.Frame(1f);
        scene.Database.FindItemByName("Leg", out var leg);
        frame = Frame(leg.WorldObject.GetComponent<DragBuilderPart>(), null, new Vector3(0, 0, 2));
        Frames(2);
        return scene;
    }

    /// <summary>The frame (as its prefab holds it), under <paramref name="parent"/> at <paramref name="at"/>: two sockets that each take a leg, one unit to either side.</summary>
    static DragBuilder Frame(DragBuilderPart leg, Transform parent, Vector3 at)
    {
        var go = new GameObject("Frame");
        go.SetActive(false);
        go.transform.SetParent(parent);
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        var sockets = new List<DragBuilderSocket>();
        for (int i = 0; i < 2; i++)
        {
            var s = BuildingPieces.Child(go, "Socket" + i);
            s.transform.localPosition = new Vector3(i * 2 - 1, 0, 0);
            s.AddComponent<BoxCollider>().isTrigger = true;
            var socket = s.AddComponent<Socket>();
            socket.PieceOffsets.Add(new Socket.PieceOffset(leg.GetComponent<BuildingPiece>(), new Vector3(0, 0.5f, 0), Vector3.zero));
            var entry = new DragBuilderSocket();
            Set(entry, "socket", socket);
            Set(entry, "enableOnPlace", new int[0]);
            Set(entry, "outlineColliderOnSnap", new GameObject[0]);
            sockets.Add(entry);
        }
        var frame = go.AddComponent<DragBuilder>();
        Set(frame, "m_DefaultItem", "Frame");
        Set(frame, "sockets", sockets.ToArray());
        frame.mainCollider = BuildingPieces.Child(go, "Collider");
        GameScene.Deserialized(go);
        go.SetActive(true);
        return frame;
    }

    /// <summary>A loose part lying in the world, or under <paramref name="parent"/> (its hold a large one, as its prefab sets).</summary>
    internal static DragBuilderPart Part(string name, Vector3 at, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent);
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
        go.AddComponent<BuildingPiece>().m_PieceName = name;
        var part = go.AddComponent<DragBuilderPart>();
        Set(part, "m_DefaultItem", name);
        Set(part, "animationSupportType", DragableObject.AnimationSupport.Large);
        GameScene.Deserialized(go);
        go.SetActive(true);
        return part;
    }

    /// <summary>The item and its world object, the part's prefab (kept under an inactive root).</summary>
    internal static DragBuilderPart Prefab(GameScene scene, string name, int id)
    {
        var prefabs = GameObject.Find("Prefabs") ?? new GameObject("Prefabs");
        prefabs.SetActive(false);
        var part = Part(name, Vector3.zero, prefabs.transform);
        scene.AddItem(name, id).WorldObject = part.gameObject;
        return part;
    }

    /// <summary>The game started (the loading screen's start button); the player's input handler and hands, his hold for large things and his animator's pickup layer.</summary>
    internal static void Hands(GameScene scene)
    {
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // Build leaves it out
        Body(scene);
        scene.DataManager.ClickStartButton();
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in
    }

    /// <summary>The player's hands (unless <paramref name="hands"/> is false: a test gives him his own), his hold for large things and his animator's pickup layer with its hold states.</summary>
    internal static void Body(GameScene scene, bool hands = true)
    {
        GameScene.Crosshair();
        if (hands) new GameObject("FPManager").AddComponent<FPManager>().transform.SetParent(scene.Player.transform);
        scene.Body.largeDragObjectParent = new GameObject("LargeHold").transform;
        scene.Body.largeDragObjectParent.SetParent(scene.Body.transform, false);
        scene.Body.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { layerNames = { [4] = "Pickup" }, stateLayers = { ["pickup_item_holding"] = 4, ["pickup_large_idle"] = 4 } };
    }

    /// <summary>The carried part touches the socket (the trigger contact the engine reports) and the player presses interact.</summary>
    internal static void Snap(GameScene scene, Socket socket)
    {
        scene.Player.SelectedDragableObject.Get().SendMessage("OnTriggerEnter", socket.GetComponent<Collider>());
        Press(scene, "Interact");
    }

    /// <summary>The player presses the button (a frame down, then up) and real time passes (the double click's wait, the game's
    /// polled waits); the animator goes on as its transitions would: at a repick, into the pick-up again; with a pickup type set (its pickup layer on), into the pick-up and on to the hold; with none, out of them.</summary>
    internal static void Press(GameScene scene, string button)
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState(button, true);
        Frames(2);
        input.SetButtonState(button, false);
        for (int i = 0; i < 3; i++)
        {
            System.Threading.Thread.Sleep(300);
            Frames(10);
            var animator = scene.Body.GetComponent<Animator>();
            if (animator.GetBool("Repick")) { animator.ResetTrigger("Repick"); animator.Play("pickup_large", 4); }
            else if (!scene.Body.IsPickupLayerActive) animator.Play("Empty", 4);
            else if (!scene.Body.IsHoldAnimationActive) animator.Play(scene.Body.IsPickupAnimationActive ? "pickup_large_idle" : "pickup_large", 4);
        }
    }
}
