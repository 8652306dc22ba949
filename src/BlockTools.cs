/*
 * Unlocks a tool by adding its named recipe to the inventory controller.
 */
using UltimateSurvival;
using UnityEngine;

public class BlockTools : MonoBehaviour
{
    public void UnlockTool(string whatUnlock)
    {
        MonoSingleton<InventoryController>.Instance.AddRecipe(whatUnlock);
    }
}
