/*
 * Holds an on/off flag for an object, on by default, that is read and set through IsActive.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Rover
{
    internal class RoverDrivingColliderIgnore : MonoBehaviour
    {
        public bool IsActive
        {
            get => isActive;
            set => isActive = value;
        } 
        
        private bool isActive = true;
    }
}
