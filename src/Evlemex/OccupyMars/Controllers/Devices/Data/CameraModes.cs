/*
 * Camera modes as bit flags in a byte: Screen and Window take the two low bits, First to Fourth
 * take the next four, and each named combination joins one slot bit with Screen or Window.
 * CameraModesEditor repeats only None and the eight combinations with the same byte values, so
 * those values cast between the two enums unchanged.
 */
using System;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    [Flags]
    public enum CameraModes : byte
    {
        None = 0,
        Screen = 1 << 0,
        Window = 1 << 1,
        First = 1 << 2,
        Second = 1 << 3,
        Third = 1 << 4,
        Fourth = 1 << 5,
        /// <summary>
        /// FirstScreen is 4 | 1 = 5, and the largest value, FourthWindow, is 32 | 2 = 34, well
        /// within a byte.
        /// </summary>
        FirstScreen = First | Screen,
        SecondScreen = Second | Screen,
        ThirdScreen = Third | Screen,
        FourthScreen = Fourth | Screen,
        FirstWindow = First | Window,
        SecondWindow = Second | Window,
        ThirdWindow = Third | Window,
        FourthWindow = Fourth | Window
    }

    public enum CameraModesEditor : byte
    {
        None = (byte)CameraModes.None,
        FirstScreen = (byte)CameraModes.FirstScreen,
        SecondScreen = (byte)CameraModes.SecondScreen,
        ThirdScreen = (byte)CameraModes.ThirdScreen,
        FourthScreen = (byte)CameraModes.FourthScreen,
        FirstWindow = (byte)CameraModes.FirstWindow,
        SecondWindow = (byte)CameraModes.SecondWindow,
        ThirdWindow = (byte)CameraModes.ThirdWindow,
        FourthWindow = (byte)CameraModes.FourthWindow
    }
}
