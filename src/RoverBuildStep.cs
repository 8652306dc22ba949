/*
 * Tutorial step that waits for a building piece to be completed using materials in the rover's
 * trailer. Init reads the BuildStepByStep stage from the tutorial object and has
 * HeavyRoverTutorialSetup fill the trailer container for that stage. UpdateStep polls the piece's
 * BuildingPiece state until it is Builded, and on finish the step can load the main menu after a
 * delay of delayTimeAfterTask.
 */
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival.Building;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "RoverBuildStep", menuName = "NewTutorials/HeavyRover/RoverBuildStep", order = 9)]
public class RoverBuildStep : TutorialBaseStep
{
    [SerializeField]
    bool loadMainMenuAfterTask;

    [SerializeField]
    float delayTimeAfterTask;

    [SerializeField]
    string tipName;

    ConteinerDataHolder container;
    BuldingStages buildStage;
    RoverEnabler rover;
    Trailer trailer;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        trailer = rover.trailer.GetComponent<Trailer>();
        container = trailer.inventory.GetComponent<ConteinerDataHolder>();
        buildStage = tutorialObject.GetComponent<BuildStepByStep>().m_BuildStage;
        FindObjectOfType<HeavyRoverTutorialSetup>().SetContainerItems(buildStage, container.IC);
        if (tipName != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        if (tutorialObject.GetComponent<BuildingPiece>().State == PieceState.Builded)
            return true;

        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();

        // Runs after base.OnStepFinished, and the coroutine is hosted by DataManager.Instance
        // rather than by this step.
        if (loadMainMenuAfterTask)
            DataManager.Instance.StartCoroutine(MonoSingleton<TutorialHelper>.Instance.LoadMainMenu(delayTimeAfterTask));
    }
}
