using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.WaterSpotSytem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J79: a well finished near a water spot (Well.BuildFinish, raised by its build steps) is joined to the spot
/// with an efficiency from its distance; each 10-minute tick of the spots (WaterSpotController.AfterMinutes10Update, as
/// the clock runs it) stores water, and methane and oxygen for its tanks, at that efficiency; a well short of power
/// gives nothing; its panel's fill button (WellPanel.createWaterBottle) with no bottle refuses, with a part-empty bottle
/// in the hotbar fills a full one from the stored water, which a click on it (DeviceCreatedItem.OnInteractEnd) puts into the
/// inventory. Start: the build steps finishing (CheckIfFinished, nothing left
/// to add) on a terrain tile holding a spot linked as the loading screen's start button links spots; tanks built on its
/// sockets.</summary>
public class J79_Well : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static WaterSectionManager Section(GameObject parent, string name, SubstanceType substance)
    {
        var go = Child(parent, name);
        var device = go.AddComponent<SingleWaterDevice>();
        var section = go.AddComponent<WaterSectionManager>();
        section.substance = substance;
        section.maxStoreValue = 1000;
        section.deviceInSection.Add(device);
        return section;
    }

    static BuildingPiece Tank(string name, out SinglePowerDevice power)
    {
        var go = new GameObject(name);
        var piece = go.AddComponent<BuildingPiece>();
        Set(piece, "m_PieceName", name);
        power = go.AddComponent<SinglePowerDevice>();
        go.AddComponent<SingleWaterDevice>();
        return piece;
    }

    /// <summary>The power grid's share handed to a device for the next 10 minutes (all it needs, or nothing).</summary>
    internal static void Supply(SinglePowerDevice device, bool powered)
    {
        MainTimeControler.powerManager.calculating = true;
        try { device.setValueGained(powered ? device.GetValuePerHourNow() / 6 : 0f); }
        finally { MainTimeControler.powerManager.calculating = false; }
    }

    /// <summary>The well finished 6 from a spot of 1000 on the scene's terrain tile (efficiency 0.5), with its panel, and
    /// methane and oxygen tanks built on its sockets; the tanks' power devices.</summary>
    internal static Well Build(GameScene scene, out WellPanel panel, out SinglePowerDevice methanePower, out SinglePowerDevice oxygenPower)
    {
        var tile = Object.FindObjectOfType<MapMagic.Terrains.TerrainTile>();
        Assert.NotNull(tile);
        var spotGo = Child(tile.gameObject, "WaterSpot");
        spotGo.SetActive(false);
        spotGo.transform.position = new Vector3(10, 0, 10);
        var spot = spotGo.AddComponent<WaterSpot>();
        Set(spot, "spotMaxRange", 10f);
        Set(spot, "spotVolume", 1000f);
        var find = spotGo.AddComponent<SphereCollider>();
        find.radius = 2f;
        Set(spot, "findCollider", find);
        spotGo.SetActive(true);
        Frames(1);
        scene.GameControllerSecond.WaterSpotController.SetIDFOrNotAssigned();   // as the loading screen's start button does

        var go = new GameObject("Well");
        go.SetActive(false);
        go.transform.position = new Vector3(16, 0, 10);   // 6 from the spot: (10 - 6) / (10 - 2) = 0.5
        var piece = go.AddComponent<BuildingPiece>();
        var steps = go.AddComponent<BuildStepByStep>();
        steps.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        steps.TargetObject = Child(go, "Model");
        var well = go.AddComponent<Well>();
        Set(well, "buildStepByStep", steps);
        Set(well, "piece", piece);
        foreach (var socket in new[] { "leftUpgradeSocket", "rightUpgradeSocket", "leftTankSocket", "centerTankSocket", "rightTankSocket" })
            Set(well, socket, Child(go, socket).AddComponent<Socket>());
        var power = Child(go, "Power");
        well.dustParticleAfterBuild = Child(go, "Dust");
        well._singlePowerDevice = power.AddComponent<SinglePowerDevice>();
        well._singleSectionManager = power.AddComponent<SingleSectionManager>();
        well._singleSectionManager.deviceInSection.Add(well._singlePowerDevice);
        well._waterSectionManager = Section(go, "Water", SubstanceType.Water);
        well._MethaneSectionManager = Section(go, "Methane", SubstanceType.Methane);
        well._OxygenSectionManager = Section(go, "Oxygen", SubstanceType.Oxygen);
        well.waterCreatedItem = Holder(go, "WaterBottle");
        well.oxygenCreatedItem = Holder(go, "OxygenBottle");
        panel = Child(go, "Panel").AddComponent<WellPanel>();   // its panel: the fill button, bar and figures
        Set(panel, "well", well);
        panel.progress = Child(panel.gameObject, "Progress").AddComponent<UnityEngine.UI.Image>();
        foreach (var text in new[] { "infoOnBarText", "storedWaterText", "storedOxygenText", "storedMethaneText", "producingWaterText", "producingOxygenText", "producingMethaneText",
            "suppiledPowerText", "neededPowerText", "currentWaterInSpotText", "maxWaterInSpotText", "flowInWaterSpotText", "currentWaterEfficiencyText", "currentOxygenEfficiencyText", "currentMethanEfficiencyText" })
            Set(panel, text, Child(panel.gameObject, text).AddComponent<TMPro.TextMeshProUGUI>());
        well.leftTankSocket.DoAfterBuilding.AddListener(well.DoAfterBuilding);
        well.rightTankSocket.DoAfterBuilding.AddListener(well.DoAfterBuilding);
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(1);
        steps.CheckIfFinished(false);
        well.leftTankSocket.InvokeBuildingEvent(Tank("MethaneTankWell", out methanePower));
        well.rightTankSocket.InvokeBuildingEvent(Tank("OxygenTankWell", out oxygenPower));
        return well;
    }

    [Fact]
    public void TicksStoreWaterMethaneAndOxygenByEfficiency()
    {
        var scene = GameScene.Build();
        var well = Build(scene, out var panel, out var methanePower, out var oxygenPower);
        Assert.True(well.BuildedOnSpot);
        Assert.Equal(0.5f, well.efficiency, 3);
        Assert.True(well.hasMethaneTank && well.hasOxygenThank);

        // Powered well and methane tank, unpowered oxygen tank: water and methane at half rate, no oxygen.
        var spots = scene.GameControllerSecond.WaterSpotController;
        Supply(well._singlePowerDevice, true);
        Supply(methanePower, true);
        Supply(oxygenPower, false);
        spots.AfterMinutes10Update();
        Assert.Equal(0.5f, well.lastProduction, 3);
        Assert.Equal(0.5f, well._waterSectionManager.getActualStore(), 3);
        Assert.Equal(0.5f / 6, well._MethaneSectionManager.getActualStore(), 3);
        Assert.Equal(0f, well._OxygenSectionManager.getActualStore());
        Assert.Equal(1000f - 0.5f, well.SpotNotMono.CurrentWaterVolume, 2);

        // The oxygen tank powered: twice the methane rate.
        Supply(oxygenPower, true);
        spots.AfterMinutes10Update();
        Assert.Equal(2 * 0.5f / 6, well._OxygenSectionManager.getActualStore(), 3);

        // Without power the well gives nothing.
        Supply(well._singlePowerDevice, false);
        spots.AfterMinutes10Update();
        Assert.Equal(0f, well.lastProduction);
        Assert.Equal(1f, well._waterSectionManager.getActualStore(), 3);

        // The panel's fill button, powered again: with no bottle refused; a bottle at 75 of 100 in the hotbar is taken
        // and a full one made in the well's holder from the stored water, which the player can take after the filling.
        Supply(well._singlePowerDevice, true);
        panel.createWaterBottle();
        Frames(1);
        Assert.Equal(Language.Get(KeyTranslation.NoBottleToFill).ToUpper(), Get<TMPro.TextMeshProUGUI>(panel, "infoOnBarText").text);
        Assert.False(well.waterCreatedItem.gameObject.activeSelf);
        var bottle = new SavableItem(scene.AddItem("Water Bottle", 90, 1, GameScene.Float("Durability", 100f)));
        bottle.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 75f });
        scene.HotbarContainer.TryAddItem(bottle);
        panel.createWaterBottle();
        Assert.Null(scene.HotbarContainer.GetItem("Water Bottle"));
        float left = well._waterSectionManager.getActualStore();
        Assert.True(left > 0f && left < 1f);
        Assert.Equal(100f, well.waterCreatedItem.ItemToAdd.GetPropertyValue("Durability").Float.Current);
        Frames(110);
        Assert.True(well.waterCreatedItem.GetComponent<Collider>().enabled);

        // The player, in front of the full bottle (its object in the world a pickup), clicks it: it is in his inventory, none left lying.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        bottle.ItemData.WorldObject = Child(prefabs, "WaterBottle");
        bottle.ItemData.WorldObject.AddComponent<BoxCollider>();
        bottle.ItemData.WorldObject.AddComponent<ItemPickup>().m_DefaultItem = "Water Bottle";
        J49_HarvestAndProcess.Hands(scene);
        scene.Player.transform.position = new Vector3(16, 0, 9);
        J49_HarvestAndProcess.Click();
        var taken = scene.HotbarContainer.GetItem("Water Bottle") ?? scene.Backpack.GetItem("Water Bottle");
        Assert.NotNull(taken);
        Assert.Equal(100f, taken.GetPropertyValue("Durability").Float.Current);
        Assert.Null(Object.FindObjectOfType<ItemPickup>()); // nothing left lying
    }

    static DeviceCreatedItem Holder(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<DeviceCreatedItem>();
    }
}
