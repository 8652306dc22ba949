using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Xunit;

/// <summary>J19: picking a hotbar slot equips its item through the player's FPManager (which answers the player's
/// ChangeEquippedItem); picking it again puts the item away; a slot the hotbar does not have is refused, and so is
/// any change while the rover door blocks tools (Hotbar.TrySelectSlot, what TryPickItemFromHotbar calls for a number
/// key). The drill drawn by its key (PlayerInputHandler → Hotbar.TryPickItemFromHotbar) swings while the attack button
/// is held; each swing's hit (FPTool.On_Hit) breaks into the rock looked at and wears the drill.</summary>
public class J19_HotbarEquip : EngineTest
{
    [Fact]
    public void SelectingASlotEquipsItsItemAndSelectingAgainPutsItAway()
    {
        var player = new GameObject("Player").AddComponent<PlayerEventHandler>();
        var hands = new GameObject("FP Manager");
        hands.transform.SetParent(player.transform);
        var manager = hands.AddComponent<FPManager>();
        Frames(1); // Start: FPManager answers the player's equip attempts

        var drill = new SavableItem(new ItemData { Name = "Drill" });
        var slots = new List<Slot>();
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("Slot" + i).AddComponent<Slot>();
            var holder = new ItemHolder();
            if (i == 1) holder.SetItem(drill);
            slot.LinkWithHolder(holder);
            slots.Add(slot);
        }
        var hotbar = new GameObject("Hotbar").AddComponent<Hotbar>();
        Set(hotbar, "m_HotbarSlots", slots);
        var tried = new List<int>();
        Hotbar.OnTryHotbarSelect.AddListener(tried.Add);
        try
        {
            Assert.True(hotbar.TrySelectSlot(1));
            Assert.Same(drill, player.EquippedItem.Get());
            Assert.Same(slots[1], hotbar.GetSelectedSlot());

            Assert.True(hotbar.TrySelectSlot(0));
            Assert.Null(player.EquippedItem.Get());
            Assert.Equal(0, hotbar.getIndexOfSelected());

            Assert.True(hotbar.TrySelectSlot(1));
            Assert.True(hotbar.TrySelectSlot(1));
            Assert.Null(player.EquippedItem.Get());
            Assert.Equal(-1, hotbar.getIndexOfSelected());

            Assert.False(hotbar.TrySelectSlot(5));
            Assert.Equal(new[] { 1, 0, 1, 1, 5 }, tried);

            // Near the rover door no tool can be taken: the selection stays where it was.
            manager.BlockedByRoverDoor = true;
            Assert.False(hotbar.TrySelectSlot(1));
            Assert.Equal(-1, hotbar.getIndexOfSelected());
            Assert.Null(player.EquippedItem.Get());
        }
        finally { Hotbar.OnTryHotbarSelect.RemoveListener(tried.Add); }
    }

    [Fact]
    public void DrillDrawnByItsKeyBreaksARockWithTheAttackButton()
    {
        var scene = GameScene.Build();
        Draw(scene, scene.AddItem("Drill", 30, 1, GameScene.Float("Durability", 100f)), PlayerTools.HandDrill, FPTool.ToolPurpose.BreakRocks);

        // A rock of 15 health looked at: a drill hit takes 15 x 0.5 (its damage by its efficiency).
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(0f, 0f, 1.5f);
        rock.AddComponent<BoxCollider>();
        Set(rock.AddComponent<MineableObject>(), "m_Health", 15f);
        Hold("Interact", 30);
        Assert.True(rock == null);
        Assert.Equal(99.5f, scene.Player.EquippedItem.Get().GetPropertyValue("Durability").Float.Current); // two hits, 0.25 each
    }

    [Fact]
    public void TabletOpensAfterAPartFromTheHotbarIsPutBack()
    {
        var scene = GameScene.Build();
        J33_DragBuilder.Hands(scene);
        J33_DragBuilder.Prefab(scene, "Leg", 33);
        J16_FatigueCold.Tablet(scene);
        scene.Body.animator.Play("Locomotion");
        foreach (var w in scene.Player.GetComponents<CCDrivenController>()) w.enabled = false; // on the floor: the stand-in has no ground
        scene.Player.IsGrounded.Set(true);
        scene.Database.FindItemByName("Leg", out var leg);
        Assert.True(scene.HotbarContainer.TryAddItem(leg, 1));

        // The leg taken by its key and put back (cancel), then the tablet key: the tablet opens (before: refused).
        Hold("Hotbar1", 1);
        Assert.NotNull(scene.Player.SelectedDragableObject.Get());
        Hold("Cancel", 1);
        Hold("Tablet", 10);
        Assert.True(scene.Touchscreen.opened);
    }

    /// <summary>The extinguisher drawn by its key sprays while the attack button is held and wears 1 each half second; let go in
    /// a frame with no physics step after it (frames of 1/200 s, physics steps of 1/50 s), the spray, its sound and the wear stop.</summary>
    [Fact]
    public void ExtinguisherStopsWhenLetGoBetweenPhysicsSteps()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<PlayerInputHandler>();
        var tool = scene.Hands("Extinguisher", PlayerTools.Extinguisher).gameObject; // the extinguisher in the player's hands, with its spray and sound
        tool.SetActive(false);
        tool.AddComponent<AudioSource>();
        var spray = new GameObject("Spray");
        spray.transform.SetParent(tool.transform, false);
        var extinguisher = tool.AddComponent<Extinguisher>();
        extinguisher.ps = spray.AddComponent<ParticleSystem>();
        GameScene.Deserialized(tool);
        Draw(scene, true, scene.AddItem("Extinguisher", 32, 1, GameScene.Float("Durability", 100f)), PlayerTools.Extinguisher);

        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("Interact", true);
        for (int i = 0; i < 220; i++) EngineHost.Frame(0.005f); // 1.1 s
        Assert.True(extinguisher.ps.isPlaying);
        Assert.Equal(98f, scene.Player.EquippedItem.Get().GetPropertyValue("Durability").Float.Current);

        // Let go in the frame after a physics step: the next one comes three or four frames later.
        for (float step = Time.fixedTime; Time.fixedTime == step;) EngineHost.Frame(0.005f);
        input.SetButtonState("Interact", false);
        for (int i = 0; i < 400; i++) EngineHost.Frame(0.005f); // 2 s
        Assert.False(extinguisher.ps.isPlaying);
        Assert.False(tool.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(98f, scene.Player.EquippedItem.Get().GetPropertyValue("Durability").Float.Current);
    }

    /// <summary>The extinguisher's spray reaching an ember with two flames (the engine's OnParticleCollision on the spray):
    /// both flames stop and the ember is gone.</summary>
    [Fact]
    public void SprayPutsOutAnEmberWithTwoFlames()
    {
        var spray = new GameObject("Spray").AddComponent<Extinction>();
        var ember = new GameObject("Ember").AddComponent<Subfire>();
        for (int i = 0; i < 2; i++) ember.FireToDisable.Add(new GameObject("Flame" + i).AddComponent<ParticleSystem>());
        ember.FireToDisable.ForEach(flame => flame.Play()); // burning (they play on awake)
        var last = ember.FireToDisable[1];
        Frames(1);

        spray.SendMessage("OnParticleCollision", ember.gameObject);
        Assert.False(last.isPlaying);
        Assert.True(ember == null);
    }

    /// <summary>The game started (the loading screen's start button), the player on the ground with his input handler and his
    /// hands holding the tool for <paramref name="item"/>; the item put in the hotbar's first slot and drawn by its key.</summary>
    internal static void Draw(GameScene scene, ItemData item, PlayerTools kind, params FPTool.ToolPurpose[] purposes) => Draw(scene, false, item, kind, purposes);

    /// <summary>As above; <paramref name="loaded"/>: the game loaded the scene, the player's input handler and hands made with it.</summary>
    internal static void Draw(GameScene scene, bool loaded, ItemData item, PlayerTools kind, params FPTool.ToolPurpose[] purposes)
    {
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(200f, 1f, 200f);
        if (!loaded) scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        scene.DataManager.ClickStartButton();
        if (!loaded) scene.Hands(item.Name, kind, purposes);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in
        Assert.True(scene.HotbarContainer.TryAddItem(item, 1));
        Hold("Hotbar1", 1);
    }

    /// <summary>The player holds the button for <paramref name="frames"/> frames of a tenth of a second, then lets go.</summary>
    internal static void Hold(string button, int frames)
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState(button, true);
        for (int i = 0; i < frames; i++) EngineHost.Frame(0.1f);
        input.SetButtonState(button, false);
        Frames(1);
    }
}
