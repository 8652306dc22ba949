/*
 * Tutorial step that ends once a switch panel's summed input reaches a configured value; the panel
 * comes from the tutorial object's support component.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectToTransformer", menuName = "NewTutorials/ConnectToTransformer", order = 9)]
public class ConnectToTransformer : TutorialBaseStep
{
    public PowerSwitchPanel powerContainer;
    public float targetedvalue;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        powerContainer = tutorialObject.GetComponent<TutorialConnectToTransformerSupport>().powerContainer;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        // The panel is refreshed before allValueInput is read; the comparison is inclusive, so a
        // value equal to targetedvalue finishes the step.
        powerContainer.updateAllPanel();
        return powerContainer.elecSubsSwitch.allValueInput >= targetedvalue;
    }
}
