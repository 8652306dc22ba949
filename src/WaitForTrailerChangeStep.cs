/*
 * Tutorial step that marks the rover's trailer and waits until the scene's TrailerChanger stops
 * working, then removes the marker.
 */
using UnityEngine;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using PELLANOR.VehiclePhysics2.Modules;
using Freeplay.Data;

[CreateAssetMenu(fileName = "WaitForTrailerChangeStep", menuName = "NewTutorials/Shredder/WaitForTrailerChangeStep", order = 9)]
public class WaitForTrailerChangeStep : TutorialBaseStep
{
    [SerializeField]
    private string tipName;
    private RoverEnabler rover;
    private TrailerChanger asd;
    public override void Init(GameObject tutorialObject, 
        NewTutorialController listener)
    {
        rover = FindObjectOfType<RoverEnabler>();
        asd = FindObjectOfType<TrailerChanger>();
        // The marker sits 0.5 units above the trailer and is parented to the trailer's parent.
        tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(rover.trailer.transform, new Vector3(0f, 0.5f, 0f));

        if (tipName != "")
        {
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        }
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
        // Only isWorking is read: if the changer is already idle when the step begins, the step
        // ends on its first update.
        if(!asd.isWorking)
        {           
            return true;
        }
        return false;
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();
        base.OnStepFinished();
    }
}
