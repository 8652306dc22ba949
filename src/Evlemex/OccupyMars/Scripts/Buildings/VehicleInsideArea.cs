/*
 * Abstract subclass of InsideArea that adds no members of its own.
 */
using Evlemex.OccupyMars.Scripts.Car;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.Buildings
{
    public abstract class VehicleInsideArea : InsideArea
    {
    }
}
