/*
 * Runs a tutorial step that waits for the greenhouse seed machine to produce a seed magazine, then
 * moves the mission marker onto it. Init points the step at the seed machine. Each UpdateStep
 * checks the center, left and right output slots in that order, and the first slot whose ItemToAdd
 * is initialized supplies the magazine. The step finishes on that same update, and OnStepFinished
 * removes the magazine's marker.
 */
using System;
using System.Collections;
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenu(fileName = "PlantToSeedsStep", menuName = "NewTutorials/GrowingPlants/PlantToSeedsStep", order = 9)]
public class PlantToSeedsStep : TutorialBaseStep
{
    /// <summary>
    /// Real-time seconds that LoadEndScreen waits before showing the end screen.
    /// </summary>
    [SerializeField] private float delayTimeAfterTask;
    private GreenHouse greenHouse;
    private float currentNitrogen;
    bool isSeedGenerated;
    bool isTipDisplayed;
    GameObject seedMagazine = null;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
        tutorialObject =  greenHouse.seedMachine.gameObject;
        base.Init(tutorialObject, listener);
        isSeedGenerated = false;
        isTipDisplayed = false;
        seedMagazine = null;
    }

    public override void UpdateStep()
    {
        // isSeedGenerated guards all three branches, so only the first initialized slot is taken
        // and later updates skip the checks.
        if (!isSeedGenerated &&
		    tutorialObject.GetComponent<SeedMachine>().centerCreatedItem.ItemToAdd.Initialized)
        {
            isSeedGenerated = true;
            seedMagazine = tutorialObject.GetComponent<SeedMachine>().centerCreatedItem.gameObject;
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(seedMagazine.transform, TargetType.Mission);
        }
        else if (!isSeedGenerated &&
	        tutorialObject.GetComponent<SeedMachine>().leftCreatedItem.ItemToAdd.Initialized)
        {
	        isSeedGenerated = true;
	        seedMagazine = tutorialObject.GetComponent<SeedMachine>().leftCreatedItem.gameObject;
	        TargetManager.RemoveTransformTarget(tutorialObject.transform);
	        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(seedMagazine.transform, TargetType.Mission);
        }
        else if (!isSeedGenerated &&
	        tutorialObject.GetComponent<SeedMachine>().rightCreatedItem.ItemToAdd.Initialized)
        {
	        isSeedGenerated = true;
	        seedMagazine = tutorialObject.GetComponent<SeedMachine>().rightCreatedItem.gameObject;
	        TargetManager.RemoveTransformTarget(tutorialObject.transform);
	        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(seedMagazine.transform, TargetType.Mission);
        }
        
        // The slot checks run before the finish check, so a magazine found in this update finishes
        // the step right away.
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }
    public override bool CheckFinishCondition()
    {
        if (isSeedGenerated)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the wait still elapses while the game is
    /// paused.
    /// </summary>
    private IEnumerator LoadEndScreen()
    {
        yield return new WaitForSecondsRealtime(delayTimeAfterTask);
        MonoSingleton<TutorialEndScreen_ActivateObject>.Instance.ActivateTutorialEndScreen();
    }
    
    public override void OnStepFinished()
    {
        // seedMagazine is always set here, because CheckFinishCondition passes only after one of
        // the branches above assigned it.
        TargetManager.RemoveTransformTarget(seedMagazine.transform);
        base.OnStepFinished();
    }

	
}
