/*
 * Coordinates the options menu across four settings groups (game, graphics, interface, sounds) and
 * a Rewired control mapper. Initialization either picks defaults or loads the settings file,
 * applies and shows the result, then marks the file for invariant-culture reading and restores the
 * thread's culture. Each time the menu is enabled, every group snapshots its current values so
 * SettingsWereChanged can compare against them and SetPrevious can revert to them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.GameSettings
{
    public class MainMenuOptions : MonoBehaviour
    {
        #region GameObject

        [SerializeField] private Game gameSettings;
        [SerializeField] private Graphics graphicsSettings;
        [SerializeField] private Interface interfaceSettings;
        [SerializeField] private Sounds soundSettings;
        [SerializeField] private ControlMapper controlsMaper;
        [SerializeField] private PopUpController previousSettingsPopUp;
        [SerializeField] private Button defaultButton;
        [SerializeField] private Button acceptButton;
        private FirstSelectedSetter firstSelectedSetter;

        [SerializeField] private List<PostProcessingQuality> postProcessingQuality = new List<PostProcessingQuality>();
        [SerializeField] private string firstSelectedButtonForMapper;
        public FirstSelectedSetter FirstSelectedSetter { set => firstSelectedSetter = value; }
        /// <summary>
        /// OnEnable resets this to false, and only ApplySettings and SetPrevious set it to true, so
        /// it tells whether one of them ran since the menu was last enabled.
        /// </summary>
        public bool SettingsWereSaved { get; private set; } = false;

        #endregion

        /// <summary>
        /// The check short-circuits at the first group that reports a change, so later groups are
        /// not asked.
        /// </summary>
        public bool SettingsWereChanged()
        {
            return (
                gameSettings.DidSettingsChange() ||
                graphicsSettings.DidSettingsChange() ||
                interfaceSettings.DidSettingsChange() ||
                soundSettings.DidSettingsChange()
            );
        }
        /// <summary>
        /// The game's Rewired input component is off while the control mapper is enabled;
        /// OnControlMapDisabled turns it back on.
        /// </summary>
        public void OnControlMapEnabled()
        {
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.enabled = false;
        }

        public void OnControlMapDisabled()
        {
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.enabled = true;
        }

        public void Initialization()
        {
            // Done before the graphics group loads or applies anything.
            graphicsSettings.SetPostProcessQualityChanger(postProcessingQuality);

            CultureInfo cultureTemp = Thread.CurrentThread.CurrentCulture;
            SettingJsonLoader loader = SettingJsonLoader.Loader;

            if (!loader.IsFileExist() || !loader.IsFileValid())
            {
                DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                SetDefault();
            }
            else
            {
                // This is true whenever the key exists, whatever text it holds; a file without it
                // is read under CurrentUICulture.
                bool useInvariantCulture = loader.GetValue("settingsInvariantCulture", out _);
                DataManager.Instance.SaveFileManager.SetCulture(useInvariantCulture ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture);
                try
                {
                    // No defaults are set before this load, so keys missing from the file keep
                    // whatever values the groups already hold.
                    LoadSettings();
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("Settings file is corrupted. Default settings will be loaded.");
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                    SetDefault();
                    // The retry parses under the invariant culture. If it fails too, the defaults
                    // are kept.
                    try
                    {
                        LoadSettings();
                    }
                    catch (System.Exception)
                    {
                        Debug.LogWarning("Settings file is corrupted. Default settings will be loaded.");
                        SetDefault();
                    }
                }
            }

            // Initialization calls SetSettings rather than ApplySettings, so start-up does not set
            // SettingsWereSaved.
            SetSettings();
            RefreshUI();

            // Written on every start, so later starts take the invariant-culture branch.
            loader.SaveValue("settingsInvariantCulture", true.ToString());
            DataManager.Instance.SaveFileManager.SetCulture(cultureTemp);
        }

        /// <summary>
        /// Runs on each enable of the menu object, so the snapshot is taken per visit. A revert
        /// therefore returns to the state at the moment the menu was opened, not at start-up.
        /// </summary>
        private void OnEnable()
        {
            gameSettings.RememberPreviousSettings();
            graphicsSettings.RememberPreviousSettings();
            interfaceSettings.RememberPreviousSettings();
            soundSettings.RememberPreviousSettings();

            SettingsWereSaved = false;
        }

        public void ActivatePopUp()
        {
            previousSettingsPopUp.OpenPopUp();
        }

        public void SetDefault()
        {
            gameSettings.SetDefaultSettings();
            graphicsSettings.SetDefaultSettings();
            interfaceSettings.SetDefaultSettings();
            soundSettings.SetDefaultSettings();
        }

        public void SetPrevious()
        {
            gameSettings.SetPreviousSettings();
            graphicsSettings.SetPreviousSettings();
            interfaceSettings.SetPreviousSettings();
            soundSettings.SetPreviousSettings();

            // Reverting counts as a save for SettingsWereSaved.
            SettingsWereSaved = true;
        }

        public void LoadSettings()
        {
            gameSettings.LoadSettings();
            graphicsSettings.LoadSettings();
            interfaceSettings.LoadSettings();
            soundSettings.LoadSettings();
        }

        public void RefreshUI()
        {
            gameSettings.RefreshUI();
            graphicsSettings.RefreshUI();
            interfaceSettings.RefreshUI();
            soundSettings.RefreshUI();
        }

        public void ApplySettings()
        {
            SetSettings();
            SettingsWereSaved = true;
        }

        public void SetSettings()
        {
            gameSettings.ApplySettings();
            graphicsSettings.ApplySettings();
            interfaceSettings.ApplySettings();
            soundSettings.ApplySettings();
        }

        /// <summary>
        /// The default and accept buttons are hidden while controls are being remapped.
        /// OnMapperTurnOff shows them again and calls forceSave on the mapper.
        /// </summary>
        public void OnMapperTurnOn()
        {
            defaultButton.gameObject.SetActive(false);
            acceptButton.gameObject.SetActive(false);
            controlsMaper.SetDefaultMapCategorySelection();
        }

        public void OnMapperTurnOff()
        {
            defaultButton.gameObject.SetActive(true);
            acceptButton.gameObject.SetActive(true);
            controlsMaper.forceSave();
        }
    }
}
