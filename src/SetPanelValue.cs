/*
 * Tutorial step that ends once a battery's output setting reaches a configured value; the
 * container panel comes from the tutorial object's support component.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "SetPanelValue", menuName = "NewTutorials/SetPanelValue", order = 9)]
public class SetPanelValue : TutorialBaseStep
{
    public PowerContainerPanel powerContainer;
    public float targetedvalue;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        powerContainer = tutorialObject.GetComponent<TutorialSetPanelSupport>().powerContainer;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        // Requires the panel's switch to be a BatteryContainer; the comparison is inclusive, so
        // reaching exactly targetedvalue finishes the step.
        return (powerContainer.elecSubsSwitch as BatteryContainer).valuePowerOut >= targetedvalue;
    }
}
