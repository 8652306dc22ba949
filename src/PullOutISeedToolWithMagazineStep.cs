/*
 * A pull-out step that also requires the seed tool to hold a given species. Init finds the
 * SeedTool under the local player and then runs the parent Init with a null object. The finish
 * check needs the selected hotbar item to be named itemName and the tool's currentSpeciesName to
 * equal plantSpecialName.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenu(fileName = "PullOutISeedToolWithMagazineStep", menuName = "NewTutorials/GrowingPlants/PullOutISeedToolWithMagazineStep", order = 9)]
public class PullOutISeedToolWithMagazineStep : PullOutItemStep
{
    [SerializeField] private string plantSpecialName;

    protected SeedTool seedTool;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // Passing true includes inactive children, so the tool is found even while it is not held.
        seedTool = GameController.LocalPlayer.GetComponentInChildren<SeedTool>(true);
        base.Init(null, listener);
    }

    protected override bool IsItemInHotbar()
    {
        // The slot and its item are checked before the name is read, so an empty selection returns
        // false.
        if (!MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot())
            return false;
        
        if (!MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot().ItemHolder.CurrentItem)
            return false;
        
        return MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot().ItemHolder.CurrentItem.Name == itemName &&
               seedTool.currentSpeciesName.Equals(plantSpecialName);
    }
}
