using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J18: a stack dragged off the inventory (the slot's drag released off any slot → ItemDropHandler) lies in the
/// world as a pickup; landed on the ground, it is kept in the save under its item name and instance id. The player
/// taking it (SimpleItemPickup.OnInteract) puts its stack into the backpack, deletes that save entry and removes the
/// pickup from the world; a full backpack and hotbar take nothing. Loaded in a new run, the pickup left lying is back
/// with its stack, the one taken is not.</summary>
public class J18_PickupSaved : EngineTest
{
    [Fact]
    public void DroppedPickupIsSavedAndTakingItLeavesTheSave()
    {
        var scene = GameScene.Build(3);
        Kinds(scene);
        Assert.True(scene.Backpack.TryAddItem("Rock", 5, out _));
        Assert.True(scene.Backpack.TryAddItem("Ice", 3, out _));
        var hands = new GameObject("FPManager"); // the player's hands, with the point things are thrown from
        hands.transform.SetParent(scene.Player.transform);
        hands.AddComponent<FPManager>();
        hands.AddComponent<ChangeParentAfterStart>().where = new GameObject("DropPoint").transform;
        new GameObject("InventoryPage").AddComponent<ChangePanel>().Enable(true); // the tablet's inventory page opened
        var rock = Drop(scene, 0);
        var ice = Drop(scene, 1);
        Assert.Equal(0, scene.Backpack.GetItemCount("Rock"));
        string tag = "ItemsData?tag=Rock" + rock.gameObject.GetInstanceID();
        var saved = ES2.Load<ItemPickupES2_V28>(tag);
        Assert.Equal(7, saved.itemID);
        Assert.Equal(5, saved.stackValue);

        var iceGo = ice.gameObject;
        string iceTag = "ItemsData?tag=Ice" + iceGo.GetInstanceID();
        Assert.True(ES2.Exists(iceTag));
        ice.OnInteract(scene.Player);
        Frames(1);
        Assert.Equal(3, scene.Backpack.GetItemCount("Ice"));
        Assert.False(ES2.Exists(iceTag));
        Assert.True(iceGo == null); // taken from the world

        // A full backpack and hotbar take nothing: the pickup stays, and so does its save entry.
        scene.AddItem("Boulder", 8, 1);
        scene.Backpack.TryAddItem("Boulder", 23, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 6, out _);
        rock.OnInteract(scene.Player);
        Frames(1);
        Assert.Equal(0, scene.Backpack.GetItemCount("Rock"));
        Assert.True(ES2.Exists(tag));

        // A new run loads the save.
        DataManager.Instance.InvokeOnSaveData();
        EngineHost.Reset();
        typeof(Language).GetProperty(nameof(Language.State)).SetValue(null, Language.InitializationState.NotInitialized);
        scene = GameScene.Build(3);
        Kinds(scene);
        DataManager.isLoadData = true;
        try
        {
            scene.DataManager.StartCoroutine(PickableItemsManager.Load());
            for (int i = 0; i < 100 && PickableItemsManager.GetProgress() < 1; i++) Frames(1);
        }
        finally { DataManager.isLoadData = false; }
        var loaded = Object.FindObjectsOfType<SimpleItemPickup>();
        Assert.Equal("Rock", Assert.Single(loaded).ItemToAdd.Name);
        Assert.Equal(5, loaded[0].ItemToAdd.CurrentInStack);
    }

    /// <summary>The player drags the slot's stack and lets go off the inventory; it lands on the ground and rests.</summary>
    static ItemPickup Drop(GameScene scene, int slot)
    {
        var dropped = new List<GameObject>();
        scene.Inventory.ItemDropHandler.OnItemDropped += dropped.Add;
        var data = new PointerEventData(EventSystem.current);
        scene.Backpack.DragElements[slot].OnBeginDrag(data);
        scene.Backpack.DragElements[slot].OnEndDrag(data);
        scene.Inventory.ItemDropHandler.OnItemDropped -= dropped.Add;
        var ground = new GameObject("Ground") { layer = 22 }.AddComponent<BoxCollider>();
        Assert.Single(dropped).SendMessage("OnCollisionEnter", new Collision(ground));
        for (int i = 0; i < 10; i++) EngineHost.Frame(1f);
        return dropped[0].GetComponent<ItemPickup>();
    }

    /// <summary>Rock and ice (stacks of 10), each with its world pickup (a prefab: body, collider, pickup).</summary>
    static void Kinds(GameScene scene)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        foreach (var (name, id) in new[] { ("Rock", 7), ("Ice", 9) })
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs.transform);
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<SimpleItemPickup>().m_DefaultItem = name;
            scene.AddItem(name, id, 10).WorldObject = go;
        }
    }
}
