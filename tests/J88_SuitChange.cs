using System.Collections.Generic;
using Evlemex.OccupyMars.Wardrobe;
using PlayerProfile;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J88: a built wardrobe (WardrobeSuits.OnBuild) shows its suits; a suit taken (InteractableSuit.OnInteract →
/// ChangeSuitSystem.ChangeSuit) is put on when the camera blend ends (OnBlendFinished): the heavy-suit flag and the
/// battery layout follow, "GameData?tag=PlayerSuit" is saved and loaded; an unknown saved suit falls back to the
/// default one.</summary>
public class J88_SuitChange : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    /// <summary>The camera blend and the mouse look, as the gameplay scene holds them.</summary>
    static void Blend(GameScene scene)
    {
        var blendGo = new GameObject("Blend");
        blendGo.SetActive(false);
        Set(blendGo.AddComponent<CameraBlend>(), "blendImage", blendGo.AddComponent<Image>());
        blendGo.SetActive(true);
        new GameObject("Look").AddComponent<MouseLook>();
    }

    [Fact]
    public void SuitPutOnSetsHeavyFlagAndBatteriesAndIsSaved()
    {
        var scene = GameScene.NewFreePlay(false, Blend);
        scene.DataManager.ClickStartButton(); // the loading screen's start button

        // A battery in the last slot only: the normal suit draws slot 0, the heavy one any slot.
        var battery = scene.AddItem("Battery", 80, 1, GameScene.Float("Durability", 100f));
        scene.BatterySlots.DragElements[2].ItemHolder.SetItem(new SavableItem(battery, 1));

        // The wardrobe, built.
        var go = new GameObject("Wardrobe");
        go.SetActive(false);
        var wardrobe = go.AddComponent<WardrobeSuits>();
        var build = go.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        Set(wardrobe, "buildStepByStep", build);
        foreach (var f in new[] { "normalSuitRenderers", "alternativeSuitRenderers", "exclusiveSuitRenderers", "heavySuitRenderers", "heavyHelmetRenderers" })
        {
            var r = new GameObject(f).AddComponent<MeshRenderer>();
            r.sharedMaterial = new Material((Shader)null);
            Set(wardrobe, f, new List<MeshRenderer> { r });
        }
        foreach (var f in new[] { "normalSuitGameObject", "alternativeSuitGameObject", "exclusiveSuitGameObject", "heavySuitGameObject" })
        {
            var suit = new GameObject(f);
            suit.SetActive(false);
            suit.transform.SetParent(go.transform, false);
            Set(wardrobe, f, suit);
        }
        var heavy = Get<GameObject>(wardrobe, "heavySuitGameObject").AddComponent<InteractableSuit>();
        Set(heavy, "profile", SuitProfile.Heavy);
        var normal = Get<GameObject>(wardrobe, "normalSuitGameObject").AddComponent<InteractableSuit>();
        Set(normal, "profile", SuitProfile.A12);
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(1);
        wardrobe.OnBuild();
        Assert.True(Get<GameObject>(wardrobe, "normalSuitGameObject").activeSelf);
        Assert.False(Get<GameObject>(wardrobe, "exclusiveSuitGameObject").activeSelf); // the DLC is not owned

        Assert.Equal(0f, scene.Suit.energy.Get());
        heavy.OnInteract(scene.Player);
        Assert.True(MouseLook.Instance.locked);
        for (int i = 0; i < 1000 && MouseLook.Instance.locked; i++) EngineHost.Frame();
        Assert.False(MouseLook.Instance.locked);
        Assert.Equal(SuitProfile.Heavy, ChangeSuitSystem.Instance.SuitProfile);
        Assert.True(GameController.Instance.getHeavySuitWorn());
        float energy = scene.Suit.energy.Get();
        Assert.True(energy > 0f);

        // The tablet's suit page (SuitPanelManager, which moves the extra batteries out when the heavy suit is left), and
        // the heavy suit taken a second time while worn: its battery stays in its slot.
        var page = new GameObject("SuitPage");
        page.SetActive(false);
        var suitPage = page.AddComponent<Evlemex.OccupyMars.UI.SuitPanelManager>();
        GameScene.Parts(suitPage, "thirstValueText", "pulseValueText", "hungerValueText", "characterNameText", "healthSlider", "staminaSlider",
            "thirstSlider", "hungerSlider", "forcefulnessSlider", "avatarImage", "radiationValueText");
        Set(suitPage, "oxygenContainer", scene.OxygenTank);
        Set(suitPage, "waterContainer", scene.WaterSlot);
        Set(suitPage, "batteriesSlotsList", scene.BatterySlots.DragElements);
        Set(suitPage, "helmetSlot", scene.HelmetSlot.DragElements[0]);
        GameScene.Deserialized(page);
        page.SetActive(true);
        Frames(1);
        heavy.OnInteract(scene.Player);
        for (int i = 0; i < 1000 && MouseLook.Instance.locked; i++) EngineHost.Frame();
        Assert.True(scene.BatterySlots.DragElements[2].HasItem);
        Assert.InRange(scene.Suit.energy.Get(), energy - 1f, energy);

        // The game saved, the normal suit put on, then the save loaded: the saved heavy suit is worn again.
        scene.SaveAndLoad(() =>
        {
            Assert.Equal((int)SuitProfile.Heavy, ES2.Load<ChangeSuitSystemES2>("GameData?tag=PlayerSuit").suitProfile);
            normal.OnInteract(scene.Player);
            for (int i = 0; i < 1000 && MouseLook.Instance.locked; i++) EngineHost.Frame();
            Assert.False(GameController.Instance.getHeavySuitWorn());
        });
        Assert.Equal(SuitProfile.Heavy, ChangeSuitSystem.Instance.SuitProfile);
        Assert.True(GameController.Instance.getHeavySuitWorn());
    }

    [Fact]
    public void AnUnknownSavedSuitFallsBackToTheDefault()
    {
        var saved = ScriptableObject.CreateInstance<PlayerProfileData>(); // the player's profile, saved from the menu before the game
        saved.playerSuit = 9;
        PlayerProfileDataLoader.SavePlayerData(saved);
        GameScene.Build();
        Assert.Equal(SuitProfile.A12, ChangeSuitSystem.Instance.SuitProfile);
    }
}
