using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J93: jetpack. Start: the equipped jetpack (Jetpack enabled with the jetpack item in the player's hands)
/// and the player's controller (CCDrivenController) moving the player on the thrust the input handler sets while
/// sprint is held (MovementInput's y at 1, Fly started); refuel through the charging path a pipe socket's use starts
/// on the oxygen tank behind it (SingleWaterDevice.startChargingSuit).</summary>
public class J93_Jetpack : EngineTest
{
    [Fact]
    public void FlightBurnsBothFuelsAlertsEndsEmptyAndRefuelsFromATank()
    {
        var scene = GameScene.Build();
        var data = scene.AddItem("Jetpack", 50, 1, GameScene.Float("Oxygen", 100f), GameScene.Float("Methane", 100f));
        var item = new SavableItem(data, 1);
        item.GetPropertyValue("Oxygen").SetValue(ItemProperty.Type.Float, 40f); // a jetpack flown before
        item.GetPropertyValue("Methane").SetValue(ItemProperty.Type.Float, 50f);
        scene.Player.EquippedItem.Set(item);
        var player = scene.Player.gameObject;
        player.AddComponent<CCDrivenController>();

        // The player already looks from behind (third person), the view the jetpack asks for: the switch to it needs the
        // crane's and the third-person rig's objects, not in this scene.
        player.GetComponent<CameraTypeToggler>().cameraType = CameraTypeToggler.CameraType.TPP;
        var hands = new GameObject("FPManager"); // the player's hands: the jetpack is the object drawn for its item
        hands.transform.SetParent(player.transform, false);
        var go = new GameObject("Jetpack");
        go.SetActive(false);
        go.transform.SetParent(hands.transform, false);
        Set(go.AddComponent<FPObject>(), "m_ObjectName", "Jetpack");
        hands.AddComponent<FPManager>();
        var audio = go.AddComponent<AudioSource>();
        var jetpack = go.AddComponent<Jetpack>();
        jetpack.leftJet = new GameObject("LeftJet").AddComponent<ParticleSystem>();
        jetpack.rightJet = new GameObject("RightJet").AddComponent<ParticleSystem>();
        jetpack.bars = new GameObject("Bars").AddComponent<MeshRenderer>();
        jetpack.bars.material = new Material((Shader)null);
        jetpack.lowFuelAlert = AudioClip.Create("low fuel", 100, 1, 44100, false);
        jetpack.veryLowFuelAlert = AudioClip.Create("very low fuel", 100, 1, 44100, false);
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(1);

        // Thrust: the player climbs and both tanks burn, oxygen twice as fast; below 30% the low-fuel alert sounds.
        float startY = player.transform.position.y;
        scene.Player.MovementInput.Set(Vector3.up);
        Assert.True(scene.Player.Fly.TryStart());
        for (int i = 0; i < 12; i++) EngineHost.Frame(1f);
        Assert.True(player.transform.position.y > startY + 10f);
        Assert.True(jetpack.leftJet.isPlaying);
        Assert.InRange(jetpack.oxygen, 27f, 30f);
        Assert.Equal(40f - jetpack.oxygen, 2f * (50f - jetpack.methane), 2);
        Assert.Same(jetpack.lowFuelAlert, audio.lastOneShot);

        // Below 15% the very-low alert; oxygen at zero ends the flight, and no new one starts.
        for (int i = 0; i < 30 && scene.Player.Fly.Active; i++) EngineHost.Frame(1f);
        Assert.Same(jetpack.veryLowFuelAlert, audio.lastOneShot);
        Assert.False(scene.Player.Fly.Active);
        Assert.False(scene.Player.Fly.TryStart());
        Frames(1);
        Assert.False(jetpack.leftJet.isPlaying);

        // Taken off: the levels go back to the item.
        go.SetActive(false);
        Assert.True(item.GetPropertyValue("Oxygen").Float.Current <= 0f);
        Assert.Equal(jetpack.methane, item.GetPropertyValue("Methane").Float.Current);
        Assert.InRange(jetpack.methane, 29f, 31f);

        // Put on again by a tank's socket: it fills from the tank.
        go.SetActive(true);
        SingleWaterDevice Tank(SubstanceType type, float store)
        {
            var tankGo = new GameObject(type + " tank");
            tankGo.SetActive(false);
            var t = tankGo.AddComponent<SingleWaterDevice>();
            t.substanceType = type;
            t.isStore = true;
            t.storeValue = new Value<float>(store);
            GameScene.Deserialized(tankGo);
            tankGo.SetActive(true);
            Frames(1);
            return t;
        }
        // A methane tank nearly empty gives what it holds: 0.5, at 2 a hundred, is 25 more methane.
        float methaneBefore = jetpack.methane;
        var methaneTank = Tank(SubstanceType.Methane, 0.5f);
        methaneTank.startChargingSuit();
        for (int i = 0; i < 4; i++) EngineHost.Frame(0.5f);
        Assert.Equal(0f, methaneTank.getActualStore());
        Assert.Equal(methaneBefore + 25f, jetpack.methane, 2);
        var tank = Tank(SubstanceType.Oxygen, 500f);
        tank.startChargingSuit();
        for (int i = 0; i < 4; i++) EngineHost.Frame(0.5f);
        Assert.Equal(100f, jetpack.oxygen);
        Assert.InRange(tank.getActualStore(), 490f, 499.9f);
        go.SetActive(false);
        Assert.Equal(100f, item.GetPropertyValue("Oxygen").Float.Current);

        // Two jetpacks in the hotbar, drawn by their keys: one put away by its key again is off; the other drawn straight
        // after the first is worn with its own levels.
        var other = new SavableItem(data, 1);
        other.GetPropertyValue("Oxygen").SetValue(ItemProperty.Type.Float, 60f);
        scene.HotbarContainer.ItemHolders[0].SetItem(item);
        scene.HotbarContainer.ItemHolders[1].SetItem(other);
        Assert.True(scene.Hotbar.TrySelectSlot(1));
        Assert.Equal(60f, jetpack.oxygen);
        Assert.True(scene.Hotbar.TrySelectSlot(1));
        Assert.False(go.activeSelf);
        Assert.Null(scene.Player.EquippedItem.Get());
        Assert.True(scene.Hotbar.TrySelectSlot(1));
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        Assert.Equal(100f, jetpack.oxygen);
        Assert.Equal(60f, other.GetPropertyValue("Oxygen").Float.Current);
    }
}
