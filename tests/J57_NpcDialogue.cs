/*
 * Drives NPC dialogue through real scenes. Npc builds an inactive NPC with two conversation assets
 * and hooks event components to their nodes through Event and Items. Only then does it activate
 * the NPC, so its components start with every field set. The first test opens the conversation
 * directly and checks each event's effect on the backpack, exp, clock and conversation index; it
 * then saves, loads and opens the next conversation on the rebuilt NPC. The second test feeds
 * controller input through Rewired to pick an answer. Dispose clears DataManager's static instance
 * so that a later test never sees this scene's one.
 */
using System;
using System.Reflection;
using DialogueEditor;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.OccupyMars.TechTree;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>
/// J57 (NPC dialogue): DialogueController.OpenConversation runs the NPC's current conversation through the dialogue
/// manager; the node events the conversation asset wires give items (InventoryEvent; an unknown item gives nothing),
/// exp (AddExpEvent), set the clock (ChangeTimeEvent) and move the NPC to its next conversation (ChangeDialogueEvent).
/// The game saved and loaded, the new scene's NPC (the same ID) reads its index back, so the next conversation opens.
/// </summary>
public class J57_NpcDialogue : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static T Event<T>(GameObject holder, ConversationNode node) where T : BaseDialogueEvent
    {
        // The component is added to holder, and its RunDialogueEvent is registered on the node, so
        // it runs whenever the dialogue manager fires that node's event.
        var e = holder.AddComponent<T>();
        node.Event.AddListener(e.RunDialogueEvent);
        return e;
    }

    static InventoryEvent Items(GameObject holder, ConversationNode node, string item, int amount, int type)
    {
        var e = Event<InventoryEvent>(holder, node);
        Set(e, "itemName", item);
        e.itemAmount = amount;
        // EventType is a non-public nested enum, so the int is converted into it by reflection. As
        // the counts in the tests show, 0 gives the items and 1 takes them.
        Set(e, "eventType", Enum.ToObject(typeof(InventoryEvent).GetNestedType("EventType", BindingFlags.NonPublic), type));
        return e;
    }

    static DialogueController Npc()
    {
        var go = new GameObject("NPC");
        // Inactive while components and fields are added; Unity runs their Awake only when the
        // object is activated at the end.
        go.SetActive(false);
        go.AddComponent<Monitor2>();
        var npc = go.AddComponent<DialogueController>();
        // The ID becomes part of the NPC's save key, Dialogue7 in the test below.
        Set(npc, "dialogueID", 7);

        // Conversation 0: a greeting, then a line whose events give rations, exp, set the clock and move on.
        var first = new GameObject("Conversation0").AddComponent<NPCConversation>();
        var gift = new SpeechNode { Text = "Take these." };
        first.Root = new SpeechNode { Text = "Hello.", Speech = gift };
        Items(first.gameObject, gift, "Ration", 3, 0);
        // An item name the game doesn't know, which the test expects to add nothing to the
        // backpack.
        Items(first.gameObject, gift, "Unknown", 1, 0);
        var exp = Event<AddExpEvent>(first.gameObject, gift);
        Set(exp, "expAmount", 0.5f);
        Set(exp, "ActivityType", TechTreeEnums.ActivityType.BotanyPendriveUsed);
        var time = Event<ChangeTimeEvent>(first.gameObject, gift);
        Set(time, "hour", 21);
        Set(time, "minute", 30);
        var next = Event<ChangeDialogueEvent>(first.gameObject, gift);
        // Points back at this same NPC, so the event moves its own index to conversation 1.
        Set(next, "dialogueController", npc);
        Set(next, "newConversationIndex", 1);

        // Conversation 1: the NPC takes one ration back.
        var second = new GameObject("Conversation1").AddComponent<NPCConversation>();
        second.Root = new SpeechNode { Text = "Spare one?" };
        Items(second.gameObject, second.Root, "Ration", 1, 1);
        // Positions 0 and 1 of this array are the indices that ChangeDialogueEvent and
        // dialogue_index refer to.
        Set(npc, "conversation", new[] { first, second });
        go.SetActive(true);
        return npc;
    }

    [Fact]
    public void NodeEventsGiveItemsExpTimeAndTheNextConversationIsSavedAndOpened()
    {
        var scene = GameScene.NewFreePlay(false, g =>
        {
            g.AddItem("Ration", 9, 10);
            new GameObject("DialogueUI").AddComponent<ConversationManager>();
            // Built inside the scene builder so that the NPC is part of what SaveAndLoad saves and
            // rebuilds.
            Npc();
        });
        var npc = UnityEngine.Object.FindObjectOfType<DialogueController>();
        var devPoints = GameControllerSecond.Instance.DevPointsManager;

        npc.OpenConversation();
        Assert.Equal(3, scene.Backpack.GetItemCount("Ration"));
        Assert.Equal(0, scene.Backpack.GetItemCount("Unknown"));
        // The activity's exp reaches Botany only, so Mechanics stays at zero.
        Assert.True(devPoints.GetCurrentExp(TechTreeEnums.Category.Botany) > 0f);
        Assert.Equal(0f, devPoints.GetCurrentExp(TechTreeEnums.Category.Mechanics));
        Assert.Equal(21, scene.Clock.Hour);
        Assert.Equal(30, scene.Clock.Minute);
        Assert.Equal(1, npc.dialogue_index);

        var loaded = scene.SaveAndLoad(); // the new scene's NPC at its first conversation
        // The index is stored under the NPC's own ID key. The rebuilt NPC starts at conversation 0
        // and must read 1 from here.
        Assert.Equal(1, ES2.Load<DialogueControllerES2>("BuildingSpecificData?tag=Dialogue7").indexToSave);
        var again = UnityEngine.Object.FindObjectOfType<DialogueController>();
        Assert.Equal(1, again.dialogue_index);
        // Runs conversation 1, whose root takes one ration, so 3 go to 2.
        again.OpenConversation();
        Assert.Equal(2, loaded.Backpack.GetItemCount("Ration"));
    }

    [Fact]
    public void TheAnswerThePlayerPicksRunsItsEventsAndTheConversationEnds()
    {
        var scene = GameScene.Build();
        scene.AddItem("Ration", 9, 10);
        var manager = new GameObject("DialogueUI").AddComponent<ConversationManager>();
        var go = new GameObject("NPC");
        go.SetActive(false);
        go.AddComponent<Monitor2>();
        var npc = go.AddComponent<DialogueController>();
        var talk = new GameObject("Conversation").AddComponent<NPCConversation>();
        var no = new OptionNode { Text = "No." };
        var yes = new OptionNode { Text = "Yes.", Speech = new SpeechNode { Text = "Thanks." } };
        talk.Root = new SpeechNode { Text = "Help me?", Options = { no, yes } };
        Items(talk.gameObject, no, "Ration", 5, 0);
        Items(talk.gameObject, yes, "Ration", 2, 0);
        var exp = Event<AddExpEvent>(talk.gameObject, yes.Speech);
        Set(exp, "expAmount", 0.5f);
        Set(exp, "ActivityType", TechTreeEnums.ActivityType.BotanyPendriveUsed);
        Set(npc, "conversation", new[] { talk });
        go.SetActive(true);
        // One frame so the components started by activation are running before the conversation
        // opens.
        Frames(1);

        npc.OpenConversation();
        var input = Rewired.ReInput.players.GetPlayer(0);
        // One step down moves the selection from No to Yes. The axis is zeroed before the submit
        // so the selection moves only once.
        input.SetAxisValue("UIVertical", -1f);
        Frames(1);
        input.SetAxisValue("UIVertical", 0f);
        input.SetButtonState("UISubmit", true);
        // Two frames for the submit to choose the answer and reach Yes's speech node, which
        // carries the exp event.
        Frames(2);
        input.SetButtonState("UISubmit", false);
        // Two rations means only Yes's items were given; No would have given five.
        Assert.Equal(2, scene.Backpack.GetItemCount("Ration"));
        Assert.True(GameControllerSecond.Instance.DevPointsManager.GetCurrentExp(TechTreeEnums.Category.Botany) > 0f);
        Assert.False(manager.IsConversationActive);
    }
}
