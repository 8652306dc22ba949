using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J73: the quad's charging port (its SinglePowerDevice, which its BatteryController listens to) cabled to a generator,
/// charged on the game clock's 10-minute tick (MainTimeControler → PowerManager.HourUppdate → the port's gain →
/// BatteryController.OnEnergyGained): a drained battery draws its port's rate, 10 minutes' worth each tick, reported as
/// vehicle power under its vehicle type (as is a solar quad's own charge); reaching the maximum fires the recharge-completed event once and stops the port drawing.
/// A rover destroyed (its vitals' death) leaves its wreck with the repairer to weld; saved and loaded, and saved and
/// loaded again, the wreck is still there to repair.</summary>
public class J73_ChargeVehicle : EngineTest
{
    [Fact]
    public void TicksRefillTheBatteryThroughItsPortUpToMaximum()
    {
        var scene = GameScene.Build(3);
        var quad = J71_LightVehicle.Quad();
        var enabler = quad.GetComponent<QuadEnabler>();
        var port = enabler.powerDevice;
        port.isConsume = true;   // it draws from what it is cabled to
        Set(port, "initialValuePerHourDay", 60f);   // what the port draws while charging: 10 a tick
        Set(port, "initialValuePerHourNight", 60f);
        quad.SetActive(true);
        Frames(3);
        var battery = enabler.batteryController;
        Set(battery, "vehicleType", VehicleType.Quad);   // as the quad prefab's battery holds it
        Assert.True(battery.isCharged);
        GameScene.Cable(GameScene.Generator(120f), port);   // more than the port takes
        Frames(2);

        var gained = new List<float>();
        var chargedTypes = new List<VehicleType>();
        var completed = new List<VehicleType>();
        scene.GameEvents.OnVehicleGetPower += (t, p) => { gained.Add(p); chargedTypes.Add(t); };
        scene.GameEvents.OnVehicleRechargeCompleted += t => completed.Add(t);
        battery.UnChargeBattery(25f);   // driven
        Assert.Equal(60f, port.valuePerHour);

        var ticks = new List<float>();
        var levels = new List<float>();
        for (int minute = 10; minute <= 40; minute += 10)
        {
            MainTimeControler.MinuteUpdate(minute, 8);
            Frames(10);
            ticks.Add(port.getValueGained());
            levels.Add(battery.GetBatteryLevel());
        }
        Assert.Equal(new[] { 10f, 10f, 10f, 0f }, ticks);       // 10 minutes of its 60 an hour, until it is full
        Assert.Equal(new[] { 85f, 95f, 100f, 100f }, levels);
        Assert.Equal(new[] { 10f, 10f, 5f }, gained);           // what the battery took
        Assert.True(battery.isCharged);
        Assert.Single(completed);
        Assert.Equal(completed[0], Assert.Single(chargedTypes.Distinct()));   // the charge is the quad's, as its completion is, not the rover's
        Assert.Equal(0f, port.valuePerHour);

        // A quad with solar panels charges itself on the same tick, reported as its own charge too.
        var solar = J71_LightVehicle.Quad();
        var panels = solar.GetComponent<QuadEnabler>().batteryController;
        Set(panels, "vehicleType", VehicleType.Quad);
        Set(panels, "isChargingWithSolar", true);
        Set(panels, "valuePerHour", 60f);
        solar.SetActive(true);
        Frames(3);
        panels.UnChargeBattery(25f);
        chargedTypes.Clear();
        scene.Clock.updateFromForce(12, 50);   // by day
        MainTimeControler.MinuteUpdate(50, 12);
        Frames(10);
        Assert.Equal(85f, panels.GetBatteryLevel());
        Assert.Equal(VehicleType.Quad, Assert.Single(chargedTypes.Distinct()));
    }

    /// <summary>The rover (J98's) as its prefab holds it to be wrecked: its death (its vitals at 0) leaves its wreck with
    /// the repairer, and its data saves it.</summary>
    static void Wreckable(GameScene g)
    {
        var rover = J98_RemoteRover.Rover(g);
        var data = rover.Crain.RPC.roverData;
        rover.Crain.vehicleCont = rover.vehicleController;
        rover.Crain.trailer = rover.trailer;
        rover.trailer.gameObject.AddComponent<Trailer>();
        data.RDC = data.gameObject.AddComponent<RoverDirtController>();
        Set(data, "roverReset", rover.VehicleReset);
        Set(data, "oxygenUpgrade", data.gameObject.AddComponent<DragBuilderStatic>());
        Set(data, "powerUpgrade", data.gameObject.AddComponent<DragBuilderStatic>());
        Set(data, "carryRigidbodies", Get<CarryRigidbodies>(rover, "carryRigidbodies"));
        var wreck = new GameObject("Wreck");
        wreck.SetActive(false);
        wreck.AddComponent<RoverRepairer>().rovEnabler = rover;
        foreach (var body in new[] { rover.gameObject, rover.trailer.gameObject })
        {
            body.AddComponent<EntityEventHandler>();
            body.AddComponent<UnitVitals>().trashObjects = body == rover.gameObject ? new[] { wreck } : new GameObject[0];
        }
        rover.gameObject.AddComponent<EntityDeathHandler>().DoOnDeath.AddListener(rover.basicDeathMethod);
    }

    [Fact]
    public void AWreckLoadedIsSavedAsAWreckAgain()
    {
        var scene = GameScene.NewFreePlay(false, Wreckable);
        scene.DataManager.ClickStartButton();
        var rover = Object.FindObjectOfType<RoverEnabler>();
        rover.GetComponent<EntityEventHandler>().ChangeHealth.Try(new HealthEventData(-100000f), EntityEventHandler.DamageType.Default, true);
        Assert.False(rover.vehicleController.gameObject.activeSelf);

        scene.SaveAndLoad().SaveAndLoad();
        var wreck = Object.FindObjectOfType<RoverEnabler>(true);
        Assert.False(wreck.vehicleController.gameObject.activeSelf);   // not whole again
        Assert.Single(wreck.trashAfterDestroy, t => t.GetComponent<RoverRepairer>());
        Assert.True(wreck.isDestroyed);
    }
}
