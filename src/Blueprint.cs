using UltimateSurvival;
using UnityEngine;

/// <summary>
/// A blueprint lying in the world. The interactables manager asks it twice a second whether the local player is within
/// outlineRange; while the player is, its outline is forced on.
/// </summary>
public class Blueprint : InteractableObject
{
    [SerializeField] private float outlineRange = 3f;

    private bool playerInRange;

    public void PlayerInRangeOutlineCheck()
    {
        playerInRange = GameController.LocalPlayer != null &&
            Vector3.Distance(GameController.LocalPlayer.transform.position, transform.position) <= outlineRange;
    }

    public override bool ForceOutline()
    {
        return playerInRange;
    }
}
