/*
 * Loads, applies and displays the four settings groups (game, graphics, interface, sound) at
 * start-up. It first passes the post-processing components of the inside and outside profiles to
 * the graphics group. It then uses defaults or reads the settings file, applies every group and
 * refreshes its UI. Around the read, the culture of the save file manager is switched as the
 * settings file requires, and at the end it is set back to the culture that was current on entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Pyramid.Common.Extensions;
using Pyramid.Common.Helpers;
using Evlemex.OccupyMars.GameSettings.Data;
using Evlemex.OccupyMars.GameSettings.Localization;
using Evlemex.OccupyMars.GameSettings.Localization.Values;
using Evlemex.OccupyMars.GameSettings.SettingsWidget;
using Pyramid.Pipboy.Data;
using Rewired.UI.ControlMapper;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;


namespace Evlemex.OccupyMars.GameSettings
{
    public class GameOptions : MonoBehaviour
    {
        [SerializeField] private Game gameSettings;
        [SerializeField] private Graphics graphicsSettings;
        [SerializeField] private Interface interfaceSettings;
        [SerializeField] private Sounds soundSettings;
        [SerializeField] private ControlMapper controlMapper;
        public Interface Interface => interfaceSettings;
        public ControlMapper ControlMapper => controlMapper;



        public void Initialization()
        {



            // Index 0 is the inside profile's component and index 1 the outside one's, both read
            // from the shared game controller.
            List<PostProcessingQuality> profilePostProcess = new List<PostProcessingQuality>
            {
                GameControllerSecond.Instance.profileInside.GetComponent<PostProcessingQuality>(),
                GameControllerSecond.Instance.profileOutside.GetComponent<PostProcessingQuality>()
            };
            graphicsSettings.SetPostProcessQualityChanger(profilePostProcess);
            // Captured before any SetCulture call so the last line of the method can hand it back
            // to the save file manager.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            // With a missing or invalid file nothing is read, and every group takes its defaults.
            if (!SettingJsonLoader.Loader.IsFileExist() || !SettingJsonLoader.Loader.IsFileValid())
            {
                DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                SetDefault();
            }
            else
            {
                // Any exception while reading the marker key or loading a group lands in the
                // catch, which falls back to defaults.
                try
                {
                    //get value from settings file about settings Culture
                    var settingsInvariantCultureExits = SettingJsonLoader.Loader.GetValue("settingsInvariantCulture", out string value);

                    //set culture for save data read
                    //if settingsInvariantCulture not exits - user play game before 08.08.2023 - from this date we free read save data
                    var cultureInfo = settingsInvariantCultureExits ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture;
                    // Only the bool result of GetValue decides the culture; the read string is not
                    // used.
                    DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
                    LoadSettings();
                    //set current game save data read atter Settings load
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                    SetDefault();
                }
            }

            // Runs on both the default and the loaded path, so each group applies whatever values
            // it now holds.
            ApplySettings();
            RefreshUI();

            // Written after every path, so on the next start GetValue finds the key and the file
            // is read with the invariant culture.
            SettingJsonLoader.Loader.SaveValue("settingsInvariantCulture", bool.TrueString);
            DataManager.Instance.SaveFileManager.SetCulture(currentCulture);
        }

        /// <summary>
        /// This helper and the three below each call one step on all four groups in the same order:
        /// game, graphics, interface, sound.
        /// </summary>
        private void SetDefault()
        {
            gameSettings.SetDefaultSettings();
            graphicsSettings.SetDefaultSettings();
            interfaceSettings.SetDefaultSettings();
            soundSettings.SetDefaultSettings();
        }

        private void LoadSettings()
        {
            gameSettings.LoadSettings();
            graphicsSettings.LoadSettings();
            interfaceSettings.LoadSettings();
            soundSettings.LoadSettings();
        }





        private void ApplySettings()
        {
            gameSettings.ApplySettings();
            graphicsSettings.ApplySettings();
            interfaceSettings.ApplySettings();
            soundSettings.ApplySettings();
        }

        private void RefreshUI()
        {
            gameSettings.RefreshUI();
            graphicsSettings.RefreshUI();
            interfaceSettings.RefreshUI();
            soundSettings.RefreshUI();
        }
    }
}
