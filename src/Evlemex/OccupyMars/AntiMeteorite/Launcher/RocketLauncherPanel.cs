/*
 * UI panel for one launcher. It shows current and maximum ammo and the number of active targets
 * from the target controller, and sends its aim and supply buttons to the launcher's mode
 * switches. Texts refresh on the launcher's ammo-added and shot events and on the controller's
 * target added and removed events. Power monitoring runs only between subscribeEvent and
 * unSubscribeEvent. While power is short, it shows an error panel with available versus required
 * energy, blocks the change panel's input and forces the launcher into NoPowerState.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class RocketLauncherPanel : MonoBehaviour
    {
        [SerializeField] private RocketLauncher launcher;
        [Header("Description")]
        [SerializeField] private TMP_Text currentAmmoText;
        [SerializeField] private TMP_Text maximumAmmoText;
        [SerializeField] private TMP_Text targetsCountText;
        [Header("State controls")]
        [SerializeField] private Button supplyButton;
        [SerializeField] private Button aimButton;
        [SerializeField] private SinglePowerDevice powerDevice;
        [SerializeField] private ChangePanel changePanel;
        [SerializeField] private GameObject errorPanel;
        [SerializeField] TextMeshProUGUI energyErrorPanelText;
        /// <summary>
        /// Stops subscribeEvent from adding the power listener twice; unSubscribeEvent clears it.
        /// </summary>
        protected bool updateEventSubscribed = false;

        private void Awake()
        {
            MonoSingleton<RocketTargetController>.Instance.OnRemove += OnRemoveTarget;
            MonoSingleton<RocketTargetController>.Instance.OnAdd += OnAddTarget;

            launcher.OnAddAmmo += OnAddAmmo;
            launcher.OnShot += OnShot;
            launcher.updateButtonInteraction += UpdateButtonInteraction;

            // Set once, since the launcher's maximum does not change at runtime in this code.
            maximumAmmoText.text = launcher.AmmoMaxAmount.ToString();
        }

        private void Start()
        {
            UpdateTargetUI();
            UpdateAmmoUI();

            // Each button runs the mode change first, then its interactability toggle. The toggle
            // runs even when the launcher rejects the change, as EnterSupplyMode can.
            aimButton.onClick.AddListener(EnterAimState);
            aimButton.onClick.AddListener(OnClickAim);
            supplyButton.onClick.AddListener(EnterSupplyState);
            supplyButton.onClick.AddListener(OnClickSupply);
        }

        private void OnDestroy()
        {
            if (MonoSingleton<RocketTargetController>.Instance)
            {
                MonoSingleton<RocketTargetController>.Instance.OnAdd -= OnAddTarget;
                MonoSingleton<RocketTargetController>.Instance.OnRemove -= OnRemoveTarget;
            }

            launcher.OnAddAmmo -= OnAddAmmo;
            launcher.OnShot -= OnShot;
            launcher.updateButtonInteraction -= UpdateButtonInteraction;

            // Drops the listeners added in Start, along with any other runtime listeners on these
            // buttons.
            aimButton.onClick.RemoveAllListeners();
            supplyButton.onClick.RemoveAllListeners();
        }

        private void OnShot()
        {
            UpdateAmmoUI();
        }

        private void OnAddTarget()
        {
            UpdateTargetUI();
        }

        private void OnRemoveTarget()
        {
            UpdateTargetUI();
        }

        private void UpdateAmmoUI()
        {
            currentAmmoText.text = launcher.AmmoAmount.ToString();
        }

        private void UpdateTargetUI()
        {
            string targetsCount = MonoSingleton<RocketTargetController>.Instance.NumberOfActiveTargets().ToString();

            targetsCountText.text = targetsCount;
        }

        /// <summary>
        /// In Disable only the aim button is usable; in any other state only the supply button is.
        /// </summary>
        private void UpdateButtonInteraction(RocketLauncher.LauncherActionState launcherActionState)
        {
            if (launcherActionState == RocketLauncher.LauncherActionState.Disable)
            {
                supplyButton.interactable = false;
                aimButton.interactable = true;
            }
            else
            {
                supplyButton.interactable = true;
                aimButton.interactable = false;
            }
        }
        private void OnClickSupply()
        {
            supplyButton.interactable = false;
            aimButton.interactable = true;
        }

        private void OnClickAim()
        {
            supplyButton.interactable = true;
            aimButton.interactable = false;
        }

        private void OnAddAmmo()
        {
            UpdateAmmoUI();
        }

        public void EnterAimState()
        {
            UpdateTargetUI();
            launcher.EnterAimMode();
        }

        public void EnterSupplyState()
        {
            UpdateTargetUI();
            launcher.EnterSupplyMode();
        }
        /// <summary>
        /// Example text: 3.2 available and 5.0 needed shows "3.2/5.0" followed by the translated
        /// unit. The selection is cleared only when this panel's change panel is the master one.
        /// Restoring power re-enables input but leaves the launcher's state unchanged.
        /// </summary>
        public void energyChange()
        {
            if (!powerDevice.isEnoughValue())
            {
                errorPanel.SetActive(true);
                energyErrorPanelText.text = powerDevice.getHowManyCanGet().ToString("F1") + "/" + powerDevice.GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);

                changePanel.InputEnabled = false;
                if(MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == changePanel)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                launcher.HasPower = false;
                if (this.launcher.State.Action != RocketLauncher.LauncherActionState.NoPower)
                    launcher.State = new NoPowerState(launcher);
            }
            else
            {
                errorPanel.SetActive(false);
                changePanel.InputEnabled = true;
                launcher.HasPower = true;
            }
        }

        public virtual void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                updateEventSubscribed = true;
                // Applies the current power level immediately instead of waiting for the first
                // change.
                energyChange();
                powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
            }
        }

        /// <summary>
        /// Removes the listener but leaves the error panel and input lock as last set.
        /// </summary>
        public virtual void unSubscribeEvent()
        {
            updateEventSubscribed = false;
            powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);

        }

    }
}
