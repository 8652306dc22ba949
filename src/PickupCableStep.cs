/*
 * Tutorial step that ends once its cable object is destroyed or missing. Init gets the cable from
 * the support component, optionally searching near the player first, finishes at once when no
 * cable is found, and otherwise moves the mission marker from the tutorial object to the cable.
 */
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PickupCableStep", menuName = "NewTutorials/PickupCableStep", order = 9)]
public class PickupCableStep : TutorialBaseStep
{
    public GameObject cable;
    
    [SerializeField]
    private bool isDynamicFindCable;

    [SerializeField]
    private bool searchCableInSupporter;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        var supporter = tutorialObject.GetComponent<TutorialPickupCableSupporter>();

        if (isDynamicFindCable)
        {
            // The supporter searches a radius of 1 and replaces its cable only when a collider
            // with PowerDragCable is found.
            supporter.FindCable(1);
        }

        if (supporter.cableTransform)
        {
            cable = supporter.cableTransform.gameObject;
        }

        base.Init(tutorialObject, listener);

        if (searchCableInSupporter)
        {
            // Finishes immediately when no drag cable lies within radius 2 of the tutorial object;
            // the return skips the marker change.
            if(FindCable(2) == false)
            {
                OnStepFinished();
                return;
            }
        }

        if (cable == null)
        {
            OnStepFinished();
            return;
        }

        TargetManager.RemoveTransformTarget(tutorialObject.transform);
        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(cable.transform, TargetType.Mission);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        // Unity's overloaded null check is also true once the cable GameObject has been destroyed.
        if (cable == null) { return true; }
        return false;
    }

    public bool FindCable(float searchRadius)
    {
        var sphereOverlapResult =
            Physics.OverlapSphere(tutorialObject.transform.position, searchRadius);
        return sphereOverlapResult.Any(foundCollider => foundCollider.GetComponent<PowerDragCable>() != null);
    }
}
