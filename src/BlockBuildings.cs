/*
 * Refreshes the buildings section's category buttons when the start button is clicked, and unlocks
 * buildings by adding a recipe to the inventory.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using static BlockToolUpgrade;

public class BlockBuildings : MonoBehaviour
{    
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the static event holds no handler from
        // a destroyed object.
        DataManager.OnStartButtonClick += OnLoad;
    }

    public void UnlockBuilding(string whatUnlock)
    {
        MonoSingleton<InventoryController>.Instance.AddRecipe(whatUnlock);
    }

    private void OnLoad()
    {
        var buildingsSection = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.buildingsSection;
        if (buildingsSection != null)
        {
            foreach (var category in buildingsSection.simplyCategories)
                category.manageButtons();
        }
    }

    void OnDestroy()
    {
        DataManager.OnStartButtonClick -= OnLoad;
    }
}
