/*
 * Runs a tutorial step in which the player carries plants of one species from one greenhouse
 * container to another. Init takes as origin the container of the chosen panel type whose species
 * matches plantSpecialName, and picks the target by type and index. It records the origin's plant
 * count and places mission markers, using a shelf's GroundPlanesM child in place of the shelf. It
 * can also give a plants crate and start a delayed tip coroutine on the greenhouse. UpdateStep
 * drops the origin marker once enough plants have left the origin, then finishes when
 * CheckFinishCondition is satisfied.
 */
using System.Collections;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenu(fileName = "MovePlantStep", menuName = "NewTutorials/GrowingPlants/MovePlantStep", order = 9)]
public class MovePlantStep : TutorialBaseStep
{
    [SerializeField] private string plantSpecialName;
    [SerializeField] private bool addPlantsCrate;
    [SerializeField] private int originContainerIndex;
    [SerializeField] private ControlPanelStep.PanelType originType;
    [SerializeField] private int targetContainerIndex;
    [SerializeField] private ControlPanelStep.PanelType targetType;
    /// <summary>
    /// Number of plants to move; Init may overwrite it with the origin's plant count.
    /// </summary>
    [SerializeField] private int plantsToMove;
    [Header("Tip")]
    [SerializeField] private float delay;
    /// <summary>
    /// Tip key passed to NotificationController.ShowTip; an empty value means no tip is scheduled.
    /// </summary>
    [SerializeField] private string tipID;
    /// <summary>
    /// Origin plant count captured in Init; removals are measured against this baseline.
    /// </summary>
    int originPlants;
    GreenHouse greenHouse;
    
    private GameObject originContainer;
    private GameObject targetContainer;
    private BasePlantsContainer origibPlantsContainer;
    private GameObject shelfPlane;
    /// <summary>
    /// Set once the origin marker has been removed, so UpdateStep removes it only once.
    /// </summary>
    bool isTransporting;
    /// <summary>
    /// Handle of the tip coroutine, which runs on the greenhouse MonoBehaviour because a
    /// ScriptableObject cannot start coroutines itself.
    /// </summary>
    Coroutine showPlantTip;
    /// <summary>
    /// True when the origin has no BasePlantsContainer. It turns off origin tracking in UpdateStep
    /// and stops Init from marking the origin's shelf plane.
    /// </summary>
    bool wereTaken;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
        // Each loop keeps the last matching container, so with two matching incubators the later
        // one becomes the origin. With no match, tutorialObject stays as it was passed.
        switch (originType)
        {
            case ControlPanelStep.PanelType.INCUBATOR:
                foreach (var TestContainer in greenHouse.incubators)
                {
                    if(TestContainer.TryGetComponent<BasePlantsContainer>(out var Container))
                        if (Container.mySpecieName == plantSpecialName)
                            tutorialObject = TestContainer.gameObject;
                }
                break;
            case ControlPanelStep.PanelType.SHELFS:
                foreach (var TestContainer in greenHouse.shelfs)
                {
                    if(TestContainer.TryGetComponent<BasePlantsContainer>(out var Container))
                        if (Container.mySpecieName == plantSpecialName)
                            tutorialObject = TestContainer.gameObject;
                }
                break;
            case ControlPanelStep.PanelType.FIELDS:
                foreach (var TestContainer in greenHouse.fields)
                {
                    if(TestContainer.TryGetComponent<BasePlantsContainer>(out var Container))
                        if (Container.mySpecieName == plantSpecialName)
                            tutorialObject = TestContainer.gameObject;
                }
                break;
        }

        originContainer = tutorialObject;
        // The shelf at targetContainerIndex is the target when targetType matches none of the
        // cases below.
        targetContainer = greenHouse.shelfs[targetContainerIndex].gameObject;
        switch (targetType)
        {
        case ControlPanelStep.PanelType.INCUBATOR:
            targetContainer =  greenHouse.incubators[targetContainerIndex].gameObject;
            break;
        case ControlPanelStep.PanelType.SHELFS:
            targetContainer =  greenHouse.shelfs[targetContainerIndex].gameObject;
            break;
        case ControlPanelStep.PanelType.FIELDS:
            targetContainer =  greenHouse.fields[targetContainerIndex].gameObject;
            break;
        }

        origibPlantsContainer = originContainer.GetComponent<BasePlantsContainer>();
        if (origibPlantsContainer != null)
        {
            wereTaken = false;
            originPlants = origibPlantsContainer.plantsCount;
            // Zero, or a value above the origin's count, becomes that count. For example, with 5
            // plants in the origin, a setting of 0 or 8 becomes 5.
            if (plantsToMove == 0 || plantsToMove > originPlants)
            {
                Debug.Log(plantsToMove);
                Debug.Log(originPlants);
                plantsToMove = originPlants;
            }
        }
        else
        {
            Debug.LogWarning("No plants in container found");
            // Without an origin container, completion depends only on the target's species and
            // count.
            wereTaken = true;
        }

