using System.Collections.Generic;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.TechTree;
using MapMagic.Terrains;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>
/// J56 (landmarks): a landmark on a terrain tile, linked once the player has clicked start (the landmark controller's
/// part of DataManager.ClickStartButton). Its LandMarkTrigger (OnTriggerEnter, where the engine's physics calls it) ignores a collider
/// that isn't the player; the player entering marks it visited, unlocks its sign and gives exploration exp once.
/// Its loot (LandMarkInteractable.OnInteract) goes into the backpack once; the controller's save
/// (as SaveFileManager calls it) holds the unlocked sign and the landmark's visit and taken loot.
/// </summary>
public class J56_Landmarks : EngineTest
{
    [Fact]
    public void VisitUnlocksOnceGivesExpAndLootOnceAndIsSaved()
    {
        var scene = GameScene.Build();
        scene.AddItem("Battery", 7, 10);
        GameControllerSecond.Instance.LandMarkSpawnedObjectController.SetIDFOrNotAssigned(); // as the start button does

        var tile = new GameObject("Tile").AddComponent<TerrainTile>();
        var go = new GameObject("Landmark");
        go.SetActive(false);
        go.transform.SetParent(tile.transform, false);
        go.transform.position = new Vector3(120f, 0f, 340f);
        var landmark = go.AddComponent<LandMarkSpawnedObject>();
        var trigger = go.AddComponent<LandMarkTrigger>();
        var collider = go.AddComponent<SphereCollider>();
        var loot = go.AddComponent<LandMarkInteractable>();
        Set(landmark, "landMarkTrigger", trigger);
        Set(landmark, "sign", Signs.Cerberus);
        var table = new LandMarkSpawnedObject.LootTable();
        Set(table, "name", "Cache");
        var element = new LandMarkSpawnedObject.LootTable.Element();
        Set(element, "itemName", "Battery");
        Set(element, "itemCount", 2);
        table.Elements.Add(element);
        Set(landmark, "lootTableList", table);
        Set(trigger, "landMarkSpawnedObject", landmark);
        Set(trigger, "trigger", collider);
        Set(loot, "landMarkSpawnedObject", landmark);
        go.SetActive(true);
        Frames(1);

        var devPoints = GameControllerSecond.Instance.DevPointsManager;
        var player = scene.Player.GetComponent<CharacterController>();
        var rover = new GameObject("Rover").AddComponent<BoxCollider>();
        trigger.SendMessage("OnTriggerEnter", rover);
        Assert.False(trigger.Visited);
        Assert.Equal(0f, devPoints.GetCurrentExp(TechTreeEnums.Category.Botany));

        trigger.SendMessage("OnTriggerEnter", player);
        Assert.True(trigger.Visited);
        Assert.False(collider.enabled);
        float exp = devPoints.GetCurrentExp(TechTreeEnums.Category.Botany);
        Assert.True(exp > 0f);
        Assert.Equal(exp, devPoints.GetCurrentExp(TechTreeEnums.Category.Mechanics));
        Assert.Equal(0f, devPoints.GetCurrentExp(TechTreeEnums.Category.Chemistry));
        trigger.SendMessage("OnTriggerEnter", player); // the sign is unlocked once
        Assert.Equal(exp, devPoints.GetCurrentExp(TechTreeEnums.Category.Botany));

        loot.OnInteract(scene.Player);
        loot.OnInteract(scene.Player); // nothing left
        Assert.Equal(2, scene.Backpack.GetItemCount("Battery"));
        Assert.Equal(2, element.ItemCountTaken);

        GameControllerSecond.Instance.LandMarkSpawnedObjectController.Save();
        Assert.Equal(new List<int> { (int)Signs.Cerberus }, ES2.Load<ExplorationNotificationsSystemES2>("GameData?tag=ExploredChunksNotifications").unlockedNames);
        var saved = ES2.LoadList<LandMarkSpawnedObjectNotMonoES2>("TerrainObjectData?tag=LandMarkObjectList");
        Assert.Single(saved);
        Assert.True(saved[0].visited);
        Assert.Equal(new[] { 2 }, saved[0].lootItemTaken);
        Assert.Equal((int)Signs.Cerberus, saved[0].ladmarkType);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }
}
