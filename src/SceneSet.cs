/// <summary>
/// Names one set of scenes that DataManager registers with SceneLoadingQueueManager and loads
/// together. None is 0, so an unassigned field reads as None; DataManager uses None for a queue
/// built on the fly.
/// </summary>
[System.Serializable]
public enum SceneSet
{
    None,
    Menu,
    Intro,
    Standard,
    Freeplay,
    IntroNewSystem,
    FreeplayAfterIntro,
    DestroyedBaseAfterIntro,
    TuTPowManagment,
    TutWorkbench,
    TuTChemlab,
    TuTBasicMovement,
    TutBasicBuilding,
    TutPlantsGrowing,
    TutShredderCrushingPrinting,
    TutHeavyRover,
    TutRadar
}
