/*
 * Tutorial step that finishes once the fuse status reported by the chosen fuse box matches
 * desiredFuseStatus. Init finds the box by index on a PowerTutorialFuseHelper in the tutorial
 * object's parents and subscribes to its change event; the handler records the switch state only
 * for events whose last flag is false.
 */
using DG.Tweening;
using Evlemex.OccupyMars.Tutorial;
using Evlemex.OccupyMars.FuseManagement;
using UnityEngine;

[CreateAssetMenu(fileName = "SwitchFuse", menuName = "NewTutorials/SwitchFuse", order = 16)]
public class SwitchFuse : TutorialBaseStep
{
    /// <summary>
    /// Starts true, so a step wanting true can finish on its first update.
    /// </summary>
    [SerializeField] private bool fuseStatus = true;
    [SerializeField] private bool desiredFuseStatus;
    [SerializeField] private FuseBox targetFuseBox;
    [SerializeField] private int fuseBoxIndex;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        targetFuseBox = tutorialObject.GetComponentInParent<PowerTutorialFuseHelper>().fuseBoxes[fuseBoxIndex];
        targetFuseBox.eventAfterChange += GetFuseStatus;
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
        if (desiredFuseStatus == fuseStatus)
        {
            return true;
        }
        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }

    private void GetFuseStatus(FuseBox fusebox, Fuse fuse, bool anyAction)
    {
        if(anyAction)
        {
            return;
        }
        fuseStatus = fuse.fuseSwitch.IsOn;
    }

}