        isTransporting = false;
        
        base.Init(tutorialObject, listener);
        
        if (addPlantsCrate == true)
        {
            int count;
            MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem("PlantsCrate", 1, out count);
            MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(5);
        }

        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(targetContainer.transform, TargetType.Mission);

        // For a shelf origin, the shelf's marker is removed and, if the origin has a plants
        // container, its GroundPlanesM child is marked instead.
        if (originType == ControlPanelStep.PanelType.SHELFS && FindShelfPlane(originContainer.transform))
        {
            shelfPlane = FindShelfPlane(originContainer.transform);
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
            if (!wereTaken)
            {
                MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(shelfPlane.transform, TargetType.Mission);
            }
        }
        if (targetType == ControlPanelStep.PanelType.SHELFS && FindShelfPlane(targetContainer.transform))
        {
            shelfPlane = FindShelfPlane(targetContainer.transform);
            TargetManager.RemoveTransformTarget(targetContainer.transform);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(shelfPlane.transform, TargetType.Mission);
        }

        // An empty tipID ends Init here, so no tip coroutine is started.
        if (tipID == string.Empty)
        {
            return;
        }
            
        // Stops a tip still pending from an earlier Init, so only one tip is scheduled at a time.
        if (showPlantTip != null)
        {
            greenHouse.StopCoroutine(showPlantTip);
            showPlantTip = null;
        }
        
        showPlantTip = greenHouse.StartCoroutine(ShowPlantTip());
    }

    IEnumerator ShowPlantTip()
    {
        yield return new WaitForSeconds(delay);
        MonoSingleton<NotificationController>.Instance.ShowTip(tipID);
    }

    private GameObject FindShelfPlane(Transform Parent)
    {
        // find deep children with name "GroundPlanesM"
        var AllChildren = new System.Collections.Generic.Queue<Transform>();
        AllChildren.Enqueue(Parent);

        while (AllChildren.Count > 0)
        {
            var child = AllChildren.Dequeue();
            if (child.name == "GroundPlanesM")
                return child.gameObject;
            foreach (Transform t in child)
                AllChildren.Enqueue(t);
        }

        return null;
    }
    
    public override void UpdateStep()
    {
        base.UpdateStep();
        // The origin marker is removed once the origin has lost at least plantsToMove plants. With
        // originPlants 5 and plantsToMove 3, this happens when its count is 2 or less.
        if (!wereTaken && isTransporting == false && (originPlants - plantsToMove) >= origibPlantsContainer.plantsCount)
        {
            {
                isTransporting = true;
                // Clears the same marker Init left on the origin: its GroundPlanesM plane for
                // shelf origins that have one, otherwise the step's tutorial object.
                GameObject originPlane = originType == ControlPanelStep.PanelType.SHELFS ? FindShelfPlane(originContainer.transform) : null;
                if (!originPlane)
                    TargetManager.RemoveTransformTarget(tutorialObject.transform);
                else
                    TargetManager.RemoveTransformTarget(originPlane.transform);
            }
        }
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    /// <summary>
    /// With an origin container, two things must hold: the target count is at least plantsToMove,
    /// and the origin count is at most originPlants minus plantsToMove. Without one, only the
    /// target check applies. Either way the target's species must equal plantSpecialName.
    /// </summary>
    public override bool CheckFinishCondition()
    {
        Debug.Log(originPlants-plantsToMove);
        var newPlantName = targetContainer.GetComponent<BasePlantsContainer>().mySpecieName;

        if (origibPlantsContainer == null)
        {
            if (newPlantName == plantSpecialName && !(targetContainer.GetComponent<BasePlantsContainer>().plantsCount < plantsToMove))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            Debug.Log(origibPlantsContainer.plantsCount);
            //if target container got target plants
            if (newPlantName == plantSpecialName && targetContainer.GetComponent<BasePlantsContainer>().plantsCount >= plantsToMove && !((originPlants-plantsToMove) < origibPlantsContainer.plantsCount))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    
    public override void OnStepFinished()
    {
        // Removes the marker Init placed on the target: the GroundPlanesM child for shelf targets
        // that have one, otherwise the container itself.
        GameObject targetPlane = targetType == ControlPanelStep.PanelType.SHELFS ? FindShelfPlane(targetContainer.transform) : null;
        if (!targetPlane)
        {
            TargetManager.RemoveTransformTarget(targetContainer.transform);
        }
        else
            TargetManager.RemoveTransformTarget(targetPlane.transform);

        base.OnStepFinished();
    }
}
