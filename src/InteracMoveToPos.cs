using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Something moved between two places by interacting with it (a hatch or door): each interaction
/// sends target to the open or the closed position, and opened tells which one it heads for.
/// </summary>
public class InteracMoveToPos : InteractableObject
{
    [SerializeField] private Transform target;
    [SerializeField] private Transform closedPosition;
    [SerializeField] private Transform openPosition;
    [Tooltip("Units per second.")]
    [SerializeField] private float speed = 1f;

    public bool opened;

    public override void OnInteract(PlayerEventHandler player)
    {
        base.OnInteract(player);
        opened = !opened;
    }

    private void Update()
    {
        Transform moved = target != null ? target : transform;
        Transform goal = opened ? openPosition : closedPosition;
        if (goal == null)
            return;

        moved.position = Vector3.MoveTowards(moved.position, goal.position, speed * Time.deltaTime);
        moved.rotation = Quaternion.RotateTowards(moved.rotation, goal.rotation, speed * 90f * Time.deltaTime);
    }
}
