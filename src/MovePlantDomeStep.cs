/*
 * Runs a tutorial step in which the player moves plants from a greenhouse container into the dome
 * field. Init picks the origin container by panel type and index and makes the dome field the
 * mission target. It can also give the player a plants crate, and it swaps a shelf container's
 * marker for the shelf's nested GroundPlanesM object. UpdateStep polls CheckFinishCondition on
 * every update; the check passes once the dome field holds at least plantsToMove plants of species
 * plantSpecialName. OnStepFinished then removes a mission target, but only when a shelf plane was
 * found.
 */
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenu(fileName = "MovePlantDomeStep", menuName = "NewTutorials/GrowingPlants/MovePlantDomeStep", order = 9)]
public class MovePlantDomeStep : TutorialBaseStep
{
    /// <summary>
    /// Species name that the dome field's mySpecieName must equal, by exact string comparison, for
    /// the step to finish.
    /// </summary>
    [SerializeField] private string plantSpecialName;
    [SerializeField] private bool addPlantsCrate;
    /// <summary>
    /// Index into the greenhouse list that originType selects; Init throws if it is out of range
    /// for that list.
    /// </summary>
    [SerializeField] private int originContainerIndex;
    /// <summary>
    /// Chooses which greenhouse list originContainerIndex indexes: incubators, shelfs or fields.
    /// Any other value keeps the passed tutorialObject as the origin.
    /// </summary>
    [SerializeField] private ControlPanelStep.PanelType originType;
    [SerializeField] private int targetContainerIndex;
    [SerializeField] private ControlPanelStep.PanelType targetType;
    /// <summary>
    /// Minimum plant count the dome field must reach; zero or less finishes the step as soon as the
    /// species matches.
    /// </summary>
    [SerializeField] private int plantsToMove;
    private GreenHouse greenHouse;
    private DomeField dome;
    
    private GameObject originContainer;
    private GameObject targetContainer;
    private GameObject shelfPlane;
    bool isTransporting;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        var tutorialPlants = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>();
        greenHouse = tutorialPlants.GreenHouse;
        dome = tutorialPlants.DomeField;
        // The switch overwrites the tutorialObject parameter, so base.Init below receives the
        // origin container instead of the object that was passed in.
        switch (originType)
        {
        case ControlPanelStep.PanelType.INCUBATOR:
            tutorialObject =  greenHouse.incubators[originContainerIndex].gameObject;
            break;
        case ControlPanelStep.PanelType.SHELFS:
            tutorialObject =  greenHouse.shelfs[originContainerIndex].gameObject;
            break;
        case ControlPanelStep.PanelType.FIELDS:
            tutorialObject =  greenHouse.fields[originContainerIndex].gameObject;
            break;
        }

        originContainer = tutorialObject;
        // The target is always the dome field, whatever targetType and targetContainerIndex hold.
        targetContainer = dome.gameObject;

        isTransporting = false;
        
        base.Init(tutorialObject, listener);
        
        // Gives one PlantsCrate to the hotbar and selects slot 5 so the crate is in hand.
        if (addPlantsCrate == true)
        {
            int count;
            MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem("PlantsCrate", 1, out count);
            MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(5);
        }
        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(targetContainer.transform, TargetType.Mission);

        // For a shelf origin, the nested GroundPlanesM object is stored and the marker on the
        // origin transform is removed. FindShelfPlane runs once for the test and again for the
        // value.
        if (originType == ControlPanelStep.PanelType.SHELFS && FindShelfPlane(originContainer.transform))
        {
            shelfPlane = FindShelfPlane(originContainer.transform);
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
        }
        // If the dome field contains a GroundPlanesM descendant and targetType is SHELFS, the
        // mission marker moves from the dome to that plane.
        if (targetType == ControlPanelStep.PanelType.SHELFS && FindShelfPlane(targetContainer.transform))
        {
            shelfPlane = FindShelfPlane(targetContainer.transform);
            TargetManager.RemoveTransformTarget(targetContainer.transform);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(shelfPlane.transform, TargetType.Mission);
        }
    }
    
    /// <summary>
    /// Breadth-first search of the whole hierarchy under Parent, Parent included; returns the first
    /// transform named GroundPlanesM, or null. A match at depth 1 is found before any match at
    /// depth 2.
    /// </summary>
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
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        Debug.Log(originContainer.GetComponent<BasePlantsContainer>().plantsCount);
        // if target container got target plants
        if (targetContainer.GetComponent<BasePlantsContainer>().mySpecieName == plantSpecialName && targetContainer.GetComponent<BasePlantsContainer>().plantsCount >= plantsToMove)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public override void OnStepFinished()
    {
        base.OnStepFinished();
        // With a shelf plane stored and a non-shelf targetType, the dome's marker is removed;
        // otherwise the stored plane's marker is removed. With no plane stored, nothing is
        // removed.
        if (shelfPlane && targetType != ControlPanelStep.PanelType.SHELFS)
        {
            TargetManager.RemoveTransformTarget(targetContainer.transform);
        }
        else if (shelfPlane)
            TargetManager.RemoveTransformTarget(shelfPlane.transform);
    }
}
