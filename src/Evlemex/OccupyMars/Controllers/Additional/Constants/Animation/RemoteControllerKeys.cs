/*
 * Computes the Animator parameter hashes for the remote controller's two joysticks, its button
 * states, ground distance and tool id once. Callers then pass ints to SetFloat and SetInteger
 * instead of hashing strings on every call.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Additional.Constants.Animation
{
    public static class RemoteControllerKeys
    {
        /// <summary>
        /// Each string must match a parameter name in the Animator controller exactly, or setting
        /// it has no effect.
        /// </summary>
        public static readonly int JOY_RIGHT_AXIS_X = Animator.StringToHash("JoyR axis X");
        public static readonly int JOY_RIGHT_AXIS_Y = Animator.StringToHash("JoyR axis Y");
        public static readonly int JOY_LEFT_AXIS_X = Animator.StringToHash("JoyL axis X");
        public static readonly int JOY_LEFT_AXIS_Y = Animator.StringToHash("JoyL axis Y");
        public static readonly int RIGHT_BUTTON = Animator.StringToHash("RightButtons");
        public static readonly int LEFT_BUTTON = Animator.StringToHash("LeftButtons");
        public static readonly int GROUND = Animator.StringToHash("GrdDst");
        public static readonly int TOOL = Animator.StringToHash("toolID");
    }
}
