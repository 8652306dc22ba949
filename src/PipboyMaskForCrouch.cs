/*
 * Shows this object while the local player crouches and hides it 1.5 seconds after crouching
 * stops.
 */
using UltimateSurvival;
using UnityEngine;

public class PipboyMaskForCrouch : MonoBehaviour
{
    PlayerEventHandler player;

    void Start()
    {
        player = GameController.LocalPlayer;
        player.Crouch.AddStartListener(EnableMask);
        player.Crouch.AddStopListener(DisableMask);

        DisableMask();
    }

    void EnableMask()
    {
        gameObject.SetActive(true);
    }

    void DisableMask()
    {
        // Invoke finds the method by its string name, so renaming SetDisable breaks the delayed
        // hide.
        Invoke("SetDisable", 1.5f);
    }
    void SetDisable()
    {
        gameObject.SetActive(false);
    }
}
