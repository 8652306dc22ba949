using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Boards
{
    /// <summary>
    /// Board state as the drone sees it: condition and whether the board can be used.
    /// Both members are read-only, so the implementer keeps Condition and Usable.
    /// </summary>
    public interface IBoard
    {
        public float Condition { get; }
        public bool Usable { get; }
    }
}
