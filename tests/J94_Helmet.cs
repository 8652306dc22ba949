using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>J94: the helmet key (PlayerAnimatorController.ChangeHelmet) in a sealed room moves the helmet from its slot
/// into the inventory, and back on the next press (the animation events called as the engine would); taken off
/// outside, the player dies and the end screen shows; HelmetPickup.OnInteract puts a helmet on.</summary>
public class J94_Helmet : EngineTest
{
    [Fact]
    public void HelmetOffInASealedRoomGoesToTheInventoryOutsideItKills()
    {
        var scene = GameScene.Build();
        var basic = scene.AddItem("Basic Space Helmet", 70, 1);
        scene.HelmetSlot.TryAddItem(basic, 1);
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        var animator = scene.Body;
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
