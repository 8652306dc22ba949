/*
 * After the base setup coroutine ends, this marks the intro base's first tutorial complete if that
 * intro is active. It copies the recipe inventory into recipeInventoryCopy and calls ToggleButton
 * with false for the tablet's Inventory and Build buttons.
 */
using Evlemex.OccupyMars.IntroBaseNewSystem;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class BasicBuildingTutorialSetup : TutorialSetup
{
    List<string> recipeInventoryCopy = new List<string>();

    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();

        // The singleton is tested for presence first, so scenes without the intro initializer skip
        // the completion call.
        if (MonoSingleton<IntroBaseNewSystemInitializer>.Instance && MonoSingleton<IntroBaseNewSystemInitializer>.Instance.TutorialActive)
        {
            MonoSingleton<IntroBaseNewSystemInitializer>.Instance.CompleteFirstTutorial();
        }

        MonoSingleton<InventoryController>.Instance.CopyRecipeInventory(recipeInventoryCopy);

        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.BUILD, false);

        // Clearing LastBuilded makes BuildStepHelper's loop wait for a new placement rather than
        // stop on an earlier one.
        GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.LastBuilded = null;
    }
}
