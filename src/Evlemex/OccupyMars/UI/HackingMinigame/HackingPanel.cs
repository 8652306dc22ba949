/*
 * Runs the hacking minigame panel: it shows a success, blocked or game sub-panel based on the
 * state kept in MinigameObjectNotMono. It restores any earlier guesses and a half-entered order,
 * then takes icon clicks through AddToGuesses. When AddToOrder reports the order ready, it is
 * checked against CorrectOrder: a match plays the win sequence, and a miss fills the row and moves
 * to the next one. When no tries remain, the denied sequence runs. Icon buttons, filler dummies
 * and guess rows are pooled and reused between openings. DeinitPanel saves rewards and the
 * half-entered order back to the minigame object, and OnSave/OnLoad keep the tutorial-seen flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using Evlemex.OccupyMars.UI.ChangePanel;
using Devdog.General;
using System;

namespace Evlemex.OccupyMars.UI.HackingMinigame
{
    public class HackingPanel : MonoBehaviour
    {
        /// <summary>
        /// Turns sub-panels on by name; the three name strings below are the keys.
        /// </summary>
        [SerializeField] ChangePanelGroup changePanelGroup;
        [SerializeField] HackingPanelTweenManager tweenManager;

        [SerializeField] Button tutorialButton;

        /// <summary>
        /// Templates cloned into UIButtonsParent and UIGuessesParent; the empty one fills unused
        /// icon grid slots.
        /// </summary>
        [SerializeField] HackingUIElement exampleHackingUI;
        [SerializeField] GameObject exampleHackingUIEmpty;
        [SerializeField] RectTransform UIButtonsParent;
        [SerializeField] HackingGuessesUI exampleGuessesUI;
        [SerializeField] RectTransform UIGuessesParent;
        [SerializeField] RewardsSetupUI rewardsSetup;
        [SerializeField] TMP_Text wonDelayText;
        [SerializeField] TMP_Text lostDelayText;
        [SerializeField] CanvasGroup infoPanelCanvasGroup;
        [SerializeField] CanvasGroup tutorialPanelCanvasGroup;
        [SerializeField] Image infoPanelBackground;
        [SerializeField] TMP_Text infoPanelHeader;
        [SerializeField] TMP_Text infoPanelDescription;
        /// <summary>
        /// tweenDelay is the hold time between fades and the waits in WinCoroutine; tweenSpeed is
        /// the fade-out length, and fade-ins use half of it.
        /// </summary>
        [SerializeField] float tweenDelay;
        [SerializeField] float tweenSpeed;

        [SerializeField] Sprite infoPanelDenied;
        [SerializeField] Sprite infoPanelGranted;
        [SerializeField] Sprite infoPanelInstruction;

        /// <summary>
        /// Pools that only grow; later openings reactivate and re-Init existing entries instead of
        /// instantiating.
        /// </summary>
        private List<HackingUIElement> allAvailableElements = new List<HackingUIElement>();
        [SerializeField] private List<Button> allElementsButtons = new List<Button>();
        private List<GameObject> allDummies = new List<GameObject>();
        private List<HackingGuessesUI> allGuesses = new List<HackingGuessesUI>();

        MinigameObject currentMinigameObject;
        /// <summary>
        /// The order being entered in the current row; DeinitPanel stores it as the temp order so
        /// it can be restored.
        /// </summary>
        OneOrder currentOrder = new OneOrder();
        /// <summary>
        /// Index of the active row in allGuesses, advanced once per wrong full guess.
        /// </summary>
        int currentGuess;
        bool inventorySetup;

        private Sequence showSequence;
        /// <summary>
        /// Besides holding the fade-out tween, a non-null hideSequence is what DeinitPanel checks
        /// to finish a pending win or loss at once.
        /// </summary>
        private Sequence hideSequence;

        private string successPanelName = "SucessPanel";
        private string blockPanelName = "BlockPanel";
        private string gamePanelName = "GamePanel";

        /// <summary>
        /// Filled by SetHackingCursor; SetCursorDefault reads it, so the hacking cursor must be set
        /// first.
        /// </summary>
        private CursorIcon previousCursorTexture;
        [SerializeField] private CursorIcon hackingCursorTexture;

        [SerializeField] private GameObject acceptTutorialButton;

        /// <summary>
        /// ES2 key under which tutorialViewed is saved.
        /// </summary>
        private string saveString = "GameData?tag=MinigameDataPanel";
        private bool tutorialViewed;

        public void InitPanel(MinigameObject newMinigameObject)
        {
            currentMinigameObject = newMinigameObject;
            rewardsSetup.Init(currentMinigameObject.GetData());
            // Already won: rows are blanked and only the success panel shows, with no tutorial
            // button.
            if (currentMinigameObject.MinigameObjectNotMono.GameWon)
            {
                for(int i = 0; i < allGuesses.Count; i++)
                {
                    allGuesses[i].SetCurrentSprites();
                    allGuesses[i].SetEmptySprites();
                }

                changePanelGroup.EnableGroup(successPanelName);
                tutorialButton.gameObject.SetActive(false);
            }
            else if(currentMinigameObject.MinigameObjectNotMono.TriesRemaining == 0)
            {
                for (int i = 0; i < allGuesses.Count; i++)
                {
                    allGuesses[i].SetDefaultSprites();
                    allGuesses[i].SetEmptySprites();
                }

                // Delay is rounded to whole hours for display, e.g. 5.6 shows as 6.
                lostDelayText.text = Language.Get(KeyTranslation.LockedAntenna) + "\n" + Mathf.RoundToInt(currentMinigameObject.MinigameObjectNotMono.Delay).ToString() + " " + Language.Get(KeyTranslation.Hours);
                changePanelGroup.EnableGroup(blockPanelName);
                tutorialButton.gameObject.SetActive(false);
            }
            else
            {
                changePanelGroup.EnableGroup(gamePanelName);
                tutorialButton.gameObject.SetActive(true);
                // currentGuess must be zero before SetDataAlreadyExisting, which counts it up by
                // replaying stored guesses.
                currentGuess = 0;
                currentOrder = new OneOrder();
                InitChoicesIcons();
                InitGGuessTries();
                SetDataAlreadyExisting();
                tweenManager.RingsRotationTweening();
            }
        }

        /// <summary>
        /// Sets up one icon per difficulty icon, where button i gets id UIOrderInt[i]; that mapping
        /// is relied on when saved picks are restored. Only the first iconsNumber pooled elements
        /// are reactivated, since DeinitPanel turns every child off.
        /// </summary>
        public void InitChoicesIcons()
        {
            for(int i = 0; i < currentMinigameObject.CurrentDifficulty.iconsNumber; i++)
            {
                if(allAvailableElements.Count <= i)
                {
                    HackingUIElement spawnedUIElement = Instantiate(exampleHackingUI, UIButtonsParent);
                    spawnedUIElement.gameObject.SetActive(true);
                    spawnedUIElement.Init(currentMinigameObject.HackingData.minigameIcons, currentMinigameObject.MinigameObjectNotMono.UIOrderInt[i], this);
                    allAvailableElements.Add(spawnedUIElement);
                }
                else
                {
                    allAvailableElements[i].gameObject.SetActive(true);
                    allAvailableElements[i].Init(currentMinigameObject.HackingData.minigameIcons, currentMinigameObject.MinigameObjectNotMono.UIOrderInt[i], this);
                }
            }

            // Dummies pad the grid up to 15 slots and are made only once, e.g. 9 icons get 6
            // dummies. The shuffle runs only then, so the sibling order stays the same on later
            // openings, when the dummies are just reactivated.
            if(UIButtonsParent.childCount < 15 && allDummies.Count == 0)
            {
                for(int i = 0; i < 15 - allAvailableElements.Count; i++)
                {
                    GameObject dummy = Instantiate(exampleHackingUIEmpty, UIButtonsParent);
                    dummy.gameObject.SetActive(true);
                    allDummies.Add(dummy);
                }
                RandomShuffleIcons();
            }
            else
            {
                foreach(GameObject dummy in allDummies)
                {
                    dummy.SetActive(true);
                }
            }

            SetChoicesButtonsNavigation();
        }

        /// <summary>
        /// Links the active buttons under the parent, in sibling (shuffled) order, into a vertical
        /// ring for controller navigation. The loop links each neighbouring pair up to the second
        /// to last. The lines after it join the last pair and wrap last to first, which needs at
        /// least two buttons.
        /// </summary>
        void SetChoicesButtonsNavigation()
        {
            allElementsButtons = UIButtonsParent.transform.GetComponentsInChildren<Button>().ToList();

            for (int i = 1; i < allElementsButtons.Count - 1; i++)
            {
                allElementsButtons[i - 1].SetNavigationDown(allElementsButtons[i]);
                allElementsButtons[i].SetNavigationUp(allElementsButtons[i - 1]);
            }

            allElementsButtons[allElementsButtons.Count - 1].SetNavigationDown(allElementsButtons[0]);
            allElementsButtons[allElementsButtons.Count - 1].SetNavigationUp(allElementsButtons[allElementsButtons.Count - 2]);

            allElementsButtons[allElementsButtons.Count - 2].SetNavigationDown(allElementsButtons[allElementsButtons.Count - 1]);
            allElementsButtons[0].SetNavigationUp(allElementsButtons[allElementsButtons.Count - 1]);
        }
        /// <summary>
        /// Same reuse pattern as the icons, one row per allowed try; Init clears each row's ids and
        /// text.
        /// </summary>
        public void InitGGuessTries()
        {
            for(int i = 0; i < currentMinigameObject.CurrentDifficulty.triesNumber; i++)
            {
                if (allGuesses.Count <= i)
                {
                    HackingGuessesUI spawnedGuessesUI = Instantiate(exampleGuessesUI, UIGuessesParent);
                    spawnedGuessesUI.gameObject.SetActive(true);
                    spawnedGuessesUI.Init();
                    allGuesses.Add(spawnedGuessesUI);
                }
                else
                {
                    allGuesses[i].gameObject.SetActive(true);
                    allGuesses[i].Init();
                }
            }
        }

        /// <summary>
        /// Moves a randomly chosen child from positions i..end into position i on each pass;
        /// Random.Range with ints excludes the upper bound, so every remaining child can be picked.
        /// </summary>
        public void RandomShuffleIcons()
        {
            int choicesNumber = UIButtonsParent.childCount;

            for(int i = 0; i < choicesNumber; i++)
            {
                int randomIndex = UnityEngine.Random.Range(i, choicesNumber);
                UIButtonsParent.GetChild(randomIndex).SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// With no stored guesses and no partial order, all rows are blanked and the tutorial opens
        /// the first time only. Otherwise the earlier state is rebuilt.
        /// </summary>
        void SetDataAlreadyExisting()
        {
            if(currentMinigameObject.MinigameObjectNotMono.AllGuesedOrders.Count == 0 && currentMinigameObject.MinigameObjectNotMono.TempOrder.order.Count == 0)
            {
                for (int i = 0; i < allGuesses.Count; i++)
                {
                    allGuesses[i].SetDefaultSprites();
                    allGuesses[i].SetEmptySprites();
                }


                if (!tutorialViewed)
                    ShowTutorialPanel();
            }
            else
            {
                OneOrder tempOrder = currentMinigameObject.MinigameObjectNotMono.TempOrder;
                // currentOrder is rebuilt from the stored partial order so later clicks extend it.
                currentOrder = new OneOrder(tempOrder);

                // This local list hides the field of the same name, so the rows are reached
                // through this.allGuesses below.
                List<OneOrder> allGuesses = new List<OneOrder>(currentMinigameObject.MinigameObjectNotMono.AllGuesedOrders);


                foreach (int id in tempOrder.order)
                {
                    // Finds each already-picked icon's button through its position in UIOrderInt,
                    // matching how InitChoicesIcons assigned ids.
                    allAvailableElements[currentMinigameObject.MinigameObjectNotMono.UIOrderInt.IndexOf(id)].EnableElement();
                }

                // Replays each finished guess into its own row and recomputes its correct-element
                // count from CorrectOrder.
                foreach (OneOrder previousOrder in allGuesses)
                {
                    this.allGuesses[currentGuess].SetData(previousOrder, currentMinigameObject.HackingData.minigameIcons);
                    previousOrder.CheckIfOrderCorrect(currentMinigameObject.MinigameObjectNotMono.CorrectOrder, out int correctElements);
                    this.allGuesses[currentGuess].SetNumberOfCorrectElments(correctElements);
                    currentGuess++;
                }
                // Rows up to and including the active one get the current look and the rest are
                // blanked; e.g. after 2 stored guesses, rows 0–2 are current and rows 3 onward
                // default.
                for(int i = 0; i < currentGuess + 1; i++)
                {
                    this.allGuesses[i].SetCurrentSprites();
                }
                for(int i = currentGuess + 1; i < this.allGuesses.Count; i++)
                {
                    this.allGuesses[i].SetDefaultSprites();
                    this.allGuesses[i].SetEmptySprites();
                }


                // The half-entered order is drawn into the active row, which is blanked first.
                if(tempOrder.order.Count != 0)
                {
                    this.allGuesses[currentGuess].SetEmptySprites();
                    this.allGuesses[currentGuess].SetData(tempOrder, currentMinigameObject.HackingData.minigameIcons);
                }
            }
        }

        public void ShowInstructions()
        {
            hideSequence = null;
            tutorialPanelCanvasGroup.blocksRaycasts = false;
        }
        private void HideInstructions()
        {
            tutorialPanelCanvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// A non-null hideSequence means an info or tutorial fade-out is still pending, so the win
        /// or loss outcome is applied now. Win and GameOver null it before calling back here, which
        /// keeps the nested call from repeating this block.
        /// </summary>
        public void DeinitPanel()
        {
            if (hideSequence != null)
            {
                if (currentMinigameObject.MinigameObjectNotMono.GameWon)
                    Win();
                else
                    GameOver();
            }

            // Hides icons and dummies alike; InitChoicesIcons turns the needed ones back on.
            for(int i = 0; i < UIButtonsParent.childCount; i++)
            {
                UIButtonsParent.GetChild(i).gameObject.SetActive(false);
            }

            currentMinigameObject.SaveData(rewardsSetup.GetRewardData());
            // An empty entry is stored as a fresh OneOrder so the next opening finds TempOrder
            // with no ids.
            if(currentOrder.order.Count == 0)
                currentMinigameObject.MinigameObjectNotMono.AddTempOrder(new OneOrder());
            else
            {
                currentMinigameObject.MinigameObjectNotMono.AddTempOrder(currentOrder);
                tweenManager.RingsRotationEnd();
            }
        }

        /// <summary>
        /// Final step of a win, called as the info panel callback or from DeinitPanel: swaps in the
        /// prize reward, shows success and saves through DeinitPanel.
        /// </summary>
        [ContextMenu("WIN")]
        void Win()
        {
            SetPrize();
            changePanelGroup.EnableGroup(successPanelName);
            hideSequence = null;
            infoPanelCanvasGroup.blocksRaycasts = false;
            DeinitPanel();
        }

        [ContextMenu("TRUE WIN!")]
        public void TestWin()
        {
            StartCoroutine(WinCoroutine());
        }
        /// <summary>
        /// Blocks input with the info panel group, then waits tweenDelay/4, plays the unlock tween
        /// and waits tweenDelay more in real time, so timeScale does not slow it. With tweenDelay 2
        /// that is 0.5 s and then 2 s before the granted panel opens.
        /// </summary>
        IEnumerator WinCoroutine()
        {
            tutorialButton.gameObject.SetActive(false);
            infoPanelCanvasGroup.blocksRaycasts = true;
            yield return new WaitForSecondsRealtime(tweenDelay / 4);
            tweenManager.UnlockTweenSeq();
            yield return new WaitForSecondsRealtime(tweenDelay);
            ShowInfoPanel(Language.Get(KeyTranslation.AccessGranted), Language.Get(KeyTranslation.CorrectCodeMessage), Win, InfoPanelState.Granted);
        }

        /// <summary>
        /// Builds a one-item reward list from GetPrize, looking the item up in the inventory
        /// database by its databaseName with the prize's stack size.
        /// </summary>
        void SetPrize()
        {
            List<SavableItem> allReward = new List<SavableItem>();
            Freeplay.Data.EquipmentData rewardItem = currentMinigameObject.GetPrize();
            ItemData newItemInventory = null;
            InventoryController.Instance.Database.FindItemByName(rewardItem.databaseName, out newItemInventory);
            allReward.Add(new SavableItem(newItemInventory, rewardItem.stack, null));
            rewardsSetup.Init(allReward);
        }

        /// <summary>
        /// Losing counterpart of Win: shows the lock time and the blocked panel, then saves through
        /// DeinitPanel.
        /// </summary>
        void GameOver()
        {
            lostDelayText.text = Language.Get(KeyTranslation.LockedAntenna) + "\n" + Mathf.RoundToInt(currentMinigameObject.MinigameObjectNotMono.Delay).ToString() + " " + Language.Get(KeyTranslation.Hours);
            changePanelGroup.EnableGroup(blockPanelName);
            hideSequence = null;
            infoPanelCanvasGroup.blocksRaycasts = false;
            DeinitPanel();
        }


        /// <summary>
        /// Marks the tutorial seen before fading it in, so SetDataAlreadyExisting will not open it
        /// again. Any running fade-out is killed so the two fades do not fight. SetUpdate(true)
        /// runs the tween on unscaled time.
        /// </summary>
        public void ShowTutorialPanel()
        {
            tutorialViewed = true;

            tutorialPanelCanvasGroup.blocksRaycasts = true;

            if (hideSequence != null)
                hideSequence.Kill();

            showSequence = DOTween.Sequence();
            showSequence
                .Append(tutorialPanelCanvasGroup.DOFade(1, tweenSpeed / 2))
                .AppendInterval(tweenDelay)
                .OnComplete(SetAcceptTutorialButtonSelected)
                .SetUpdate(true);
        }

        private void SetAcceptTutorialButtonSelected()
        {
            GameControllerSecond.MasterChangePanel.setSelected(acceptTutorialButton);
        }

        /// <summary>
        /// Stops input to the tutorial at once, kills the fade-in, and returns selection to the
        /// first icon button after fading out.
        /// </summary>
        public void HideTutoriaPanel()
        {
            tutorialPanelCanvasGroup.blocksRaycasts = false;

            if (showSequence != null)
                showSequence.Kill();

            showSequence = null;

            hideSequence = DOTween.Sequence();
            hideSequence
                .Append(tutorialPanelCanvasGroup.DOFade(0, tweenSpeed))
                .OnComplete(SetFirstChoiceButtonSelected)
                .SetUpdate(true);
        }

        private void SetFirstChoiceButtonSelected()
        {
            GameControllerSecond.MasterChangePanel.setSelected(allElementsButtons[0].gameObject);
        }

        /// <summary>
        /// Fades the info panel in over tweenSpeed/2, then HideInfoPanel holds it for tweenDelay
        /// and fades it out over tweenSpeed before running the callback (Win or GameOver).
        /// </summary>
        void ShowInfoPanel(string header, string description, TweenCallback callback, InfoPanelState state)
        {
            tutorialButton.gameObject.SetActive(false);
            infoPanelCanvasGroup.blocksRaycasts = true;
            infoPanelHeader.text = header;
            infoPanelDescription.text = description;

            if (hideSequence != null)
                hideSequence.Kill();

            ChangeInfoPanelSprite(state);

            showSequence = DOTween.Sequence();
            showSequence
                .Append(infoPanelCanvasGroup.DOFade(1, tweenSpeed / 2))
                .SetUpdate(true)
                .OnComplete(()=> HideInfoPanel(callback));
        }

        /// <summary>
        /// Any state without its own case falls back to the instruction sprite.
        /// </summary>
        void ChangeInfoPanelSprite(InfoPanelState state)
        {
            Sprite sprite;
            switch (state)
            {
                case InfoPanelState.Denied:
                    sprite = infoPanelDenied;
                    break;
                case InfoPanelState.Granted:
                    sprite = infoPanelGranted;
                    break;
                case InfoPanelState.Instructions:
                    sprite = infoPanelInstruction;
                    break;
                default:
                    sprite = infoPanelInstruction;
                    break;
            }
            infoPanelBackground.sprite = sprite;
        }
        void HideInfoPanel(TweenCallback callback)
        {
            if (showSequence != null)
                showSequence.Kill();

            showSequence = null;

            hideSequence = DOTween.Sequence();
            hideSequence
                .AppendInterval(tweenDelay)
                .Append(infoPanelCanvasGroup.DOFade(0, tweenSpeed))
                .SetUpdate(true)
                .OnComplete(callback);
        }

        /// <summary>
        /// Handles one icon click: the active row toggles the icon in or out and the same id goes
        /// to currentOrder. The check runs only when AddToOrder returns true.
        /// </summary>
        public void AddToGuesses(int id)
        {
            SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, (int)UIBundleEventPositions.BUTTON_DEFAULT, false);
            if(currentGuess < allGuesses.Count)
                allGuesses[currentGuess].SetCurrentSprites();
            allGuesses[currentGuess].SetNextImage(id, currentMinigameObject.HackingData.minigameIcons[id]);
            bool result = currentOrder.AddToOrder(3, id);

            if (result)
            {
                // On a match the row shows its winning look, the minigame object records the win
                // and the delayed win sequence starts.
                bool isOrderTheSame = currentOrder.CheckIfOrderCorrect(currentMinigameObject.MinigameObjectNotMono.CorrectOrder, out int correctElements);
                if (isOrderTheSame)
                {
                    allGuesses[currentGuess].SetWinningSprites();
                    SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, (int)UIBundleEventPositions.CORRECT_CODE, false);
                    currentMinigameObject.MinigameObjectNotMono.WinGame();
                    StartCoroutine(WinCoroutine());
                }
                else
                {
                    // On a miss the row keeps its count, the full order is stored as a final
                    // guess, the next row becomes active and the entry is cleared. DisableElement
                    // is then called on every icon.
                    allGuesses[currentGuess].SetNumberOfCorrectElments(correctElements);
                    currentMinigameObject.MinigameObjectNotMono.AddFinalOrder(currentOrder);
                    currentGuess++;
                    currentOrder.ClearOrder();
                    foreach (HackingUIElement element in allAvailableElements)
                    {
                        element.DisableElement();
                    }
                    // With no tries remaining the loss is recorded and the denied panel runs
                    // GameOver when it closes; otherwise only a click sound plays.
                    if (currentMinigameObject.MinigameObjectNotMono.TriesRemaining == 0)
                    {
                        currentMinigameObject.MinigameObjectNotMono.LoseGame();
                        ShowInfoPanel(Language.Get(KeyTranslation.AccessDenied), Language.Get(KeyTranslation.IncorrectCodeMessage), GameOver, InfoPanelState.Denied);
                        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, (int)UIBundleEventPositions.INCORRECT_CODE, false);
                    }

                    else
                    {
                        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, (int)UIBundleEventPositions.CORRECT_INPUT_ICON, false);
                    }
                }
            }
            
        }
        public void SetCursorDefault()
        {
            Cursor.SetCursor(previousCursorTexture.texture, previousCursorTexture.hotspot, previousCursorTexture.cursorMode);
        }

        public void SetHackingCursor()
        {
            previousCursorTexture = CursorIcon.current;
            Cursor.SetCursor(hackingCursorTexture.texture, hackingCursorTexture.hotspot, hackingCursorTexture.cursorMode);
        }

        /// <summary>
        /// OnLoad keeps the current flag when no save exists under the key.
        /// </summary>
        public void OnSave()
        {
            ES2.Save<bool>(tutorialViewed, saveString);
        }

        public void OnLoad()
        {
            if (ES2.Exists(saveString))
                tutorialViewed = ES2.Load<bool>(saveString);
        }

        /// <summary>
        /// Picks the info panel background sprite in ChangeInfoPanelSprite.
        /// </summary>
        private enum InfoPanelState
        {
            Instructions,
            Denied,
            Granted
        }
    }
}
