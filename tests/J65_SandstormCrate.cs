using System.Collections.Generic;
using System.Linq;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using Evlemex.QuestLog;
using MapMagic.Terrains;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J65: the sandstorm crate. A storm that comes up offers the event in the quest log (SpecialEventController);
/// accepting it (AcceptEvent) spawns the crate built, with its loot, a mission marker and a countdown; opening the crate
/// completes the event (CompleteEvent); a countdown that runs out fails it (FailEvent).</summary>
public class J65_SandstormCrate : EngineTest
{
    // The player plays with the HUD off: mission targets are kept without helmet markers.
    readonly bool m_Hud = Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD;
    public J65_SandstormCrate() => Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD = false;
    public override void Dispose() { Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD = m_Hud; base.Dispose(); }

    [Fact]
    public void AcceptedCrateOpenedCompletesTheEvent()
    {
        var scene = GameScene.Build();
        var events = scene.Weather.SpecialEventController;
        var log = Setup(scene);
        var storm = Storm(new Vector3(0, 0, 40));
        Assert.Same(storm.transform, events.ParentSpawn);
        Assert.True(events.WasAsked);
        Assert.False(events.IsAccepted);

        var crate = Accept(log);
        Assert.True(events.IsAccepted);
        Assert.NotNull(crate);
        Assert.Equal(PieceState.Builded, crate.buildingPiece.State);
        Assert.Equal(storm.transform.position, crate.transform.position); // no ground below: it stays where the storm is
        Assert.Equal("x3", crate.GetComponentInChildren<OneRewardData>().GetComponentsInChildren<TextMeshProUGUI>()[2].text); // the drop table's loot
        Assert.Contains(Targets(), t => t.GetTargetPoint() == crate.transform);
        float left = events.TimeLeftToEventEnd;
        Assert.True(left > 0f);
        Frames(30); // half a second counts down
        Assert.Equal(left - 0.5f, events.TimeLeftToEventEnd, 0.05f);
        Assert.True(scene.HelmetGUI.HelmetAllViews.SpecialEventTimer.gameObject.activeSelf);
        Assert.False(crate.pieceVitals.Entity.ChangeHealth.Try(new HealthEventData(-500f), EntityEventHandler.DamageType.Default, true)); // unbreakable meanwhile

        crate.Monitor2.DoOnInteract.Invoke(); // the crate opened (its monitor's event; the view's move to its screen is not run)
        Assert.False(events.IsAccepted);
        Assert.Null(events.WeatherSpecialEvent);
        Assert.DoesNotContain(Targets(), t => t.GetTargetPoint() == crate.transform);
        Assert.False(crate.pieceVitals.DisableChangingHP);

        // A later storm's offer fails unaccepted (its weather over at the clock's tick): the opened crate keeps container and loot.
        Storm(new Vector3(0, 0, 80));
        Assert.True(events.WasAsked);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(6 * 60 + 10);
        Assert.True(events.EventEnded);
        Assert.NotNull(crate.GetComponent<ContainerData>());
        Assert.Equal("x3", crate.GetComponentInChildren<OneRewardData>().GetComponentsInChildren<TextMeshProUGUI>()[2].text);

        // Collect all (the panel's button) with room for 2 of the 3 bolts in the backpack and 2 on the hotbar: exactly
        // the loot lands (the backpack's share, the rest on the hotbar) and the panel shows collected.
        scene.AddItem("Rock", 22);
        scene.Backpack.TryAddItem("Bolt", 8);
        scene.Backpack.TryAddItem("Wire", 8);
        scene.Backpack.TryAddItem("Rock", 22);
        scene.HotbarContainer.TryAddItem("Bolt", 8);
        scene.HotbarContainer.TryAddItem("Rock", 5);
        var rewards = crate.GetComponentInChildren<RewardsSetupUI>();
        rewards.CollectAllItems();
        Assert.Equal(10, scene.Backpack.GetItemCount("Bolt"));
        Assert.Equal(9, scene.HotbarContainer.GetItemCount("Bolt"));
        Assert.Equal(10, scene.Backpack.GetItemCount("Wire"));
        Assert.True(rewards.AreAllRewardsCollected());
        Assert.False(Get<GameObject>(rewards, "collectAllButton").activeSelf);
    }

    [Fact]
    public void CountdownRunningOutFailsTheEvent()
    {
        var scene = GameScene.Build();
        var events = scene.Weather.SpecialEventController;
        var log = Setup(scene);
        Storm(new Vector3(0, 0, 20));
        var crate = Accept(log);
        for (int i = 0; i < 600 && !events.EventEnded; i++) Frames(1);
        Assert.True(events.EventEnded);
        Assert.False(events.IsAccepted);
        Assert.DoesNotContain(Targets(), t => t.GetTargetPoint() == crate.transform);
        Frames(6 * 60 + 10); // the storm carries the crate away
        Assert.True(crate == null);
    }

    [Fact]
    public void RowAboveOneStackKeepsItsExcessUntilThereIsRoom()
    {
        // 7 air filters (a stack of 4) in the crate; the backpack has room for 1 of them (3 held), the hotbar none.
        var scene = GameScene.Build();
        var log = Setup(scene, new SavableItem(scene.AddItem("Air Filter", 22, 4), 7));
        Storm(new Vector3(0, 0, 40));
        var crate = Accept(log);
        crate.Monitor2.DoOnInteract.Invoke();
        scene.AddItem("Rock", 23);
        scene.Backpack.TryAddItem("Air Filter", 3);
        scene.Backpack.TryAddItem("Rock", 23);
        scene.HotbarContainer.TryAddItem("Rock", 6);
        var rewards = crate.GetComponentInChildren<RewardsSetupUI>();
        var quantity = crate.GetComponentInChildren<OneRewardData>().GetComponentsInChildren<TextMeshProUGUI>()[2];
        rewards.CollectAllItems();
        Assert.Equal(4, scene.Backpack.GetItemCount("Air Filter"));
        Assert.Equal("x6", quantity.text);
        Assert.False(rewards.AreAllRewardsCollected());

        // Two slots made free: the rest lands, all 7 in the backpack with the 3 held.
        scene.Backpack.RemoveItems("Rock", 2);
        rewards.CollectAllItems();
        Assert.Equal(10, scene.Backpack.GetItemCount("Air Filter"));
        Assert.True(rewards.AreAllRewardsCollected());
    }

