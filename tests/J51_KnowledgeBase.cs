using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;
using KnowlageTarget;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J51: the player examines a knowledge target (KnowledgeTargetNavigation.Interact): the tablet opens on the
/// knowledge page at the target's section, and the section is saved in "GameData?tag=KnowledgeTargets"; a target of a
/// saved section counts as shown once it wakes, one of another section does not; examining a second target of the section
/// leaves its category open.</summary>
public class J51_KnowledgeBase : EngineTest
{
    static KnowledgeTargetNavigation Target(string section)
    {
        var go = new GameObject("Knowledge_" + section);
        go.AddComponent<LODGroup>();
        var target = go.AddComponent<KnowledgeTargetNavigation>();
        target.knowledgeSection = section;
        return target;
    }

    [Fact]
    public void ExaminedSectionOpensAndIsSaved()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        var body = scene.Body;
        var gui = new GameObject("GUIController").AddComponent<UltimateSurvival.GUISystem.GUIController>(); // the HUD's prompts, which the tablet hides
        var crosshair = new GameObject("Crosshair").AddComponent<CrosshairManager>(); // its "use" prompt
        crosshair.transform.SetParent(gui.transform);
        crosshair.listOfMessages.Add(new UltimateSurvival.GUISystem.MessageForPlayer());
        J16_FatigueCold.Tablet(scene);
        var pages = scene.Touchscreen.PipboyChangePanelGroup; // the tablet's knowledge page, besides its Idle and Time pages
        var knowledgePage = new ChangePanelGroup.GroupElement(Get<ChangePanel>(scene.Pipboy.knowledge, "changePanel"));
        Set(knowledgePage, "name", "KnowLedge");
        Get<List<ChangePanelGroup.GroupElement>>(pages, "groups").Add(knowledgePage);
        var rover = Target("vehicles_rovers");
        body.animator.Play("Locomotion"); // the engine's: the animator starts in its controller's entry state
        void Examine(KnowledgeTargetNavigation target)
        {
            foreach (var walk in scene.Player.GetComponents<CCDrivenController>()) walk.enabled = false; // on the floor: the stand-in
            scene.Player.IsGrounded.Set(true);                                                           // has no ground to walk on
            Frames(2);
            target.Interact();
            for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        }

        Examine(rover); // the tablet opens on its Idle page and turns to the knowledge page
        Assert.Equal("KnowLedge", pages.GetLastGroup().Name);
        Assert.Equal("vehicles_rovers", ES2.Load<string>("GameData?tag=KnowledgeTargets"));
        Assert.True(rover.InformationWasShow());
        var knowledge = scene.Pipboy.knowledge;
        Assert.True(knowledge.categoryButtons[0].IsCategoryButtonOpen);
        Assert.Equal("Rovers explained", knowledge.pagesObjects[0].PageTextContent.text);
        Assert.True(knowledge.pagesObjects[0].gameObject.activeSelf);

        var again = Target("vehicles_rovers");
        var other = Target("plants_tomato");
        for (int i = 0; i < 5; i++) EngineHost.Frame(0.1f); // they wake and read the save
        Assert.True(again.InformationWasShow());
        Assert.False(other.InformationWasShow());

        void PutAway()
        {
            PlayerAnimatorController.Instance.LookingPipboy(); // the look animation's event: the tablet is up
            scene.Touchscreen.Hide();
            for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        }
        PutAway();
        Examine(again); // a second target of the open section: its category stays open on the page
        Assert.True(knowledge.categoryButtons[0].IsCategoryButtonOpen);
        Assert.Equal("Rovers explained", knowledge.pagesObjects[0].PageTextContent.text);
        PutAway();
        Examine(other);
        Assert.Equal("vehicles_rovers,plants_tomato", ES2.Load<string>("GameData?tag=KnowledgeTargets"));
        Assert.Equal("Tomato explained", knowledge.pagesObjects[0].PageTextContent.text);
    }

    /// <summary>A setting of one category: the tablet's knowledge page starts with it closed, its section linked up to it.</summary>
    [Fact]
    public void OneCategorySettingStarts()
    {
        var scene = GameScene.Build(0);
        var knowledge = scene.Pipboy.knowledge;
        knowledge.AvailableSettings[0].categories.RemoveAt(1); // the asset holds only "Vehicles"
        Frames(2);
        Assert.Single(knowledge.categoryButtons);
        Assert.Same(knowledge.categoryButtons[0].button, knowledge.categoryButtons[0].SectionButtons[0].navigation.selectOnUp);
    }
}
