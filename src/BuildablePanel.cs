/*
 * Starts placement from a build menu entry: chooseBuildObj hides the touchscreen controls, then
 * makes the piece's buildable object the local player's selected buildable.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvival.Buildables;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UltimateSurvivalMod;

public class BuildablePanel : ChangePanel
{
    public void chooseBuildObj(BuildingPiece buildableObject)
    {
        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
        GameController.LocalPlayer.SelectedBuildable.Set(buildableObject.BuildableObject);
    }
}
