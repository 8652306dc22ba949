using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Player;
using Evlemex.OccupyMars.UI;
using PlayerProfile;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>J94: the helmet key (PlayerAnimatorController.ChangeHelmet) in a sealed room moves the helmet from its slot
/// into the inventory, and back on the next press (the animation events called as the engine would); taken off
/// outside, the player dies and the end screen shows; HelmetPickup.OnInteract puts a helmet on.</summary>
public class J94_Helmet : EngineTest
{
    /// <summary>The player's body: the suit system (with the wearable suit helpers) and the animated model with its helmet.
    /// <paramref name="loading"/>: made as the gameplay scene loads (its player has his input handler; it wakes with the scene).</summary>
    internal static PlayerAnimatorController Body(GameScene scene, bool loading = false)
    {
        var suits = new GameObject("SuitSystem");
        suits.SetActive(false);
        var system = suits.AddComponent<ChangeSuitSystem>();
        var model = new GameObject("Model");
        model.SetActive(false);
        model.transform.SetParent(scene.Player.transform, false);
        model.AddComponent<Animator>();
        var face = model.AddComponent<FacePartsChanger>();
        var profile = model.AddComponent<ActorProfileUpdater>();
        foreach (var f in new[] { "sourceskinnedMeshRenderer", "sourceskinnedMeshRendererFemale", "sourceskinnedMeshRendererHelmet", "backpack" })
            Set(profile, f, new GameObject(f).AddComponent<SkinnedMeshRenderer>());
        Set(profile, "defaultBackpackMaterial", new Material((Shader)null));
        var helpers = new List<SuitProfileHelper>();
        foreach (SuitProfile p in System.Enum.GetValues(typeof(SuitProfile)))
        {
            var helper = new GameObject("Suit" + p).AddComponent<SuitProfileHelper>();
            Set(helper, "currentProfile", p);
            foreach (var f in new[] { "maleSkinnedMeshRenderer", "femaleSkinnedMeshRenderer", "helmetSkinnedMeshRenderer" })
                Set(helper, f, Mesh(helper.gameObject, f));
            helpers.Add(helper);
        }
        Set(profile, "avaiableSuits", helpers);
        Set(system, "actorProfileUpdater", profile);
        var preview = new GameObject("SuitPreview");
        preview.transform.SetParent(suits.transform, false);
        Set(preview.AddComponent<SuitModelPreview>(), "actorProfileUpdater", profile);
        var animator = model.AddComponent<PlayerAnimatorController>();
        Set(animator, "faceParts", face);
        Set(animator, "profileUpdater", profile);
        animator.Helmet = new GameObject("Helmet");
        animator.Helmet.AddComponent<MeshFilter>();
        animator.Helmet.AddComponent<MeshRenderer>();
        animator.HelmetParent = new GameObject("Head");
        animator.HelmetParent.transform.SetParent(model.transform, false);
        animator.HelmetObjects.Add(new GameObject("HelmetOnHead"));
        foreach (var helper in helpers) // each suit's helmet model
        {
            var helmetModel = new GameObject("HelmetModel" + helper.SuitProfile);
            var part = new GameObject("Mesh");
            part.transform.SetParent(helmetModel.transform, false);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            part.AddComponent<MeshRenderer>();
            animator.HelmetModels.Add(helmetModel);
        }
        animator.HeadObjects.Add(new GameObject("Hair"));
        if (!loading) scene.Player.gameObject.AddComponent<PlayerInputHandler>();
        scene.Player.gameObject.AddComponent<CCDrivenController>();
        scene.Player.gameObject.AddComponent<PlayerAnimationController>().anim = model.GetComponent<Animator>();
        preview.AddComponent<KickstarterModelImporter>();
        new GameObject("MonitorCamera").AddComponent<Touchscreen>(); // moves the camera to the monitors
        var backpackModel = new GameObject("Backpack"); // the suit's backpack with its status lights
        backpackModel.transform.SetParent(scene.Player.transform, false);
        backpackModel.AddComponent<BackpackGUI>().backpackMaterial = new Material((Shader)null);
        preview.AddComponent<DragableObjectController>();
        var checker = scene.HelmetGUI.gameObject.AddComponent<PlayerHelmetChecker>();
        Set(checker, "helmetItemContainer", scene.HelmetSlot);
        GameScene.Deserialized(suits);
        GameScene.Deserialized(model);
        suits.SetActive(true);
        model.SetActive(true);
        if (!loading) Frames(1);
        return animator;
    }

