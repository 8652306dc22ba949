/*
 * Connects the spotty area quests to scene objects: the drag builder that assembles Spotty, the
 * dialogue controllers, two part sockets and the transform lists for each step. Several Before
 * methods switch the dialogue, unlock a socket and subscribe an After handler to an event. That
 * handler unsubscribes and ends the mission through QuestController. AfterPartCoverInsert and
 * AfterArmInsert finish their steps without the event: each places the part if its socket is still
 * empty and sets the same dialogue index.
 */
using System.Collections.Generic;
using cakeslice;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Get all quest references in scene object. Place it on scene
/// </summary>
public class QuestReferenceGetterSpottyArea : QuestReferenceGetter
{
    [SerializeField]
    private DragBuilder spottyDragBuilder;

    [SerializeField]
    private DialogueController dialogueController;

    [SerializeField]
    private ChangeDialogueEvent changeGarryDialogueEvent;

    [SerializeField]
    private List<Transform> spottyAreaInsertPartCover = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaTalkToGarry = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaPickupSpottysArm = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaAssembleySpotty = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaPickupLightPoleItems = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaBuildLightPole = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaConnectLightPoles = new List<Transform>();

    [SerializeField]
    private List<Transform> spottyAreaPickUpCable = new List<Transform>();

    [SerializeField]
    private Mission insertPartCoverMission;

    [SerializeField]
    private Mission talkToGarryMission;

    [SerializeField]
    private Mission assembleySpottyMission;

    [SerializeField]
    private Socket partArmSocket;

    [SerializeField]
    private Socket partCoverSocket;

    #region Magic methods not accessible in other classes

    /// <summary>
    /// Use this method to add quest specific logic before quest name: lightPoleBuildQuest.
    /// </summary>
    public void BeforeLightPoleBuild()
    {
        // The recipe name has to match the key used by the inventory and by the building
        // categories.
        string buildThatRecipeName = "LightPole";
        //Adding part of recipe on client, because inventory is not sync yet
        if (!MonoSingleton<InventoryController>.Instance.recipeInventory.Contains(buildThatRecipeName))
        {
            MonoSingleton<InventoryController>.Instance.AddRecipe(buildThatRecipeName);
            //enabling lightpole in recipeList
            BuildingsSection sectionController = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.buildingsSection;
            // If the buildings section is missing, the recipe is still added and only the category
            // buttons are left untouched.
            if (sectionController != null)
            {
                // Every category is handed the recipe name through manageButtons.
                foreach (SimpleCategory category in sectionController.simplyCategories)
                {
                    category.manageButtons(buildThatRecipeName);
                }
            }
        }
    }

    /// <summary>
    /// Use this method to add quest specific logic after quest name: lightPoleBuildQuest.
    /// </summary>
    public void AfterLightPoleBuild()
    {
    }

    /// <summary>
    /// Use this method to add quest specific logic before quest name: spottyInsertPartCoverQuest.
    /// </summary>
    public void BeforePartCoverInsert()
    {
        // Index 1 is the conversation shown while the cover insert is pending; index 2 follows
        // once the cover is in.
        dialogueController.SetConversationIndex(1);
        spottyDragBuilder.SpottyPartCoverInsertAction += AfterPartCoverInsertAction;
        // Clearing notSnap on the cover socket lets the part snap into it from this step on.
        partCoverSocket.notSnap = false;
    }

    /// <summary>
    /// Use this method to add quest specific logic after quest name: spottyInsertPartCoverQuest.
    /// </summary>
    public void AfterPartCoverInsertAction()
    {
        dialogueController.SetConversationIndex(2);
        // Detaching right away makes the handler run once for each BeforePartCoverInsert.
        spottyDragBuilder.SpottyPartCoverInsertAction -= AfterPartCoverInsertAction;
        MonoSingleton<QuestController>.Instance.QuestEnd(insertPartCoverMission);
    }

    public void AfterPartCoverInsert()
    {
        // Socket index 1 is the one checked and filled for the cover step; if no part is there,
        // the target part is created directly.
        if (!spottyDragBuilder.GetSockets()[1].AddedPart)
        {
            spottyDragBuilder.CreateTargetPart(1);
        }
        dialogueController.SetConversationIndex(2);
        // Removing a handler that is not attached does nothing, so this line works whether or not
        // the insert event has already fired.
        spottyDragBuilder.SpottyPartCoverInsertAction -= AfterPartCoverInsertAction;
    }

    public void BeforeTalkToGarry()
    {
        // Any conversation index change on Garry's dialogue counts as having talked to him.
        changeGarryDialogueEvent.OnConversationIndexChange += AfterTalkToGarry;
    }

    public void AfterTalkToGarry()
    {
        changeGarryDialogueEvent.OnConversationIndexChange -= AfterTalkToGarry;
        MonoSingleton<QuestController>.Instance.QuestEnd(talkToGarryMission);
        // The arm socket accepts snapping only after the talk with Garry ends.
        partArmSocket.notSnap = false;
    }

    public void BeforeArmInsert()
    {
    }

    public void AfterArmInsertAction()
    {
        // Index 3 follows the arm insert; AfterArmInsert sets the same index.
        dialogueController.SetConversationIndex(3);
        MonoSingleton<QuestController>.Instance.QuestEnd(assembleySpottyMission);
    }

    public void AfterArmInsert()
    {
        // Socket index 0 is checked and filled for the arm step, mirroring socket 1 in
        // AfterPartCoverInsert.
        if (!spottyDragBuilder.GetSockets()[0].AddedPart)
        {
            spottyDragBuilder.CreateTargetPart(0);
        }
        dialogueController.SetConversationIndex(3);
    }

    #endregion


    #region Getters

    /// <summary>
    /// The getters hand out the serialized lists themselves, not copies.
    /// </summary>
    public List<Transform> GetSpottyAreaPickUpCable()
    {
        return spottyAreaPickUpCable;
    }

    public List<Transform> GetSpottyAreaInsertPartCover()
    {
        return spottyAreaInsertPartCover;
    }

    public List<Transform> GetSpottyAreaTalkToGarry()
    {
        return spottyAreaTalkToGarry;
    }

    public List<Transform> GetSpottyAreaPickupSpottysArm()
    {
        return spottyAreaPickupSpottysArm;
    }

    public List<Transform> GetSpottyAreaAssembleySpotty()
    {
        return spottyAreaAssembleySpotty;
    }

    public List<Transform> GetSpottyAreaPickupLightPoleItems()
    {
        return spottyAreaPickupLightPoleItems;
    }

    public List<Transform> GetSpottyAreaBuildLightPole()
    {
        return spottyAreaBuildLightPole;
    }

    public List<Transform> GetSpottyAreaConnectLightPoles()
    {
        return spottyAreaConnectLightPoles;
    }

    #endregion
}
