/*
 * Drives the UI panel for a Miner. It shows the stored amount, capacity, rate, resource type and
 * remaining spot resources. Once subscribeEvent has been called, the panel refreshes on each
 * 10-minute event, and OnDestroy unsubscribes it. The load buttons forward to the miner's
 * RoverPanel. SetActiveLoadButton enables only the button that matches the connected trailer type
 * and supports a forced lock. The progress bar is driven either directly through SetProgress and
 * SetActiveProgress or by the timed coroutines.
 */
using DG.Tweening;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Truck;
using System.Collections;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    public class MinerPanel : MonoBehaviour
    {
        [SerializeField]
        protected Miner miner;

        [SerializeField]
        protected Button loadTipper;

        [SerializeField]
        protected Button loadContainer;

        [SerializeField]
        protected Image progress;

        [SerializeField]
        protected TextMeshProUGUI infoOnBarText;

        [SerializeField]
        protected TextMeshProUGUI minerResourcesTypeTextValue;

        [SerializeField]
        protected TextMeshProUGUI minerMinedTextValue;
        [SerializeField]
        protected TextMeshProUGUI minerStorageSizeTextValue;

        [SerializeField]
        protected TextMeshProUGUI minerMiningSpeedTextValue;

        [SerializeField]
        protected TextMeshProUGUI minerSpotResourcesTypeTextValue;

        [SerializeField]
        protected TextMeshProUGUI minerSpotSizeTextValue;

        #region Event Loops
        /// <summary>
        /// Prevents repeated subscribeEvent calls from adding UpdateText to the event more than
        /// once.
        /// </summary>
        private bool updateEventSubscribed;

        public void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                MainTimeControler.after10MinuteUpdateEvent += UpdateText;
                updateEventSubscribed = true;
            }
        }

        /// <summary>
        /// Removes the handler without checking the flag; in C#, removing a handler that is not
        /// subscribed does nothing.
        /// </summary>
        public void unSubscribeEvent()
        {
            MainTimeControler.after10MinuteUpdateEvent -= UpdateText;
            updateEventSubscribed = false;
        }


        public void OnDestroy()
        {
            unSubscribeEvent();
        }
        #endregion


        /// <summary>
        /// Fills every label from the miner and its spot. The speed label shows ProductionRate
        /// times 6 with one decimal, for example 1 becomes "6.0". Without a spot, the type labels
        /// show the None translation and the speed and spot size show zeros.
        /// </summary>
        public void UpdateText()
        {
            minerMinedTextValue.text = miner.MinedResources.ToString("F0");
            minerStorageSizeTextValue.text = miner.StorageSize.ToString("F0");

            if (miner.SpotNotMono != null)
            {
                minerResourcesTypeTextValue.text = Language.Get(miner.SpotNotMono.MinerSpotVariation.ResourceType.GetKeyTranslationByRockResource());
                minerMiningSpeedTextValue.text = (miner.ProductionRate * 6).ToString("F1");
                minerSpotResourcesTypeTextValue.text = Language.Get(miner.SpotNotMono.MinerSpotVariation.ResourceType.GetKeyTranslationByRockResource());
                // Shown as remaining over total, for example "350 / 1000".
                minerSpotSizeTextValue.text = miner.SpotNotMono.CurrentResourcesCount.ToString("F0") + " / " + miner.SpotNotMono.MinerSpotVariation.ResourcesCount.ToString("F0");
            }
            else
            {
                minerResourcesTypeTextValue.text = Language.Get(KeyTranslation.None);
                minerMiningSpeedTextValue.text = "0.0";
                minerSpotResourcesTypeTextValue.text = Language.Get(KeyTranslation.None);
                minerSpotSizeTextValue.text = "0";

            }
        }

        public delegate void EndProgessDelegate();

        public delegate void StratProgessDelegate(float howMany, SavableItem item);

        /// <summary>
        /// Fills the bar in 100 steps of at least 0.01 s each, so it lasts about a second or longer
        /// depending on frame time. The last value set is 0.99. The bar is then hidden and the
        /// delegate is called.
        /// </summary>
        IEnumerator ProgressEnumerator(EndProgessDelegate endProgessDelegate)
        {
            infoOnBarText.text = Language.Get(KeyTranslation.CO2ScrubberFilling).ToUpper();
            progress.gameObject.SetActive(true);
            for (int ii = 0; ii < 100; ii++)
            {
                progress.fillAmount = ii / 100f;
                yield return new WaitForSeconds(0.01f);
            }
            progress.gameObject.SetActive(false);
            endProgessDelegate();
        }

        /// <summary>
        /// Shows the translated message over an empty bar for one second, then hides the bar.
        /// </summary>
        IEnumerator ErrorMessageEnumerator(KeyTranslation key)
        {
            infoOnBarText.text = Language.Get(key).ToUpper();
            progress.gameObject.SetActive(true);
            progress.fillAmount = 0;
            yield return new WaitForSeconds(1);
            progress.gameObject.SetActive(false);
        }

        /// <summary>
        /// Continues only when the miner has a RoverPanel and its OnButtonLoadClicked returns true;
        /// LoadContainerOnClick follows the same path.
        /// </summary>
        public void LoadTipperOnClick()
        {
            if (miner.RoverPanel)
            {
                if (miner.RoverPanel.OnButtonLoadClicked())
                {
                    OnLoadSemiTrailerClicked();
                }
            }
        }

        public void OnLoadSemiTrailerClicked()
        {

        }

        public void LoadContainerOnClick()
        {
            if (miner.RoverPanel)
            {
                if (miner.RoverPanel.OnButtonLoadClicked())
                {
                    OnLoadSemiTrailerClicked();
                }
            }
        }

        /// <summary>
        /// Also refreshes the labels, so the numbers follow the load as it progresses.
        /// </summary>
        public void SetProgress(float value)
        {
            progress.fillAmount = value;
            UpdateText();
        }

        public void SetActiveProgress(bool value)
        {
            progress.gameObject.SetActive(value);
            if (value)
            {
                infoOnBarText.text = Language.Get(KeyTranslation.LoadInProgress).ToUpper();
            }
        }

        /// <summary>
        /// While true, only forced calls to SetActiveLoadButton change the buttons.
        /// </summary>
        protected bool buttonForceLocked;

        /// <summary>
        /// A forced false disables both buttons and sets the lock. A forced true clears the lock
        /// and returns without touching the buttons. A non-forced call is ignored while locked.
        /// Otherwise, false disables both buttons and true enables only the button for the
        /// connected trailer type. A trailer of another type leaves the buttons unchanged, and a
        /// null trailer logs an error and changes nothing.
        /// </summary>
        public void SetActiveLoadButton(bool value, Trailer trailer, bool force = false)
        {
            if (!force && buttonForceLocked)
            {
                return;
            }
            if (force)
            {
                if (!value)
                {
                    buttonForceLocked = true;
                }
                else
                {
                    buttonForceLocked = false;
                    return;
                }
            }
            if (!value)
            {
                loadContainer.interactable = false;
                loadTipper.interactable = false;
                return;
            }
            if (trailer)
            {
                if (trailer.WhatIsConnected == Trailer.SemiTruckType.Container)
                {
                    loadContainer.interactable = true;
                    loadTipper.interactable = false;
                    return;
                }
                else if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
                {
                    loadContainer.interactable = false;
                    loadTipper.interactable = true;
                    return;
                }
            }
            else
            {
                Debug.LogError("NO TRAILER");
            }
        }
    }
}
