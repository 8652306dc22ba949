/*
 * Tutorial step that finishes as soon as the ShredderEntryCheck on its tutorial object reports an
 * item destroyed.
 */
using UnityEngine;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using PELLANOR.VehiclePhysics2.Modules;
using Freeplay.Data;

[CreateAssetMenu(fileName = "UseShredderStep", menuName = "NewTutorials/Shredder/UseShredderStep", order = 9)]
public class UseShredderStep : TutorialBaseStep
{
    private ShredderEntryCheck shredderEntryCheck;

    public override void Init(GameObject tutorialObject,
        NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        // Unlike the other shredder steps, this one keeps the tutorialObject it is given, which
        // must carry a ShredderEntryCheck; the check is fetched after base.Init.
        shredderEntryCheck = tutorialObject.GetComponent<ShredderEntryCheck>();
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
        if (shredderEntryCheck.IsItemDestroyed)
        {
            return true;
        }

        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }
}
