/*
 * Reads an enum member's Description attribute through reflection, and converts between
 * CameraModes and CameraModesEditor through their underlying values.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    public static class EnumHelper
    {
        /// <summary>
        /// A value with no field of its own name, such as combined flags, or a field with no
        /// Description attribute leads to a NullReferenceException.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString()).GetCustomAttribute(typeof(DescriptionAttribute));

            return ((DescriptionAttribute)attribute).Description;
        }

        /// <summary>
        /// This is a plain numeric cast, so members only line up where both enums use the same
        /// underlying numbers.
        /// </summary>
        public static CameraModes CameraModeFromEditor(this CameraModesEditor mode) 
        {
            return (CameraModes)mode;
        }

        public static CameraModesEditor EditorFromCameraMode(this CameraModes mode)
        {
            return (CameraModesEditor)mode;
        }
    }
}
