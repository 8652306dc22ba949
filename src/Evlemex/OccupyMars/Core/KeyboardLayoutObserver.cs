/*
 * Polls the Windows keyboard layout of the foreground window once per real-time second. When the
 * layout changes, it raises OnKeyboardLayoutChanged and switches the Rewired input layout. Layouts
 * listed in KeyboardLayoutConstraints.Constraints use their numeric id as the layout name, and
 * every other layout uses Default. The object survives scene loads, so one instance keeps polling
 * for the whole session.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using static UltimateSurvivalMod.GameControllerSecond;
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;

namespace Evlemex.OccupyMars.Core
{ 
    public class KeyboardLayoutObserver : MonoBehaviour
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, IntPtr proccess);
        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint thread);
        public event Action<KeyboardLayout> OnKeyboardLayoutChanged;

        private int currentLayout = KeyboardLayoutConstraints.DEFAULT;
        /// <summary>
        /// A realtime wait keeps the polling interval independent of Time.timeScale, so polling
        /// continues even at a time scale of zero.
        /// </summary>
        private WaitForSecondsRealtime timeToWait = new WaitForSecondsRealtime(1f);

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            RewiredInput.setTouchscreenInput();
            StartCoroutine(CheckForLayout());
        }

        IEnumerator CheckForLayout()
        {
            while (true)
            {
                CheckKeyboardLayout();
                yield return timeToWait;
            }
        }

        public int GetCurrentKeyboardLayout()
        {
            try
            {
                // The low 16 bits of the layout handle hold the language id; for example, a handle
                // of 0x040C040C masks to 0x040C, which is 1036.
                int layoutId = GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero)).ToInt32() & 0xffff;
                if (layoutId == 0)
                {
                    layoutId = KeyboardLayoutConstraints.DEFAULT;
                }
                return layoutId;
            }
            catch (System.Exception)
            {
                // Any exception from the native calls is swallowed and the default layout id is
                // returned instead.
                return KeyboardLayoutConstraints.DEFAULT;
            }
        }

        private void CheckKeyboardLayout()
        {
            int newLayout = GetCurrentKeyboardLayout();
            if (currentLayout != newLayout)
            {
                // The event is raised before currentLayout is updated, so handlers receive the old
                // and new ids; the input map is re-applied afterwards so the new LayoutName takes
                // effect.
                OnKeyboardLayoutChanged?.Invoke(new KeyboardLayout(currentLayout, newLayout));

                currentLayout = newLayout;
                if (KeyboardLayoutConstraints.Constraints.Contains(newLayout))
                {
                    RewiredInput.LayoutName = newLayout.ToString();
                }
                else
                {
                    RewiredInput.LayoutName = "Default";
                }

                RewiredInput.setLastInputMap(RewiredInput.LastInputMap);

                if (ControlMapper.Instance)
                {
                    ControlMapper.Instance.LayoutId = RewiredInput.LayoutId;
                }
            }
        }
    }
}
