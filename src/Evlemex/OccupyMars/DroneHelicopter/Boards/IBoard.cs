using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Boards
{
    /// <summary>
    /// Board state as the drone sees it: condition and whether the board can be used.
    /// </summary>
    public interface IBoard
    {
        public float Condition { get; }
        public bool Usable { get; }
    }
}
