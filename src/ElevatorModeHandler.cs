/*
 * Keeps the player at a fixed height above the elevator being ridden. It sits on the player
 * object, holds the LastElevator reference that ElevatorEnabler sets and clears, and stores the
 * height offset measured when a move begins. DoUpdate arms a short timer. While that timer runs,
 * LateUpdate sets the player's y to the elevator collider's y plus the offset, leaving x and z
 * alone.
 */
using UltimateSurvival;
using UnityEngine;

public class ElevatorModeHandler : MonoSingleton<ElevatorModeHandler>
{
    public ElevatorEnabler LastElevator
    {
        get => lastElevator;
        set => lastElevator = value;
    }

    public float HeightOffset
    {
        get => heightOffset;
        set => heightOffset = value;
    }

    private CharacterController characterController;
    private PlayerInputHandler playerInputHandler;

    private string elevatorTag = "Elevator";

    [SerializeField]
    private float distanceErrorPercentageThreshold = 10;

    private float heightOffset;

    private bool elevatorModeTurnedOff = true;

    [SerializeField]
    private float doUpdateForSeconds = 0.5f;

    /// <summary>
    /// Seconds left in the snapping window; DoUpdate refills it.
    /// </summary>
    private float doUpdate;

    private ElevatorEnabler lastElevator;


    public void DoUpdate()
    {
        doUpdate = doUpdateForSeconds;
    }

    /// <summary>
    /// Used on load to place the player at once with the stored offset.
    /// </summary>
    public void OnPlayerInElevatorLoad()
    {
        ElevatorModeOn();
    }


    void Start()
    {
        characterController = GetComponent<CharacterController>();
        playerInputHandler = GetComponent<PlayerInputHandler>();
    }

    void LateUpdate()
    {
        // LateUpdate runs after the coroutine's per-frame step, so the player follows the car's
        // position from the same frame; the timer drops by Time.fixedDeltaTime each call.
        if (doUpdate > 0)
        {
            if (IsOnElevator())
            {
                ElevatorModeOn();
            }
            doUpdate -= Time.fixedDeltaTime;
        }
    }

    private void ElevatorModeOn()
    {
        transform.position = new Vector3(transform.position.x,
            lastElevator.ElevatorCollider.transform.position.y + heightOffset,
            transform.position.z);
    }

    private void ElevatorModeOff()
    {
        if (elevatorModeTurnedOff == false)
        {
            elevatorModeTurnedOff = true;

        }

    }

    public void SetCanJump(bool active)
    {
        playerInputHandler.SetCanJump(active);
    }

    public bool IsGrounded()
    {
        return playerInputHandler.Player.IsGrounded.Get();
    }

    private bool IsOnElevator()
    {
        return lastElevator != null;
    }


}
