using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.SaveSystem;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J18: a stack dragged off the inventory (the slot's drag released off any slot → ItemDropHandler) lies in the
/// world as a pickup; landed on the ground, it is kept in the save under its item name and instance id. The player
/// looking at it and pressing interact (PlayerInputHandler → SimpleItemPickup.OnInteract) puts its stack into the
/// backpack, deletes that save entry and removes the pickup from the world; a full backpack and hotbar take nothing.
/// The game saved and loaded, the pickup left lying is back with its stack, the one taken is not. Items placed in the
/// scene (saved by their ItemParentSaver): one taken stays gone after a load, one refused for a full inventory is
/// still there; a stack partly taken comes back with its rest. A plain pickup clicked is taken up into the player's hold
/// (DragableObject.OnInteract, once the animator holds it); interact pressed again stows its stack in the inventory.</summary>
public class J18_PickupSaved : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void DroppedPickupIsSavedAndTakingItLeavesTheSave()
    {
        var scene = Start(Kinds, out var ground);
        Assert.True(scene.Backpack.TryAddItem("Rock", 5, out _));
        Assert.True(scene.Backpack.TryAddItem("Ice", 3, out _));

        // The ice dropped in front of the player, then taken: into the backpack, out of the save and the world.
        var ice = Drop(scene, 1, ground).gameObject;
        string iceTag = "ItemsData?tag=Ice" + ice.GetInstanceID();
        Assert.Equal(3, ES2.Load<ItemPickupES2_V28>(iceTag).stackValue);
        Assert.Equal(0, scene.Backpack.GetItemCount("Ice"));
        Interact();
        Assert.Equal(3, scene.Backpack.GetItemCount("Ice"));
        Assert.False(ES2.Exists(iceTag));
        Assert.True(ice == null);

        // The rock dropped there, kept in the save; with a full backpack and hotbar it is not taken.
        var rock = Drop(scene, 0, ground);
        string tag = "ItemsData?tag=Rock" + rock.gameObject.GetInstanceID();
        var saved = ES2.Load<ItemPickupES2_V28>(tag);
        Assert.Equal(7, saved.itemID);
        Assert.Equal(5, saved.stackValue);
        scene.Backpack.TryAddItem("Boulder", 23, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 6, out _);
        Interact();
        Assert.Equal(0, scene.Backpack.GetItemCount("Rock"));
        Assert.True(ES2.Exists(tag));
        Assert.True(rock != null);

        // The game saved and loaded: the rock lies there again with its stack, the ice does not.
        scene.SaveAndLoad();
        var loaded = Object.FindObjectsOfType<SimpleItemPickup>();
        Assert.Equal("Rock", Assert.Single(loaded).ItemToAdd.Name);
        Assert.Equal(5, loaded[0].ItemToAdd.CurrentInStack);
    }

    [Fact]
    public void PlacedItemTakenStaysGoneRefusedStaysAndPartlyTakenStackKeepsItsRest()
    {
        var scene = Start(Placed, out var ground);
        Assert.True(scene.Backpack.TryAddItem("Rock", 8, out _));
        Interact(); // the placed ice in front of him: taken
        Assert.Equal(3, scene.Backpack.GetItemCount("Ice") + scene.HotbarContainer.GetItemCount("Ice"));

        // The rock dropped in front of him; with room for 4 rocks left, 4 of its 8 are taken.
        Drop(scene, 0, ground);
        scene.Backpack.TryAddItem("Rock", 6, out _);
        scene.Backpack.TryAddItem("Boulder", 30, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 30, out _);
        Interact();
        Assert.Equal(10, scene.Backpack.GetItemCount("Rock"));
        Assert.Equal(4uL, scene.Statistics.itemsStatistics.item.GetRecordValue("Rock").value); // the statistics count what was taken

        // He turns to the placed rock at his side; the full inventory takes none of it.
        scene.Player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Interact();
        Assert.Equal(10, scene.Backpack.GetItemCount("Rock"));

        // Saved and loaded: the placed ice is gone, the placed rock lies where it was, the dropped rock's rest is back.
        scene.SaveAndLoad();
        var loaded = Object.FindObjectsOfType<SimpleItemPickup>();
        Assert.All(loaded, p => Assert.Equal("Rock", p.ItemName));
        Assert.Equal(new[] { 4, 5 }, loaded.Select(p => p.ItemToAdd.CurrentInStack).OrderBy(n => n));
        Assert.Equal(1f, loaded.Single(p => p.ItemToAdd.CurrentInStack == 5).transform.position.x, 2);
    }

    [Fact]
    public void PickupTakenUpIsHeldAndInteractStowsIt()
    {
        var scene = Start(Carried, out _);
        var steel = GameObject.Find("Steel").GetComponent<ItemPickup>();
        var animator = scene.Body.GetComponent<Animator>();

        TakeUp(animator);
        Assert.Same(scene.Body.largeDragObjectParent, steel.transform.parent);

        // Interact pressed again: the stack goes into the backpack and hotbar, the pickup leaves the world.
        Interact();
        Wait();
        Assert.Equal(2, scene.Backpack.GetItemCount("Steel") + scene.HotbarContainer.GetItemCount("Steel"));
        Assert.True(steel == null);
    }

    [Fact]
    public void ToolPickedUpWithAFullHotbarKeepsItsWearInSlot5()
    {
        var scene = Start(s =>
        {
            var kind = s.AddItem("Drill", 30, 1, GameScene.Float("Durability", 100f));
            kind.Category = "Tool"; // a hand tool's kind (an asset)
            Carried(s, typeof(ItemPickupTool), 1, kind);
        }, out _);
        var drill = Object.FindObjectOfType<ItemPickupTool>().ItemToAdd; // lying there worn to 35 %
        drill.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 35f });
        scene.HotbarContainer.TryAddItem("Boulder", 30, out _);

        // Taken up with the hotbar full: slot 5's boulder goes to the backpack, the drill takes its place with its wear.
        TakeUp(scene.Body.GetComponent<Animator>());
        Assert.Equal(1, scene.Backpack.GetItemCount("Boulder"));
        var slot5 = scene.HotbarContainer.DragElements[5].CurrentItem;
        Assert.Equal("Drill", slot5.Name);
        Assert.Equal(35f, slot5.GetPropertyValue("Durability").Float.Current);
    }

    /// <summary>A click on what the player looks at (the double click's wait out): once the game set the large drag type, the
    /// animator's pickup layer picks it up, then holds it (its controller's transitions); it is in his hands.</summary>
    internal static void TakeUp(Animator animator)
    {
        Interact();
        Wait();
        foreach (var state in new[] { "pickup_large", "pickup_large_idle" })
        {
            if (animator.GetInteger("pickupType") == 2) animator.Play(state, 4);
            Wait();
        }
    }

    /// <summary>Real time passes (the double click's wait, the game's polled waits) and frames run.</summary>
    static void Wait()
    {
        System.Threading.Thread.Sleep(300);
        Frames(10);
    }

    /// <summary>The free play game started (the loading screen's start button), the ground under the player, the
    /// tablet's inventory page opened.</summary>
    internal static GameScene Start(System.Action<GameScene> more, out Collider ground)
    {
        var scene = GameScene.NewFreePlay(false, more);
        scene.DataManager.ClickStartButton();
        Frames(2);
        var box = new GameObject("Ground") { layer = 22 }.AddComponent<BoxCollider>();
        box.size = new Vector3(20f, 1f, 20f);
        box.transform.position = new Vector3(0f, -0.5f, 0f);
        new GameObject("InventoryPage").AddComponent<ChangePanel>().Enable(true);
        ground = box;
        return scene;
    }

    /// <summary>The player presses interact (a frame down, then up).</summary>
    internal static void Interact()
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("Interact", true);
        Frames(2);
        input.SetButtonState("Interact", false);
        Frames(2);
    }

    /// <summary>The player drags the slot's stack and lets go off the inventory; it lands on the ground and rests.</summary>
    static ItemPickup Drop(GameScene scene, int slot, Collider ground)
    {
        var dropped = new List<GameObject>();
        scene.Inventory.ItemDropHandler.OnItemDropped += dropped.Add;
        var data = new PointerEventData(EventSystem.current);
        scene.Backpack.DragElements[slot].OnBeginDrag(data);
        scene.Backpack.DragElements[slot].OnEndDrag(data);
        scene.Inventory.ItemDropHandler.OnItemDropped -= dropped.Add;
        Assert.Single(dropped).SendMessage("OnCollisionEnter", new Collision(ground));
        for (int i = 0; i < 10; i++) EngineHost.Frame(1f);
        return dropped[0].GetComponent<ItemPickup>();
    }

    /// <summary>Rock and ice (stacks of 10), each with its world pickup (a prefab: body, collider, pickup), and boulders; the player's
    /// hands, with the point in front of him that things are dropped at; the crosshair's prompt.</summary>
    static void Kinds(GameScene scene)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        foreach (var (name, id) in new[] { ("Rock", 7), ("Ice", 9) })
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs.transform);
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            go.AddComponent<SimpleItemPickup>().m_DefaultItem = name;
            scene.AddItem(name, id, 10).WorldObject = go;
        }
        scene.AddItem("Boulder", 8, 1);
        var hands = new GameObject("FPManager");
        hands.transform.SetParent(scene.Player.transform);
        hands.AddComponent<FPManager>();
        var dropPoint = new GameObject("DropPoint").transform;
        dropPoint.SetParent(scene.Player.transform);
        dropPoint.localPosition = new Vector3(0f, 0f, 1f);
        hands.AddComponent<ChangeParentAfterStart>().where = dropPoint;
        GameScene.Crosshair();
    }

    /// <summary>The kinds, and steel: 2 lying in front of the player (a large box, its hold type left at the default); the player's hold for large things, and
    /// his animator's pickup layer.</summary>
    internal static void Carried(GameScene scene) => Carried(scene, typeof(ItemPickup), 2);

    /// <summary>The same with the steel's (or the given item's) pickup of the given kind and amount.</summary>
    internal static void Carried(GameScene scene, System.Type kind, int amount, ItemData item = null)
    {
        Kinds(scene);
        item ??= scene.AddItem("Steel", 11, 10);
        var go = new GameObject("Steel");
        go.transform.position = new Vector3(0f, 0f, 1f);
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
        var pickup = (ItemPickup)go.AddComponent(kind);
        pickup.m_DefaultItem = item.Name;
        pickup.m_DefaultAmount = amount;
        scene.Body.largeDragObjectParent = new GameObject("LargeHold").transform;
        scene.Body.largeDragObjectParent.SetParent(scene.Body.transform, false);
        scene.Body.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { layerNames = { [4] = "Pickup" } };
    }

    /// <summary>The kinds, and a place whose ItemParentSaver lists what lies there: ice ×3 in front of the player,
    /// rock ×5 at his right.</summary>
    static void Placed(GameScene scene)
    {
        Kinds(scene);
        var saver = new GameObject("Outpost").AddComponent<ItemParentSaver>();
        foreach (var (name, amount, at) in new[] { ("Ice", 3, new Vector3(0f, 0f, 1f)), ("Rock", 5, new Vector3(1f, 0f, 0f)) })
        {
            var go = new GameObject(name);
            go.transform.SetParent(saver.transform);
            go.transform.position = at;
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            var pickup = go.AddComponent<SimpleItemPickup>();
            pickup.m_DefaultItem = name;
            pickup.m_DefaultAmount = amount;
            saver.Elements.Add(new ItemParentSaver.ItemParentSaverElement(saver.Elements.Count, false, go, amount));
        }
    }
}
