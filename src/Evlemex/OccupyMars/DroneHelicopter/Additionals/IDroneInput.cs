/*
 * Read-only drone input: throttle, a 2D cyclic vector, pedals, and flags for rotation, activity
 * and landing.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Additionals
{
	public interface IDroneInput
	{
		bool RotationAllowed { get; }
		float Throttle { get; }
		Vector2 Cyclic { get; }
		float Pedals { get; }
		bool Active { get; }
        bool Land { get; }
    }
}
