using System.Linq;
using System.Reflection;
using Evlemex.OccupyMars.Controllers;
using Evlemex.OccupyMars.Controllers.Devices;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.Controllers.Handlers;
using PELLANOR.VehiclePhysics2;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J98: the remote controller connects to the rover (UsableRover.Connect): the rover is started from the
/// controller, the screen shows its front camera, the player stays on foot; out of the free-use range the use ends;
/// from inside a building the rover can't be used.
/// Start: the player's interact on the remote controller in hand (RemoteController.Update), in the gameplay scene.</summary>
public class J98_RemoteRover : EngineTest
{
    /// <summary>Every serialized scene part (object or component) a component's fields name, made as a child.</summary>
    internal static void AllParts(Component c)
    {
        var names = new System.Collections.Generic.List<string>();
        for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !(f.GetValue(c) is UnityEngine.Object o && o)
                    && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                        && f.FieldType.Namespace is "UnityEngine" or "UnityEngine.UI" or "TMPro"))
                    names.Add(f.Name);
                else if (f.FieldType == typeof(Material) && f.GetValue(c) == null) f.SetValue(c, new Material((Shader)null));
        GameScene.Parts(c, names.ToArray());
    }

    /// <summary>The rover's body as the scene holds it (drive, battery, panel with its cameras, board, door, trailer,
    /// remote-control device) under the crane GameScene holds, woken; and the crosshair's prompts.</summary>
    internal static RoverEnabler Rover(GameScene scene)
    {
        var crane = CrainManipulation.Instance;
        var gui = new GameObject("GUIController");
        gui.AddComponent<UltimateSurvival.GUISystem.GUIController>();
        var crosshair = new GameObject("Crosshair").AddComponent<CrosshairManager>();   // its "use" prompt
        crosshair.transform.SetParent(gui.transform);
        crosshair.listOfMessages.Add(new UltimateSurvival.GUISystem.MessageForPlayer());
        Set(crosshair.listOfMessages[0], "m_Text", gui.AddComponent<Text>());
        var go = new GameObject("RoverBody");
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        var vehicle = go.AddComponent<VehicleController>();
        go.AddComponent<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModuleWrapper>();
        go.AddComponent<PELLANOR.VehiclePhysics2.Modules.Trailer.TrailerHitchModuleWrapper>();
        var enabler = go.AddComponent<RoverEnabler>();
        enabler.vehicleController = vehicle;
        AllParts(enabler);
        var panelGo = new GameObject("RoverPanel");
        panelGo.transform.SetParent(go.transform);
        var panel = panelGo.AddComponent<RoverPanelController>();
        AllParts(panel);
        GameScene.Parts(panel, "inLightEnabler", "sonarRadarDoOnInteract");
        panel.frontCamera.targetTexture = new RenderTexture(8, 8, 0);   // the feed the remote's screen shows
        panel.frontCamera.gameObject.SetActive(false);
        new GameObject("Body").AddComponent<BoxCollider>().transform.SetParent(go.transform);   // the collider that lets the rover be used
        panel.vController = vehicle;
        panel.roverEnabler = enabler;
        panel.roverData = go.AddComponent<RoverData>();
        panel.roverData.CM = crane;
        panel.roverData.OxygenDevice = go.AddComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>();
        var bits = new GameObject("ChangeBit");
        bits.transform.SetParent(panelGo.transform);
        AllParts(bits.AddComponent<RoverChangeBitController>());
        enabler.powerDevice = go.AddComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>();
        crane.RPC = panel;
        crane._roverEnabler = enabler;
        enabler.Crain = crane;
        var usableGo = new GameObject("RoverController");
        usableGo.transform.SetParent(go.transform);
        var usable = usableGo.AddComponent<UsableRover>();
        Set(usableGo.AddComponent<Evlemex.OccupyMars.Controllers.Handlers.Validators.DistanceValidator>(), "maxDistance", 100f);   // free use within 25
        GameScene.Deserialized(go);
        Set(enabler.batteryController, "panelController", panel);
        GameScene.Parts(enabler, "boardController", "roverDoor", "RFallDamage", "trailer", "vehicleReset", "carryRigidbodies");
        enabler.VehicleReset.vehicle = go.transform;
        enabler.VehicleReset.vehicleVC = vehicle;
        enabler.RFallDamage.vc = vehicle;   // its fall watch while driven
        Set(enabler.RFallDamage, "raycastOrigin", go.transform);
        enabler.trailer.gameObject.AddComponent<Rigidbody>();
        var carry = Get<CarryRigidbodies>(enabler, "carryRigidbodies");
        Set(carry, "trigger", carry.gameObject.AddComponent<BoxCollider>());   // its own, not the one that lets the rover be used
        Set(enabler.boardController, "boardProp", new GameObject("Board"));
        Set(enabler, "usableRover", usable);
        Set(enabler, "roverPanelController", panel);
        enabler.tyl.AddComponent<Rigidbody>();
        enabler.tyl.AddComponent<Trailer>();
        go.transform.SetParent(new GameObject("Rover").transform);
        go.SetActive(true);
        Frames(2);
        return enabler;
    }

    /// <summary>The remote controller in the player's hands, taken out, the player standing on the ground.</summary>
    internal static RemoteController Remote(GameScene scene)
    {
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();   // what the remote's devices look for under the player
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(200f, 1f, 200f);
        var hands = new GameObject("FPManager");   // the player's held tools
        hands.SetActive(false);
        hands.transform.SetParent(scene.Player.transform);
        hands.AddComponent<FPManager>();
        var remote = new GameObject("RemoteController");
        remote.SetActive(false);
        remote.transform.SetParent(hands.transform);
        var user = remote.AddComponent<RemoteController>();
        Set(user, "RCAnimator", remote.AddComponent<Animator>());
        Set(user, "deviceHandler", remote.GetComponent<Evlemex.OccupyMars.Controllers.Handlers.VehiclesControllerHandler>());
        Set(user, "KeepTransform", hands.transform);   // held in the player's hand
        AllParts(user);
        AllParts(remote.GetComponent<VehiclesControllerHandler>());   // its screen's render object
        GameScene.Deserialized(hands);
        hands.SetActive(true);
        remote.SetActive(true);
        Frames(1);
        return user;
    }

    [Fact]
    public void ConnectsToTheRoverAndEndsOutOfRange()
    {
        var scene = GameScene.Build();
        var player = scene.Player.gameObject;
        scene.Player.gameObject.AddComponent<PlayerInputHandler>();   // the player's input handler (Build leaves it out)
        int logged = Log.Count;
        var user = Remote(scene);
        var enabler = Rover(scene);
        var crane = enabler.Crain;
        var panel = enabler.RoverPanelController;
        var usable = enabler.UsableRover;
        var go = enabler.gameObject;
        var vehicles = player.GetComponent<ChangeWhenUsingVehicles>();
        usable.gameObject.AddComponent<ControllerDevice>();   // what the remote lists
        go.transform.position = player.transform.position + new Vector3(5, 0, 0);
        EngineHost.Frame(2.5f);   // the remote's handler finds it (its check every 2.2 s)
        var buttons = Rewired.ReInput.players.GetPlayer(0);
        void Interact() { buttons.SetButtonState("Interact", true); Frames(1); buttons.SetButtonState("Interact", false); Frames(1); }
        // From inside a building the rover can't be used.
        scene.GameControllerSecond.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Inside;
        Interact();
        Assert.False(usable.InUse);
        scene.GameControllerSecond.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside;

        Interact();
        Assert.True(usable.InUse);
        Assert.Same(usable, crane.remoteController);
        Assert.Same(panel.frontCamera.targetTexture, user.OutputStream.texture);   // the screen shows the rover's front camera
        Assert.True(panel.frontCamera.gameObject.activeSelf);
        Assert.True(enabler.isInside && crane.Enable);                      // the rover started, driven from the controller
        Assert.Same(enabler, vehicles.CurrentVehicleEnabler);
        Assert.Equal(UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside, scene.GameControllerSecond.PlayerState1);   // the player stays on foot

        // The rover driven off: within the free-use range the use goes on; beyond it (no relay learned) the remote's check ends it.
        go.transform.position = player.transform.position + new Vector3(20, 0, 0);
        EngineHost.Frame(2.5f);
        Assert.True(usable.InUse);
        go.transform.position = player.transform.position + new Vector3(40, 0, 0);
        EngineHost.Frame(2.5f);
        Assert.False(usable.InUse);
        Assert.Null(crane.remoteController);
        Assert.True(user.GetComponent<VehiclesControllerHandler>().InteractionAllowed);
        // Back in range, the remote connects it again.
        go.transform.position = player.transform.position + new Vector3(5, 0, 0);
        EngineHost.Frame(2.5f);
        Interact();
        Assert.True(usable.InUse);
        Assert.DoesNotContain(Log.Skip(logged), l => l.Contains("Exception"));
    }

    [Fact]
    public void ARoverGoneOutOfRangeBeforeTheListsCheckIsRefusedAndTheRemoteStaysUsable()
    {
        var scene = GameScene.Build();
        var player = scene.Player.gameObject;
        scene.Player.gameObject.AddComponent<PlayerInputHandler>();
        int logged = Log.Count;
        var user = Remote(scene);
        var enabler = Rover(scene);
        var usable = enabler.UsableRover;
        usable.gameObject.AddComponent<ControllerDevice>();
        enabler.transform.position = player.transform.position + new Vector3(5, 0, 0);
        EngineHost.Frame(2.5f);   // listed by the remote
        var buttons = Rewired.ReInput.players.GetPlayer(0);
        void Interact() { buttons.SetButtonState("Interact", true); Frames(1); buttons.SetButtonState("Interact", false); Frames(1); }

        // Beyond the free-use range when the interact comes, before the list's next check: the use ends at once.
        enabler.transform.position = player.transform.position + new Vector3(40, 0, 0);
        Interact();
        Assert.False(usable.InUse);
        // Back in range, the remote connects it again.
        enabler.transform.position = player.transform.position + new Vector3(5, 0, 0);
        EngineHost.Frame(2.5f);
        Interact();
        Assert.True(usable.InUse);
        Assert.DoesNotContain(Log.Skip(logged), l => l.Contains("Exception"));
    }
}
