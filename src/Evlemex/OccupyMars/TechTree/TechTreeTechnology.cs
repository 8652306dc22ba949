/*
 * Drives one node of the tech tree: it tracks which of the node's recipes are met, marks the
 * matching requirement boxes, and moves the node through Locked, Unlocked, ToClaim and Completed.
 * Init and ManageUIApperance pull the node's record from the controller's technology data by id,
 * and from it copy the sprite, flags, features and recipe lists. checkRecipe, CheckReceipes and
 * ManageReceipes move met recipes from the uncompleted list to the completed list and record each
 * finished box in unlockedRecipesIndexes. Once every recipe is met and the node was set Unlocked
 * before, it becomes ToClaim; buying it spends its costs, runs the features' after-research
 * actions and reports the node as researched to the controller. For nodes that need the table,
 * recipes met through checkRecipe are kept in tableRecipes so they can be revoked, which drops a
 * ToClaim node back to Locked.
 */
using LeTai.TranslucentImage;
using System;
using System.Collections.Generic;
using Mirror;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.UI.Mechanics;
using Evlemex.UI.View.Common;
using Evlemex.UI.View.Sidebar;
using Evlemex.UI.View.Tools;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.XR;
using Evlemex.OccupyMars.UI.PanelGlass;
using Image = UnityEngine.UI.Image;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreeTechnology : MonoBehaviour, ISelectHandler
    {
        /// <summary>
        /// Set by Init or by the two-argument ManageUIApperance; gives access to the technology
        /// data, the feature lookup and the shared technologyStatus table.
        /// </summary>
        private TreeController controller;

        private float lastClicked = 0;
        /// <summary>
        /// Key for this node's record in controller.technologyData and for its entry in
        /// controller.technologyStatus.
        /// </summary>
        [SerializeField] private int technologyId;
        /// <summary>
        /// Each cost must be affordable for IsAvailableToBuy, and BuyTechnology spends each one;
        /// GetCostsList replaces the list with the data's own.
        /// </summary>
        [SerializeField] private List<TechnologyCost> technologyCosts = new();
        /// <summary>
        /// Overwritten in Init from the data's unlockInTable. While it is true and the panel is not
        /// in remote mode, the node shows the Locked sprite and cannot be bought.
        /// </summary>
        [SerializeField] private bool isTechTreeTableRequired = false;

        [SerializeField]
        private string technologyDescription;

        /// <summary>
        /// Filled from the data's sprite by ManageUIApperance.
        /// </summary>
        private Sprite technologyImage = null;
        [SerializeField] private string technologyName;

        /// <summary>
        /// Copied from the data; when true it disables the button, shows notAvailableSprite, blocks
        /// buying and makes OnTechnologyResearchedSub do nothing.
        /// </summary>
        [SerializeField] private bool notAvailable;

        [SerializeField] private bool isBeta;

        [SerializeField] private GameObject isBetaGameObject;

        /// <summary>
        /// Entries in another category, or marked to force show, each add one requirement box after
        /// the recipe boxes.
        /// </summary>
        [SerializeField] private List<TechTreeTechnologyRequirement> technologiesRequired = new();

        /// <summary>
        /// Found in Init as the first TextMeshProUGUI among the children; ManageUIApperanceColors
        /// looks it up again if it is still null.
        /// </summary>
        [Space] private TextMeshProUGUI itemName;
        [SerializeField] public Image itemImage;
        [SerializeField] public Image buttonImage;
        [SerializeField] public Button itemButton;
        [SerializeField] public Image categoryImage;
        /// <summary>
        /// Both keys come from the data in ManageUIApperance; Init turns them into the name and
        /// description text.
        /// </summary>
        [SerializeField] private KeyTranslation translationKey;
        [SerializeField] private KeyTranslation descriptionKey;

        [SerializeField] private bool loaded;

        /// <summary>
        /// Rebuilt from the data's feature ids through controller.GetFeature; each DoAfterResearch
        /// runs when the node is researched.
        /// </summary>
        [SerializeField] private List<global::TechTree.SimpleFeatures> featuresToUnlock = new();

        [SerializeField] private List<TreeBaseReceipe> allReceipes = new();
        [SerializeField] private List<TreeBaseReceipe> allReceipesFreePlay = new();


        /// <summary>
        /// Cache for GetHowManyRequirementsBoxesAreOnUI; nothing resets it, so later changes to
        /// recipes or requirements do not change the count.
        /// </summary>
        private bool howManyRequirementsBoxesAreOnUICalculated = false;
        private int howManyRequirementsBoxesAreOnUI = 0;

        /// <summary>
        /// reqList indices of the recipe boxes marked done. It is appended to in completion order,
        /// not kept sorted, which is why the mapping loops build a SortedSet.
        /// </summary>
        private List<int> unlockedRecipesIndexes = new();

        /// <summary>
        /// Met recipes, appended in the order they are completed.
        /// </summary>
        public List<TreeBaseReceipe> completedReceipes = new();
        private UnityEvent OnClaim;
        private UnityEvent OnCompleteClick;
        private UnityEvent OnIncompleteClick;
        /// <summary>
        /// The story-mode and free-play open recipes; UncompletedReceipes picks one by game mode.
        /// </summary>
        public List<TreeBaseReceipe> uncompletedReceipes = new();
        public List<TreeBaseReceipe> uncompletedReceipesFreeplay = new();

        public TechTreeEnums.TechnologyState techState = TechTreeEnums.TechnologyState.Locked;
        [SerializeField] public GameObject notAvailableSprite = null;

        /// <summary>
        /// The record fetched from controller.technologyData; GetCategory reads it, so it has to be
        /// fetched first.
        /// </summary>
        private global::TechTree.SimpleTechnology data;


        /// <summary>
        /// Supplies the color and the button and box sprites for each state; if it is unset,
        /// ManageUIApperanceColors takes it from the parent.
        /// </summary>
        [SerializeField] private global::TechTree.TreeCategory treeCategory;

        [SerializeField] private UILineController lineController;

        /// <summary>
        /// Requirement boxes: the first AllReceipes.Count entries belong to recipes, and the boxes
        /// for required technologies follow them.
        /// </summary>
        [SerializeField] private List<TechTreeRequirementElement> reqList;

        [SerializeField] private TechTreeRequirementPanel requirements;

        #region OnSelect references
        /// <summary>
        /// panelTechTree also supplies InRemoteMode, which gates the table rules, and RemotePanel,
        /// whose inventory is charged when the node is bought.
        /// </summary>
        [Header("OnSelect references")]
        [SerializeField] private Evlemex.OccupyMars.UI.ChangePanel.ChangePanel changePanelTechTree;
        [SerializeField] private TechTreePanel panelTechTree;
        #endregion
        /// <summary>
        /// Recipes completed by checkRecipe or CheckReceipes. These are the ones RevokeOneRecipe
        /// can undo; ManageReceipes completions are not added here.
        /// </summary>
        private List<TreeBaseReceipe> tableRecipes = new();
        /// <summary>
        /// Box index of the tableRecipes entry at the same position; the two lists are always added
        /// to and removed from together.
        /// </summary>
        private List<int> unlockedRecipesIndexesSaved = new();

        public TreeController Controller { get => controller; }
        public int TechnologyId => technologyId;
        public List<TechnologyCost> TechnologyCosts => technologyCosts;

        public bool IsTechTreeTableRequired => isTechTreeTableRequired;

        [HideInInspector]
        public string TechnologyDescription => technologyDescription;

        [HideInInspector]
        public Sprite TechnologyImage => technologyImage;

        public string TechnologyName => technologyName;

        public bool NotAvailable => notAvailable;
        public bool IsBeta => isBeta;

        [HideInInspector]
        public List<global::TechTree.SimpleFeatures> FeaturesToUnlock => featuresToUnlock;
        public List<TechTreeTechnologyRequirement> TechnologiesRequired => technologiesRequired;

        /// <summary>
        /// Recipe boxes plus one box per required technology in another category or marked
        /// ForceShowOnInfoPanel. Example: 3 recipes and 2 requirements, one of them in another
        /// category, give 4.
        /// </summary>
        int GetHowManyRequirementsBoxesAreOnUI()
        {
            if(howManyRequirementsBoxesAreOnUICalculated)
                return howManyRequirementsBoxesAreOnUI;

            howManyRequirementsBoxesAreOnUI = AllReceipes.Count;
            for(int i=0; i<TechnologiesRequired.Count; i++)
            {
                if(this.GetCategory() != TechnologiesRequired[i].TechnologiesRequiredToUnlock.GetCategory() || TechnologiesRequired[i].ForceShowOnInfoPanel)
                {
                    howManyRequirementsBoxesAreOnUI++;
                }
            }

            howManyRequirementsBoxesAreOnUICalculated = true;

            return howManyRequirementsBoxesAreOnUI;
        }

        /// <summary>
        /// In free play the free-play list is used only when it has entries; otherwise the story
        /// list serves both modes.
        /// </summary>
        public List<TreeBaseReceipe> AllReceipes
        {
            get
            {
                if (DataManager.Instance.GetMode() == GameMode.FreePlay && allReceipesFreePlay.Count > 0)
                {
                    return allReceipesFreePlay;
                }
                else return allReceipes;
            }
        }

        public List<TreeBaseReceipe> UncompletedReceipes
        {
            // Unlike AllReceipes, there is no fallback when the free-play list is empty: free play
            // always gets uncompletedReceipesFreeplay.
            get => DataManager.Instance.GetMode() == GameMode.FreePlay ? uncompletedReceipesFreeplay : uncompletedReceipes;
            set { if (DataManager.Instance.GetMode() == GameMode.FreePlay) uncompletedReceipesFreeplay = value; else uncompletedReceipes = value; }
        }

        public KeyTranslation DescriptionKey => descriptionKey;
        public bool Loaded { get => loaded; set => loaded = value; }
        public UILineController LineController { get => lineController; set => lineController = value; }
        public Evlemex.OccupyMars.UI.ChangePanel.ChangePanel ChangePanelTechTree { get => changePanelTechTree; set => changePanelTechTree = value; }
        public TechTreePanel PanelTechTree { get => panelTechTree; set => panelTechTree = value; }

        private bool technologyBeforeUnlocked = false;
        private bool forceUnlocked = false;

        /// <summary>
        /// Sets the state that decides which recipes listen for events. It does not touch visuals;
        /// ChangeState does that.
        /// </summary>
        public void setState(TechTreeEnums.TechnologyState newState)
        {
            // A force-unlocked node only accepts Completed from then on.
            if(forceUnlocked && newState != TechTreeEnums.TechnologyState.Completed)
                return;

            // CheckIfCompleted needs this flag, so a node never set Unlocked cannot reach ToClaim
            // through its recipes.
            if(newState == TechTreeEnums.TechnologyState.Unlocked)
                technologyBeforeUnlocked = true;
            if (newState != TechTreeEnums.TechnologyState.Locked)
            {
                // Runs before the loop below: for any state but Locked every recipe in AllReceipes
                // is detached first (tableRecipes are attached again), then the new state's
                // events are assigned and stay.
                unAssigneAllRecipes();
            }

            foreach (TreeBaseReceipe receipe in UncompletedReceipes)
            {
                // Find-blueprint, pickup and centrifuge recipes get their events in every state;
                // any other recipe gets them only once the node is Unlocked.
                if(receipe is TreeFindBlueprintRecipe || receipe is TreePickupReceipe || receipe is TreeCentrifugeItemCreatedReceipe || newState == TechTreeEnums.TechnologyState.Unlocked )
                    receipe.assigneEvents(this);
            }

            techState = newState;
        }
        /// <summary>
        /// Detaches every recipe of the current mode, then puts events back on the table recipes
        /// while the table is required.
        /// </summary>
        void unAssigneAllRecipes()
        {
            foreach (TreeBaseReceipe receipe in AllReceipes)
            {
                receipe.unAssigneEvents();
            }
            if (isTechTreeTableRequired)
            {
                foreach (TreeBaseReceipe itemReceipe in tableRecipes)
                {
                    itemReceipe.assigneEvents(this);
                } 
            }
        }

        public void deInit()
        {
            unAssigneAllRecipes();
        }

        /// <summary>
        /// Order matters: data must be fetched before the recipes are prepared, and ManageReceipes
        /// needs reqList and treeCategory to mark boxes that are already met.
        /// </summary>
        public void Init(TreeController controller)
        {

            this.controller = controller;
            data = controller.technologyData.GetTechnology(technologyId);
            itemName = GetComponentInChildren<TextMeshProUGUI>();
            // Overwrites the serialized value, so the data decides whether the table is needed.
            isTechTreeTableRequired = data.unlockInTable;
            foreach (TreeBaseReceipe receipe in AllReceipes)
            {
                receipe.Init();
            }
            ManageReceipes();
            itemButton = GetComponent<Button>();
            buttonImage = GetComponent<Image>();

            // Without a translation key the label is left empty, and the serialized name stays in
            // technologyName.
            if (translationKey != KeyTranslation.None)
            {
                technologyName = Language.Get(translationKey);
                itemName.text = technologyName;
            }
            else
                itemName.text = "";

            if (descriptionKey != KeyTranslation.None)
                technologyDescription = Language.Get(descriptionKey);
        }

        /// <summary>
        /// Updates colors and sprite for a state but does not store it; callers set techState and
        /// technologyStatus themselves.
        /// </summary>
        public void ChangeState(TechTreeEnums.TechnologyState state)
        {
            if(forceUnlocked && state != TechTreeEnums.TechnologyState.Completed)
                return;

            ManageUIApperanceColors(state);
            SetStateSprite(state);
            
            // For ToClaim, OnClaim takes the place of the line update when it is set; otherwise
            // the line controller shows the node as unlocked without requirements.
            if (state == TechTreeEnums.TechnologyState.ToClaim)
            {
                if (OnClaim != null)
                {
                    OnClaim.Invoke();
                }
                else if (lineController != null)
                {
                    lineController.TechnologyUnlockedNoReq();
                }
            }
            else if (state == TechTreeEnums.TechnologyState.Locked)
            {
                if (lineController != null)
                {
                    lineController.TechnologyLockedNoReq();
                }
            }
        }

        /// <summary>
        /// A table node in any state but Completed keeps the Locked sprite outside remote mode.
        /// Example: a ToClaim table node with the panel not remote shows Locked.
        /// </summary>
        public void SetStateSprite(TechTreeEnums.TechnologyState state)
        {
            if (state != TechTreeEnums.TechnologyState.Completed &&
                isTechTreeTableRequired &&
                !panelTechTree.InRemoteMode)
            {
                // Load the sprite for locked state
                this.buttonImage.sprite = treeCategory.GetTechSprite(TechTreeEnums.TechnologyState.Locked);
            }
            else
            {
                // Load the sprite for the state
                this.buttonImage.sprite = treeCategory.GetTechSprite(state);
            }
        }

        /// <summary>
        /// Rebuilds the feature list only when the id exists in the data; otherwise the current
        /// list stays.
        /// </summary>
        public void getFeatureList()
        {
            if (controller.technologyData.IsExist(technologyId))
            {
                data = controller.technologyData.GetTechnology(technologyId);
                featuresToUnlock.Clear();
                for (int i = 0; i < data.featuresList.Count; i++)
                {
                    featuresToUnlock.Add(controller.GetFeature(data.featuresList[i]));
                }
            }
        }

        /// <summary>
        /// Assigning the list reference means the node and the data share one cost list object.
        /// </summary>
        public void GetCostsList()
        {
            if (controller.technologyData.IsExist(technologyId))
            {
                data = controller.technologyData.GetTechnology(technologyId);
                technologyCosts = data.technologyCosts;
            }
        }


        /// <summary>
        /// Gives the label, item image, button and category image the single color that the
        /// category assigns to the state.
        /// </summary>
        public void ManageUIApperanceColors(TechTreeEnums.TechnologyState state)
        {
            if (!treeCategory)
            {
                treeCategory = transform.parent.GetComponent<global::TechTree.TreeCategory>();
            }

            Color color = treeCategory.GetColor(state);

            if (this.itemName == null)
            {
                this.itemName = GetComponentInChildren<TextMeshProUGUI>();
            }

            itemName.color = color;
            itemImage.color = color;
            buttonImage.color = color;
            categoryImage.color = color;
        }


        /// <summary>
        /// Sets the controller first, because the overload below reads technologyData and
        /// GetFeature through it.
        /// </summary>
        public void ManageUIApperance(TechTreeEnums.TechnologyState state, TreeController _controller)
        {
            this.controller = _controller;
            ManageUIApperance(state);
        }

        /// <summary>
        /// Applies the state visuals, then refreshes the node from its data record if one exists.
        /// </summary>
        public void ManageUIApperance(TechTreeEnums.TechnologyState state)
        {
            ChangeState(state);

            if (controller.technologyData.IsExist(technologyId))
            {
                data = controller.technologyData.GetTechnology(technologyId);
                technologyImage = data.sprite;
                notAvailable = data.notAvailable;
                isBeta = data.isBeta;

                // Falls back to the Button on this object when itemButton is unset.
                if (itemButton)
                {
                    this.itemButton.interactable = !notAvailable;
                }
                else
                {
                    GetComponent<Button>().interactable = !notAvailable;
                }
                
                // image apppearance
                itemImage.sprite = data.sprite;


                //Adding gameobject name
                this.name = data.technologyName;

                //Setting Not available sprite
                if (notAvailableSprite)
                {
                    if (notAvailable)
                    {
                        notAvailableSprite.SetActive(true);
                    }
                    else
                    {
                        notAvailableSprite.SetActive(false);
                    }
                }

                if (isBetaGameObject)
                {
                    if (isBeta)
                    {
                        isBetaGameObject.SetActive(true);
                    }
                    else
                    {
                        isBetaGameObject.SetActive(false);
                    }
                }

                translationKey = data.translationName;
                descriptionKey = data.description;

                // Both uncompleted lists are reset to the full recipe lists below, but
                // completedReceipes and unlockedRecipesIndexes are left as they were.
                featuresToUnlock.Clear();
                for (int i = 0; i < data.featuresList.Count; i++)
                {
                    featuresToUnlock.Add(controller.GetFeature(data.featuresList[i]));
                }


                allReceipes.Clear();
                for (int i = 0; i < data.receipeList.Count; i++)
                {
                    allReceipes.Add(data.receipeList[i]);
                }
                uncompletedReceipes.Clear();
                uncompletedReceipes.AddRange(allReceipes);

                allReceipesFreePlay.Clear();
                for (int i = 0; i < data.receipeListFreeplay.Count; i++)
                {
                    allReceipesFreePlay.Add(data.receipeListFreeplay[i]);
                }
                uncompletedReceipesFreeplay.Clear();
                uncompletedReceipesFreeplay.AddRange(allReceipesFreePlay);

            }
            else
            {
                // Without a record the object gets a fixed name and the label shows technologyName
                // as it stands.
                this.name = "Brak danych";
                itemName.text = this.TechnologyName;
            }
        }

        /// <summary>
        /// Compares counts, not contents. Example: 3 recipes and 3 completed give true only if the
        /// node was set Unlocked before or was force researched with blueprint.
        /// </summary>
        public bool CheckIfCompleted()
        {
            return completedReceipes.Count == AllReceipes.Count && technologyBeforeUnlocked;
        }

        /// <summary>
        /// Checks in order: the table rule, the ToClaim state, availability, then each cost's
        /// IsAffordable, stopping at the first failure.
        /// </summary>
        public bool IsAvailableToBuy()
        {
            if (isTechTreeTableRequired && !panelTechTree.InRemoteMode)
                return false;

            if (techState != TechTreeEnums.TechnologyState.ToClaim)
                return false;
            if (notAvailable)
                return false;

            foreach (TechnologyCost cost in technologyCosts)
            {
                if (cost.IsAffordable(this) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Spends without checking affordability; OnTechnologyResearchedUsePoint runs
        /// IsAvailableToBuy first.
        /// </summary>
        void BuyTechnology()
        {
            foreach (TechnologyCost cost in technologyCosts)
            {
                cost.SpendForCost(this);
            }
            OnTechnologyResearchedSub();
        }

        /// <summary>
        /// Handles one recipe: an open one whose conditions now hold is completed and its box
        /// marked, and a completed table recipe whose conditions fail is revoked. A recipe in
        /// neither list is ignored.
        /// </summary>
        public void checkRecipe(TreeBaseReceipe receipe)
        {
            int indexuncompleted = UncompletedReceipes.IndexOf(receipe);
            int indexcompleted = completedReceipes.IndexOf(receipe);
            if (indexuncompleted >= 0)
            {
                if (UncompletedReceipes[indexuncompleted].CheckReceipeConditions())
                {
                    completedReceipes.Add(UncompletedReceipes[indexuncompleted]);
                    if (isTechTreeTableRequired)
                    {
                        completedReceipes[^1].assigneEvents(this);
                    }

                    UncompletedReceipes[indexuncompleted].unAssigneEvents();
                    UncompletedReceipes.RemoveAt(indexuncompleted);


                    // Maps the position in the uncompleted list back to the requirement box. Each
                    // box already completed, taken in ascending order, at or before the box reached
                    // so far shifts it right by one. Example: with unlockedRecipesIndexes {0, 1},
                    // uncompleted index 0 is box 2.
                    int index = indexuncompleted;
                    // A SortedSet is needed because each shift can carry index past a later box,
                    // so the boxes must be visited in ascending order.
                    foreach (int i in new SortedSet<int>(unlockedRecipesIndexes))
                    {
                        if (index >= i)
                        {
                            index++;
                        }
                    }
                    unlockedRecipesIndexes.Add(index);

                    // Shows the box as done and sets its text to the recipe's full description.
                    reqList[index].transform.parent.gameObject.GetComponent<Image>().sprite = treeCategory.GetReqSprite(TechTreeEnums.TechnologyState.Completed);
                    reqList[index].reqState = TechTreeEnums.TechnologyState.Completed;
                    reqList[index].Description = completedReceipes[^1].GetFullDescription();


                    // Recorded with its box so RevokeOneRecipe can find the box again.
                    tableRecipes.Add(receipe);
                    unlockedRecipesIndexesSaved.Add(index);

                    // When the last recipe is met the node becomes ToClaim, the shared status is
                    // updated and the lines of the required technologies are switched on.
                    if (CheckIfCompleted())
                    {
                        Evlemex.OccupyMars.UI.Notification.NotificationController.Instance.PushConsoleMessage(
                            TechnologyName + " - " + Language.Get(KeyTranslation.RequirementsCompleted),
                            Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);

                        techState = TechTreeEnums.TechnologyState.ToClaim;
                        controller.technologyStatus[TechnologyId] = techState;
                        ChangeState(techState);
                        foreach (TechTreeTechnologyRequirement techTree in TechnologiesRequired)
                        {
                            if (techTree.TechnologiesRequiredToUnlock && techTree.TechnologiesRequiredToUnlock.TryGetComponent(out UILineController lineController))
                            {
                                lineController.ActivatedReqLinesIfReqCompleted();
                            }
                        }
                    }
                    else
                    {
                        // Not finished yet, so only the colors are refreshed from the stored
                        // status.
                        ManageUIApperanceColors(controller.technologyStatus[TechnologyId]);
                    }

                }
            }
            else if (isTechTreeTableRequired && indexcompleted >= 0 && !completedReceipes![indexcompleted].CheckReceipeConditions())
            {
                RevokeOneRecipe(receipe);
            }
        }

        /// <summary>
        /// Goes over a copy because RevokeOneRecipe removes entries from tableRecipes.
        /// </summary>
        void OnRemoteEnd()
        {
            foreach (TreeBaseReceipe receipe in new List<TreeBaseReceipe>(tableRecipes))
            {
                RevokeOneRecipe(receipe);
            }
        }

        /// <summary>
        /// A Completed node only forgets its table records; a ToClaim node goes back to Locked and
        /// switches off the required technologies' lines; any other state is left alone.
        /// </summary>
        void RevokeRecipe()
        {
            if (techState == TechTreeEnums.TechnologyState.Completed)
            {
                tableRecipes.Clear();
                unlockedRecipesIndexesSaved.Clear();
                return;
            }
            if (techState != TechTreeEnums.TechnologyState.ToClaim)
                return;
            techState = TechTreeEnums.TechnologyState.Locked;
            controller.technologyStatus[TechnologyId] = techState;
            ChangeState(techState);
            foreach (TechTreeTechnologyRequirement techTree in TechnologiesRequired)
            {
                if (techTree.TechnologiesRequiredToUnlock && techTree.TechnologiesRequiredToUnlock.TryGetComponent(out UILineController lineController))
                {
                    lineController.DeactivatedReqLinesIfReqCompleted();
                }
            }
        }

        /// <summary>
        /// Only a recipe also in tableRecipes is revoked, since its box is found through the shared
        /// position in unlockedRecipesIndexesSaved.
        /// </summary>
        void RevokeOneRecipe(TreeBaseReceipe receipe)
        {
            int indexcompleted = completedReceipes.IndexOf(receipe);
            int indextable = tableRecipes.IndexOf(receipe);
            if (indexcompleted >= 0 && indextable >= 0)
            {
                // Put back at its box's place among the open recipes (its box less the boxes done
                // before it), so checkRecipe maps it to its own box again.
                int position = unlockedRecipesIndexesSaved[indextable];
                foreach (int k in unlockedRecipesIndexes)
                {
                    if (k < unlockedRecipesIndexesSaved[indextable])
                    {
                        position--;
                    }
                }
                UncompletedReceipes.Insert(position, completedReceipes[indexcompleted]);
                UncompletedReceipes[position].assigneEvents(this);
                completedReceipes[indexcompleted].unAssigneEvents();
                completedReceipes.RemoveAt(indexcompleted);
                reqList[unlockedRecipesIndexesSaved[indextable]].transform.parent.gameObject.GetComponent<Image>().sprite = treeCategory.GetReqSprite(TechTreeEnums.TechnologyState.Locked);
                reqList[unlockedRecipesIndexesSaved[indextable]].reqState = TechTreeEnums.TechnologyState.Locked;
                // unlockedRecipesIndexes also holds boxes done by ManageReceipes, so the box is
                // removed by its number, not by the table position.
                unlockedRecipesIndexes.Remove(unlockedRecipesIndexesSaved[indextable]);
                unlockedRecipesIndexesSaved.RemoveAt(indextable);
                tableRecipes.RemoveAt(indextable);
                // Losing a recipe means a ToClaim node no longer qualifies, so RevokeRecipe sets
                // it back to Locked.
                if (techState == TechTreeEnums.TechnologyState.ToClaim)
                {
                    RevokeRecipe();
                }
                else
                {
                    ManageUIApperanceColors(controller.technologyStatus[TechnologyId]);
                }
            }
        }

        /// <summary>
        /// techIndex counts the technology boxes from 1, after the recipe boxes. Example: 3 recipes
        /// and techIndex 1 mark reqList[3]; 0 or a value past the box count is ignored.
        /// </summary>
        public void setRequiredTechReqUnlocked(int techIndex)
        {
            if (uncompletedReceipes != null && technologiesRequired != null)
            {
                int reqNum = AllReceipes.Count;
                if (techIndex > 0 && (reqNum + techIndex) <= GetHowManyRequirementsBoxesAreOnUI())
                {
                    reqList[reqNum + techIndex - 1].transform.parent.gameObject.GetComponent<Image>().sprite = treeCategory.GetReqSprite(TechTreeEnums.TechnologyState.Completed);
                    reqList[reqNum + techIndex - 1].reqState = TechTreeEnums.TechnologyState.Completed;
                    // Each forced-shown requirement that is Completed rewrites the description, so
                    // when several match, the last one is kept.
                    foreach (TechTreeTechnologyRequirement techTree in TechnologiesRequired)
                    {
                        if (techTree.ForceShowOnInfoPanel && techTree.TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Completed)
                            reqList[reqNum + techIndex - 1].Description = Language.Get(KeyTranslation.BlueprintTechtreeUnlockedView) + ": " + techTree.TechnologiesRequiredToUnlock.TechnologyName;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: a Completed or unavailable node does nothing. Otherwise the features' actions
        /// run before the state becomes Completed and the controller is told.
        /// </summary>
        void OnTechnologyResearchedSub()
        {
            if (techState != TechTreeEnums.TechnologyState.Completed && !notAvailable)
            {
                for (int i = 0; i < featuresToUnlock.Count; i++)
                {
                    if (featuresToUnlock[i].DoAfterResearch != null)
                        featuresToUnlock[i].DoAfterResearch.Invoke();
                }

                setState(TechTreeEnums.TechnologyState.Completed);
                controller.OnTechnologyResearched(this);
                if (lineController)
                {
                    lineController.TechnologyUnlocked();
                    // A force-unlocked node also forces its line controller to show its
                    // requirement lines as active.
                    if(forceUnlocked)
                    {
                        lineController.ForceUnlocked = true;
                        lineController.IsActiveRequirement = true;
                        lineController.ActivatedReqLinesIfReqCompletedForce();
                    }
                }
            }
        }

        /// <summary>
        /// Picks the alert clip index in SoundManager.Instance.alertsClips by category; categories
        /// without a case share the default entry.
        /// </summary>
        int changeAlertClip()
        {
            int alertClipIndex;
            switch (this.GetCategory())
            {
                case TechTreeEnums.Category.Materials:
                    alertClipIndex = 114;
                    break;
                case TechTreeEnums.Category.Botany:
                    alertClipIndex = 120;
                    break;
                case TechTreeEnums.Category.Chemistry:
                    alertClipIndex = 116;
                    break;
                case TechTreeEnums.Category.Electricity:
                    alertClipIndex = 115;
                    break;
                case TechTreeEnums.Category.Mechanics:
                    alertClipIndex = 118;
                    break;
                default:
                    alertClipIndex = 119;
                    break;
            }
            return alertClipIndex;
        }

        /// <summary>
        /// The normal buy path: after the checks it plays the alert, charges the remote inventory
        /// for table inventory recipes, drops the table records so they can no longer be revoked,
        /// and then buys.
        /// </summary>
        public void OnTechnologyResearchedUsePoint()
        {
            if (IsAvailableToBuy())
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                    SoundManager.Instance.alertsClips[changeAlertClip()]);

                if (isTechTreeTableRequired && tableRecipes.Count != 0)
                {
                    foreach (TreeBaseReceipe receipe in tableRecipes)
                    {
                        int indexcompleted = completedReceipes.IndexOf(receipe);
                        if (receipe is TreeTableInventoryRecipe tableRecipe)
                        {
                            panelTechTree.RemotePanel.RemoveItemFromInventory(tableRecipe.itemname, tableRecipe.itemCount);
                        }
                        completedReceipes[indexcompleted].unAssigneEvents();
                    }
                    tableRecipes.Clear();
                    unlockedRecipesIndexesSaved.Clear();
                }
                BuyTechnology();
            }
        }
        public void SetID(int id)
        {
            technologyId = id;
        }
        public void SetTechnologyCosts(List<TechnologyCost> technologyCosts)
        {
            this.technologyCosts = technologyCosts;
        }

        /// <summary>
        /// Starts fresh recipe lists, but unlockedRecipesIndexes is not reset. As in checkRecipe, a
        /// met recipe's place among the open ones is shifted past each box already done, which
        /// gives its own box.
        /// </summary>
        public void ManageReceipes()
        {
            completedReceipes = new List<TreeBaseReceipe>();
            UncompletedReceipes = new List<TreeBaseReceipe>();

            int i = 0;
            foreach (TreeBaseReceipe receipie in AllReceipes)
            {
                if (receipie.CheckReceipeConditions())
                {
                    // Example with an empty unlockedRecipesIndexes: recipes A met, B open, C met
                    // give A box 0, and C starts at 1 and is shifted past box 0 to box 2.
                    int index = UncompletedReceipes.Count;
                    foreach (int k in unlockedRecipesIndexes)
                    {
                        if (i >= k)
                        {
                            index++;
                        }
                    }
                    unlockedRecipesIndexes.Add(index);

                    // These completions are not added to tableRecipes, so they cannot be revoked
                    // later.
                    reqList[index].transform.parent.gameObject.GetComponent<Image>().sprite = treeCategory.GetReqSprite(TechTreeEnums.TechnologyState.Completed);
                    reqList[index].reqState = TechTreeEnums.TechnologyState.Completed;
                    completedReceipes.Add(receipie);
                }
                else
                {
                    UncompletedReceipes.Add(receipie);
                }
                i++;
            }
        }
        /// <summary>
        /// Walks from the end so that RemoveAt does not shift entries not yet checked. Each box
        /// marked then lies above the positions still to be mapped, so their mapping is unchanged.
        /// </summary>
        public void CheckReceipes()
        {
            for (int i = UncompletedReceipes.Count - 1; i >= 0; i--)
            {
                if (UncompletedReceipes[i].CheckReceipeConditions())
                {
                    int index = i;
                    foreach (int k in new SortedSet<int>(unlockedRecipesIndexes))
                    {
                        if (index >= k)
                        {
                            index++;
                        }
                    }
                    unlockedRecipesIndexes.Add(index);
                    completedReceipes.Add(UncompletedReceipes[i]);
                    if (isTechTreeTableRequired)
                    {
                        completedReceipes[^1].assigneEvents(this);
                    }
                    tableRecipes.Add(completedReceipes[^1]);
                    unlockedRecipesIndexesSaved.Add(index);
                    reqList[index].transform.parent.gameObject.GetComponent<Image>().sprite = treeCategory.GetReqSprite(TechTreeEnums.TechnologyState.Completed);
                    reqList[index].reqState = TechTreeEnums.TechnologyState.Completed;
                    UncompletedReceipes[i].unAssigneEvents();
                    UncompletedReceipes.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Invokes OnCompleteClick or OnIncompleteClick only if it is set, and logs which one ran.
        /// </summary>
        public void CallEventTryUnlock(bool isUnlock)
        {
            if (isUnlock)
            {
                this.OnCompleteClick?.Invoke();
                Debug.Log("OnCompleteClick");
            }
            else
            {
                this.OnIncompleteClick?.Invoke();
                Debug.Log("OnIncompleteClick");
            }
        }

        /// <summary>
        /// Reads the fetched record, so it fails before Init or another fetch has set data.
        /// </summary>
        public TechTreeEnums.Category GetCategory()
        {
            return data.category;
        }

        /// <summary>
        /// Both button and OnTechnologyResearched go through the checked buy path.
        /// </summary>
        public void OnButtonClickedActionButton()
        {
            OnTechnologyResearchedUsePoint();
        }

        /// <summary>
        /// Researches with no cost or buy checks, then completes the node's blueprint recipes.
        /// </summary>
        public void OnTechnologyResearchedForce()
        {
            OnTechnologyResearchedSub();
            this.UnlockAllBlueprintsRecipes();
        }

        /// <summary>
        /// The flags are set first, so recipe completions cannot move the node's state or visuals
        /// away from Completed, and the node counts as once unlocked.
        /// </summary>
        public void OnTechnologyResearchedForceWithBlueprint()
        {
            technologyBeforeUnlocked = true;
            forceUnlocked = true;
            this.UnlockAllBlueprintsRecipes();
            this.OnTechnologyResearchedSub();
        }

        /// <summary>
        /// Works on the story list directly, whatever the game mode, and passes each recipe through
        /// checkRecipe so the boxes and state update as usual.
        /// </summary>
        public void OnTechnologyUnlockedReceipesForce()
        {
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                SoundManager.Instance.alertsClips[changeAlertClip()]);
            foreach (TreeBaseReceipe receipe in allReceipes)
            {
                receipe.isCompleted = true;
                checkRecipe(receipe);
            }
        }

        public void OnTechnologyResearched()
        {
            OnTechnologyResearchedUsePoint();
        }

        /// <summary>
        /// Called by the Unity event system when this node becomes selected.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            onSelectionMethods(this.gameObject);
        }

        /// <summary>
        /// Expects TechTreeUIData on the grandparent, which records the node as last selected; the
        /// change panel gets it too, and the tree scrolls until it is on screen.
        /// </summary>
        public void onSelectionMethods(GameObject gameObject)
        {
            transform.parent.parent.GetComponent<TechTreeUIData>().LastSelectedTechNode = gameObject;
            changePanelTechTree.SetLastSelected(gameObject);
            panelTechTree.ScrollToTargetIfIsNotOnScreen(gameObject.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Goes over a copy of the story list, because checkRecipe can remove recipes from the open
        /// list.
        /// </summary>
        void UnlockAllBlueprintsRecipes()
        {
            foreach (TreeBaseReceipe receipe in new List<TreeBaseReceipe>(uncompletedReceipes))
            {
                if (receipe is TreeFindBlueprintRecipe)
                {
                    TreeFindBlueprintRecipe recipeFind = receipe as TreeFindBlueprintRecipe;
                    receipe.isCompleted = true;
                    recipeFind.UnlockBlueprintIfNotUnlocked();
                    checkRecipe(receipe);
                }
            }
        }

        /// <summary>
        /// Links a required node with a flag that gives it a box even when it shares this node's
        /// category.
        /// </summary>
        [Serializable]
        public class TechTreeTechnologyRequirement
        {
            [SerializeField] private TechTreeTechnology technologiesRequiredToUnlock;
            [SerializeField] private bool forceShowOnInfoPanel;

            public TechTreeTechnology TechnologiesRequiredToUnlock { get => technologiesRequiredToUnlock; set => technologiesRequiredToUnlock = value; }
            public bool ForceShowOnInfoPanel { get => forceShowOnInfoPanel; set => forceShowOnInfoPanel = value; }
        }
    }
}
