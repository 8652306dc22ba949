/*
 * Tutorial step that waits for the player to use the control chosen by selectedKey: opening the
 * tablet, switching to the third-person camera, or turning on the flashlight. Init resets the flag
 * and fetches the helmet TutorialHUD. For the tablet case it also starts the Pipboy tutorial HUD
 * after base.Init. UpdateStep polls CheckFinishCondition every frame.
 */
using Evlemex.OccupyMars.IntroBaseNewSystem;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ControlsStep", menuName = "NewTutorials/BasicMovement/ControlsStep", order = 9)]
public class ControlsStep : TutorialBaseStep
{
    [SerializeField] PlayerStateTypes selectedKey;
    private bool condition;

    TutorialHUD tutorialHUD;

    private enum PlayerStateTypes : int
    {
        TABLET,
        TPP,
        FLASHLIGHT
    }

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        condition = false;
        tutorialHUD = UltimateSurvivalMod.GameControllerSecond.helmetGUI.GetComponent<TutorialHUD>();
        
        base.Init(tutorialObject, listener);

        if (selectedKey == PlayerStateTypes.TABLET)
        {
            FindObjectOfType<PipboyGUI>().TutorialHUD.BeginTutorial();
        }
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
        switch (selectedKey)
        {
            case PlayerStateTypes.TABLET:
                condition = MonoSingleton<PlayerTouchscreen>.Instance.opened;
                break;

            case PlayerStateTypes.TPP:
                // In the TPP case the HUD's blocked keys are cleared on every poll, before the
                // active state of the third-person camera object is read.
                tutorialHUD.RemoveBlockedKeys();
                condition = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript.gameObject.activeSelf;
                break;

            case PlayerStateTypes.FLASHLIGHT:
                condition = MonoSingleton<PlayerAndSuitParams>.Instance.flashLightEnabled();
                break;
        }

        // If selectedKey matches no case, condition keeps its last value.
        return condition;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }
}
