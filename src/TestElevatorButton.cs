/*
 * Interactable button that sends its elevator one floor up or down. While aimed at, it resets and
 * then shows the first crosshair message with the translated Start text. On interaction it calls
 * GoToFloor, which ignores out-of-range floors and an inactive elevator.
 */
using Evlemex.OccupyMars.States;
using UltimateSurvival;
using UnityEngine;

public class TestElevatorButton : InteractableObject
{
    [SerializeField]
    private ElevatorEnabler elevatorEnabler;

    [SerializeField]
    private bool goDown;

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        // The base always gets true; the passed flag only affects how the message is shown.
        base.OnRaycastStart(player, true);

        GameController.Crossair.listOfMessages[0].Toggle(false);
        GameController.Crossair.listOfMessages[0].SetText("");

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Start));
        return;     
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if(goDown)
        { elevatorEnabler.GoToFloor(elevatorEnabler.FloorIndex -1); }
        else
        { elevatorEnabler.GoToFloor(elevatorEnabler.FloorIndex + 1); }
    }

}
