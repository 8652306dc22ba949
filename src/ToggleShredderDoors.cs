/*
 * Tutorial step that points at the shredder lever and finishes once the BigShredder's door state
 * equals targetBoolValue. One class therefore serves for both opening (true) and closing (false)
 * the doors. It shows an optional tip and removes the mission point when done.
 */
using UnityEngine;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using PELLANOR.VehiclePhysics2.Modules;
using Freeplay.Data;

[CreateAssetMenu(fileName = "ToggleShredderDoors", menuName = "NewTutorials/Shredder/ToggleShredderDoors", order = 9)]
public class ToggleShredderDoors : TutorialBaseStep
{
    [SerializeField]
    private string tipName;
    [SerializeField]
    private bool targetBoolValue;

    private BigShredder shredder;
    private ShredderLever shredderLever;


    public override void Init(GameObject tutorialObject,
        NewTutorialController listener)
    {
        shredder = FindObjectOfType<BigShredder>();
        shredderLever = FindObjectOfType<ShredderLever>();
        // The marker is parented to the lever's parent and sits at the lever's position.
        tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(shredderLever.transform, new Vector3(0f,0f,0f));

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
        // If the door already matches when the step begins, it finishes on the first update.
        if (shredder.IsDoorOpen == targetBoolValue)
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
