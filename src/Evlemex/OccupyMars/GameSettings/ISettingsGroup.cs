/*
 * Declares a settings group's steps: set defaults, load, refresh the UI, apply, and return the
 * Selectable to select first.
 */
using UnityEngine.UI;

namespace Evlemex.OccupyMars.GameSettings
{
    public interface ISettingsGroup
    {
        void SetDefaultSettings();

        void LoadSettings();

        void RefreshUI();

        void ApplySettings();

        Selectable GetFirstSelected();
    }
}
