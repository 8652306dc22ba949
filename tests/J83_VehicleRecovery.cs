using Evlemex.OccupyMars.Rover;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Powertrain;
using PELLANOR.WheelController3D;
using UnityEngine;
using Xunit;

/// <summary>J83: a vehicle's VehicleReset records a grounded pose every 5 s once the vehicle has moved over 10 units
/// since the last, and the recovery (FindPositionVehicle, the reset key's call) puts the vehicle back on the newest
/// recorded pose; a vehicle at speed is refused. Start: CheckLocation as a vehicle's enabler calls it on entering,
/// the vehicle moved by hand (the physics step is not run).</summary>
public class J83_VehicleRecovery : EngineTest
{
    [Fact]
    public void RecoveryPutsTheVehicleOnTheNewestPose()
    {
        GameScene.Build();
        var go = new GameObject("Quad");
        go.AddComponent<Rigidbody>();
        go.AddComponent<NRigidbody>();
        var vc = go.AddComponent<VehicleController>();
        foreach (var _ in new[] { 0, 1, 2, 3 })
            vc.powertrain.wheels.Add(new WheelComponent { wheelController = go.AddComponent<WheelController>() });
        foreach (var wheel in vc.Wheels) wheel.wheelController.isGrounded = true;
        var reset = go.AddComponent<VehicleReset>();
        reset.vehicle = go.transform;
        reset.vehicleVC = vc;
        Frames(1);

        reset.CheckLocation();
        go.transform.position = new Vector3(20, 1, 0);
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        for (int i = 0; i < 6; i++) EngineHost.Frame(1f);   // a pose recorded at the 5 s tick
        go.transform.position = new Vector3(25, 1, 0);        // 5 from it: not recorded again
        for (int i = 0; i < 11; i++) EngineHost.Frame(1f);
        go.transform.position = new Vector3(60, 1, 0);        // 35 from it: recorded
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        for (int i = 0; i < 6; i++) EngineHost.Frame(1f);
        reset.StopCheckLocation();

        // Overturned somewhere else: at speed the recovery is refused, stopped it goes back to the newest pose.
        go.transform.position = new Vector3(80, 3, 10);
        go.transform.rotation = Quaternion.Euler(0, 0, 170);
        vc.Speed = 12f;
        Assert.Equal(-1, reset.FindPositionVehicle());
        Assert.Equal(new Vector3(80, 3, 10), go.transform.position);
        vc.Speed = 0f;
        Assert.Equal(9, reset.FindPositionVehicle());
        Assert.Equal(new Vector3(60, 1, 0), go.transform.position);
        Assert.Equal(180f, go.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(new Vector3(20, 1, 0), StandardCords.GetRelativePosition(reset.VehicleCords[8]));
        Assert.Equal(Vector3.zero, reset.VehicleCords[7].position);
        Assert.False(reset.CanResetVehicle);
    }
}
