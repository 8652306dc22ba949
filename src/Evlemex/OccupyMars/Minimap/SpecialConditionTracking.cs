/*
 * Special handling for map pins on vehicles. A pin on a rover or quad has its parent reparented
 * under the vehicle so it follows it. That parent's rotation is reset when the base map is
 * enabled. The static helpers act as a small factory that tries the rover type before the quad
 * type. ConfigureMapPin stores the pin that OnBaseMapEnable later uses, so it must run first on
 * the same instance.
 */
using Evlemex;

using UnityEngine;
using UltimateSurvival;
using UnityStandardAssets.Vehicles.Car;
using PELLANOR.VehiclePhysics2;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Minimap
{
    public abstract class SpecialConditionTracking
    {
        protected SpecialConditionTrackingType specialConditionTrackingType;

        protected MapPin mapPin;
        public SpecialConditionTrackingType SpecialConditionTrackingType
        {
            get
            {
                return specialConditionTrackingType;
            }
        }

        public MapPin MapPin
        {
            get
            {
                return mapPin;
            }
        }

        /// <summary>
        /// Makes fresh instances on each call. An object with both a VehicleController and a
        /// CarController is classed as a rover because that check runs first. Returns null when
        /// neither component is present.
        /// </summary>
        public static SpecialConditionTracking CheckAllSpecialConditions(GameObject gameObjectToCheck)
        {
            RoverConditionTracking rct = new RoverConditionTracking();
            if (rct.CheckIsSpecialCondition(gameObjectToCheck))
            {
                return rct;
            }
            QuadConditionTracking qct = new QuadConditionTracking();
            if (qct.CheckIsSpecialCondition(gameObjectToCheck))
            {
                return qct;
            }
            return null;
        }

        /// <summary>
        /// Returns a new instance with no MapPin set yet, or null for a type that neither subclass
        /// reports.
        /// </summary>
        public static SpecialConditionTracking GetConditionByType(SpecialConditionTrackingType type)
        {
            RoverConditionTracking rct = new RoverConditionTracking();
            if (rct.SpecialConditionTrackingType == type)
            {
                return rct;
            }
            QuadConditionTracking qct = new QuadConditionTracking();
            if (qct.SpecialConditionTrackingType == type)
            {
                return qct;
            }
            return null;
        }

        public abstract bool CheckIsSpecialCondition(GameObject gameObjectToCheck);
        public abstract void ConfigureMapPin(MapPin mapPin);
        public abstract void OnBaseMapEnable();
    }

    public class RoverConditionTracking : SpecialConditionTracking
    {
        public RoverConditionTracking()
        {
            specialConditionTrackingType = SpecialConditionTrackingType.ROVER;
        }

        public override bool CheckIsSpecialCondition(GameObject gameObjectToCheck)
        {
            if (gameObjectToCheck.GetComponent<VehicleController>())
            {
                return true;
            }
            return false;
        }

        public override void ConfigureMapPin(MapPin mapPin)
        {
            this.mapPin = mapPin;
            // The rover is the root of the CrainManipulation singleton's transform. The pin's
            // parent, not the pin itself, is moved under it.
            Transform rootRover = MonoSingleton<CrainManipulation>.Instance.transform.root;
            if (rootRover != null)
            {
                mapPin.transform.parent.parent = rootRover;
            }
        }

        public override void OnBaseMapEnable()
        {
            // Sets the world rotation of the pin's parent to identity, clearing any rotation
            // inherited from the vehicle.
            mapPin.transform.parent.rotation = Quaternion.identity;
        }
    }

    public class QuadConditionTracking : SpecialConditionTracking
    {
        public QuadConditionTracking()
        {
            specialConditionTrackingType = SpecialConditionTrackingType.QUAD;
        }

        public override bool CheckIsSpecialCondition(GameObject gameObjectToCheck)
        {
            if (gameObjectToCheck.GetComponent<CarController>())
            {  
                return true;
            }
            return false;
        }

        public override void ConfigureMapPin(MapPin mapPin)
        {
            this.mapPin = mapPin;
            // The quad comes from GameControllerSecond; when none is set, the pin's parent stays
            // where it is.
            CarController quad = MonoSingleton<GameControllerSecond>.Instance.Quad;
            if (quad != null)
            {
                mapPin.transform.parent.parent = quad.transform;
            }
        }

        public override void OnBaseMapEnable()
        {
            mapPin.transform.parent.rotation = Quaternion.identity;
        }
    }
}
