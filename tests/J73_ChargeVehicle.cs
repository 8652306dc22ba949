using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J73: a rover's BatteryController tied to its charging socket (SinglePowerDevice): driving drains the
/// built-in store, energy gained per 10 minutes (while the power manager calculates) fills it back, reported as
/// vehicle power, and reaching the maximum fires the recharge-completed event and stops the socket drawing.
/// Starts at the controller (the rover around it is not built).</summary>
public class J73_ChargeVehicle : EngineTest
{
    [Fact]
    public void EnergyGainedRefillsBatteryUpToMaximum()
    {
        new GameObject("gameEvents").AddComponent<GameEvents>();
        var go = new GameObject("roverSocket");
        var hub = go.AddComponent<PowerHubManager>();
        hub.pluggedDragCable.Add(null);
        var device = go.AddComponent<SinglePowerDevice>();
        device.inHub = hub;
        Set(device, "initialValuePerHourDay", 6f);

        var battery = new BatteryController();
        Set(battery, "maxBatteryWorkingTime", 100f);
        Set(battery, "currentBatteryLevel", 100f);
        battery.Init(device);
        Assert.True(battery.isCharged);
        Assert.Equal(0f, Get<float>(device, "valuePerHour"));

        var gained = new List<float>();
        var completed = new List<VehicleType>();
        MonoSingleton<GameEvents>.Instance.OnVehicleGetPower += (t, p) => gained.Add(p);
        MonoSingleton<GameEvents>.Instance.OnVehicleRechargeCompleted += t => completed.Add(t);

        battery.UnChargeBattery(40f);
        Assert.Equal(60f, battery.GetBatteryLevel());
        Assert.False(battery.isCharged);
        Assert.Equal(6f, Get<float>(device, "valuePerHour"));

        MainTimeControler.powerManager.calculating = true;
        try
        {
            device.setValueGained(15f);
            Assert.Equal(75f, battery.GetBatteryLevel());
            Assert.Equal(new[] { 15f }, gained);

            device.setValueGained(50f);
            Assert.Equal(100f, battery.GetBatteryLevel());
            Assert.True(battery.isCharged);
            Assert.Single(completed);
            Assert.Equal(0f, Get<float>(device, "valuePerHour"));
        }
        finally { MainTimeControler.powerManager.calculating = false; }
    }
}
