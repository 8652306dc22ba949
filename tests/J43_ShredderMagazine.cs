using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using Xunit;

/// <summary>
/// J43: what the crusher takes in (ShredderBase.AddResources, called by its recycler for each rock or item crushed)
/// goes into the crusher's inventory as the resource's item, the mass cut to whole units and spread over stacks, and the resource change is
/// told to the game; a resource with no item in the database is dropped. The crusher is a small shredder with its
/// panel, as its building prefab holds them. In free play the game's statistics count the resources now held.
/// </summary>
public class J43_ShredderMagazine : EngineTest
{
    [Fact]
    public void CrushedMassLandsInTheCrusherInventory()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        scene.AddItem("Iron", 50, 40);
        scene.AddItem("Calcium", 51, 100);

        var building = new GameObject("SmallShredder");
        building.SetActive(false);
        var shredder = building.AddComponent<SmallShredder>();
        var panel = new GameObject("Panel");
        panel.transform.SetParent(building.transform, false);
        var shredderPanel = panel.AddComponent<SmallShredderPanel>();
        Set(shredderPanel, "playerInventory", scene.Container(panel, "PlayerInventory", 24));
        Set(shredderPanel, "crusherInventory", scene.Container(panel, "CrusherInventory", 6));
        Set(shredderPanel, "changePanel", panel.AddComponent<ChangePanel>());
        Set(shredderPanel, "smallShredder", shredder);
        Set(shredder, "smallShredderPanel", shredderPanel);
        var smokes = new GameObject("DeadSmokes");
        smokes.transform.SetParent(building.transform, false);
        Set(shredder, "deadSmokes", smokes.transform);
        GameScene.Deserialized(building);
        building.SetActive(true);
        Frames(2);

        var changes = new List<(RockResources, int)>();
        scene.GameEvents.OnResourceChange += (type, mass, removed) => changes.Add((type, mass));
        shredder.AddResources(RockResources.Iron, 64.7f); // more than a stack of 40
        shredder.AddResources(RockResources.Calcium, 12);
        shredder.AddResources(RockResources.Iron, 5);
        shredder.AddResources(RockResources.Uranium, 8); // no such item here: dropped

        var crusher = shredderPanel.CrusherInventory;
        Assert.Equal(69, crusher.GetItemCount("Iron"));
        Assert.Equal(12, crusher.GetItemCount("Calcium"));
        Assert.Equal(0, crusher.GetItemCount("Uranium"));
        Assert.Equal(new List<(RockResources, int)> { (RockResources.Iron, 64), (RockResources.Calcium, 12), (RockResources.Iron, 5) }, changes);
        var statistics = scene.Statistics.resourcesStatistics; // wired by the wrist device's start
        Assert.Equal(69uL, statistics.currentResourcesCount.GetRecordValue("Iron").value);
        Assert.Equal(12uL, statistics.currentResourcesCount.GetRecordValue("Calcium").value);
    }
}
