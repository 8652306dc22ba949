/// <summary>
/// What a button of the tutorial select panel does: start one of the tutorials, or leave. The
/// panel needs one button for each value.
/// </summary>
public enum TutorialSelectPanelButtonAction
{
    BasicMovement,
    BasicBuilding,
    PowerManagment,
    Workbench,
    Chemlab,
    PlantsGrowing,
    ShredderCrushingPrinting,
    HeavyRover,
    MapRadar,
    Exit
}
