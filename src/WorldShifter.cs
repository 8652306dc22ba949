using System;
using UnityEngine;

/// <summary>
/// Keeps the scene near the origin. When the followed target is more than half a cell
/// (StandardCords.shift) from the origin on x or z and shifting is allowed, every root object is
/// moved back by whole cells and StandardCords' current cell follows. OnWorldShiftedStart is
/// raised before the move (objects that must stay put undo it there) and OnWorldShiftedEnd after;
/// both get the move as (x, z).
/// </summary>
public class WorldShifter : MonoBehaviour
{
    public static event Action<Vector2> OnWorldShiftedStart;
    public static event Action<Vector2> OnWorldShiftedEnd;

    /// <summary>Off while a save is loading or the game is being set up.</summary>
    public static bool CanShift = true;

    [SerializeField] private Transform target;

    public Transform Target { get => target; set => target = value; }

    private void Update()
    {
        if (!CanShift || target == null)
            return;

        float half = StandardCords.shift * 0.5f;
        Vector3 position = target.position;
        int cellsX = Mathf.FloorToInt((position.x + half) / StandardCords.shift);
        int cellsY = Mathf.FloorToInt((position.z + half) / StandardCords.shift);
        if (cellsX != 0 || cellsY != 0)
            Shift(cellsX, cellsY);
    }

    /// <summary>
    /// Moves the world back by the given number of cells; the current cell grows by them.
    /// </summary>
    public static void Shift(int cellsX, int cellsY)
    {
        Vector2 shift = new Vector2(-cellsX * (float)StandardCords.shift, -cellsY * (float)StandardCords.shift);

        OnWorldShiftedStart?.Invoke(shift);

        foreach (Transform t in FindObjectsOfType<Transform>(true))
        {
            if (t.parent == null)
                t.position = new Vector3(t.position.x + shift.x, t.position.y, t.position.z + shift.y);
        }
        StandardCords.currentX += cellsX;
        StandardCords.currentY += cellsY;

        OnWorldShiftedEnd?.Invoke(shift);
    }
}
