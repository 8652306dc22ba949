using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Tools.Detonating;
using Rewired;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>J92: explosives. Start: the held Detonator's Update on the player's buttons (alternative interact marks the
/// charge the player looks at, interact fires the first marked one), the look being what his look ray hits; the fired
/// charge's blast (ExplosionEffect's start) finds what lies in its radius by the overlap query and hits each after its
/// distance's delay.</summary>
public class J92_Explosives : EngineTest
{
    /// <summary>The HUD's target marks: its point (a Resources prefab), the helmet's compass mark, the screen indicator.</summary>
    internal static void Markers(GameScene scene, UltimateSurvival.GUISystem.GUIController gui)
    {
        var point = new GameObject("CurrentMissionPrefab");
        new GameObject("Spike").AddComponent<SpriteRenderer>().transform.SetParent(point.transform, false);
        Resources.Assets["CurrentMissionPrefab"] = point;
        var mark = new GameObject("HelmetTarget");
        mark.AddComponent<RectTransform>();
        mark.AddComponent<GUILookAtCurrentTarget>()._image = mark.AddComponent<Image>();
        Set(scene.TargetManager, "helmetTargetPrefab", mark);
        var indicator = new GameObject("Indicator");
        indicator.SetActive(false);
        gui.templateIndicator = indicator.AddComponent<Indicator>();
        GameScene.Parts(gui.templateIndicator, "distanceValueText", "distanceUnitText");
        foreach (var image in new[] { "indicatorImage", "arrowImage" })
        {
            var part = new GameObject(image);
            part.transform.SetParent(indicator.transform, false);
            Set(gui.templateIndicator, image, part.AddComponent<Image>().transform);
        }
        gui.spownParent = new GameObject("Indicators").transform;
        gui.spownParent.SetParent(gui.transform, false);
    }

    [Fact]
    public void FiredChargesBlastARockPiecesAndThePlayerByDistance()
    {
        GameScene.Words((nameof(KeyTranslation.YouDiedBy), "You died by"), (nameof(KeyTranslation.DeadTypeExplosion), "a blast"), (nameof(KeyTranslation.DeadTypeEnvironment), "the planet")); // the project's string table, with the end screen's words
        var scene = GameScene.Build();
        var gui = GameScene.Crosshair().GetComponentInParent<UltimateSurvival.GUISystem.GUIController>();   // the HUD, its crosshair
        Markers(scene, gui); // the HUD's danger marks on an armed charge
        scene.AddItem("Dynamite", 40, 10, new ItemProperty.Value("Activated", ItemProperty.Type.Bool, false));
        int alerts = 0;
        scene.GameEvents.OnConsoleNotification += (t, p, b) => alerts++;
        var detonatorGo = scene.Hands("Detonator", PlayerTools.Detonator).gameObject;   // held in the player's hands
        detonatorGo.SetActive(false);
        detonatorGo.AddComponent<Detonator>();
        Dynamite Charge(int stack, Vector3 at, bool canKill = true)
        {
            var go = new GameObject("Dynamite");
            go.SetActive(false);
            go.transform.position = at;
            var pickup = go.AddComponent<ItemPickup>();
            pickup.m_DefaultItem = "Dynamite";
            pickup.m_DefaultAmount = stack;
            var dynamite = go.AddComponent<Dynamite>();
            Set(dynamite, "pickup", pickup);
            Set(dynamite, "singleUse", true);
            var blast = new GameObject("Explosion");
            blast.transform.SetParent(go.transform, false);
            blast.SetActive(false);
            var effect = blast.AddComponent<ExplosionEffect>();
            effect.radius = 10f;
            Set(effect, "layer", (LayerMask)~0);
            Set(effect, "canKill", canKill);
            Set(dynamite, "expEff", effect);
            var collider = new GameObject("Collider");
            collider.transform.SetParent(go.transform, false);
            Set(dynamite, "onExpCollider", collider.AddComponent<BoxCollider>());
            GameScene.Deserialized(go);
            go.SetActive(true);
            return dynamite;
        }
        scene.Player.gameObject.AddComponent<PlayerDeathHandler>();
        var endScreen = J89_Death.EndScreen();
        var spot = new Vector3(-9f, 0f, 0f);   // where he fires from: his body 8.5 m from the charge
        scene.Player.transform.position = spot;
        var eyes = scene.Player.GetComponent<RaycastManagerFromObj>().fromObj;
        eyes.localPosition = new Vector3(0f, 1.6f, 0f);   // his look ray from the eyes, along his view
        var view = scene.Player.GetComponent<RaycastManagerFromObj>().m_WorldCamera.transform;
        var stack = Charge(3, new Vector3(0f, 0f, 6f));
        var charge = Charge(1, Vector3.zero);
        detonatorGo.SetActive(true);
        Frames(1);

        // The walking controls, as the player's input handler sets them a second into play.
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
        var input = ReInput.players.GetPlayer(0);
        // He walks up to a charge and looks down at it from 1.5 m off: his look ray meets it.
        void LookAt(Component charge)
        {
            scene.Player.transform.position = charge.transform.position - new Vector3(1.5f, 0f, 0f);
            view.rotation = Quaternion.LookRotation(charge.transform.position - eyes.position);
            Frames(1);
        }
        void Press(string button)
        {
            input.SetButtonState(button, true);
            Frames(2);
            input.SetButtonState(button, false);
            Frames(1);
        }
        // Arms the charge, walks back to his spot and fires it; the blast's last hit is due half a second later.
        float Fire(Dynamite dynamite)
        {
            float health = scene.Player.Health.Get();
            LookAt(dynamite);
            Press("AlternativeInteract");
            scene.Player.transform.position = spot;
            Press("Interact");
            Frames(40);
            return health - scene.Player.Health.Get();
        }
        // A stack of three can't be armed: an alert, nothing marked.
        LookAt(stack);
        Press("AlternativeInteract");
        Assert.Empty(Detonator.DetonatingItems);
        Assert.Equal(1, alerts);
        // A single charge is armed, and its item says so.
        LookAt(charge);
        Press("AlternativeInteract");
        Assert.Equal(new IDetonatingItem[] { charge }, Detonator.DetonatingItems);
        Assert.True(charge.Pickup.ItemToAdd.GetPropertyValue("Activated").Bool);
        Press("AlternativeInteract");   // unmarked again
        Assert.Empty(Detonator.DetonatingItems);

        // Around it: a rock 2 m away, building pieces 4 m and 8 m away, one 12 m away (out of reach).
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(2f, 0f, 0f);
        rock.AddComponent<BoxCollider>();
        var rockPart = rock.AddComponent<RockDestroyerFinal>();
        rockPart.maxHP = rockPart.HP = 20000f;
        UnitVitals Piece(float distance)
        {
            var go = new GameObject("Wall");
            go.SetActive(false);
            go.transform.position = new Vector3(0f, 0f, -distance);
            go.AddComponent<BoxCollider>();
            go.AddComponent<EntityEventHandler>();
            var vitals = go.AddComponent<UnitVitals>();
            vitals.m_MaxHealth = 1000f;
            GameScene.Deserialized(go);
            go.SetActive(true);
            return vitals;
        }
        var near = Piece(4f);
        var far = Piece(8f);
        var away = Piece(12f);
        Frames(1);

        // Fired: the charge goes off, leaves the list, and its blast reaches all but the farthest piece.
        float farther = Fire(charge);
        Assert.Empty(Detonator.DetonatingItems);
        Assert.InRange(rockPart.HP, 1f, 19999f);
        float nearHealth = near.Entity.Health.Get(), farHealth = far.Entity.Health.Get();
        Assert.True(nearHealth < farHealth, $"near {nearHealth}, far {farHealth}");
        Assert.True(farHealth < 1000f);
        Assert.Equal(1000f, away.Entity.Health.Get());
        Assert.True(farther > 0f);

        // A charge 2 m nearer the player hurts him more, and he lives.
        float nearer = Fire(Charge(1, spot + new Vector3(0f, 0f, 7f)));
        Assert.True(nearer > farther, $"nearer {nearer}, farther {farther}");
        Assert.True(scene.Player.Health.Get() > 0f);
        // A charge that can't kill, at his feet, leaves him alive.
        Fire(Charge(1, spot, canKill: false));
        Assert.Equal(1f, scene.Player.Health.Get(), 3);
        Assert.False(endScreen.ViewPanel.activeSelf);

        // One that can kills: the end screen tells the blast.
        Fire(Charge(1, spot));
        Assert.Equal(0f, scene.Player.Health.Get());
        Assert.True(endScreen.ViewPanel.activeSelf);
        Assert.Equal("YOU DIED BY A BLAST", endScreen.headerGameOver.text);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }

    [Fact]
    public void AFiredRocketThatFallsShortLandsAndCanBePickedUpAgain()
    {
        var scene = GameScene.Build();
        var gui = GameScene.Crosshair().GetComponentInParent<UltimateSurvival.GUISystem.GUIController>();
        Markers(scene, gui);
        scene.AddItem("Rocket", 271, 3, new ItemProperty.Value("Activated", ItemProperty.Type.Bool, false));
        var detonatorGo = scene.Hands("Detonator", PlayerTools.Detonator).gameObject;   // held in the player's hands
        detonatorGo.SetActive(false);
        detonatorGo.AddComponent<Detonator>();
        // A rocket on the ground in front of him, as its prefab holds it: body, flame, blast; its engine burns half a
        // second, short of the 100 m a launch needs.
        var go = new GameObject("Rocket");
        go.SetActive(false);
        go.transform.position = new Vector3(1.5f, 0f, 0f);
        var rocket = J82_RocketLauncher.RocketOn(go, ("powerTime", 0.5f), ("maxDistance", 100f));
        var pickup = go.GetComponent<ItemPickup>();
        var collider = go.GetComponent<CapsuleCollider>();
        go.SetActive(true);
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(200f, 1f, 200f);
        var eyes = scene.Player.GetComponent<RaycastManagerFromObj>().fromObj;
        eyes.localPosition = new Vector3(0f, 1.6f, 0f);
        scene.Player.GetComponent<RaycastManagerFromObj>().m_WorldCamera.transform.rotation = Quaternion.LookRotation(go.transform.position - eyes.position);
        detonatorGo.SetActive(true);
        Frames(1);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
        var input = ReInput.players.GetPlayer(0);
        void Press(string button)
        {
            input.SetButtonState(button, true);
            Frames(2);
            input.SetButtonState(button, false);
            Frames(1);
        }

        // Marked and fired: in flight it can't be picked up.
        Press("AlternativeInteract");
        Assert.Equal(new IDetonatingItem[] { rocket }, Detonator.DetonatingItems);
        Press("Interact");
        Assert.False(pickup.enabled);
        Assert.False(rocket.Interactable);
        // The engine burns out short of the distance; the rocket falls back and meets the ground.
        for (int i = 0; i < 60; i++) EngineHost.Frame(0.1f);
        Assert.True(go != null, "the rocket was taken as a launch");
        PhysicsMessages.CollisionEnter(collider, ground);
        Frames(1);
        // Landed: it can be picked up and marked again.
        Assert.True(pickup.enabled);
        Assert.True(rocket.Interactable);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}
