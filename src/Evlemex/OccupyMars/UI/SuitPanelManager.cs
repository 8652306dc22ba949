/*
 * Fills the suit panel with the local player's vitals (health, stamina, thirst, hunger and
 * forcefulness sliders, plus thirst and hunger percentages), the pulse, the radiation level, and
 * the profile name and avatar. It also decides how many battery slots are active. Values are read
 * from GameController.LocalPlayer and several singletons on each refresh. Refreshes come from
 * Start, from the player value listeners added in OnEnable, from the oxygen and water containers'
 * Updated events, and from explicit calls to UpdateSuitPanelInfo. The container and suit-change
 * listeners added in Start are removed in OnDestroy, and the player listeners are paired between
 * OnEnable and OnDisable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using System.Collections.Generic;
using Evlemex.OccupyMars.Localization;
using PlayerProfile;
using Evlemex.OccupyMars.Player;
using UltimateSurvival.GUISystem;

namespace Evlemex.OccupyMars.UI
{
    public class SuitPanelManager : MonoBehaviour
    {
        #region variables

        [Header("Texts")]
        [SerializeField] private TextMeshProUGUI thirstValueText;
        [SerializeField] private TextMeshProUGUI pulseValueText;
        [SerializeField] private TextMeshProUGUI hungerValueText;
        [SerializeField] private TextMeshProUGUI characterNameText;

        [Header("Sliders")]
        [SerializeField] private Slider healthSlider;
        [SerializeField] private Slider staminaSlider;
        [SerializeField] private Slider thirstSlider;
        [SerializeField] private Slider hungerSlider;
        [SerializeField] private Slider forcefulnessSlider;

        [Header("Images")]
        [SerializeField] private RawImage avatarImage;

        [Header("Texts")]
        [SerializeField] private TextMeshProUGUI positionValueText;
        [SerializeField] private TextMeshProUGUI radiationValueText;

        [Header("Item Containers")]
        [SerializeField] private ItemContainer oxygenContainer;
        [SerializeField] private ItemContainer energyContainer;
        [SerializeField] private ItemContainer waterContainer;

        /// <summary>
        /// Cached in OnEnable so that OnDisable removes the listeners from the same player object
        /// they were added to.
        /// </summary>
        private PlayerEventHandler player;

        /// <summary>
        /// Ordered battery slots; UpdateSuitBatteriesList activates the first slots of this list,
        /// so index 0 is the one kept for non-heavy suits.
        /// </summary>
        [SerializeField] private List<Slot> batteriesSlotsList;

        /// <summary>
        /// Serialized, but overwritten by UpdateSuitBatteries with 3 when the heavy suit is worn
        /// and 1 otherwise.
        /// </summary>
        [SerializeField] private int batteriesSlotCount;
        [SerializeField] private Slot helmetSlot;
        #endregion

        private void Start()
        {
            // Only the first item holder of each container is watched; other holders in these
            // containers trigger no refresh.
            oxygenContainer.ItemHolders[0].Updated.AddListener(UpdateOxygenSliderItemContainer);
            waterContainer.ItemHolders[0].Updated.AddListener(UpdateThirstItemContainer);

            // This subscription lives from Start until OnDestroy, so suit changes are still
            // handled while the panel is disabled.
            MonoSingleton<GameEvents>.Instance.OnSuitChanged += OnSuitChanged;

            // Runs once here; later refreshes come from the listeners or from explicit calls to
            // UpdateSuitPanelInfo.
            UpdatePlayerUI();
            UpdateSuitPanelInfo();
        }
        private void OnEnable()
        {
            // GameController.LocalPlayer must already be set when the panel is enabled, since its
            // Stamina, Thirst and Hunger are used right away.
            player = UltimateSurvival.GameController.LocalPlayer;
            player.Stamina.AddChangeListener(OnChanged_Stamina);
            player.Thirst.AddChangeListener(OnChanged_Thirst);
            player.Hunger.AddChangeListener(OnChanged_Hunger);

        }
        private void OnDisable()
        {
            player.Stamina.RemoveChangeListener(OnChanged_Stamina);
            player.Thirst.RemoveChangeListener(OnChanged_Thirst);
            player.Hunger.RemoveChangeListener(OnChanged_Hunger);
        }

        #region EventsCallBacks
        private void OnSuitChanged(SuitProfile oldSuit, SuitProfile newSuit)
        {
            // Leaving the heavy suit empties every battery slot except the first, since the other
            // suits use only one slot. A refresh (heavy to heavy) keeps them.
            if (oldSuit == SuitProfile.Heavy && newSuit != SuitProfile.Heavy)
            {
                for (int i = 1; i < batteriesSlotsList.Count; i++)
                {
                    if (batteriesSlotsList[i].HasItem)
                    {
                        // Empty slots are skipped because ManageBatteryHiding works on the slot's
                        // current item.
                        ManageBatteryHiding(batteriesSlotsList[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Stamina refreshes only its slider, while thirst and hunger below refresh both their
        /// percentage text and their slider.
        /// </summary>
        private void OnChanged_Stamina()
        {
            UpdateStaminaSlider();
        }
        private void OnChanged_Thirst()
        {
            UpdateThirstText();
            UpdateThirstSlider();
        }
        private void OnChanged_Hunger()
        {
            UpdateHungerText();
            UpdateHungerSlider();
        }

        #endregion

        [ContextMenu("UpdateSuitPanelInfo")]
        public void UpdateSuitPanelInfo()
        {
            UpdatePlayerVitals();
            UpdateSuitVitals();
            // Recomputes the battery slot count from whether the heavy suit is worn; OnSuitChanged
            // only empties slots, so slot visibility changes when this runs.
            UpdateHeavySuitVitals();
        }

        public void SetActiveSuitPreview(bool isActive)
        {
            UltimateSurvival.MonoSingleton<SuitModelPreview>.Instance.SuitModelPreviewGameObject.SetActive(isActive);
            // The preview singleton is also moved to the world origin each time its visibility is
            // set.
            UltimateSurvival.MonoSingleton<SuitModelPreview>.Instance.transform.position = Vector3.zero;
        }
        public void UpdatePlayerVitals()
        {
            UpdatePulseValue();
            UpdateHungerText();
            UpdateHungerSlider();
            UpdateThirstText();
            UpdateThirstSlider();
            UpdateHealthSlider();
            UpdateStaminaSlider();
            UpdateForcefullnessSlider();
        }

        void UpdatePlayerUI()
        {
            UpdatePlayerAvatar();
            UpdateNameText();
        }
        public void UpdateSuitVitals()
        {
            UpdateRadiationText();
        }

        public void UpdateHeavySuitVitals()
        {
            UpdateSuitBatteries();
        }

        public void UpdateSuitBatteries()
        {
            // Heavy suit worn gives 3 slots; any other state gives 1.
            batteriesSlotCount = UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() ? 3 : 1;
            UpdateSuitBatteriesList(batteriesSlotCount);
        }
        public void UpdateSuitBatteriesList(int count)
        {
            // Example with 3 slots and count 1: slot 0 is shown and unblocked, while slots 1 and 2
            // are hidden and blocked. If count exceeds the list length, only the existing slots
            // are shown.
            for (int i = 0; i < batteriesSlotsList.Count; i++)
            {
                if (i < count)
                {
                    batteriesSlotsList[i].gameObject.SetActive(true);
                    batteriesSlotsList[i].BlockSlot = false;
                }
                else
                {
                    batteriesSlotsList[i].gameObject.SetActive(false);
                    batteriesSlotsList[i].BlockSlot = true;
                }
            }
            // This has to run after visibility is set, because the navigation rebuild reads each
            // slot's activeSelf.
            UpdateSuitBatteriesNav();
        }
        public void UpdateSuitBatteriesNav()
        {
            // Example with count 1: slot 1 is inactive, so slot 0 points down to the helmet slot
            // and the loop stops. With all 3 active, slot 0 points to 1 and 1 to 2, and slot 2's
            // down link is left unchanged.
            for (int i = 1; i < batteriesSlotsList.Count; i++)
            {
                if (!batteriesSlotsList[i].gameObject.activeSelf)
                {
                    batteriesSlotsList[i - 1].SetNavigationDown(helmetSlot);
                    break;
                }
                else if (batteriesSlotsList[i].gameObject.activeSelf)
                {
                    batteriesSlotsList[i - 1].SetNavigationDown(batteriesSlotsList[i]);
                }
            }
        }

        public void UpdatePlayerAvatar()
        {
            // The avatar is the playerPatch texture of the loaded profile data.
            var texture = PlayerProfileDataLoader.GetPlayerProfileData().playerPatch;
            avatarImage.texture = texture;
        }
        public void UpdateNameText()
        {
            var playerProfile = PlayerProfileDataLoader.GetPlayerProfileData();
            characterNameText.text = playerProfile.profileName;
        }
        public void UpdateThirstText()
        {
            float thirstVal = UltimateSurvival.GameController.LocalPlayer.Thirst.Get();
            // The clamp limits only the text; the slider gets the raw value. Example: 42.6 shows
            // "43 %" because F0 rounds, and 103 shows "100 %".
            thirstVal = Mathf.Clamp(thirstVal, 0, 100);
            thirstValueText.text = thirstVal.ToString("F0") + " %";
        }
        public void UpdatePulseValue()
        {
            // Copies whatever the helmet HUD's pulse text currently shows and appends the
            // translated BPM unit.
            pulseValueText.text = UltimateSurvivalMod.GameControllerSecond.helmetGUI.pulse.text.text + " " + Language.Get(KeyTranslation.BPM);
        }
        public void UpdateHungerText()
        {
            float hungerVal = UltimateSurvival.GameController.LocalPlayer.Hunger.Get();
            hungerVal = Mathf.Clamp(hungerVal, 0, 100);
            hungerValueText.text = hungerVal.ToString("F0") + " %";
        }
        public void UpdateThirstSlider()
        {
            thirstSlider.value = UltimateSurvival.GameController.LocalPlayer.Thirst.Get();
        }
        public void UpdateHungerSlider()
        {
            hungerSlider.value = UltimateSurvival.GameController.LocalPlayer.Hunger.Get();
        }
        public void UpdateHealthSlider()
        {
            // The maximum is set before the value so that the slider does not clamp the new health
            // against an older maximum.
            healthSlider.maxValue = UltimateSurvival.MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.PlayerVitals.m_MaxHealth; ;
            healthSlider.value = UltimateSurvival.GameController.LocalPlayer.Health.Get();
        }
        public void UpdateStaminaSlider()
        {
            staminaSlider.maxValue = UltimateSurvival.MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.PlayerVitals.maximumStaminaLevel;
            staminaSlider.value = UltimateSurvival.GameController.LocalPlayer.Stamina.Get();
        }
        public void UpdateForcefullnessSlider()
        {
            // Forcefulness is shown on a scale with a fixed maximum of 1.
            forcefulnessSlider.maxValue = 1;
            forcefulnessSlider.value = UltimateSurvival.GameController.LocalPlayer.Forcefulness.Get();
        }
        /// <summary>
        /// Oxygen holder changes refresh only the pulse; the holder argument is not read.
        /// </summary>
        void UpdateOxygenSliderItemContainer(ItemHolder itemHolder)
        {
            UpdatePulseValue();
        }
        public void UpdateThirstItemContainer(ItemHolder itemHolder)
        {
            UpdatePulseValue();
            UpdateThirstText();
            UpdateThirstSlider();
        }

        public void UpdateRadiationText()
        {
            float radiationVal = UltimateSurvival.MonoSingleton<PlayerAndSuitParams>.Instance.radiation.Get();
            // Negative radiation shows as 0 and there is no upper limit. F2 keeps two decimals, so
            // 0.456 shows "0.46".
            if (radiationVal < 0)
            {
                radiationVal = 0;
            }
            radiationValueText.text = radiationVal.ToString("F2");
        }
        /// <summary>
        /// Tries the main inventory first and then the hotbar, and clears the slot only when one of
        /// the adds succeeds. If both fail, the slot's OnDrop handles the battery instead.
        /// </summary>
        void ManageBatteryHiding(Slot battrySlot)
        {
            var battery = battrySlot.CurrentItem;
            if (UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.TryAddItem(battery))
            {
                battrySlot.ItemHolder.SetItem(null);
            }
            else if (UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(battery))
            {
                battrySlot.ItemHolder.SetItem(null);
            }
            else
            {
                battrySlot.OnDrop();
            }
        }
        /// <summary>
        /// Removes the listeners added in Start, which the OnEnable/OnDisable pair does not cover.
        /// </summary>
        private void OnDestroy()
        {
            oxygenContainer.ItemHolders[0].Updated.RemoveListener(UpdateOxygenSliderItemContainer);
            waterContainer.ItemHolders[0].Updated.RemoveListener(UpdateThirstItemContainer);
            MonoSingleton<GameEvents>.Instance.OnSuitChanged -= OnSuitChanged;
        }
    }
}
