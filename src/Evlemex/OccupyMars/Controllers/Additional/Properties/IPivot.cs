/*
 * Contract exposing a pivot's position and rotation as two Vector3 values.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Additional.Properties
{
    public interface IPivot
    {
        Vector3 Position { get; }
        Vector3 Rotation { get; }
    }
}
