/*
 * A tutorial step asset that shows its message with no target object and finishes after delay
 * seconds. It counts down by frame time on each UpdateStep call.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvivalMod;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "InformationStep", menuName = "NewTutorials/InformationStep", order = 9)]
public class InformationStep : TutorialBaseStep
{
    [SerializeField]
    private float delay = 10;

    private bool timePassed = false;


    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // Passing null instead of tutorialObject gives this step no target object.
        base.Init(null, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        
        // Decreases the serialized field itself; with the default 10, the step finishes after
        // about 10 seconds of updates.
        delay -= Time.deltaTime;

        if(delay <= 0)
        {
            timePassed = true;
        }

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
       return timePassed;
    }
}
