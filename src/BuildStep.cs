/*
 * A tutorial step asset that waits until the tracked building piece is named buildingName and is
 * in the configured PieceState. Init first makes sure the player has the recipe: if it is missing,
 * Init adds it and calls manageButtons with the name on each category of the buildings section.
 * For the Planned state, Init also starts the helper's piece-tracking coroutine. UpdateStep then
 * checks the helper's targetPiece on every call.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenu(fileName = "BuildStep", menuName = "NewTutorials/BasicBuilding/BuildStep", order = 9)]
public class BuildStep : TutorialBaseStep
{
    /// <summary>
    /// Must equal m_PieceName of the tracked piece for the step to finish.
    /// </summary>
    [SerializeField] private string buildingName;
    [SerializeField] private PieceState state;

    private BuildStepHelper helper;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        helper = tutorialObject.GetComponent<BuildStepHelper>();

        // The recipe is added, and the category buttons refreshed, only when the player does not
        // already have it.
        if (!MonoSingleton<InventoryController>.Instance.recipeInventory.Contains(buildingName))
        {
            MonoSingleton<InventoryController>.Instance.AddRecipe(buildingName);
            BuildingsSection buildingsSection = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.buildingsSection;
            // The buildings section can be null, in which case the recipe is still added but no
            // category is refreshed.
            if(buildingsSection != null)
            {
                foreach (SimpleCategory category in buildingsSection.simplyCategories)
                {
                    category.manageButtons(buildingName);
                }
            }
           
        }

        if (state == PieceState.Planned)
            helper.StartCoroutine(helper.BuildingPieceRefUpdate());
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        // All three must hold. A null targetPiece short-circuits to false before State or
        // m_PieceName is read.
        if (helper.targetPiece && helper.targetPiece.State == state && helper.targetPiece.m_PieceName == buildingName)
            return true;

        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }
}
