/*
 * Tutorial step that targets the crane camera button and finishes once the rover panel reports
 * that the crane camera is enabled. When changeCamera is set, Init first toggles the player's
 * camera if the TPP camera object is active.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenu(fileName = "EnableCraneCamera", menuName = "NewTutorials/HeavyRover/EnableCraneCameraStep", order = 9)]
public class EnableCraneCamera : TutorialBaseStep
{
    [SerializeField]
    bool changeCamera = true;
    RoverPanelController panel;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        panel = MonoSingleton<CrainManipulation>.Instance.RPC;
        tutorialObject = panel.craneCameraButton.gameObject;

        // The activeSelf check keeps the toggle from firing when the TPP camera object is
        // inactive.
        if (changeCamera && GameControllerSecond.cameraTypeToggler.TPPCameraScript.gameObject.activeSelf)
            GameControllerSecond.cameraTypeToggler.changeCamera();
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
        return panel.craneCameraEnabled;
    }
}
