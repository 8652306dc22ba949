/*
 * Tutorial step that has the player print one recipe on the shredder printer. Init limits the
 * recipe inventory to itemName, regenerates the crafting list and highlights that recipe's slot,
 * which is highlighted again on every update and each time the monitor is used. The recipe
 * inspector's add-button event drives ToggleButton, which lets the add button work only while this
 * recipe is inspected. A click sets the flag that ends the step, and finishing undoes the
 * highlights and subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.UI.Target;

[CreateAssetMenuAttribute(fileName = "PrintRecipeStep", menuName = "NewTutorials/Shredder/PrintRecipeStep", order = 9)]
public class PrintRecipeStep : TutorialBaseStep {
    [SerializeField]
    private string itemName;
    [SerializeField]
    private float refreshResourcesAmount;
    private BigShredder shredder;
    private RecipeInspectorCustomCanvas recipeInspector;
    private Button addButton;
    private Monitor2 monitor2;        
    private bool isItemPrinted;
    private TutorialPrinterRecipes tutorialPrinterRecipes;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        // The shredder is taken from the ShredderTutorialSetup on the tutorial object rather than
        // found by a scene search.
        shredder = tutorialObject.GetComponent<ShredderTutorialSetup>().ShredderBuilding.GetComponent<BigShredder>();
        recipeInspector = shredder.shredderPrinterPanel.RecipeInspector;
        addButton = recipeInspector.GetFirstSelected().GetComponent<Button>();
        recipeInspector.onAddButtonValueChanged += ToggleButton;                
        tutorialPrinterRecipes = shredder.GetComponent<TutorialPrinterRecipes>();
        shredder.shredderPrinterPanel.craftingList.searchRecipes("");
        shredder.shredderPrinterPanel.craftingList.CreateNavigationSearch();
        tutorialObject = shredder.shredderPrinterPanel.gameObject;
        monitor2 = shredder.GetComponentInChildren<Monitor2>();
        monitor2.DoOnInteract.AddListener(FindAndHighlightButton);
        // Clearing and then adding itemName before GenerateRecipes leaves that recipe as the only
        // entry in the recipe inventory when the list is rebuilt.
        MonoSingleton<InventoryController>.Instance.recipeInventory.Clear();
        MonoSingleton<InventoryController>.Instance.recipeInventory.Add(itemName);
        shredder.shredderPrinterPanel.craftingList.GenerateRecipes();
        FindAndHighlightButton();         
        base.Init(tutorialObject, listener);
    }

    private GameObject FindItemInPrinting(RecipeSlot[] recipes) {

        foreach (RecipeSlot item in recipes) {
            // Slots without a result are skipped, so their Name is never read.
            if (item.Result != null && item.Result.Name == itemName) {
                return item.gameObject;
            }
        }
        return null;
    }

    private void FindAndHighlightButton() {
        MonoSingleton<TutorialHelper>.Instance.HighlightButton(FindItemInPrinting(tutorialPrinterRecipes.shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>(true)), false);
    }

    public override void UpdateStep() {
        base.UpdateStep();
        FindAndHighlightButton();
        if (CheckFinishCondition()) {
            OnStepFinished();
        }        
    }

    public override bool CheckFinishCondition() {
        return isItemPrinted;
    }

    public override void OnStepFinished() {
        // Unsubscribing here keeps ToggleButton from running after the step ends.
        recipeInspector.OnCancelForce();
        recipeInspector.onAddButtonValueChanged -= ToggleButton;
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(FindItemInPrinting(shredder.GetComponent<TutorialPrinterRecipes>().shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>(true)));
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(addButton.gameObject);
        monitor2.DoOnInteract.RemoveListener(FindAndHighlightButton);
        addButton.onClick.RemoveAllListeners();
        base.OnStepFinished();
    }

    private void ToggleButton(bool active) {
        // Listeners are cleared at the start of each call so the printed-flag listener is never
        // added twice.
        addButton.onClick.RemoveAllListeners();
        MonoSingleton<TutorialHelper>.Instance.HighlightButton(FindItemInPrinting(shredder.GetComponent<TutorialPrinterRecipes>().shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>(true)), false);
        // The inspected slot is matched by its GameObject name; for example, itemName Drill needs
        // a slot named Recipe Slot (Drill). Any other slot leaves the add button disabled and
        // unhighlighted.
        if (!recipeInspector.InspectedSlot.name.Equals("Recipe Slot (" + itemName + ")")) {
            MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(addButton.gameObject);
            addButton.interactable = false;
            return;
        }            
        // When active is false for the matching slot, interactable keeps its previous value and no
        // listener is attached.
        if (active) {
            addButton.interactable = true;
            addButton.onClick.AddListener(() => {
                isItemPrinted = true;
            });
            MonoSingleton<TutorialHelper>.Instance.HighlightButton(addButton.gameObject, false);
        } 
    }        
}