    static List<Target> Targets() => (List<Target>)typeof(TargetManager).GetField("TargetList", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    /// <summary>The drop table's loot: the given rows, else 3 bolts and 2 wires.</summary>
    static QuestLog Setup(GameScene scene, params SavableItem[] rows)
    {
        var loot = ScriptableObject.CreateInstance<DropEventLoot>();
        if (rows.Length == 0)
            rows = new[] { new SavableItem(scene.AddItem("Bolt", 20, 10), 3), new SavableItem(scene.AddItem("Wire", 21, 10), 2) };
        loot.itemsData = rows.Select(r => r.ItemData).ToList();
        loot.items = rows.ToList();
        var lootData = ScriptableObject.CreateInstance<Outposts.MMOutpostLootData>();
        lootData.eventSimpleDropItems = new List<DropEventLoot> { loot };
        GameObject.Find("MapMagic").AddComponent<Outposts.MMItemDropTable>().lootData = lootData;

        // The crate prefab: a building piece with health, a monitor to open it, and the loot panel.
        var crate = BuildingPieces.Plain("SandstormBox").gameObject;
        Object.DestroyImmediate(crate.GetComponent<GenericVitals>());
        var vitals = crate.AddComponent<PieceVitals>();
        var monitor = crate.AddComponent<Monitor2>();
        var rewards = BuildingPieces.Child(crate, "Rewards").AddComponent<RewardsSetupUI>();
        var row = BuildingPieces.Child(rewards.gameObject, "Row").AddComponent<OneRewardData>();
        foreach (var f in new[] { "itemName", "itemDescription", "itemQuantity" })
            Set(row, f, BuildingPieces.Child(row.gameObject, f).AddComponent<TextMeshProUGUI>());
        Set(row, "itemIcon", BuildingPieces.Child(row.gameObject, "Icon").AddComponent<Image>());
        Set(rewards, "exampleRewardItem", row);
        row.gameObject.SetActive(false);
        Set(rewards, "rewardsParent", rewards.gameObject.AddComponent<RectTransform>());
        Set(rewards, "collectAllButton", BuildingPieces.Child(rewards.gameObject, "CollectAll"));
        Set(rewards, "allItemsCollectedText", BuildingPieces.Child(rewards.gameObject, "Collected").AddComponent<TextMeshProUGUI>());
        Set(crate.AddComponent<EventLootRandomizer>(), "rewardsSetup", rewards);
        var view = crate.AddComponent<SandstormInventoryBoxView>();
        Set(view, "<Monitor2>k__BackingField", monitor);
        Set(view, "<buildingPiece>k__BackingField", crate.GetComponent<BuildingPiece>());
        Set(view, "<pieceVitals>k__BackingField", vitals);
        Set(view, "containerData", crate.AddComponent<ContainerData>());
        GameScene.Deserialized(crate);
        Set(scene.Weather.SpecialEventController.SandstormSpecialEventSettings, "<Box>k__BackingField", view);

        // The quest log's group of other missions, with its entry templates.
        var group = BuildingPieces.Child(scene.QuestLog.gameObject, "OtherMissions");
        var buttons = group.AddComponent<QuestGroupButton>();
        buttons.singleCompleteMisionTemplate = BuildingPieces.Child(group, "MissionTemplate");
        buttons.specialEventAcceptMissionTemplate = BuildingPieces.Child(group, "AcceptTemplate").AddComponent<SpecialEventAcceptMissionView>();
        Set(buttons.specialEventAcceptMissionTemplate, "description", BuildingPieces.Child(buttons.specialEventAcceptMissionTemplate.gameObject, "Text").AddComponent<TextMeshProUGUI>());
        buttons.specialEventMissionTemplate = BuildingPieces.Child(group, "MissionViewTemplate").AddComponent<SpecialEventMissionView>();
        Set(buttons.specialEventMissionTemplate, "time", BuildingPieces.Child(buttons.specialEventMissionTemplate.gameObject, "Time").AddComponent<TextMeshProUGUI>());
        Set(buttons, "questGroupParent", group.transform);
        var log = scene.QuestLog;
        Set(log, "otherQuestGroup", buttons);
        scene.GameControllerSecond.SandstormObjectController.SetIDFOrNotAssigned(); // the start button was clicked
        return log;
    }

    /// <summary>A sandstorm that comes up on a terrain tile.</summary>
    static SandstormObject Storm(Vector3 at)
    {
        var tile = new GameObject("Tile").AddComponent<TerrainTile>();
        var storm = BuildingPieces.Child(tile.gameObject, "Sandstorm").AddComponent<SandstormObject>();
        storm.transform.position = at;
        EngineHost.Frame();
        return storm;
    }

    /// <summary>The player accepts the offer in the quest log.</summary>
    static SandstormInventoryBoxView Accept(QuestLog log)
    {
        log.InitializeSpecialEventButtons();
        log.GetComponentInChildren<SpecialEventAcceptMissionView>().AcceptMission();
        return Object.FindObjectOfType<SandstormInventoryBoxView>();
    }
}
