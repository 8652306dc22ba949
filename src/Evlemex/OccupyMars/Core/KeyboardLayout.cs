/*
 * Carries a keyboard layout change from the previous numeric layout id to the new one, kept as a
 * string, and lists the layout ids that get their own input layout name.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;

namespace Evlemex.OccupyMars.Core
{
    public struct KeyboardLayout
    {
        public int OldLayoutId;
        public string NewLayoutId;

        public KeyboardLayout(int oldLayoutId, int newLayoutId)
        {
            OldLayoutId = oldLayoutId;
            NewLayoutId = newLayoutId.ToString();
        }
    }

    public class KeyboardLayoutConstraints
    {
        public static int DEFAULT = 1033; //EN US
        public static int FRENCH = 1036; //LAYOUT FR

        public static readonly HashSet<int> Constraints = new HashSet<int>
        {
            FRENCH,
        };
    }
}
