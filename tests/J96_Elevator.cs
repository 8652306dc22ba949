using System.Reflection;
using Evlemex.OccupyMars.CircuitBoardController;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J96: elevator. Start: TestElevatorButton.OnInteract (the player pressing the car's up or down button)
/// on a three-floor lift the player has stepped into (the engine's trigger call, OnTriggerEnter, with the player's
/// controller standing on the car: the grounded state the controller reports); the floor is saved with the game, and
/// the new scene's lift is back at it when the save is loaded.</summary>
public class J96_Elevator : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static GameObject Part(GameObject parent, string name, Vector3 local = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        return go;
    }

    static (ElevatorEnabler lift, TestElevatorButton up, TestElevatorButton down, Transform car) Lift(Vector3 at, bool boardInstalled, int minusFloors = 0, bool barriers = false)
    {
        var go = new GameObject("Elevator");
        go.SetActive(false);
        go.transform.position = at;
        var car = Part(go, "Car");
        var ui = go.AddComponent<ElevatorEnablerUI>();
        foreach (var f in new[] { "elevatorUI_Parent", "buttonUp", "buttonDown", "buttonUp_blank", "buttonDown_blank" }) Set(ui, f, Part(go, f));
        Set(ui, "floorNumber", Part(go, "Floor number").AddComponent<TextMeshProUGUI>());
        go.AddComponent<ElevatorEnablerAudio>().audioSource = go.AddComponent<AudioSource>();
        var board = Part(go, "Board").AddComponent<ElevatorBoardController>();
        board.elevatorEnablerUI = ui;
        board.isInstalled = boardInstalled;
        Set(board, "boardProp", Part(board.gameObject, "Board prop"));
        var lift = go.AddComponent<ElevatorEnabler>();
        Set(lift, "elevatorBoradController", board);
        Set(lift, "elevatorTransform", car.transform);
        Set(lift, "floors", new[] { Part(go, "Floor 0").transform, Part(go, "Floor 1", new Vector3(0f, 3f, 0f)).transform });
        Set(lift, "numberOfFloors", 3);
        Set(lift, "minusFloors", minusFloors);
        Set(lift, "elevatorSpeed", 10f);
        Set(lift, "elevatorCollider", Part(car, "Car floor").AddComponent<BoxCollider>());
        go.AddComponent<ElevatorData>();
        if (barriers) // a gate per floor (floor n's is number n + 1): the car's (floor 0's) open at 20 degrees, the others closed at 90; 35 degrees a second
        {
            var gates = go.AddComponent<BarriersOpening>();
            Set(gates, "animationSpeed", -35f);
            Set(gates, "haveBarriers", true);
            for (int i = 0; i < 4; i++) Get<System.Collections.Generic.List<Transform>>(gates, "Barriers").Add(Part(go, "Gate" + i).transform);
            Get<System.Collections.Generic.List<Transform>>(gates, "Barriers").ForEach(gate => gate.localRotation = Quaternion.Euler(0f, gate.name == "Gate1" ? 20f : 90f, 0f));
            Set(lift, "barriersOpening", gates);
            Set(lift, "doorCheckingType", System.Enum.ToObject(typeof(ElevatorEnabler).GetNestedType("DoorCheckingTypes", BindingFlags.NonPublic), 2));
        }
        var up = Part(car, "Up").AddComponent<TestElevatorButton>();
        Set(up, "elevatorEnabler", lift);
        var down = Part(car, "Down").AddComponent<TestElevatorButton>();
        Set(down, "elevatorEnabler", lift);
        Set(down, "goDown", true);
        GameScene.Deserialized(go);
        go.SetActive(true);
        return (lift, up, down, car.transform);
    }

    [Fact]
    public void RidesUpToTheTopAndDownFloorSavedAndLoadedNoBoardNoRide()
    {
        (ElevatorEnabler lift, TestElevatorButton up, TestElevatorButton down, Transform car) boarded = default, unboarded = default;
        var scene = GameScene.NewFreePlay(false, g =>
        {
            g.Player.gameObject.AddComponent<ElevatorModeHandler>();
            boarded = Lift(Vector3.zero, true);
            unboarded = Lift(new Vector3(20f, 0f, 0f), false);
        });
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        var player = scene.Player.gameObject;
        var (lift, up, down, car) = boarded;

        var enter = typeof(Evlemex.OccupyMars.Core.PlayerTriggerArea).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);
        var feet = player.GetComponent<CharacterController>();
        enter.Invoke(lift, new object[] { feet });
        enter.Invoke(unboarded.lift, new object[] { feet });
        scene.Player.IsGrounded.Set(true);
        void Press(TestElevatorButton button) { button.OnInteract(scene.Player); for (int i = 0; i < 20; i++) EngineHost.Frame(0.1f); }
        GameObject UI(string name) => lift.transform.Find(name).gameObject;

        Press(up);
        Assert.Equal(1, lift.FloorIndex);
        Assert.Equal(3f, car.localPosition.y, 3);
        Press(up);
        Assert.Equal(2, lift.FloorIndex);
        Assert.Equal(6f, car.localPosition.y, 3);
        Assert.Equal("2", lift.transform.Find("Floor number").GetComponent<TextMeshProUGUI>().text);
        Assert.False(UI("buttonUp").activeSelf);
        Press(up); // the top floor: refused
        Assert.Equal(2, lift.FloorIndex);
        Assert.Equal(6f, car.localPosition.y, 3);
        Press(down);
        Assert.Equal(1, lift.FloorIndex);
        Assert.Equal(3f, car.localPosition.y, 3);
        Assert.True(UI("buttonUp").activeSelf);

        // Without its circuit board the other lift goes nowhere, and its panel stays dark.
        Press(unboarded.up);
        Assert.Equal(0, unboarded.lift.FloorIndex);
        Assert.Equal(0f, unboarded.car.localPosition.y, 3);
        Assert.False(unboarded.lift.transform.Find("elevatorUI_Parent").gameObject.activeSelf);

        // Saved at floor 1, ridden down, then the save loaded: the new scene's lift is back at floor 1.
        scene.SaveAndLoad(() =>
        {
            Press(down);
            Assert.Equal(0f, car.localPosition.y, 3);
        });
        Assert.Equal(1, boarded.lift.FloorIndex);
        Assert.Equal(3f, boarded.car.localPosition.y, 3);
    }

    [Fact]
    public void ASecondBasementFloorIsSavedAndLoaded()
    {
        (ElevatorEnabler lift, TestElevatorButton up, TestElevatorButton down, Transform car) deep = default;
        var scene = GameScene.NewFreePlay(false, g =>
        {
            g.Player.gameObject.AddComponent<ElevatorModeHandler>();
            deep = Lift(Vector3.zero, true, -2);
        });
        scene.DataManager.ClickStartButton();
        var enter = typeof(Evlemex.OccupyMars.Core.PlayerTriggerArea).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);
        enter.Invoke(deep.lift, new object[] { scene.Player.GetComponent<CharacterController>() });
        scene.Player.IsGrounded.Set(true);
        for (int n = 0; n < 2; n++) { deep.down.OnInteract(scene.Player); for (int i = 0; i < 20; i++) EngineHost.Frame(0.1f); }
        Assert.Equal(-2, deep.lift.FloorIndex);
        Assert.Equal(-6f, deep.car.localPosition.y, 3);

        scene.SaveAndLoad(); // the new scene's lift is back two floors down
        Assert.Equal(-2, deep.lift.FloorIndex);
        Assert.Equal(-6f, deep.car.localPosition.y, 3);
    }

    [Fact]
    public void SteppingOutBeforeTheGateHasClosedCallsTheRideOffAndFreesTheTablet()
    {
        (ElevatorEnabler lift, TestElevatorButton up, TestElevatorButton down, Transform car) gated = default;
        var scene = GameScene.NewFreePlay(false, g =>
        {
            g.Player.gameObject.AddComponent<ElevatorModeHandler>();
            gated = Lift(Vector3.zero, true, barriers: true);
        });
        scene.DataManager.ClickStartButton();
        var feet = new object[] { scene.Player.GetComponent<CharacterController>() };
        var area = typeof(Evlemex.OccupyMars.Core.PlayerTriggerArea);
        area.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gated.lift, feet);
        scene.Player.IsGrounded.Set(true);
        gated.up.OnInteract(scene.Player); // the gate starts closing
        EngineHost.Frame(0.5f);
        area.GetMethod("OnTriggerExit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gated.lift, feet); // he steps out before it has closed
        for (int i = 0; i < 40; i++) EngineHost.Frame(0.1f);
        Assert.Equal(0, gated.lift.FloorIndex);
        Assert.Equal(0f, gated.car.localPosition.y, 3);
        Assert.False(Object.FindObjectOfType<Touchscreen>().IsBlocked); // the tablet and the monitors open again
    }

    [Fact]
    public void AfterALoadOnTheGroundFloorTheGateOpensWhereTheCarArrives()
    {
        (ElevatorEnabler lift, TestElevatorButton up, TestElevatorButton down, Transform car) gated = default;
        var scene = GameScene.NewFreePlay(false, g =>
        {
            g.Player.gameObject.AddComponent<ElevatorModeHandler>();
            gated = Lift(Vector3.zero, true, barriers: true);
        });
        scene.DataManager.ClickStartButton();
        scene = scene.SaveAndLoad(); // the new scene's lift is back at floor 0 and opens its (already open) gate there
        typeof(Evlemex.OccupyMars.Core.PlayerTriggerArea).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(gated.lift, new object[] { scene.Player.GetComponent<CharacterController>() });
        scene.Player.IsGrounded.Set(true);
        gated.up.OnInteract(scene.Player);
        for (int i = 0; i < 60; i++) EngineHost.Frame(0.1f);
        Assert.Equal(1, gated.lift.FloorIndex);
        Assert.Equal(90f, gated.lift.transform.Find("Gate1").eulerAngles.y, 1); // floor 0's gate closed behind the car
        Assert.Equal(20f, gated.lift.transform.Find("Gate2").eulerAngles.y, 1); // floor 1's gate open where it arrived
    }
}