    /// <summary>A skinned mesh (a model's part) with its root bone, under the parent.</summary>
    internal static SkinnedMeshRenderer Mesh(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        var mesh = go.AddComponent<SkinnedMeshRenderer>();
        mesh.sharedMesh = new Mesh();
        mesh.sharedMaterial = new Material((Shader)null);
        mesh.rootBone = new GameObject("Root").transform;
        mesh.rootBone.SetParent(go.transform, false);
        return mesh;
    }

    [Fact]
    public void HelmetOffInASealedRoomGoesToTheInventoryOutsideItKills()
    {
        var scene = GameScene.Build();
        var basic = scene.AddItem("Basic Space Helmet", 70, 1);
        scene.HelmetSlot.TryAddItem(basic, 1);
        var animator = Body(scene);
        scene.Player.GetComponent<CameraTypeToggler>().cameraType = CameraTypeToggler.CameraType.TPP; // played in third person
        Assert.True(GameControllerSecond.Instance.PlayerHasHelmet);

        // A sealed room: the player walks into its trigger (the engine's call), the door is shut.
        var room = new GameObject("Cabin").AddComponent<TruckInsideArea>();
        Set(room, "doors", new List<VehicleDoor>());
        var trigger = room.gameObject.AddComponent<PlayerTriggerArea>();
        trigger.CurrentInsideArea = room;
        trigger.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());

        animator.ChangeHelmet(true);
        animator.OnHelmetTake();
        animator.OnHelmetChange();
        animator.OnHelmetRemove();
        Assert.False(GameControllerSecond.Instance.PlayerHasHelmet);
        Assert.False(scene.HelmetSlot.DragElements[0].HasItem);
        Assert.NotNull(scene.Backpack.GetItem("Basic Space Helmet"));

        animator.ChangeHelmet(true);
        animator.OnHelmetChange();
        animator.OnHelmetRemove();
        animator.OnHelmetTake();
        Assert.True(GameControllerSecond.Instance.PlayerHasHelmet);
        Assert.Equal("Basic Space Helmet", scene.HelmetSlot.DragElements[0].CurrentItem.Name);
        Assert.Null(scene.Backpack.GetItem("Basic Space Helmet"));

        // A helmet lying in the room, taken: it goes on, the worn one into the inventory.
        var lying = new GameObject("HelmetOnFloor");
        Set(lying.AddComponent<HelmetPickup>(), "m_DefaultItem", "Basic Space Helmet");
        Frames(1);
        lying.GetComponent<HelmetPickup>().OnInteract(scene.Player);
        animator.OnHelmetTake();
        animator.OnHelmetChange();
        Frames(1);
        Assert.True(lying == null);
        Assert.True(GameControllerSecond.Instance.PlayerHasHelmet);
        Assert.True(scene.HelmetSlot.DragElements[0].HasItem);
        Assert.NotNull(scene.Backpack.GetItem("Basic Space Helmet"));

        // Outside (out of the room's trigger), off: the player dies and the end screen shows.
        var view = J89_Death.EndScreen();
        new GameObject("Achievements").AddComponent<AchievementsManager>().Init();
        trigger.SendMessage("OnTriggerExit", scene.Player.GetComponent<CharacterController>());
        animator.ChangeHelmet(true);
        animator.OnHelmetTake();
        for (int i = 0; i < 2000 && !view.hasDied; i++) EngineHost.Frame();
        Assert.True(view.ViewPanel.activeSelf);
        Assert.EndsWith(Language.Get(KeyTranslation.DeadTypeImprudence).ToUpper(), view.headerGameOver.text);
    }
}
