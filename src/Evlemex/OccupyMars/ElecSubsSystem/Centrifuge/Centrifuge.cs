/*
 * Runs a four-slot centrifuge panel that turns a fixed stack of input items into one pipe item per
 * slot over game time. Once the piece is built, OnBuild subscribes to save and load, reads the
 * pipe recipe, works out the per-minute progress step and wires the player, centrifuge and output
 * containers. Filling a slot with exactly the recipe amount unlocks its produce button. Pressing
 * it consumes the stack, blocks the slot and starts minute-driven progress, which advances only
 * while there is enough power and the circuit board is installed. While unfocused, minutes are
 * only counted and then applied in one instant catch-up step in OnFocus. State is saved and
 * restored per building piece ID.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Evlemex.DevConsole;
using TMPro;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.CircuitBoardController;
using BoardController = Evlemex.OccupyMars.CircuitBoardController.BoardController;

namespace Evlemex.OccupyMars.ElecSubsSystem.Centrifuge
{
    /// <summary>
    /// Centrifuge UI Panel controller
    /// </summary>
    [Cheatable(true)]
    public class Centrifuge : ChangePanel
    {
        /// <summary>
        /// Holds the inspector-assigned UI elements of the panel. Every list is indexed by slot
        /// number, so the lists must stay parallel and hold an entry for each centrifuge slot.
        /// </summary>
        [Serializable]
        private class CentrifugePanelValues
        {
            #region SerializeFields

            [SerializeField] private List<TextMeshProUGUI> givenValuesTexts;
            [SerializeField] private List<TextMeshProUGUI> requiredValuesTexts;
            [SerializeField] private List<Image> progressBars;
            [SerializeField] private List<TextMeshProUGUI> progressPercentagesTexts;
            [SerializeField] private List<Button> produceButtons;
            [SerializeField] private List<Image> buttonImages;
            [SerializeField] private List<Image> unfinishedRodsImages;
            [SerializeField] private Color normalColor;
            [SerializeField] private Color inactiveColor;

            /// <summary>
            /// Tween length used by the progress-bar animation when the weather system's hour is
            /// strictly between 6 and 18.
            /// </summary>
            [SerializeField, Tooltip("RealTimeSecondsToMarsMinuteDay")]
            private float realTimeSecondsToMarsMinuteDay;

            /// <summary>
            /// Tween length used for every other hour, including 6 and 18 themselves.
            /// </summary>
            [SerializeField, Tooltip("RealTimeSecondsToMarsMinuteNight")]
            private float realTimeSecondsToMarsMinuteNight;

            #endregion

            #region CentrifugePanelValues

            public void UpdateGivenValue(int index, int value)
            {
                givenValuesTexts[index].text = value.ToString();
            }

            /// <summary>
            /// Writes one text per entry of values, so values must not hold more entries than
            /// givenValuesTexts.
            /// </summary>
            public void UpdateGivenValues(List<int> values)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    givenValuesTexts[i].text = values[i].ToString();
                }
            }

            /// <summary>
            /// Every slot needs the same recipe amount, so a single number is written into all
            /// required-value texts.
            /// </summary>
            public void UpdateRequiredValues(int value)
            {
                for (int i = 0; i < requiredValuesTexts.Count; i++)
                {
                    requiredValuesTexts[i].text = value.ToString();
                }
            }

            /// <summary>
            /// Toggles the parent object of the required-value text, so everything grouped under
            /// that parent is shown or hidden together.
            /// </summary>
            public void ShowValuesAtSlot(int index)
            {
                requiredValuesTexts[index].transform.parent.gameObject.SetActive(true);
            }

            public void HideValuesAtSlot(int index)
            {
                requiredValuesTexts[index].transform.parent.gameObject.SetActive(false);
            }

            public void ShowAllSlotValues()
            {
                for (int i = 0; i < requiredValuesTexts.Count; i++)
                {
                    requiredValuesTexts[i].transform.parent.gameObject.SetActive(true);
                }
            }

            public void HideAllSlotValues()
            {
                for (int i = 0; i < requiredValuesTexts.Count; i++)
                {
                    requiredValuesTexts[i].transform.parent.gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// Resets every bar to empty and "0%" as well as hiding it, so a bar shown later never
            /// starts from stale progress.
            /// </summary>
            public void HideProgressBars()
            {
                for (int i = 0; i < progressBars.Count; i++)
                {
                    progressBars[i].gameObject.SetActive(false);
                    progressBars[i].fillAmount = 0;
                    progressPercentagesTexts[i].gameObject.SetActive(false);
                    progressPercentagesTexts[i].text = 0 + "%";
                }
            }

            /// <summary>
            /// Used after loading; each listed slot gets an empty visible bar, the unfinished-rod
            /// image and hidden values. The caller then restores the real fill.
            /// </summary>
            public void ShowWorkingSlots(List<int> barNumbers)
            {
                for (int i = 0; i < barNumbers.Count; i++)
                {
                    ShowProgressBar(barNumbers[i]);
                    ShowUnfinishedRod(barNumbers[i]);
                    HideValuesAtSlot(barNumbers[i]);
                }
            }
            
            /// <summary>
            /// Only the first produce button is affected.
            /// </summary>
            public void SetButtonState(bool state)
            {
                produceButtons[0].interactable = state;
            }

            /// <summary>
            /// Both the button's own image and the separate entry in buttonImages are recoloured,
            /// so the two lists must line up by slot.
            /// </summary>
            public void UnlockButton(int index)
            {
                produceButtons[index].interactable = true;
                produceButtons[index].image.color = normalColor;
                buttonImages[index].color = normalColor;
            }

            public void LockButton(int index)
            {
                produceButtons[index].interactable = false;
                produceButtons[index].image.color = inactiveColor;
                buttonImages[index].color = inactiveColor;
            }

            public void LockButtons()
            {
                for (int i = 0; i < produceButtons.Count; i++)
                {
                    LockButton(i);
                }
            }

            /// <summary>
            /// Here progresses is paired by position with barNumbers: progresses[i] belongs to slot
            /// barNumbers[i]. It is not indexed by slot number.
            /// </summary>
            public void StartProgressBarsUpdate(List<int> barNumbers, List<float> progresses)
            {
                for (int i = 0; i < barNumbers.Count; i++)
                {
                    progressBars[barNumbers[i]].gameObject.SetActive(true);
                    progressBars[barNumbers[i]].fillAmount = progresses[i];
                }
            }

            /// <summary>
            /// Uses the same positional pairing as StartProgressBarsUpdate. The tween length is
            /// chosen once, from the current hour, for all bars.
            /// </summary>
            public void UpdateProgressBars(List<int> barNumbers, List<float> progresses, bool instant)
            {
                var time = UniStorm.UniStormSystem.Instance.Hour > 6 && UniStorm.UniStormSystem.Instance.Hour < 18
                    ? realTimeSecondsToMarsMinuteDay
                    : realTimeSecondsToMarsMinuteNight;

                for (int i = 0; i < barNumbers.Count; i++)
                {
                    if (instant)
                        progressBars[barNumbers[i]].fillAmount = progresses[i];
                    else
                        progressBars[barNumbers[i]].DOFillAmount(progresses[i], time).SetEase(Ease.Linear);
                }
            }

            public void HideProgressBar(int index)
            {
                progressBars[index].gameObject.SetActive(false);
                progressPercentagesTexts[index].gameObject.SetActive(false);
                progressBars[index].fillAmount = 0;
            }
            
            /// <summary>
            /// Fill is reset before the bar becomes visible, so a newly started slot never flashes
            /// earlier progress.
            /// </summary>
            public void ShowProgressBar(int index)
            {
                progressBars[index].fillAmount = 0;
                progressBars[index].gameObject.SetActive(true);
                progressPercentagesTexts[index].gameObject.SetActive(true);
            }

            /// <summary>
            /// When instant is true, the fill jumps straight to the value; otherwise DOTween
            /// animates it linearly over the day or night length.
            /// </summary>
            public void UpdateProgressBar(int index, float progress, bool instant)
            {
                var time = UniStorm.UniStormSystem.Instance.Hour > 6 && UniStorm.UniStormSystem.Instance.Hour < 18
                    ? realTimeSecondsToMarsMinuteDay
                    : realTimeSecondsToMarsMinuteNight;

                if (instant)
                    progressBars[index].fillAmount = progress;
                else
                    progressBars[index].DOFillAmount(progress, time).SetEase(Ease.Linear);
                
                // The percentage is truncated, not rounded: a progress of 0.4567 shows "45%".
                progressPercentagesTexts[index].text = (int)(progress * 100) + "%";
            }

            public void ShowUnfinishedRod(int index)
            {
                unfinishedRodsImages[index].gameObject.SetActive(true);
            }

            public void HideUnfinishedRod(int index)
            {
                unfinishedRodsImages[index].gameObject.SetActive(false);
            }

            #endregion
        }

        #region SerializeFields
        
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private ItemDatabase itemDatabase;
        [SerializeField] private int pipeItemId;
        private ItemData pipeItemData;

        /// <summary>
        /// Filled in SetupInventories and stays null until the piece is built.
        /// </summary>
        private List<ItemHolder> playerItemHolders;
        private List<ItemHolder> centrifugeItemHolders;
        private List<ItemHolder> pipeItemHolders;
        [SerializeField] private ItemContainer containerPlayer;
        [SerializeField] private ItemContainer containerCentrifuge;
        [SerializeField] private ItemContainer containerPipes;
        public ContainerData containerCentrifugeData;
        public ContainerData containerPipesData;

        [SerializeField] private SinglePowerDevice singlePowerDevice;
        [SerializeField] private GameObject notEnoughPowerPanel;
        [SerializeField] private TextMeshProUGUI notEnoughPowerText;
        [SerializeField] private CentrifugePanelValues centrifugePanelValues;
        
        [SerializeField] private PieceVitals pieceVitals;
        
        /// <summary>
        /// True while at least one slot is producing. It guards the time-event subscriptions so
        /// they are added once, not once per slot.
        /// </summary>
        private bool isProducing;
        [SerializeField] private BuildStepByStep buildStep;

        [SerializeField] private int hoursToProduce;

        [SerializeField] private BoardController boardController;
        #endregion

        /// <summary>
        /// Receives one -1 entry per centrifuge holder in SetupInventories.
        /// </summary>
        private List<int> lastItemsInHolder = new List<int>();

        /// <summary>
        /// Last known stack size per slot. Its fixed four entries limit the centrifuge to four
        /// holders.
        /// </summary>
        private List<int> valuesList = new List<int>() { 0, 0, 0, 0 };
        private List<int> slotsProducing = new List<int>();
        /// <summary>
        /// Progress of each slot, indexed by slot number, from 0 up. A value of 1 or more means the
        /// slot is done and waiting for room in the output.
        /// </summary>
        private List<float> progresses = new List<float>() { 0, 0, 0, 0 };
        /// <summary>
        /// Progress added per game minute. For example, hoursToProduce 4 gives 1/240, so a slot
        /// finishes after 240 minute ticks.
        /// </summary>
        private float progressAddition;
        /// <summary>
        /// Finished slots are gathered here and processed after the loop, because
        /// OnProductionEndAtSlot removes entries from slotsProducing and changing a list inside its
        /// own foreach would throw.
        /// </summary>
        private List<int> slotsToRemove = new List<int>();

        /// <summary>
        /// Minutes earned while the panel is not focused, applied in one step by OnFocus.
        /// </summary>
        private int howManyMinutesProduced;

        public override void Awake()
        {
            base.Awake();
            // Setup is deferred until the build finishes, so an unbuilt piece has no inventories
            // and is never saved.
            buildStep.OnBuildComplete += OnBuild;
        }

        private void OnBuild()
        {
            // Unsubscribing first makes the setup run only once per piece.
            buildStep.OnBuildComplete -= OnBuild;
            DataManager.OnSaveData += OnSave;
            DataManager.OnLoadDataAfter2xBuildings += OnLoad;
            itemDatabase.FindItemById(pipeItemId, out pipeItemData);
            // A zero hoursToProduce falls back to the recipe's own duration. Otherwise the hours
            // are converted to minutes, e.g. 2 hours gives 1/120 per tick.
            progressAddition = hoursToProduce == 0 ? (1f / pipeItemData.Recipe.Duration) : 1f / (hoursToProduce * 60);
            
            // SetupInventories must run before UpdateAllValues, which returns early while the
            // holder list is still null.
            SetupInventories();
            UpdateAllValues();
            centrifugePanelValues.HideProgressBars();
            centrifugePanelValues.LockButtons();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing C# event handlers that were never added has no effect, so this teardown can
            // run whether or not the piece was built or focused.
            singlePowerDevice.valueGainedPer10Min.RemoveChangeListener(EnergyCheck);

            // The holder list is null when SetupInventories never ran, either because the piece
            // was not built or because containerCentrifuge was unassigned.
            if (centrifugeItemHolders != null)
            {
                foreach (var ih in centrifugeItemHolders)
                {
                    ih.Updated.RemoveListener(OnSlotChanged);
                }
            }

            MainTimeControler.OneMinuteUpdateEvent -= UpdateProgressBarsX1;
            MainTimeControler.OneMinuteUpdateEvent -= UnfocusedMinuteUpdate;
            MainTimeControler.forceAfter10MinuteEvent -= UpdateProgressBarsX10;
            
            DataManager.OnSaveData -= OnSave;
            DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
            
            buildStep.OnBuildComplete -= OnBuild;
        }

        /// <summary>
        /// Player gets all the containers for centrifuse and its ItemHolders
        /// </summary>
        private void SetupInventories()
        {
            if (containerCentrifuge == null) return;
            // Capping each slot's stack at the recipe amount means a full stack is exactly one
            // batch. CheckCanProduceAtSlot relies on that exact match.
            containerCentrifuge.UpdateCustomStackLimit(pipeItemData.Recipe.RequiredItems[0].Amount);
            
            // Getting player ItemHolders
            playerItemHolders = InventoryController.Instance.GetInventoryCollection();
            // Getting Centrifuge ItemHolders
            centrifugeItemHolders = InventoryController.Instance.GetListHolders((int)ContainerType.Centrifuge);
            // Getting Centrifuge Result Recipe ItemHolders
            pipeItemHolders = InventoryController.Instance.GetListHolders((int)ContainerType.RecipeInstant);
            
            // The three containers are bound to the holder lists taken from the shared
            // InventoryController, by container type.
            containerPlayer.Setup(playerItemHolders);
            containerCentrifuge.Setup(centrifugeItemHolders);
            containerPipes.Setup(pipeItemHolders);
            
            for (int i = 0; i < centrifugeItemHolders.Count; i++)
            {
                lastItemsInHolder.Add(-1);
            }
            
            // From here on, any change to a slot's content refreshes its count and its button
            // state through OnSlotChanged.
            foreach (var ih in centrifugeItemHolders)
            {
                ih.Updated.AddListener(OnSlotChanged);
            }
            
            StartCoroutine(containerCentrifugeData.SlowLoadItems());
            StartCoroutine(containerPipesData.SlowLoadItems());
        }

        /// <summary>
        /// Start producing in Centrifuge of pipes (RecipeRockRod)
        /// </summary>
        /// <param name="index">Pipe build slot</param>
        public void OnProduceButtonAtSlot(int index)
        {
            // The slot is added before blocking so a later BlockCentrifugeContainer call covers it
            // too.
            slotsProducing.Add(index);
            
            centrifugePanelValues.ShowProgressBar(index);
            centrifugePanelValues.ShowUnfinishedRod(index);
            // Progress is zeroed here; a slot that finished earlier could otherwise still hold a
            // value of 1 or more and end on the next tick.
            ResetProgressAt(index);
            // This step consumes the input stack by clearing the slot's item.
            BlockCentrifugeContainerSlot(index);

            // The time events are hooked only for the first producing slot. A second subscription
            // would advance progress twice per minute.
            if (!isProducing)
            {
                MainTimeControler.OneMinuteUpdateEvent += UpdateProgressBarsX1;
                MainTimeControler.forceAfter10MinuteEvent += UpdateProgressBarsX10;
                
                isProducing = true;
                audioSource.Play();
            }

            // Refreshes the counts so the cleared slot now shows 0.
            UpdateGivenValues();
        }

        /// <summary>
        /// Blocks every slot from changing what is in them
        /// </summary>
        private void BlockCentrifugeContainer()
        {
            // Used after loading, to re-block every slot listed in the save.
            foreach (int ps in slotsProducing)
            {
                BlockCentrifugeContainerSlot(ps);
            }
        }

        private void BlockCentrifugeContainerSlot(int index)
        {
            centrifugePanelValues.LockButton(index);
            centrifugePanelValues.HideValuesAtSlot(index);
                
            // The listener is removed before the item is cleared, so emptying the slot does not
            // trigger OnSlotChanged and its button handling.
            centrifugeItemHolders[index].Updated.RemoveListener(OnSlotChanged);
            centrifugeItemHolders[index].SetItem(null);
            // Blocking the drag element stops the player from putting items into a slot that is
            // producing.
            containerCentrifuge.DragElements[index].BlockSlot = true;
            containerCentrifuge.DragElements[index].interactable = false;
        }

        /// <summary>
        /// If production is done in the selected slot
        /// </summary>
        /// <param name="index"></param>
        private void OnProductionEndAtSlot(int index)
        {
            // The room for this pipe was already checked in UpdateProgressBars, so this add is
            // expected to fit.
            containerPipes.TryAddItem(pipeItemData, 1);

            MonoSingleton<GameEvents>.Instance.CallOnPrint(pipeItemData.Name, 1);

            slotsProducing.Remove(index);
            
            // When the last slot finishes, the sound and all three minute handlers are switched
            // off, including the unfocused counter.
            if (slotsProducing.Count == 0 && isProducing)
            {
                isProducing = false;
                audioSource.Stop();
                
                MainTimeControler.OneMinuteUpdateEvent -= UpdateProgressBarsX1;
                MainTimeControler.OneMinuteUpdateEvent -= UnfocusedMinuteUpdate;
                MainTimeControler.forceAfter10MinuteEvent -= UpdateProgressBarsX10;
            }

            containerCentrifuge.DragElements[index].BlockSlot = false;
            containerCentrifuge.DragElements[index].interactable = true;
            
            centrifugePanelValues.HideProgressBar(index);
            centrifugePanelValues.HideUnfinishedRod(index);
            centrifugePanelValues.ShowValuesAtSlot(index);
            
            // The listener is re-added last, after the slot is unblocked and its UI restored, so
            // the next item placed here is handled normally.
            centrifugeItemHolders[index].Updated.AddListener(OnSlotChanged);
        }

        /// <summary>
        /// Function for checking if value in device is high enough and then turning on or off Centrifuge
        /// </summary>
        private void EnergyCheck()
        {
            // Runs when the panel gains focus and again whenever the device's 10-minute value
            // changes, for as long as the panel stays focused.
            if (!singlePowerDevice.isEnoughValue())
            {
                notEnoughPowerPanel.SetActive(true);
                // Shows available versus needed power with one decimal each, e.g. "1.5/3.0"
                // followed by the translated unit.
                notEnoughPowerText.text = singlePowerDevice.getHowManyCanGet().ToString("F1") + "/" + singlePowerDevice.GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
                InputEnabled = false;

                // Clears the UI selection while this panel is the master change panel, so no
                // button stays selected while input is disabled.
                if(MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
            else
            {
                notEnoughPowerPanel.SetActive(false);
                InputEnabled = true;
            }


        }

        /// <summary>
        /// Unlike UpdateGivenValues, this also fills in the required amount and is safe to call
        /// before the holders exist.
        /// </summary>
        private void UpdateAllValues()
        {
            if (centrifugeItemHolders == null) return;

            for (int i = 0; i < centrifugeItemHolders.Count; i++)
            {
                valuesList[i] = centrifugeItemHolders[i].HasItem ? centrifugeItemHolders[i].CurrentItem.CurrentInStack : 0;
            }
            
            centrifugePanelValues.UpdateGivenValues(valuesList);
            centrifugePanelValues.UpdateRequiredValues(pipeItemData.Recipe.RequiredItems[0].Amount);
        }
        
        private void UpdateGivenValues()
        {
            for (int i = 0; i < centrifugeItemHolders.Count; i++)
            {
                valuesList[i] = centrifugeItemHolders[i].HasItem ? centrifugeItemHolders[i].CurrentItem.CurrentInStack : 0;
            }
            
            centrifugePanelValues.UpdateGivenValues(valuesList);
        }

        /// <summary>
        /// Called by each holder's Updated event. The holder's position in the list is its slot
        /// number.
        /// </summary>
        private void OnSlotChanged(ItemHolder itemHolder)
        {
            int index = centrifugeItemHolders.IndexOf(itemHolder);
            int value = itemHolder.HasItem ? itemHolder.CurrentItem.CurrentInStack : 0;
            
            centrifugePanelValues.UpdateGivenValue(index, value);
            // Refreshing the button here means adding or removing items immediately unlocks or
            // locks production for that slot.
            CheckCanProduceAtSlot(index);
        }

        /// <summary>
        /// Does nothing unless producing, powered and with the circuit board installed. Minutes
        /// missed for these reasons are lost, not deferred.
        /// </summary>
        private void UpdateProgressBars(int multiplier, bool instant = false)
        {
            if (isProducing && singlePowerDevice.isEnoughValue() && boardController.isInstalled)
            {
                // Cleared on each call, so it lists only the slots that finish in this step.
                slotsToRemove.Clear();
                
                foreach (var ps in slotsProducing)
                {
                    progresses[ps] += progressAddition * multiplier;
                    centrifugePanelValues.UpdateProgressBar(ps, progresses[ps], instant);

                    // Asks for room for this pipe plus the ones already accepted in this step.
                    // With two slots done at once, the first needs room for 1 and the second for
                    // 2. A slot without room stays in production and is retried on later ticks.
                    if (progresses[ps] >= 1 &&
                        containerPipes.ItemHolders[0].CheckCanBeAdded(pipeItemData,1 + slotsToRemove.Count, out int room) && room > slotsToRemove.Count)
                    {
                        slotsToRemove.Add(ps);
                    }
                }

                // Iterates the separate list because ending a slot changes slotsProducing.
                foreach (var ps in slotsToRemove)
                {
                    OnProductionEndAtSlot(ps);
                }
            }
        }
        
        private void UpdateProgressBarsX1()
        {
            UpdateProgressBars(1);
        }

        /// <summary>
        /// Adds ten counted minutes per event under the same conditions as a normal tick. Nothing
        /// is advanced until OnFocus applies the count.
        /// </summary>
        private void UpdateProgressBarsX10()
        {
            if (isProducing && singlePowerDevice.isEnoughValue() && boardController.isInstalled)
            {
                howManyMinutesProduced += 10;
            }
        }
        
        /// <summary>
        /// Unlocks only on an exact match. With a recipe amount of 10, a stack of 9 or an empty
        /// slot stays locked and a stack of 10 unlocks.
        /// </summary>
        private void CheckCanProduceAtSlot(int index)
        {
            if (centrifugeItemHolders[index].HasItem)
            {
                if (centrifugeItemHolders[index].CurrentItem.CurrentInStack == pipeItemData.Recipe.RequiredItems[0].Amount)
                {
                    centrifugePanelValues.UnlockButton(index);
                    return;
                }
                centrifugePanelValues.LockButton(index);
            }
            else
            {
                centrifugePanelValues.LockButton(index);
            }
        }

        private void ResetProgressAt(int index)
        {
            progresses[index] = 0;
        }

        private void OnSave()
        {
            // The key includes the building piece ID, so each centrifuge keeps its own record: the
            // producing flag, all four slot progresses and the producing slot indices.
            ES2.Save(new CentrifugeES2(isProducing, progresses.ToArray(), slotsProducing.ToArray()), "GameData?tag=Centrifuge" + pieceVitals.BuildingPiece.ID);
        }

        private void OnLoad()
        {
            // Nothing is restored if no save exists or if the save was not producing, so such a
            // centrifuge starts idle.
            if (ES2.Exists("GameData?tag=Centrifuge" + pieceVitals.BuildingPiece.ID))
            {
                var data = ES2.Load<CentrifugeES2>("GameData?tag=Centrifuge" + pieceVitals.BuildingPiece.ID);
                isProducing = data.isProducing;
                
                if (isProducing)
                {
                    audioSource.Play();
                    
                    // Copies four values, so the saved progress array must hold at least four
                    // entries.
                    for (int i = 0; i < progresses.Count; i++)
                    {
                        progresses[i] = data.progresses[i];
                    }
                    
                    slotsProducing.AddRange(data.slotsProducing);
                    // Blocks each restored slot again, which also clears its holder and removes
                    // its listener.
                    BlockCentrifugeContainer();
                    centrifugePanelValues.ShowWorkingSlots(slotsProducing);
                    // Saved progress is restored instantly rather than tweened, after ShowWorkingSlots
                    // has emptied the bars.
                    foreach (var ps in slotsProducing)
                        centrifugePanelValues.UpdateProgressBar(ps, progresses[ps], true);

                    // Loading starts in unfocused mode: minutes are only counted until OnFocus
                    // converts them and switches to per-minute updates.
                    MainTimeControler.OneMinuteUpdateEvent += UnfocusedMinuteUpdate;
                    MainTimeControler.forceAfter10MinuteEvent += UpdateProgressBarsX10;
                }
            }
        }
        
        /// <summary>
        /// Switches between the recipe's duration and the configured hours. It changes only the
        /// step size, not progress already made.
        /// </summary>
        [Cheat("IMPORTANT: Needs built centrifuge to work")]
        public void SetCentrifugeFastProduction(bool fastProduce)
        {
            if (fastProduce)
                progressAddition = 1f / pipeItemData.Recipe.Duration;
            else
                progressAddition = 1f / (hoursToProduce * 60);
        }
        
        public void OnFocus()
        {
            // Ends the unfocused counting before the catch-up so no minute is counted twice.
            MainTimeControler.OneMinuteUpdateEvent -= UnfocusedMinuteUpdate;
            //Energy check
            EnergyCheck();
            // The panel keeps watching the power value only while focused; OnUnfocus removes this
            // listener.
            singlePowerDevice.valueGainedPer10Min.AddChangeListener(EnergyCheck);
            
            //Prog catchup
            if (isProducing)
            {
                // Applies all counted minutes in one instant step; for example, 30 minutes at
                // 1/240 adds 0.125. At most one pipe per slot can finish in this call.
                UpdateProgressBars(howManyMinutesProduced, true);
                howManyMinutesProduced = 0;
            }

            // Start updating normally
            if (isProducing)
                MainTimeControler.OneMinuteUpdateEvent += UpdateProgressBarsX1;
        }
        
        /// <summary>
        /// Mirrors OnFocus: per-minute bar updates stop and, while producing, only minutes are
        /// counted.
        /// </summary>
        public void OnUnfocus()
        {
            // Unfocused updates stuff
            MainTimeControler.OneMinuteUpdateEvent -= UpdateProgressBarsX1;
            if(isProducing)
                MainTimeControler.OneMinuteUpdateEvent += UnfocusedMinuteUpdate;
            
            //Energy check
            singlePowerDevice.valueGainedPer10Min.RemoveChangeListener(EnergyCheck);
        }

        public void UnfocusedMinuteUpdate()
        {
            // Counts a minute only under the same power and board conditions that a focused tick
            // requires.
            if (isProducing && singlePowerDevice.isEnoughValue() && boardController.isInstalled) howManyMinutesProduced++;
        }
    }
}
