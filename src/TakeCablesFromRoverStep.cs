/*
 * Tutorial step that waits for the player to take the "Kabel cienki" items out of the rover. Init
 * targets the rover's Monitor2, reads the inventory panel it opens and records how many of those
 * items the rover holds. The step finishes once the player's container holds exactly that many, or
 * at once if the rover has none, and the mission point object is destroyed before the base finish.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;


[CreateAssetMenuAttribute(fileName = "TakeCablesFromRoverStep", menuName = "NewTutorials/HeavyRover/TakeCablesFromRoverStep", order = 9)]
public class TakeCablesFromRoverStep : TutorialBaseStep
{
    [SerializeField]
    string tipName;
    RoverEnabler rover;
    ConteinerInventoryPanel roverInventory;
    int cablesCount;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        tutorialObject = rover.transform.parent.GetComponentInChildren<Monitor2>().gameObject;
        roverInventory = (ConteinerInventoryPanel)tutorialObject.GetComponent<Monitor2>().changePanelToEnable;

        // The count is taken once at Init, and later finish checks compare the player's count
        // against it.
        cablesCount = roverInventory.ContainerConteiner.GetItemCount("Kabel cienki");

        if (tipName != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();

        // If the rover already holds none, the step ends right away instead of waiting.
        if (WereCablesPickedUp(roverInventory.ContainerConteiner))
            OnStepFinished();
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition())
            OnStepFinished();
    }

    bool IsCablesPickedUp(ItemContainer playerInventory)
    {
        // Requires an exact match: with 4 in the rover at Init, the player must hold exactly 4, so
        // 3 or 5 does not finish the step.
        if (playerInventory.GetItem("Kabel cienki") && playerInventory.GetItemCount("Kabel cienki") == cablesCount)
        {
            return true;
        }
        return false;
    }

    bool WereCablesPickedUp(ItemContainer roverInventory)
    {
        if (!roverInventory.GetItem("Kabel cienki"))
            return true;

        return false;
    }

    public override bool CheckFinishCondition()
    {
        if (IsCablesPickedUp(roverInventory.ContainerPlayer))
        {
            return true;
        }

        return false;
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();
        base.OnStepFinished();
    }
}
