using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Tools.Detonating;
using Rewired;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J92: explosives. Start: the held Detonator's Update on the player's buttons (alternative interact marks the
/// charge the player looks at, interact fires the first marked one), the look being the raycast's result the player
/// keeps; the blast's hits are the handler the overlap query starts for each collider in range (aterTimeDo), the
/// stand-in keeping no physics scene.</summary>
public class J92_Explosives : EngineTest
{
    [Fact]
    public void ArmedDynamiteDamagesARockAndPiecesByDistance()
    {
        var scene = GameScene.Build();
        scene.AddItem("Dynamite", 40, 10, new ItemProperty.Value("Activated", ItemProperty.Type.Bool, false));
        int alerts = 0;
        scene.GameEvents.OnConsoleNotification += (t, p, b) => alerts++;
        var detonatorGo = new GameObject("Detonator");
        detonatorGo.SetActive(false);
        detonatorGo.AddComponent<FPTool>().toolDurability = detonatorGo.AddComponent<ToolDurability>();
        detonatorGo.AddComponent<Detonator>();
        Dynamite Charge(int stack, Vector3 at)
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
        scene.Player.transform.position = new Vector3(-8f, 0f, 0f);
        var stack = Charge(3, new Vector3(0f, 0f, 6f));
        var charge = Charge(1, Vector3.zero);
        detonatorGo.SetActive(true);
        Frames(1);

        // The walking controls, as the player's input handler sets them a second into play.
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
        var input = ReInput.players.GetPlayer(0);
        void Press(string button, Component lookedAt)
        {
            scene.Player.RaycastData.Set(lookedAt ? new RaycastData(new RaycastHit { collider = lookedAt.GetComponentInChildren<Collider>() }) : null);
            input.SetButtonState(button, true);
            Frames(2);
            input.SetButtonState(button, false);
            Frames(1);
        }
        // A stack of three can't be armed: an alert, nothing marked.
        Press("AlternativeInteract", stack);
        Assert.Empty(Detonator.DetonatingItems);
        Assert.Equal(1, alerts);
        // A single charge is armed, and its item says so.
        Press("AlternativeInteract", charge);
        Assert.Equal(new IDetonatingItem[] { charge }, Detonator.DetonatingItems);
        Assert.True(charge.Pickup.ItemToAdd.GetPropertyValue("Activated").Bool);

        // Around it: a rock 2 m away, building pieces 4 m and 8 m away.
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(2f, 0f, 0f);
        var rockCollider = rock.AddComponent<BoxCollider>();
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
        Frames(1);

        // Fired: the charge goes off and leaves the list.
        Press("Interact", null);
        var effect = Object.FindObjectOfType<ExplosionEffect>();
        Assert.NotNull(effect);
        Assert.Null(effect.transform.parent);
        Assert.Empty(Detonator.DetonatingItems);
        var body = scene.Player.GetComponent<Collider>();
        foreach (var hit in new Collider[] { rockCollider, near.GetComponent<Collider>(), far.GetComponent<Collider>(), body })
            effect.StartCoroutine(effect.aterTimeDo(hit, 0f));
        Frames(2);
        Assert.InRange(rockPart.HP, 1f, 19999f);
        float nearHealth = near.Entity.Health.Get(), farHealth = far.Entity.Health.Get();
        Assert.True(nearHealth < farHealth, $"near {nearHealth}, far {farHealth}");
        Assert.True(farHealth < 1000f);
        Assert.InRange(scene.Player.Health.Get(), 1f, 99f);
        Assert.False(endScreen.ViewPanel.activeSelf);

        // A charge armed and fired at the player's feet kills: the end screen tells the blast.
        var lethal = Charge(1, scene.Player.transform.position);
        Press("AlternativeInteract", lethal);
        var lethalEffect = lethal.GetComponentInChildren<ExplosionEffect>(true);
        Press("Interact", null);
        lethalEffect.StartCoroutine(lethalEffect.aterTimeDo(body, 0f));
        Frames(2);
        Assert.Equal(0f, scene.Player.Health.Get());
        Assert.EndsWith(Language.Get(KeyTranslation.DeadTypeExplosion).ToUpper(), endScreen.headerGameOver.text);
    }
}
