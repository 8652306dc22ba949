/*
 * Tutorial step in which the player unloads the trailer at the unloading trigger. Init highlights
 * the unload button with white text, leaves the third-person camera, marks a point below the
 * trigger and clears isDuringUnload. The step finishes once that flag is true again, then removes
 * the marker and restores the button.
 */
using UnityEngine;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils;
using PELLANOR.VehiclePhysics2.Modules;
using Freeplay.Data;

[CreateAssetMenu(fileName = "UnloadTrailerStep", menuName = "NewTutorials/Shredder/UnloadTrailerStep", order = 9)]
public class UnloadTrailerStep : TutorialBaseStep
{
    private RoverEnabler rover;
    private RoverPanelController roverPanel;
    private LimoOnTrigger unloadingTrigger;
    private GameObject unloadButton;

    public override void Init(GameObject tutorialObject,
        NewTutorialController listener)
    {    
        rover = FindObjectOfType<RoverEnabler>();
        roverPanel = FindObjectOfType<RoverPanelController>();

        // The button is the object holding the first DoOnInteract under the unload panel.
        unloadButton = roverPanel.unloadPanel.GetComponentInChildren<DoOnInteract>().gameObject;

        MonoSingleton<TutorialHelper>.Instance.HighlightButton(unloadButton, true);

        // changeCamera is called only when the third-person camera object is active.
        if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript.gameObject.activeSelf)
        {
            UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.changeCamera();
        }

        unloadingTrigger = FindObjectOfType<LimoOnTrigger>();
        tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(unloadingTrigger.transform, new Vector3(0f, -3f, 0f));

        // Must be cleared before the first update: ShredderTutorialSetup leaves it true, which
        // would end the step at once.
        MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = false;
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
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
        if (MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload)
        {
            return true;
        }

        return false;
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();

        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(unloadButton);

        base.OnStepFinished();
    }
}
