/*
 * Base for detectors that reshape drone input. Each detector carries a direction vector and a
 * TimedValue that the controller ramps up while a collision is reported and down otherwise.
 * Subclasses choose either polled detection, where CustomDetection is true and Detect runs each
 * tick, or event-driven detection. Enable and Disable switch the whole GameObject on or off.
 */
using Evlemex.OccupyMars.DroneHelicopter.Additionals;
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors
{
    public abstract class CollisionDetector : MonoBehaviour, ICollisionDetector, ITimedValue
    {
        /// <summary>
        /// Trigger-based subclasses ignore objects with exactly this name.
        /// </summary>
        protected static readonly string PLAYER_TRIGGER= "SphereTrigger";

        [SerializeField]
        protected Vector3 affectDirection;

        [SerializeField]
        protected TimedValue value;

        protected GameObject ownObject;

        public abstract bool CustomDetection { get; }
        public abstract bool InCollision { get; }

        protected GameObject OwnObject
        {
            get
            {
                if (ownObject != null)
                {
                    return ownObject;
                }

                return ownObject = gameObject;
            }
        }

        public Vector3 Direction
        {
            get => affectDirection;
        }

        public TimedValue Value
        {
            get => value;
        }

        public abstract void Detect();

        public virtual void Enable()
        {
            OwnObject.SetActive(true);
        }

        public virtual void Disable()
        {
            OwnObject.SetActive(false);
        }
    }
}
