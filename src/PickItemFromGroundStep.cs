/*
 * Runs a tutorial step that finishes once a chosen object is destroyed or inactive in the
 * hierarchy, as when the player picks it up. Init chooses that object one of three ways and passes
 * it to base.Init instead of the given tutorialObject. UpdateStep then polls the check on every
 * update.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PickItemFromGroundStep", menuName = "NewTutorials/GrowingPlants/PickItemFromGroundStep", order = 9)]
public class PickItemFromGroundStep : TutorialBaseStep
{
    GameObject pickedObject;
    [SerializeField] private bool useDynamicObjectName;
    [SerializeField] private string dynamicObjectName;
    [SerializeField] private bool getComponentInChildren;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        if (getComponentInChildren)
        {
            pickedObject = tutorialObject.GetComponentInChildren<Transform>().gameObject;
        }
        else if (useDynamicObjectName)
        {
            // GameObject.Find searches only active objects and returns null when none matches,
            // which lets the step finish on the first check.
            pickedObject = GameObject.Find(dynamicObjectName);
        }
        else
        {
            pickedObject = tutorialObject;
        }
        base.Init(pickedObject, listener);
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
        // Unity's overloaded null comparison is true for destroyed objects, so a destroyed object
        // and a deactivated one both finish the step.
        if (pickedObject == null || !pickedObject.activeInHierarchy)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
